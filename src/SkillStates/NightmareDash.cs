/*
 * Runs a fixed-length dash as a state. The authority picks the direction once on entry and sends
 * it to other copies, velocity is forced every tick, and one overlap attack on the dash hitbox
 * fires each tick. During the dash the body moves to the fake actor layer, changing what it
 * collides with, and OnExit restores the layer and leaves a carry-over velocity.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    // Nightmare utility: a short burst that hits whatever it passes through,
    // along the movement or aim direction on the ground and along the aim in the air.
    public class NightmareDash : BaseSkillState
    {
        private Vector3 dashDirection;
        private float speed;
        private OverlapAttack attack;
        private int originalLayer;
        private bool airborne;

        public override void OnEnter()
        {
            base.OnEnter();

            // Read once here, so the air or ground rules and the sound stay fixed for the whole
            // dash.
            airborne = characterMotor && !characterMotor.isGrounded;

            // Only the authority picks the direction. Other copies get it from OnDeserialize, and
            // until then it stays zero, which the effect below replaces with the facing.
            if (isAuthority) dashDirection = PickDirection();

            // Speed is fixed at entry from the current move speed; for example, move speed 7.5
            // with a coefficient of 4 gives 30 units per second.
            speed = moveSpeedStat * GrimmStaticValues.dashSpeedCoefficient;

            PlayAnimation("FullBody, Override", "DashStart", "Dash.playbackRate", 0.112f);

            GrimmSounds.Play(GrimmSounds.VoiceAttack, gameObject);
            GrimmSounds.Play(airborne ? GrimmSounds.AirDash : GrimmSounds.GroundDash, gameObject);

            if (GrimmAssets.dashEffect)
            {
                EffectManager.SimpleEffect(GrimmAssets.dashEffect, transform.position,
                    Util.QuaternionSafeLookRotation(dashDirection == Vector3.zero ? transform.forward : dashDirection), false);
            }

            // Built once and fired every tick, so a single attack object covers the whole dash,
            // using the hitbox group GrimmSurvivor registers under HitboxDash.
            attack = new OverlapAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = GrimmStaticValues.dashDamageCoefficient * damageStat,
                procCoefficient = 1f,
                hitEffectPrefab = GrimmAssets.clawHitEffect,
                pushAwayForce = 400f,
                hitBoxGroup = FindHitBoxGroup(GrimmSurvivor.HitboxDash),
                isCrit = RollCrit(),
                damageType = DamageType.IgniteOnHit
            };

            // The original layer is kept for OnExit, and the motor must rebuild its collidable
            // layers after each change for the switch to take hold.
            originalLayer = gameObject.layer;
            gameObject.layer = LayerIndex.fakeActor.intVal;
            if (characterMotor) characterMotor.Motor.RebuildCollidableLayers();
        }

        // Movement decides the direction when there is a heading, aim does
        // otherwise, and a grounded dash never digs into the floor.
        private Vector3 PickDirection()
        {
            Vector3 move = inputBank ? inputBank.moveVector : Vector3.zero;
            Vector3 aim = inputBank ? inputBank.aimDirection : transform.forward;
            Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;

            if (airborne)
            {
                // In the air the aim direction is used as it is.
                return aim.normalized;
            }

            // A move input longer than 0.1 wins; otherwise the aim is used with its height
            // dropped, and otherwise the facing. Zeroing y keeps a ground dash level even if the
            // chosen vector has height.
            Vector3 flat = move.sqrMagnitude > 0.01f ? move : new Vector3(aim.x, 0f, aim.z);
            if (flat.sqrMagnitude < 0.01f) flat = forward;
            flat.y = 0f;
            return flat.normalized;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (characterMotor)
            {
                characterMotor.velocity = dashDirection * speed;
                // Only an upward air dash forces ungrounding, so the motor does not treat the body
                // as grounded while it rises.
                if (dashDirection.y > 0.05f) characterMotor.Motor.ForceUnground();
            }

            // Face the way it is going while it is going.
            if (characterDirection && dashDirection.sqrMagnitude > 0.01f)
            {
                // Facing uses only the flat part, so a dash straight up leaves the facing as it
                // was.
                Vector3 face = new Vector3(dashDirection.x, 0f, dashDirection.z);
                if (face.sqrMagnitude > 0.01f) characterDirection.forward = face.normalized;
            }

            if (isAuthority) attack.Fire();

            // The duration is fixed and not scaled by attack speed, so the distance covered is
            // speed times dashDuration.
            if (isAuthority && fixedAge >= GrimmStaticValues.dashDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            gameObject.layer = originalLayer;
            if (characterMotor)
            {
                characterMotor.Motor.RebuildCollidableLayers();
                // Leaves a carry-over of 1.2 times move speed along the dash, for example 9 for
                // move speed 7.5, in place of the full dash speed.
                characterMotor.velocity = dashDirection * moveSpeedStat * 1.2f;
            }

            GrimmSounds.Play(GrimmSounds.DashAntic, gameObject);
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Direction is the only dash value sent; each copy works out airborne and speed for
            // itself.
            writer.Write(dashDirection);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            dashDirection = reader.ReadVector3();
        }
    }
}
