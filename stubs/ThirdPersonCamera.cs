// Stand-in for the camera asset's ThirdPersonCameraWithLockOn.ThirdPersonCamera: a plain holder,
// on the main camera, of the camera state and the lock target, which the host sets.
using UnityEngine;

namespace ThirdPersonCameraWithLockOn
{
    public class ThirdPersonCamera : MonoBehaviour
    {
        public enum CamStates { Follow, FirstPerson }

        public CamStates camState = CamStates.Follow;
        public GameObject lockTarget;

        public CamStates CamS() => camState;
        public GameObject LockTarget() => lockTarget;
    }
}
