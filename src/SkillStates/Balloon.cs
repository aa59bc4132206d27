/*
 * Runs the balloon skill as a timed state: a short inflate lift, a hover while volleys fire on an
 * attack-speed-scaled beat, then a deflate window before the return to the main state. All timing
 * compares fixedAge against inflateDuration, balloonDuration and the running nextVolley. The armor
 * buff and the loop sound are taken during the state and given back in OnExit, even when the state
 * is interrupted.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    // Nightmare secondary: inflate and float in place, firing rings of
    // fireballs at a steady beat until it deflates.
    // The player is lifted clear and held still while it plays out.
    public class Balloon : BaseSkillState
    {
        private const float inflateDuration = 0.4f;

        private float nextVolley;
        private int volley;
        /// <summary>
        /// Handle of the loop sound. A value of 0 means the loop hasn't started, which keeps
        /// FixedUpdate from starting it twice.
        /// </summary>
        private uint loopId;
        private bool deflating;

        public override void OnEnter()
        {
            base.OnEnter();

            PlayAnimation("FullBody, Override", "BalloonStart", "Cast.playbackRate", inflateDuration);
            GrimmSounds.Play(GrimmSounds.Scream, gameObject);
            GrimmSounds.Play(GrimmSounds.Inflate, gameObject);
            // The first volley fires as soon as inflation ends.
            nextVolley = inflateDuration;

            // The buff is changed only on the server, and OnExit removes it under the same check.
            if (NetworkServer.active) characterBody.AddBuff(RoR2Content.Buffs.ArmorBoost);
            if (characterMotor) characterMotor.Motor.ForceUnground();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Lift off the ground while inflating, then hold still for the show.
            if (characterMotor)
            {
                // Velocity is overwritten every tick, 4 upward during inflation and zero
                // afterwards, so gravity never builds up and the body hangs in place.
                float lift = fixedAge < inflateDuration ? 4f : 0f;
                characterMotor.velocity = new Vector3(0f, lift, 0f);
            }

            if (fixedAge >= inflateDuration && loopId == 0u && !deflating)
                loopId = GrimmSounds.Play(GrimmSounds.BalloonLoop, gameObject);

            if (!deflating && fixedAge >= nextVolley && fixedAge < GrimmStaticValues.balloonDuration)
            {
                FireVolley(volley++);
                // Attack speed shortens the gap: an interval of 0.5 at attack speed 2 fires every
                // 0.25 s. At most one volley fires per tick, and none once balloonDuration is
                // reached.
                nextVolley += GrimmStaticValues.balloonVolleyInterval / attackSpeedStat;
            }

            if (!deflating && fixedAge >= GrimmStaticValues.balloonDuration)
            {
                deflating = true;
                GrimmSounds.Stop(ref loopId);
                GrimmSounds.Play(GrimmSounds.Deflate, gameObject);
                PlayCrossfade("FullBody, Override", "BalloonEnd", "Cast.playbackRate", 0.35f, 0.1f);
            }

            // The extra 0.35 s matches the length of the BalloonEnd crossfade.
            if (isAuthority && fixedAge >= GrimmStaticValues.balloonDuration + 0.35f)
            {
                outer.SetNextStateToMain();
            }
        }

        // A flat ring of fireballs, pitched by turns through three tilts,
        // every other ring turned by half the gap between shots.
        private void FireVolley(int index)
        {
            if (!isAuthority || !GrimmAssets.balloonFireballProjectile) return;

            const int shots = GrimmStaticValues.balloonFireballsPerVolley;
            float[] tilts = { -8f, 4f, 16f };
            // Volley 0 uses -8 degrees, volley 1 uses 4 and volley 2 uses 16, then the cycle
            // repeats. The pitch is negated because a negative X Euler angle tips forward upward,
            // so 16 aims above the horizon. With 8 shots, odd volleys turn by 22.5 degrees, half
            // the 45-degree gap, so tilt and turn together repeat every six volleys.
            float pitch = tilts[index % 3];
            float offset = (index % 2) * (180f / shots);
            Vector3 origin = characterBody.corePosition;

            for (int i = 0; i < shots; i++)
            {
                Quaternion rotation = Quaternion.Euler(-pitch, offset + i * 360f / shots, 0f);
                // Only the authority fires, and each shot spawns 1.2 units out from the core along
                // its own direction.
                ProjectileManager.instance.FireProjectile(GrimmAssets.balloonFireballProjectile,
                    origin + rotation * Vector3.forward * 1.2f, rotation, gameObject, GrimmStaticValues.balloonFireballDamageCoefficient * damageStat, 100f, RollCrit());
            }
        }

        public override void OnExit()
        {
            GrimmSounds.Stop(ref loopId);
            if (NetworkServer.active) characterBody.RemoveBuff(RoR2Content.Buffs.ArmorBoost);
            // An interrupted balloon never reached deflation, so the end animation plays here
            // instead.
            if (!deflating) PlayAnimation("FullBody, Override", "BalloonEnd", "Cast.playbackRate", 0.35f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
