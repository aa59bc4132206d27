/*
 * Keeps a character's look, skills and music in step with the nightmare-form buff, and turns the
 * local player's transform bind into a transform state. Update reads the buff every frame and
 * calls Apply whenever it differs from the last applied form, so the buff that TransformState adds
 * or removes on the server decides the form on every copy of the body. Apply switches which cached
 * mesh set is active, sets or clears Replacement overrides on the four skill slots, and starts or
 * stops the music. The mesh arrays are filled from the model's child locator at Start, and again
 * whenever the model is rebuilt.
 */
using EntityStates;
using GrimmMod.Survivors.Grimm.SkillStates;
using Rewired;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm.Components
{
    [RequireComponent(typeof(CharacterBody))]
    public class GrimmForm : MonoBehaviour
    {
        /// <summary>
        /// Skill defs that replace each slot while in nightmare form; a null def leaves its slot
        /// untouched.
        /// </summary>
        public static SkillDef nightmarePrimary;
        public static SkillDef nightmareSecondary;
        public static SkillDef nightmareUtility;
        public static SkillDef nightmareSpecial;

        CharacterBody body;
        SkillLocator skills;
        EntityStateMachine bodyMachine;
        /// <summary>
        /// Mesh objects found under the model, one array per form; both stay null until a child
        /// locator is found.
        /// </summary>
        GameObject[] troupe;
        GameObject[] nightmare;
        Transform modelTransform; // the mesh set we last cached
        /// <summary>
        /// applied stays false until the first Apply, so Update forces one even when the buff
        /// matches the default form; overridesSet records whether the skill overrides are on, so
        /// set and unset calls stay paired.
        /// </summary>
        bool applied;
        bool isNightmare;
        bool overridesSet;
        /// <summary>
        /// Playing ID of the nightmare music, passed by reference to GrimmSounds.Stop.
        /// </summary>
        uint musicId;

        /// <summary>
        /// Starts far in the past, so the first transform is never held back by the cooldown.
        /// </summary>
        float lastTransformTime = -999f;

        static readonly string[] TroupeMeshes = { "TroupeCloakRed", "TroupeCloakDark", "TroupeVest", "TroupeHead", "TroupeMask", "TroupeEyes", "TroupeGlow" };
        static readonly string[] NightmareMeshes = { "NightmareCloakRed", "NightmareCloakDark", "NightmareVest", "NightmareHead", "NightmareMask", "NightmareEyes", "NightmareGlow" };

        public bool IsNightmare
        {
            get
            {
                return this.isNightmare;
            }
        }

        public float TransformCooldownRemaining
        {
            get
            {
                // Time left before the next transform may start, never negative; with a 10 s
                // cooldown and the last transform 4 s ago it returns 6.
                return Mathf.Max(0f, GrimmConfig.transformCooldown.Value - (Time.time - this.lastTransformTime));
            }
        }

        void Awake()
        {
            this.body = this.GetComponent<CharacterBody>();
            this.skills = this.GetComponent<SkillLocator>();
            // The transform state runs on the machine named Body, so PollInput can interrupt
            // whatever that machine is doing.
            this.bodyMachine = EntityStateMachine.FindByCustomName(this.gameObject, "Body");
        }

        void Start()
        {
            this.CacheMeshes();
            // Forced, so the meshes and skills match the buff from the first frame.
            this.Apply(this.body.HasBuff(GrimmBuffs.nightmareForm), true);
        }

        // The model gets rebuilt now and then, taking the old meshes with it.
        void CacheMeshes()
        {
            ModelLocator locator = this.body.modelLocator;
            // A missing locator or model leaves modelTransform null, which makes Update retry the
            // cache once a model exists.
            this.modelTransform = locator ? locator.modelTransform : null;
            ChildLocator childLocator = this.modelTransform ? this.modelTransform.GetComponent<ChildLocator>() : null;
            // Without a child locator the old arrays are kept and no mesh can be switched.
            if (!childLocator)
            {
                return;
            }
            this.troupe = Find(childLocator, TroupeMeshes);
            this.nightmare = Find(childLocator, NightmareMeshes);
        }

        /// <summary>
        /// Looks up each name and keeps only the children that exist, so a model lacking some
        /// meshes gives a shorter array rather than nulls.
        /// </summary>
        static GameObject[] Find(ChildLocator childLocator, string[] names)
        {
            System.Collections.Generic.List<GameObject> found = new System.Collections.Generic.List<GameObject>();
            foreach (string name in names)
            {
                Transform child = childLocator.FindChild(name);
                if (child)
                {
                    found.Add(child.gameObject);
                }
            }
            return found.ToArray();
        }

        void Update()
        {
            bool nightmareForm = this.body.HasBuff(GrimmBuffs.nightmareForm);
            // Runs on every copy, including clients that only see the replicated buff.
            if (nightmareForm != this.isNightmare || !this.applied)
            {
                this.Apply(nightmareForm, false);
            }

            // Only the copy that has authority over the body and is driven by a player reads
            // input.
            if (this.body.hasEffectiveAuthority && this.body.isPlayerControlled)
            {
                this.PollInput();
            }

            // Rebuilt after the model was; the old meshes now say nothing.
            if (this.modelTransform == null && this.body.modelLocator && this.body.modelLocator.modelTransform)
            {
                // Unity's null check also matches a destroyed transform, so this runs after the
                // model was rebuilt, and the forced Apply puts the new meshes into the current
                // form.
                this.CacheMeshes();
                this.Apply(this.isNightmare, true);
            }
        }

        // Reads the transform bind: the chosen key, or a pad's D-pad button pressed.
        void PollInput()
        {
            if (!this.TransformPressed())
            {
                return;
            }

            // A cooldown of zero or less turns the wait off.
            float cooldown = GrimmConfig.transformCooldown.Value;
            if (cooldown > 0f && Time.time - this.lastTransformTime < cooldown)
            {
                return;
            }

            if (!this.bodyMachine || !this.body.healthComponent || !this.body.healthComponent.alive)
            {
                return;
            }

            // Pressing again mid-transform does nothing instead of restarting the state.
            if (this.bodyMachine.state is TransformState)
            {
                return;
            }

            // The transform must meet the current state's minimum interrupt priority; a state that
            // asks for more keeps running.
            if (!this.bodyMachine.CanInterruptState(InterruptPriority.PrioritySkill))
            {
                return;
            }

            // The cooldown starts at the request, not when the form actually swaps.
            this.lastTransformTime = Time.time;
            // The target form is the opposite of the current one, so each press toggles.
            this.bodyMachine.SetInterruptState(new TransformState
            {
                toNightmare = !this.isNightmare
            }, InterruptPriority.PrioritySkill);
        }

        // Key always works; the button on any connected pad.
        bool TransformPressed()
        {
            LocalUser user = LocalUserManager.GetFirstLocalUser();
            // Only the first local user's input is read, and only while that user controls this
            // body.
            if (user == null || user.cachedBody != this.body)
            {
                return false;
            }
            if (user.isUIFocused || PauseManager.isPaused)
            {
                return false;
            }

            // The keyboard bind is checked first and wins over the pad.
            if (Modules.Config.GetKeyPressed(GrimmConfig.transformKey.Value))
            {
                return true;
            }

            GamepadTransformButton button = GrimmConfig.transformButton.Value;
            // None turns the pad bind off entirely.
            if (button == GamepadTransformButton.None || user.inputPlayer == null)
            {
                return false;
            }

            // A press on any connected pad that exposes the gamepad template counts.
            foreach (Joystick joystick in user.inputPlayer.controllers.Joysticks)
            {
                IGamepadTemplate pad = joystick.GetTemplate<IGamepadTemplate>();
                if (pad == null)
                {
                    continue;
                }

                IControllerTemplateButton bound;
                switch (button)
                {
                    case GamepadTransformButton.DPadUp:
                        bound = pad.dPad.up;
                        break;

                    case GamepadTransformButton.DPadDown:
                        bound = pad.dPad.down;
                        break;

                    case GamepadTransformButton.DPadLeft:
                        bound = pad.dPad.left;
                        break;

                    // Only DPadRight reaches this case, since None returned above.
                    default:
                        bound = pad.dPad.right;
                        break;
                }

                // justPressed is true only on the first frame of the press, so holding the button
                // does not repeat.
                if (bound != null && bound.justPressed)
                {
                    return true;
                }
            }

            return false;
        }

        // Switches the look, its skills and its music.
        void Apply(bool nightmareForm, bool force)
        {
            // Unforced calls with an unchanged form are skipped; forced ones redo the meshes,
            // while the override and music checks below still keep the same form from reapplying
            // skills or restarting music.
            if (this.applied && !force && nightmareForm == this.isNightmare)
            {
                return;
            }

            // Read before isNightmare changes; before the first Apply it counts as not nightmare,
            // so a body that starts in nightmare form starts the music.
            bool wasNightmare = this.applied && this.isNightmare;
            this.isNightmare = nightmareForm;
            this.applied = true;

            if (this.troupe != null)
            {
                foreach (GameObject part in this.troupe)
                {
                    part.SetActive(!nightmareForm);
                }
            }

            if (this.nightmare != null)
            {
                foreach (GameObject part in this.nightmare)
                {
                    part.SetActive(nightmareForm);
                }
            }

            // Overrides change only when the form differs from what is set, so a forced reapply
            // never calls SetSkillOverride twice in a row.
            if (this.skills && nightmareForm != this.overridesSet)
            {
                this.Override(this.skills.primary, nightmarePrimary, nightmareForm);
                this.Override(this.skills.secondary, nightmareSecondary, nightmareForm);
                this.Override(this.skills.utility, nightmareUtility, nightmareForm);
                this.Override(this.skills.special, nightmareSpecial, nightmareForm);
                this.overridesSet = nightmareForm;
            }

            // The music follows the form: it starts on turning nightmare
            // and stops on turning back.
            if (this.body.hasEffectiveAuthority && this.body.isPlayerControlled)
            {
                // Starting the music also needs the config toggle and a loaded sound bank; leaving
                // nightmare stops it regardless of those.
                if (nightmareForm && !wasNightmare && GrimmConfig.nightmareMusic.Value && GrimmSounds.BankLoaded)
                {
                    this.musicId = GrimmSounds.Play(GrimmSounds.MusicNightmare, this.gameObject);
                }
                else if (!nightmareForm)
                {
                    GrimmSounds.Stop(ref this.musicId);
                }
            }
        }

        /// <summary>
        /// The component itself is the override source, so the unset matches the set made here.
        /// </summary>
        void Override(GenericSkill slot, SkillDef def, bool on)
        {
            if (!slot || !def)
            {
                return;
            }

            if (on)
            {
                slot.SetSkillOverride(this, def, GenericSkill.SkillOverridePriority.Replacement);
            }
            else
            {
                slot.UnsetSkillOverride(this, def, GenericSkill.SkillOverridePriority.Replacement);
            }
        }

        void OnDestroy()
        {
            // Stops any music still playing when the body goes away.
            GrimmSounds.Stop(ref this.musicId);
        }
    }
}
