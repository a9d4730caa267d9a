// Stand-in for Cinemachine's virtual camera (Cinemachine.CinemachineVirtualCamera). Cameras are not
// rebuilt: the priority is kept, and the live camera is the one with the highest.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
    }
}
