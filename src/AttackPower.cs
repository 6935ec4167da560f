/*
 * When an obstacle particle hits the Player, a hit effect found by tag moves to the player's
 * position. Attack then plays that effect and hides the clave object.
 */
using UnityEngine;

public class AttackPower : MonoBehaviour
{

    public GameObject clave;
    public GameObject hit;
    public Vector3 startPos = new Vector3(-1.1f, 0.4f, 0f);

    void Awake()
    {
        hit = GameObject.FindGameObjectWithTag("Hit");
    }

    void OnParticleCollision(GameObject other)
    {
        if (other.tag == "Player")
        {
            hit.transform.position = other.transform.position;
        }
    }

    public void Attack()
    {
        hit.GetComponent<ParticleSystem>().Play();
        clave.SetActive(false);
    }

}
