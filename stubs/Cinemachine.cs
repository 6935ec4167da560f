// Stand-in for Cinemachine's virtual camera: it only keeps the transform it follows.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow { get; set; }
    }
}
