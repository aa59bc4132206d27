/*
 * Vanishes, moves the body to a point along the aim and reappears there. On entering, the
 * authority picks the destination and the server grants hidden invincibility, while every copy
 * plays the exit animation, sound and burst. FixedUpdate holds the body still, hides the model
 * shortly after, and at teleportOutDuration moves the body, shows the model again and plays the
 * arrival. The state hands back to main 0.48 s in, and OnExit undoes whatever hiding or buff is
 * still in place.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    public class GrimmTeleport : BaseSkillState
    {
        Vector3 destination;
        bool moved;
        CharacterModel model;
        bool hidden;

        public override void OnEnter()
        {
            base.OnEnter();

            Transform modelTransform = this.GetModelTransform();
            this.model = modelTransform ? modelTransform.GetComponent<CharacterModel>() : null;

            // The destination reaches other copies through OnSerialize.
            if (this.isAuthority)
            {
                this.destination = this.PickDestination();
            }

            this.PlayAnimation("FullBody, Override", "TeleOut", "Dash.playbackRate", GrimmStaticValues.teleportOutDuration);

            GrimmSounds.Play(GrimmSounds.TeleOut, this.gameObject);
            this.Burst(this.transform.position);

            if (NetworkServer.active)
            {
                this.characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
        }

        Vector3 PickDestination()
        {
            Ray aim = this.GetAimRay();
            Vector3 fallback = this.characterBody.footPosition;

            // Defaults to full range along the aim; a wall in the way stops it 1.5 units short of
            // the hit.
            Vector3 point = aim.origin + (aim.direction * GrimmStaticValues.teleportRange);
            if (Physics.Raycast(aim, out RaycastHit wall, GrimmStaticValues.teleportRange, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                point = wall.point - (aim.direction * 1.5f);
            }

            // Then drops from 1 unit above onto ground within 12 units below; with no ground there
            // the point stays in the air.
            if (Physics.Raycast(point + (Vector3.up * 1f), Vector3.down, out RaycastHit hit, 12f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                point = hit.point;
            }

            // The foot position is used only if the point is exactly the world origin.
            return point != Vector3.zero ? point : fallback;
        }

        void Burst(Vector3 at)
        {
            if (!GrimmAssets.teleportEffect)
            {
                return;
            }

            EffectManager.SpawnEffect(GrimmAssets.teleportEffect, new EffectData
            {
                origin = at + (Vector3.up * 1f),
                scale = 2f
            }, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (this.characterMotor)
            {
                // Zeroed every step, so the body hangs in place through the whole state.
                this.characterMotor.velocity = Vector3.zero;
            }

            // Hides the model 0.108 s in (0.30 × 0.36); invisibilityCount is a counter, so each
            // increment here is matched by one decrement.
            if (!this.hidden && !this.moved && this.fixedAge >= 0.30f * 0.36f && this.model)
            {
                this.hidden = true;
                this.model.invisibilityCount++;
            }

            // Runs once per state, at teleportOutDuration.
            if (!this.moved && this.fixedAge >= GrimmStaticValues.teleportOutDuration)
            {
                this.moved = true;

                if (this.isAuthority)
                {
                    // Only the authority has a picked destination to move to.
                    TeleportHelper.TeleportBody(this.characterBody, this.destination, false);
                }

                if (this.hidden && this.model)
                {
                    this.model.invisibilityCount--;
                    this.hidden = false;
                }

                this.PlayAnimation("FullBody, Override", "TeleIn", "Dash.playbackRate", GrimmStaticValues.teleportInDuration);
                GrimmSounds.Play(GrimmSounds.TeleIn, this.gameObject);
                // Other copies use their current position for the arrival burst.
                this.Burst(this.isAuthority ? this.destination : this.transform.position);
            }

            // Ends at 0.48 s, whatever the out and in durations are.
            if (this.isAuthority && this.fixedAge >= 0.48f)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // Undoes the hide if the state ends before the move.
            if (this.hidden && this.model)
            {
                this.model.invisibilityCount--;
            }

            if (NetworkServer.active)
            {
                this.characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            // If interrupted before the move, the exit animation is cleared instead of left
            // playing.
            if (!this.moved)
            {
                this.PlayAnimation("FullBody, Override", "BufferEmpty");
            }

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only death interrupts a teleport.
            return InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.destination);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.destination = reader.ReadVector3();
        }
    }
}
