/*
 * Fires firebatCount bat projectiles in a fan around the aim, one every firebatInterval after a
 * short wind-up, with every time divided by attack speed. Every copy plays the per-bat sound; only
 * the authority spawns projectiles.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    public class Firebats : BaseSkillState
    {
        const float anticFraction = 0.30f;

        float duration;
        float fireStart;
        int fired;

        public override void OnEnter()
        {
            base.OnEnter();

            this.fireStart = 0.2f / this.attackSpeedStat;
            // Wind-up, then the shots, then a 0.2 s tail; with 4 bats at a 0.1 s interval and
            // attack speed 1 that is 0.2 + 0.4 + 0.2 = 0.8 s.
            this.duration = this.fireStart + (GrimmStaticValues.firebatCount * GrimmStaticValues.firebatInterval / this.attackSpeedStat) + 0.2f / this.attackSpeedStat;
            this.StartAimMode(this.duration + 0.5f);

            this.PlayAnimation("Gesture, Override", "FirebatCast", "Cast.playbackRate", this.duration);

            GrimmSounds.Play(GrimmSounds.VoiceCast, this.gameObject);
            GrimmSounds.Play(GrimmSounds.CapeOpen, this.gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // A loop, so a step that passes several fire times fires each of them.
            while (this.fired < GrimmStaticValues.firebatCount && this.fixedAge >= this.fireStart + (this.fired * GrimmStaticValues.firebatInterval / this.attackSpeedStat))
            {
                this.Fire(this.fired++);
            }

            if (this.isAuthority && this.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        void Fire(int index)
        {
            GrimmSounds.Play(GrimmSounds.Firebat, this.gameObject);

            if (!this.isAuthority || !GrimmAssets.firebatProjectile)
            {
                return;
            }

            Ray aimRay = this.GetAimRay();
            // Even shots start 0.6 above the aim origin and odd ones 0.4 below, scaled by model
            // size.
            float side = index % 2 == 0 ? 0.6f : -0.4f;
            Vector3 origin = aimRay.origin + (Vector3.up * (side * GrimmConfig.ModelScale));
            // Turns the aim about the vertical axis by (index − 4) steps of firebatFanDegrees, so
            // shot 4 flies straight and earlier and later shots swing to opposite sides.
            Vector3 bat = Quaternion.AngleAxis((index - 4f) * GrimmStaticValues.firebatFanDegrees, Vector3.up) * aimRay.direction;

            ProjectileManager.instance.FireProjectile(GrimmAssets.firebatProjectile, origin, Util.QuaternionSafeLookRotation(bat), this.gameObject, GrimmStaticValues.firebatDamageCoefficient * this.damageStat, 200f, this.RollCrit());
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Skill priority, lower than the pillars, so this cast is easier to interrupt.
            return InterruptPriority.Skill;
        }
    }
}
