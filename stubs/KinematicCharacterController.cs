// Stand-in for KinematicCharacterController: the motor behind CharacterMotor.Motor.
using UnityEngine;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public void ForceUnground() => GetComponent<RoR2.CharacterMotor>().Unground();

        public void RebuildCollidableLayers() { }
    }
}
