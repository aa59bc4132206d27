/*
 * Builds skill slots and skill definitions. A body gets GenericSkill slots that start empty, each
 * with its own registered SkillFamily and bound to the matching SkillLocator field. The Add*Skills
 * helpers then append skill definitions to those families as variants, going through the locator.
 * The slots must therefore exist first. CreateSkillDef copies a SkillDefInfo onto a new SkillDef,
 * or a subclass of it, and registers it.
 */
using System;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace GrimmMod.Modules
{
    public static class Skills
    {
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>())
            {
                // DestroyImmediate makes the removal take effect on the prefab at once, so new
                // slots can be added straight after.
                UnityEngine.Object.DestroyImmediate(skill);
            }
        }

        // An empty slot with a family of its own, set in the body's skill locator.
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, SkillSlot slot)
        {
            GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // For example, a body named GrimmBody and the Primary slot give
            // "GrimmBodyPrimaryFamily".
            family.name = bodyPrefab.name + slot + "Family";
            // The family starts with no variants and grows as AddSkillsToFamily adds to it.
            family.variants = new SkillFamily.Variant[0];
            skill._skillFamily = family;
            Content.AddSkillFamily(family);

            SkillLocator locator = bodyPrefab.GetComponent<SkillLocator>();
            // Any other slot value leaves the locator unchanged. The slot is still added and
            // returned.
            switch (slot)
            {
                case SkillSlot.Primary: locator.primary = skill; break;
                case SkillSlot.Secondary: locator.secondary = skill; break;
                case SkillSlot.Utility: locator.utility = skill; break;
                case SkillSlot.Special: locator.special = skill; break;
            }
            return skill;
        }

        /// <summary>
        /// This throws if the primary slot has not been created on this body.
        /// </summary>
        public static void AddPrimarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);

        public static void AddSecondarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);

        public static void AddUtilitySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);

        public static void AddSpecialSkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);

        static void AddSkillsToFamily(SkillFamily family, SkillDef[] skillDefs)
        {
            foreach (SkillDef skillDef in skillDefs)
            {
                // The array grows by one for each definition, so the variants keep the order they
                // were passed in. The first one added lands at index 0.
                Array.Resize(ref family.variants, family.variants.Length + 1);
                family.variants[family.variants.Length - 1] = new SkillFamily.Variant { skillDef = skillDef };
            }
        }

        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo) => CreateSkillDef<SkillDef>(skillDefInfo);

        /// <summary>
        /// T lets callers build a SkillDef subclass, with its own extra fields, from the same info.
        /// </summary>
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            T skillDef = ScriptableObject.CreateInstance<T>();
            // The object name and skillName are both the given skillName, which is what gets
            // printed for each slot.
            skillDef.name = skillDefInfo.skillName;
            skillDef.skillName = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            skillDef.icon = skillDefInfo.skillIcon;
            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;
            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;
            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            // Registration happens after every field is copied.
            Content.AddSkillDef(skillDef);
            return skillDef;
        }
    }

    // What a skill definition is made from.
    public class SkillDefInfo
    {
        /// <summary>
        /// The defaults give one stock, recharged and consumed one at a time, fully restocked on
        /// assign. The skill counts for combat, cancels sprinting and has Skill interrupt priority.
        /// </summary>
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite skillIcon;

        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Skill;

        public float baseRechargeInterval;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;

        public bool fullRestockOnAssign = true;
        public bool mustKeyPress;
        public bool isCombatSkill = true;
        public bool cancelSprintingOnActivation = true;
        public bool canceledFromSprinting;

        public SkillDefInfo() { }

        // A primary: always ready, interrupted by anything; an agile one is used while sprinting without stopping it.
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon,
            SerializableEntityStateType activationState, string activationStateMachineName, bool agile)
        {
            // This constructor suits a primary skill.
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            // Any priority lets every other state interrupt this skill.
            interruptPriority = InterruptPriority.Any;
            // Zero required and consumed stock lets the skill fire on every press, whatever its
            // stock.
            requiredStock = 0;
            stockToConsume = 0;
            // An agile skill neither stops sprinting when used nor is cancelled by sprinting.
            cancelSprintingOnActivation = !agile;
            canceledFromSprinting = !agile;
        }
    }
}
