using RoR2;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm.Components
{
    // Speaks up whenever shown in the character display.
    public class GrimmDisplayVoice : MonoBehaviour
    {
        void OnEnable()
        {
            GrimmSounds.Play(GrimmSounds.Talk, this.gameObject);
        }
    }
}
