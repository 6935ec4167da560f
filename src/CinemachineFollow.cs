/*
 * Sets this virtual camera's Follow target to the object tagged Player at start.
 */
using UnityEngine;
using Cinemachine;

public class CinemachineFollow : MonoBehaviour
{
    void Start()
    {
        CinemachineVirtualCamera vm = GetComponent<CinemachineVirtualCamera>();
        vm.Follow = GameObject.FindGameObjectWithTag("Player").transform;
    }

}
