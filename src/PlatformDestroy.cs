/*
 * Every frame, checks the player's height and hides the platform once the player is more than
 * offset units above it; with offset 15, a platform at y 0 is hidden once the player passes 15.
 */
using UnityEngine;

public class PlatformDestroy : MonoBehaviour {

	public int platformSize = 3;

	Character player;
	GameObject playerSpawn;

	[SerializeField]int offset = 15;

	private void Start () 
	{
		playerSpawn = GameObject.FindGameObjectWithTag ("Player");
		player = playerSpawn.GetComponent<Character>();
	}
	
	private void Update () {
		Destroy();
	}

	private void Destroy()
	{

		if( player.transform.position.y - transform.position.y > offset )
		{
			gameObject.SetActive (false);
		}
	}
}
