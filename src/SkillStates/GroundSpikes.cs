/*
 * Runs the ground-spike skill as a timed state: a wind-up, one eruption when it ends, a retract
 * sound near the end, and a return to the main state. Both phases scale with attack speed. The
 * eruption effect spawns on every copy, while the blast and the spike-wave projectiles come only
 * from the authority.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    // Nightmare special: after a brief wind-up, spikes erupt around Grimm's
    // feet, blasting whatever stands there upward, and a fan of spike waves
    // runs out the way Grimm is facing.
    public class GroundSpikes : BaseSkillState
    {
        private bool erupted;
        private bool withdrawn;
        private float antic;
        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();

            antic = GrimmStaticValues.spikeAnticDuration / attackSpeedStat;
            // Both phases divide by attack speed, so a 0.5 s wind-up and 1 s of spikes at attack
            // speed 2 give antic 0.25 and duration 0.75.
            duration = antic + GrimmStaticValues.spikeDuration / attackSpeedStat;

            StartAimMode(duration + 0.3f);
            PlayAnimation("FullBody, Override", "SpikeCast", "Cast.playbackRate", duration);
            GrimmSounds.Play(GrimmSounds.VoiceCast, gameObject);
            GrimmSounds.Play(GrimmSounds.SpikesGround, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only grounded motion is stopped each tick, so an airborne body keeps falling.
            if (characterMotor && characterMotor.isGrounded) characterMotor.velocity = Vector3.zero;

            if (!erupted && fixedAge >= antic)
            {
                erupted = true;
                Erupt();
            }

            // Plays at 85% of the duration, for example 0.6375 s when the duration is 0.75.
            if (!withdrawn && fixedAge >= duration * 0.85f)
            {
                withdrawn = true;
                GrimmSounds.Play(GrimmSounds.SpikesBack, gameObject);
            }

            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Erupt()
        {
            GrimmSounds.Play(GrimmSounds.SpikesUp, gameObject);
            Vector3 point = characterBody.footPosition;

            if (GrimmAssets.spikeNearEffect)
            {
                // The false argument spawns the effect locally instead of sending it over the
                // network, which is why this runs before the authority check.
                EffectManager.SpawnEffect(GrimmAssets.spikeNearEffect,
                    new EffectData { origin = point, scale = GrimmStaticValues.spikeNearRadius }, false);
            }

            if (!isAuthority) return;

            // With no falloff, every target within spikeNearRadius of the feet takes the full
            // coefficient times damage, plus a fixed upward push from bonusForce.
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                baseDamage = GrimmStaticValues.spikeNearDamageCoefficient * damageStat,
                baseForce = 600f,
                bonusForce = Vector3.up * 1200f,
                position = point,
                radius = GrimmStaticValues.spikeNearRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                procCoefficient = 1f,
                crit = RollCrit(),
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();

            if (!GrimmAssets.spikeWaveProjectile) return;

            // Five spike waves in a fan the way Grimm is facing.
            Ray aim = GetAimRay();
            Vector3 forwardFlat = new Vector3(aim.direction.x, 0f, aim.direction.z);
            // Aiming almost straight up or down leaves a flat length under 0.1, so the facing
            // direction is used instead.
            if (forwardFlat.sqrMagnitude < 0.01f) forwardFlat = characterDirection ? characterDirection.forward : transform.forward;
            forwardFlat.Normalize();

            const int count = GrimmStaticValues.spikeWaves;
            for (int i = 0; i < count; i++)
            {
                // Spreads the waves evenly from minus half to plus half the fan angle; with 5
                // waves and a 60-degree fan they go at -30, -15, 0, 15 and 30. The count-of-1 case
                // avoids dividing by zero.
                float angle = count == 1 ? 0f : -GrimmStaticValues.spikeFanAngle / 2f + GrimmStaticValues.spikeFanAngle * i / (count - 1);
                Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * forwardFlat;
                // Each wave starts half a unit up and one unit out along its own heading.
                ProjectileManager.instance.FireProjectile(GrimmAssets.spikeWaveProjectile,
                    point + Vector3.up * 0.5f + direction, Util.QuaternionSafeLookRotation(direction),
                    gameObject, GrimmStaticValues.spikeDamageCoefficient * damageStat, 400f, RollCrit());
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
