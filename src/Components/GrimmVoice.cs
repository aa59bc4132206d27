/*
 * Plays voice lines from the body's health: once at Start, once on death, and a hurt line on large
 * drops.
 */
using RoR2;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm.Components
{
    [RequireComponent(typeof(CharacterBody))]
    public class GrimmVoice : MonoBehaviour
    {
        const float hurtFraction = 0.12f;
        const float hurtCooldown = 1.5f;

        HealthComponent health;
        float lastHealth;
        float lastHurt = -99f;
        bool dead;

        void Start()
        {
            this.health = this.GetComponent<HealthComponent>();
            if (this.health)
            {
                this.lastHealth = this.health.combinedHealth;
            }

            GrimmSounds.Play(GrimmSounds.Appear, this.gameObject);
        }

        void FixedUpdate()
        {
            // Once death has played, nothing more is checked.
            if (!this.health || this.dead)
            {
                return;
            }

            if (!this.health.alive)
            {
                this.dead = true;
                GrimmSounds.Play(GrimmSounds.Death, this.gameObject);
                return;
            }

            float current = this.health.combinedHealth;
            // A hurt line needs more than 12% of full combined health lost since the previous
            // physics step and over 1.5 s since the last hurt line; with 500 full health that
            // means losing over 60 in one step.
            if (this.lastHealth - current > this.health.fullCombinedHealth * hurtFraction && Time.time - this.lastHurt > hurtCooldown)
            {
                this.lastHurt = Time.time;
                GrimmSounds.Play(GrimmSounds.Hurt, this.gameObject);
            }
            // Updated every step, so healing and small drops never add up to a hurt line.
            this.lastHealth = current;
        }
    }
}
