/*
 * Checks what loading the plug-in leaves behind: the content it registers, Grimm's body and
 * display prefabs, the config file, the language tokens and the AI master. These tests read the
 * registry, prefabs and catalogs filled once by Host's static constructor; none of them uses the
 * Grimm spawned by GrimmTest. The config test points GrimmConfig at a scratch file and restores
 * the plug-in's own config in a finally block, so tests that run later see the default values
 * again.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using GrimmMod.Survivors.Grimm;
using GrimmMod.Survivors.Grimm.Components;
using RoR2;
using RoR2.CharacterAI;
using Stubs;
using UnityEngine;
using Xunit;

namespace GrimmMod.Tests
{
    public class LoadTests : GrimmTest
    {
        [Fact]
        public void LoadingRegistersGrimmAsContent()
        {
            GameObject body = GrimmSurvivor.instance.bodyPrefab;
            // Single throws unless exactly one registered survivor uses Grimm's body prefab.
            SurvivorDef survivor = Registry.survivors.Single(s => s.bodyPrefab == body);
            Assert.Equal("ZALRIVO_GRIMM_DESCRIPTION", survivor.descriptionToken);
            Assert.Equal(BodyCatalog.FindBodyIndex("GrimmBody"), body.GetComponent<CharacterBody>().bodyIndex);
            Assert.Equal(120f, body.GetComponent<CharacterBody>().baseMaxHealth);
            Assert.NotNull(body.GetComponent<GrimmForm>());
            Assert.NotNull(body.GetComponent<GrimmVoice>());
            // Sequences are compared in order, so the state machines must sit on the prefab as
            // Body, then Weapon, then Weapon2.
            Assert.Equal(new[] { "Body", "Weapon", "Weapon2" }, body.GetComponents<EntityStateMachine>().Select(m => m.customName));
            // These are the registry's exact totals, so a newly registered skill, entity state or
            // projectile changes the expected numbers.
            Assert.Equal(8, Registry.skillDefs.Count);
            Assert.Equal("GrimmFireball", body.GetComponent<SkillLocator>().primary.skillFamily.variants[0].skillDef.skillName);
            Assert.Equal(9, Registry.entityStates.Count);
            Assert.Equal(6, Registry.projectiles.Count);
            Assert.Contains(GrimmBuffs.nightmareForm, Registry.buffDefs);
            Assert.Contains(GrimmUnlockables.masterySkinUnlockableDef, Registry.unlockables);

            CharacterModel model = GrimmSurvivor.instance.prefabCharacterModel;
            Assert.Equal(17, model.baseRendererInfos.Length);
            // Same compares references, so each renderer's first shared material must be the very
            // object its renderer info holds as its default material.
            Assert.All(model.baseRendererInfos, r => Assert.Same(r.defaultMaterial, r.renderer.sharedMaterials[0]));
            Assert.NotNull(model.itemDisplayRuleSet);
            Assert.Equal("DEFAULT_SKIN", model.GetComponent<ModelSkinController>().skins.Single().nameToken);
            Assert.Contains(model.GetComponents<HitBoxGroup>(), g => g.groupName == GrimmSurvivor.HitboxDash);

            GameObject display = GrimmSurvivor.instance.displayPrefab;
            Assert.NotNull(display.GetComponent<GrimmDisplayVoice>());
            // Passing true includes inactive children; without it the hidden Nightmare parts would
            // be skipped and the check would prove nothing.
            Assert.All(display.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Nightmare")), t => Assert.False(t.gameObject.activeSelf));
        }

        [Fact]
        public void ConfigIsWrittenWithDefaultsAndReadBack()
        {
            string written = File.ReadAllText(GrimmPlugin.instance.Config.ConfigFilePath);
            Assert.Contains("[Nightmare King]", written);
            Assert.Contains("## Extra armor while in Nightmare King form.", written);
            Assert.Contains("Transform key = X", written);
            Assert.Contains("Model scale = 1", written);

            string path = Path.Combine(Path.GetTempPath(), "grimm-config-" + System.Guid.NewGuid().ToString("N") + ".cfg");
            // The scratch file sets a shortcut with a modifier, no pad button, a damage bonus of
            // 0.5 and a scale of 9, and leaves out the armor bonus.
            File.WriteAllText(path, "[Nightmare King]\nTransform key = C + LeftShift\nTransform gamepad button = None\nDamage bonus = 0.5\n[Model]\nModel scale = 9\n");
            try
            {
                // The second argument makes BepInEx save the file as soon as the config is
                // created.
                GrimmConfig.Init(new ConfigFile(path, true));
                Assert.Equal(KeyCode.C, GrimmConfig.transformKey.Value.MainKey);
                Assert.Equal(new[] { KeyCode.LeftShift }, GrimmConfig.transformKey.Value.Modifiers);
                Assert.Equal("C + LeftShift", GrimmConfig.KeyDisplay());
                Assert.Equal(0.5f, GrimmConfig.nightmareDamageBonus.Value);
                // The 9 written to the file comes back as 4.
                Assert.Equal(4f, GrimmConfig.ModelScale);
                // The armor bonus, absent from the file, is written back with its default of 20
                // when the entry is bound.
                Assert.Contains("Armor bonus = 20", File.ReadAllText(path));
            }
            finally
            {
                // Rebinding the plug-in's own config undoes the scratch values for every later
                // test.
                GrimmConfig.Init(GrimmPlugin.instance.Config);
            }
        }

        [Fact]
        public void TokensAreInEnglishAndPortugueseWithTheKey()
        {
            Assert.Equal("Troupe Master", Language.GetString("ZALRIVO_GRIMM_SUBTITLE", "en"));
            Assert.Equal("Mestre da Trupe", Language.GetString("ZALRIVO_GRIMM_SUBTITLE", "pt-BR"));
            // The description shows the configured key and the pad button in brackets, here the
            // defaults X and D-pad Up.
            Assert.Contains("Press [X / D-pad Up] to transform", Language.GetString("ZALRIVO_GRIMM_DESCRIPTION", "en"));
            Assert.Contains("Aperte [X / direcional para cima]", Language.GetString("ZALRIVO_GRIMM_DESCRIPTION", "pt-BR"));
            Assert.Contains("180% damage", Language.GetString("ZALRIVO_GRIMM_PRIMARY_FIREBALL_DESCRIPTION", "en"));
            Assert.Equal("Grimm: Maestria", Language.GetString("ACHIEVEMENT_ZALRIVO_GRIMM_MASTERYACHIEVEMENT_NAME", "pt-BR"));
            Assert.Equal("Grimm: Mastery", Language.GetString(GrimmUnlockables.masterySkinUnlockableDef.nameToken, "en"));
        }

        [Fact]
        public void MasterDrivesGrimmWithItsSkillsInTheirReach()
        {
            GameObject master = Registry.masters.Single(m => m.name == "GrimmMonsterMaster");
            Assert.Same(GrimmSurvivor.instance.bodyPrefab, master.GetComponent<CharacterMaster>().bodyPrefab);
            AISkillDriver[] drivers = master.GetComponents<AISkillDriver>();
            // The drivers are listed in this order: special, utility, secondary and primary, then
            // a last driver that uses no skill.
            Assert.Equal(new[] { SkillSlot.Special, SkillSlot.Utility, SkillSlot.Secondary, SkillSlot.Primary, SkillSlot.None }, drivers.Select(d => d.skillSlot));
            // Only the four skill drivers are checked; each reach is rounded to whole units before
            // the comparison.
            Assert.Equal(new[] { 45f, 30f, 140f, 152f }, drivers.Take(4).Select(d => (float)System.Math.Round(d.maxDistance)));
        }
    }
}
