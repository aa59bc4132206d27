/*
 * Checks what the player sees and hears from Grimm: a HUD icon for the other form with its bind
 * and cooldown, voice lines on spawn, hurt, death and character select, and sounds that fall back
 * to base-game events when the bank is unavailable. Each test drives the `grimm` body from
 * `GrimmTest` through the `World`, `Keys` and `Host` stubs. It reads results back as logged lines
 * from `Host.Lines`.
 */
using System.Linq;
using System.Reflection;
using GrimmMod.Survivors.Grimm;
using RoR2;
using RoR2.UI;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GrimmMod.Tests
{
    public class PresentationTests : GrimmTest
    {
        [Fact]
        public void HudIconShowsTheOtherFormItsBindAndTheCooldown()
        {
            // The HUD is pointed at Grimm's body, and one world step runs before the icon is
            // searched for.
            HUD hud = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/HUDSimple")).GetComponent<HUD>();
            hud.targetBodyObject = grimm.gameObject;
            World.Step();

            // `Single` fails on zero or several matches, so this also checks that exactly one icon
            // was added.
            Transform icon = hud.GetComponentsInChildren<Transform>(true).Single(t => t.name == "GrimmTransformIcon");
            Assert.Equal(new Vector2(240f, 116f), ((RectTransform)icon).anchoredPosition);
            Image image = icon.GetComponentInChildren<Image>(true);
            TextMeshProUGUI[] texts = icon.GetComponentsInChildren<TextMeshProUGUI>(true);
            TextMeshProUGUI label = texts.Single(t => t.name == "SkillKeyText");
            TextMeshProUGUI countdown = texts.Single(t => t.name == "CooldownText");
            // Before any toggle, the icon shows the Nightmare form, the label reads X, and no
            // countdown is visible.
            Assert.Equal(("texNightmareIcon", "X", false), (image.sprite.name, label.text, countdown.gameObject.activeSelf));

            // The cooldown is 3 s only for this test; the finally block puts it back to 0 even
            // when an assertion fails.
            GrimmConfig.transformCooldown.Value = 3f;
            try
            {
                Keys.PressDPad("up");
                World.Run(1.2f);
                // After 1.2 s of the 3 s cooldown, 1.8 s remain, which shows as "2". The label now
                // shows D-UP, the input that was used.
                Assert.Equal(("texGrimmIcon", "D-UP", "2"), (image.sprite.name, label.text, countdown.text));
                Assert.True(countdown.gameObject.activeSelf);
                // While cooling down, the icon is dimmed to a red channel of 0.45.
                Assert.Equal(0.45f, image.color.r);
                // At 3.2 s in total the cooldown is over, so the countdown hides and the tint
                // returns to white.
                World.Run(2f);
                Assert.False(countdown.gameObject.activeSelf);
                Assert.Equal(Color.white.r, image.color.r);
            }
            finally
            {
                GrimmConfig.transformCooldown.Value = 0f;
            }
        }

        [Fact]
        public void VoiceSpeaksOnSpawnHurtAndDeathAndAtCharacterSelect()
        {
            // The appear line was logged once during setup, when the body spawned.
            Assert.Single(Host.Lines("sound Play_Grimm_Appear"));

            void Hurt(float damage, float wait)
            {
                grimm.healthComponent.TakeDamage(new DamageInfo { damage = damage });
                World.Run(wait);
            }
            // The hits are 20 at t=0, 20 at 0.5, then 10 at 2.0. Together they must produce
            // exactly one hurt line.
            Hurt(20f, 0.5f);
            Hurt(20f, 1.5f);
            Hurt(10f, 0.1f);
            Assert.Single(Host.Lines("sound Play_Grimm_Hurt"));
            // A 20 hit 0.1 s after the 10-point hit adds the second hurt line.
            Hurt(20f, 0.1f);
            Assert.Equal(2, Host.Lines("sound Play_Grimm_Hurt").Count);
            Hurt(200f, 0.1f);
            Assert.Single(Host.Lines("sound Play_Grimm_Death"));

            // Instantiating the character-select display plays the talk line on the display object
            // itself.
            UnityEngine.Object.Instantiate(GrimmSurvivor.instance.displayPrefab);
            Assert.Single(Host.Lines("sound Play_Grimm_Talk on GrimmDisplay(Clone)"));
        }

        [Fact]
        public void SoundsPlayFromTheBankOrElseTheVanillaFallbacks()
        {
            Assert.True(GrimmSounds.BankLoaded);
            // Clearing the events makes `Host.Lines` hold only the sounds from this test.
            Events.Clear();
            GrimmSounds.Play(GrimmSounds.Firebat, grimm.gameObject);
            PropertyInfo bankLoaded = typeof(GrimmSounds).GetProperty(nameof(GrimmSounds.BankLoaded));
            // `BankLoaded` is a static property, so reflection sets it with a null target to
            // simulate a missing bank.
            bankLoaded.SetValue(null, false);
            try
            {
                GrimmSounds.Play(GrimmSounds.Firebat, grimm.gameObject);
                // Appear has no fallback: it returns id 0 and logs nothing.
                Assert.Equal(0u, GrimmSounds.Play(GrimmSounds.Appear, grimm.gameObject));
                Host.ToggleForm();
            }
            finally
            {
                bankLoaded.SetValue(null, true);
            }
            // The " on <object>" suffix is cut off. In order, the lines come from the banked
            // Firebat, its fallback, and the two sounds logged by the form toggle.
            Assert.Equal(new[] { "sound Play_Grimm_Firebat", "sound Play_mage_m1_shoot", "sound Play_item_proc_igniteOnKill", "sound Play_lemurianBruiser_m2_shoot" },
                Host.Lines("sound ").Select(l => l.Substring(0, l.IndexOf(" on "))));
        }
    }
}
