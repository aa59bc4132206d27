/*
 * Counts physics time on the server and destroys the object once it has lived for seconds, five by
 * default; clients never count or destroy.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Survivors.Grimm.Components
{
    public class GrimmProjectileLifetime : MonoBehaviour
    {
        public float seconds = 5f;

        float age;

        void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            this.age += Time.fixedDeltaTime;
            if (this.age >= this.seconds)
            {
                Object.Destroy(this.gameObject);
            }
        }
    }
}
