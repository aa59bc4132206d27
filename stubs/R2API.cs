// Stand-in for R2API: prefab clones, tokens per language, sound banks, stat hooks and the content registries.
using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using Stubs;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        // A copy that is a prefab: it stays out of the scene and gets no messages.
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork = true)
        {
            // registerNetwork is ignored here, so the clone never gets the network registration
            // that R2API gives it when the flag is true.
            GameObject clone = Scene.Clone(g, null, false);
            clone.name = nameToSet;
            clone.isPrefab = true;
            return clone;
        }
    }

    public static class LanguageAPI
    {
        static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        public static void Add(string key, string value) => Add(key, value, "en");

        public static void Add(string key, string value, string language)
        {
            if (!languages.TryGetValue(language, out Dictionary<string, string> tokens)) languages[language] = tokens = new Dictionary<string, string>();
            tokens[key] = value;
        }

        internal static string Lookup(string key, string language) =>
            languages.TryGetValue(language, out Dictionary<string, string> tokens) && tokens.TryGetValue(key, out string value) ? value : null;
    }

    public static class SoundAPI
    {
        public static class SoundBanks
        {
            internal static readonly List<byte[]> banks = new List<byte[]>();

            public static void Add(byte[] bank)
            {
                // The bank is only stored and logged here, never loaded into the sound engine as
                // it is in R2API.
                banks.Add(bank);
                Events.Log("sound bank registered (" + bank.Length + " bytes)");
            }
        }
    }

    public static class RecalculateStatsAPI
    {
        public class StatHookEventArgs
        {
            public float damageMultAdd;
            public float armorAdd;
            public float moveSpeedMultAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        internal static void Raise(CharacterBody body, StatHookEventArgs args) => GetStatCoefficients?.Invoke(body, args);
    }

    // Keeps what the mod adds in the registries that the game's catalogs read.
    public static class ContentAddition
    {
        public static void AddBody(GameObject bodyPrefab)
        {
            // The index is set at once from the registry count, so the first body added gets 0; in
            // the game, body indices are assigned when the body catalog is built.
            bodyPrefab.GetComponent<CharacterBody>().bodyIndex = (BodyIndex)Registry.bodies.Count;
            Registry.bodies.Add(bodyPrefab);
        }

        public static void AddMaster(GameObject masterPrefab) => Registry.masters.Add(masterPrefab);

        public static void AddSurvivorDef(SurvivorDef survivorDef) => Registry.survivors.Add(survivorDef);

        public static void AddProjectile(GameObject projectilePrefab) => Registry.projectiles.Add(projectilePrefab);

        public static void AddEffect(GameObject effectPrefab) => Registry.effects.Add(effectPrefab);

        public static void AddSkillDef(SkillDef skillDef) => Registry.skillDefs.Add(skillDef);

        public static void AddSkillFamily(SkillFamily skillFamily) => Registry.skillFamilies.Add(skillFamily);

        public static void AddBuffDef(BuffDef buffDef) => Registry.buffDefs.Add(buffDef);

        public static void AddUnlockableDef(UnlockableDef unlockableDef) => Registry.unlockables.Add(unlockableDef);

        public static bool AddEntityState(Type entityState, out bool wasAdded)
        {
            wasAdded = !Registry.entityStates.Contains(entityState);
            if (wasAdded) Registry.entityStates.Add(entityState);
            return wasAdded;
        }
    }
}
