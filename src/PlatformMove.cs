/*
 * Moves the object along x by moveSpeed each physics step and reverses at maxPosX and minPosX; the
 * turn comes only after a bound is crossed, so the object overshoots by up to one step.
 */
using UnityEngine;

public class PlatformMove : MonoBehaviour 
{

	[SerializeField] float maxPosX;
	[SerializeField] float minPosX = -2f;
	[SerializeField] float moveSpeed = 0.03f;

	[SerializeField] float moveSpeedR =  0.03f;
	[SerializeField] float moveSpeedL = -0.03f;
	
	private void FixedUpdate () 
	{
		transform.position = new Vector3(transform.position.x + moveSpeed, transform.position.y, transform.position.z);

		CheckTurn();

	}

	private void CheckTurn()
	{
		if(transform.position.x > maxPosX)
		{
			moveSpeed = moveSpeedL;
		}
		if(transform.position.x < minPosX)
		{
			moveSpeed = moveSpeedR;
		}
	}

}
