/*
 * Moves the camera only on y, toward the tagged player, with a per-frame lerp. It follows upward
 * once the player rises above an upper band edge, and faster while the player's jump power-up
 * timer is positive. It follows downward only while the player is airborne and below the lower
 * edge, and only while the camera is still above its starting height.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{

    private Character player;
    private GameObject playerSpawn;
    private float startPos;
    private Vector3 desiredPos;

    [SerializeField] private float followPositionYUp = 2.5f;
    [SerializeField] private float followPositionYDown = -3;
    public float smoothSpeed = 0.055f;

    void Start()
    {
        playerSpawn = GameObject.FindGameObjectWithTag("Player");
        player = playerSpawn.GetComponent<Character>();
        startPos = transform.position.y;
        desiredPos = transform.position;
    }

    void Update()
    {
        // The band edges are offsets from the camera. With the camera at y 0 and followPositionYUp
        // 2.5, the player must pass y 2.5 before the camera moves.
        if (player.transform.position.y > transform.position.y + followPositionYUp)
        {
            desiredPos = new Vector3(transform.position.x, player.transform.position.y, transform.position.z);

            // Power Up Jump Power
            if (player.jumpPowerUpTimer > 0)
            {
                // The lerp factor is the share of the remaining gap closed each Update: 0.055
                // normally, 0.155 during a power-up.
                transform.position = Vector3.Lerp(transform.position, desiredPos, smoothSpeed + 0.1f);
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, desiredPos, smoothSpeed);
            }

        }

        // if don't on Ground, camera follow down
        if (player.Grounded == false)
        {
            if (player.transform.position.y < transform.position.y + followPositionYDown)
            {
                // startPos is a floor: no downward step begins once the camera is at or below its
                // initial y.
                if (transform.position.y > startPos)
                {
                    desiredPos = new Vector3(transform.position.x, player.transform.position.y, transform.position.z);
                    transform.position = Vector3.Lerp(transform.position, desiredPos, smoothSpeed);
                }
            }
        }
    }

    /// <summary>
    /// Draws both band edges in the editor as lines from x -2.5 to 2.5.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        var A = new Vector3(-2.5f, transform.position.y + followPositionYUp, 0);
        var B = new Vector3(2.5f, transform.position.y + followPositionYUp, 0);
        Debug.DrawLine(A, B, Color.blue);

        var C = new Vector3(-2.5f, transform.position.y + followPositionYDown, 0);
        var D = new Vector3(2.5f, transform.position.y + followPositionYDown, 0);
        Debug.DrawLine(C, D, Color.blue);

    }

}
