/*
 * Plays the change between the two forms and, partway through, adds or removes the nightmare-form
 * buff on the server. The body cannot move sideways and falls slowly for the whole state.
 * GrimmForm reacts to the buff change by swapping meshes, skills and music, so the visible swap
 * follows Swap.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace GrimmMod.Survivors.Grimm.SkillStates
{
    public class TransformState : BaseState
    {
        /// <summary>
        /// Set by GrimmForm when requesting the state, and serialized so other copies play the
        /// matching sound.
        /// </summary>
        public bool toNightmare;

        bool swapped;
        float duration;

        public override void OnEnter()
        {
            base.OnEnter();

            // Fixed length, not scaled by attack speed.
            this.duration = GrimmStaticValues.transformDuration;

            this.PlayAnimation("FullBody, Override", "Transform", "Cast.playbackRate", this.duration);

            GrimmSounds.Play(this.toNightmare ? GrimmSounds.ExplodeBats : GrimmSounds.BatsReform, this.gameObject);

            if (this.characterMotor)
            {
                // Removes downward speed on entry but keeps upward speed.
                this.characterMotor.velocity.y = Mathf.Max(this.characterMotor.velocity.y, 0f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (this.characterMotor)
            {
                // Horizontal speed is cleared every step and falling is capped at 2 units per
                // second.
                this.characterMotor.velocity = new Vector3(0f, Mathf.Max(this.characterMotor.velocity.y, -2f), 0f);
            }

            if (this.characterDirection && this.inputBank)
            {
                this.characterDirection.moveVector = Vector3.zero;
            }

            // Swaps once, at transformSwapFraction of the duration.
            if (!this.swapped && this.fixedAge >= this.duration * GrimmStaticValues.transformSwapFraction)
            {
                this.swapped = true;
                this.Swap();
            }

            if (this.isAuthority && this.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        void Swap()
        {
            GrimmSounds.Play(GrimmSounds.Scream, this.gameObject);

            if (GrimmAssets.transformEffect)
            {
                EffectManager.SpawnEffect(GrimmAssets.transformEffect, new EffectData
                {
                    origin = this.transform.position + (Vector3.up * (1.2f * GrimmConfig.ModelScale)),
                    rotation = Quaternion.LookRotation(Vector3.up),
                    scale = 4f * GrimmConfig.ModelScale
                }, false);
            }

            // Effects play on every copy; only the server changes the buff.
            if (!NetworkServer.active)
            {
                return;
            }

            bool transformed = this.characterBody.HasBuff(GrimmBuffs.nightmareForm);
            // Adds or removes only when the buff disagrees with the target, so a repeated swap
            // changes nothing.
            if (this.toNightmare && !transformed)
            {
                this.characterBody.AddBuff(GrimmBuffs.nightmareForm);
            }
            else if (!this.toNightmare && transformed)
            {
                this.characterBody.RemoveBuff(GrimmBuffs.nightmareForm);
            }
        }

        public override void OnExit()
        {
            // An interrupted transform still swaps on exit.
            if (!this.swapped)
            {
                this.Swap();
            }

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only death interrupts it.
            return InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.toNightmare);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.toNightmare = reader.ReadBoolean();
        }
    }
}
