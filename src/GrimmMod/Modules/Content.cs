/*
 * Hands the mod's bodies, masters, survivors, projectiles, effects, entity states, skill
 * definitions, skill families, buffs and unlockables to R2API's ContentAddition. The buff and
 * unlockable helpers also create the ScriptableObject, fill it and return it, so the caller holds
 * the same instance that was registered.
 */
using System;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace GrimmMod.Modules
{
    // Registers the mod's content with the game.
    public static class Content
    {
        public static void AddCharacterBodyPrefab(GameObject bodyPrefab) => ContentAddition.AddBody(bodyPrefab);

        public static void AddMasterPrefab(GameObject masterPrefab) => ContentAddition.AddMaster(masterPrefab);

        public static void AddSurvivorDef(SurvivorDef survivorDef) => ContentAddition.AddSurvivorDef(survivorDef);

        public static void AddProjectilePrefab(GameObject projectilePrefab) => ContentAddition.AddProjectile(projectilePrefab);

        public static void CreateAndAddEffectDef(GameObject effectPrefab) => ContentAddition.AddEffect(effectPrefab);

        /// <summary>
        /// The out value from AddEntityState is discarded.
        /// </summary>
        public static void AddEntityState(Type entityState) => ContentAddition.AddEntityState(entityState, out _);

        public static void AddSkillDef(SkillDef skillDef) => ContentAddition.AddSkillDef(skillDef);

        public static void AddSkillFamily(SkillFamily skillFamily) => ContentAddition.AddSkillFamily(skillFamily);

        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            // The buff's object name is the name it is listed under.
            buffDef.name = buffName;
            buffDef.iconSprite = buffIcon;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            ContentAddition.AddBuffDef(buffDef);
            return buffDef;
        }

        public static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            // The unlockable is identified by its cachedName, which is the given identifier.
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;
            ContentAddition.AddUnlockableDef(unlockableDef);
            return unlockableDef;
        }
    }
}
