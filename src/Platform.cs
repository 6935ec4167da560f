/*
 * Makes a one-way platform: the collider is solid while the player is above the platform's y plus
 * offset, and becomes a trigger once the player is 0.05 below that.
 */
using UnityEngine;

public class Platform : MonoBehaviour {

    private Rigidbody player;
	private GameObject playerSpawn;
    private Collider col;
    private float offset = 0.35f;

	private void Start ()
	{
		playerSpawn = GameObject.FindGameObjectWithTag ("Player");
		player = playerSpawn.GetComponent<Rigidbody> ();
        col = GetComponent<Collider>();
        col.isTrigger = false;
    }

    private void FixedUpdate ()
	{
        if (player.transform.position.y > transform.position.y + offset)
        {
            col.isTrigger = false;
        }
        else if (player.transform.position.y < transform.position.y + offset - 0.05)
        {
            col.isTrigger = true;
        }
    }
}
