/*
 * Times and fires a single hand-thrown projectile for both primaries. BaseThrow handles timing,
 * aim, hand choice and syncing the combo step, and FireballThrow and NightmareBolt supply only
 * duration, projectile, damage coefficient and damage type. The step arrives through SetStep from
 * the stepped skill def and is sent to other copies so they animate the same hand.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    // A single throw of the projectile the subclass gives; the combo step
    // picks the throwing hand and the animation.
    public abstract class BaseThrow : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        public int step;
        private float duration;
        private bool fired;

        protected abstract float BaseDuration { get; }
        protected abstract GameObject Projectile { get; }
        protected abstract float DamageCoefficient { get; }

        protected virtual DamageTypeCombo RollDamageType() => DamageType.Generic;

        /// <summary>
        /// Step 0 selects the right hand and Shoot1; any other step selects the left hand and
        /// Shoot2.
        /// </summary>
        public void SetStep(int i) => step = i;

        public override void OnEnter()
        {
            base.OnEnter();

            // Attack speed shortens everything: a base of 0.6 at attack speed 1.5 gives 0.4 s,
            // with 0.64 s given to the animation and aim mode held for 1.4 s.
            duration = BaseDuration / attackSpeedStat;
            StartAimMode(duration + 1f);
            PlayCrossfade("Gesture, Override", step == 0 ? "Shoot1" : "Shoot2", "Shoot.playbackRate", duration * 1.6f, 0.05f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Fires once at fireballFireFraction of the duration, and the flag stops a repeat on
            // later ticks.
            if (!fired && fixedAge >= duration * GrimmStaticValues.fireballFireFraction)
            {
                fired = true;
                Fire();
            }

            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        // The projectile leaves the throwing hand, aimed at whatever the aim ray hits.
        private void Fire()
        {
            // The sound plays on every copy, but only the authority goes on to spawn the
            // projectile.
            GrimmSounds.PlayAttackSpeed(GrimmSounds.Firebat, gameObject, attackSpeedStat);

            if (!isAuthority || !Projectile) return;

            Ray aim = GetAimRay();
            Vector3 origin = aim.origin;
            Transform hand = FindModelChild(step == 0 ? "HandR" : "HandL");
            // Without the hand bone, the throw leaves from the aim origin along the aim. With it,
            // the target is the first bullet-layer hit within 200 units, or the point 200 units
            // down the ray, and the direction is recomputed from the hand so the shot still meets
            // the crosshair.
            if (hand)
            {
                Vector3 target = aim.GetPoint(200f);
                if (Physics.Raycast(aim, out RaycastHit hit, 200f, LayerIndex.CommonMasks.bullet, QueryTriggerInteraction.Ignore)) target = hit.point;
                origin = hand.position;
                aim.direction = (target - origin).normalized;
            }

            AddRecoil(-0.4f, -0.8f, -0.3f, 0.3f);
            ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = Projectile,
                position = origin,
                rotation = Util.QuaternionSafeLookRotation(aim.direction),
                owner = gameObject,
                damage = DamageCoefficient * damageStat,
                force = 150f,
                crit = RollCrit(),
                damageTypeOverride = RollDamageType()
            });
        }

        /// <summary>
        /// Before 60% of the duration only Skill priority or higher may interrupt; after that
        /// anything may, so the next throw can start early.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() =>
            fixedAge < duration * 0.6f ? InterruptPriority.Skill : InterruptPriority.Any;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Sends the step so other copies pick the same hand and animation, and OnDeserialize
            // reads it back in the same order.
            writer.Write(step);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            step = reader.ReadInt32();
        }
    }

    public class FireballThrow : BaseThrow
    {
        protected override float BaseDuration => GrimmStaticValues.fireballDuration;
        protected override GameObject Projectile => GrimmAssets.fireballProjectile;
        protected override float DamageCoefficient => GrimmStaticValues.fireballDamageCoefficient;

        /// <summary>
        /// Ignite is rolled once per throw, with fireballIgniteChance as the percent chance and the
        /// body's master passed to the roll.
        /// </summary>
        protected override DamageTypeCombo RollDamageType() =>
            Util.CheckRoll(GrimmStaticValues.fireballIgniteChance, characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;
    }

    public class NightmareBolt : BaseThrow
    {
        protected override float BaseDuration => GrimmStaticValues.nightmareBoltDuration;
        protected override GameObject Projectile => GrimmAssets.nightmareBoltProjectile;
        protected override float DamageCoefficient => GrimmStaticValues.nightmareBoltDamageCoefficient;

        /// <summary>
        /// Nightmare bolts apply ignite on every hit.
        /// </summary>
        protected override DamageTypeCombo RollDamageType() => DamageType.IgniteOnHit;
    }
}
