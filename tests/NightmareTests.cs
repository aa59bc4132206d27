/*
 * Exercises the Nightmare King form: the key and pad toggle, the cooldown, the stat bonuses and
 * the four nightmare skills. Every test starts with a freshly spawned Grimm and toggles through
 * Host.ToggleForm, which presses X and then runs 1.2 seconds for the transformation. Results are
 * read from the body's stats, its skill locator, the model's child objects and lines in the event
 * log. Tests that change a config value put the default back in a finally block, because later
 * tests share that config.
 */
using System.Linq;
using BepInEx.Configuration;
using GrimmMod.Survivors.Grimm;
using GrimmMod.Survivors.Grimm.Components;
using RoR2;
using Stubs;
using UnityEngine;
using Xunit;

namespace GrimmMod.Tests
{
    public class NightmareTests : GrimmTest
    {
        bool Nightmare => grimm.GetComponent<GrimmForm>().IsNightmare;

        /// <summary>
        /// Finds the named part through the model's ChildLocator and reports whether that object
        /// itself is active.
        /// </summary>
        bool Shown(string child) => grimm.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild(child).gameObject.activeSelf;

        [Fact]
        public void TransformKeySwitchesFormSkillsMeshesAndMusic()
        {
            Host.ToggleForm();
            Assert.Contains("animation FullBody, Override: Transform", Events.Lines);
            Assert.True(grimm.HasBuff(GrimmBuffs.nightmareForm));
            Assert.True(Nightmare);
            Assert.Equal("GrimmNightmareBolt", grimm.skillLocator.primary.skillDef.skillName);
            Assert.Equal("GrimmGroundSpikes", grimm.skillLocator.special.skillDef.skillName);
            Assert.True(Shown("NightmareHead") && !Shown("TroupeHead"));
            // Single also proves the music started exactly once; the playing id after the last '#'
            // is kept to match the stop below.
            string music = Host.Lines("sound Play_Grimm_MusicNightmare").Single();

            Host.ToggleForm();
            Assert.False(Nightmare);
            Assert.Equal("GrimmFireball", grimm.skillLocator.primary.skillDef.skillName);
            Assert.True(Shown("TroupeHead") && !Shown("NightmareHead"));
            // The stop line carries the same "#id" the start line ended with, so this checks that
            // the form's own music is stopped.
            Assert.Contains("sound " + music.Substring(music.LastIndexOf('#')) + " stopped", Events.Lines);
        }

        [Fact]
        public void TransformNeedsItsModifiersOrThePadsBoundButton()
        {
            // With LeftShift required, the bare X pressed by ToggleForm must leave Grimm in his
            // normal form.
            GrimmConfig.transformKey.Value = new KeyboardShortcut(KeyCode.X, KeyCode.LeftShift);
            try
            {
                Host.ToggleForm();
                Assert.False(Nightmare);
                Keys.Press(KeyCode.X, KeyCode.LeftShift);
                World.Run(1.2f);
                Assert.True(Nightmare);

                // D-pad down is not bound and changes nothing; D-pad up, the pad's default button,
                // toggles back.
                Keys.PressDPad("down");
                World.Run(1.2f);
                Assert.True(Nightmare);
                Keys.PressDPad("up");
                World.Run(1.2f);
                Assert.False(Nightmare);
            }
            finally
            {
                GrimmConfig.transformKey.Value = new KeyboardShortcut(KeyCode.X);
            }
        }

        [Fact]
        public void TransformCooldownHoldsTheNextOne()
        {
            // Trace: the first press at 0 s goes through, the second at 1.2 s is inside the 5 s
            // cooldown and is held, and the third comes at 5.4 s, after the cooldown.
            GrimmConfig.transformCooldown.Value = 5f;
            try
            {
                Host.ToggleForm();
                Host.ToggleForm();
                Assert.True(Nightmare);
                World.Run(3f);
                Host.ToggleForm();
                Assert.False(Nightmare);
            }
            finally
            {
                GrimmConfig.transformCooldown.Value = 0f;
            }
        }

        [Fact]
        public void NightmareFormRaisesDamageArmorAndSpeed()
        {
            Host.ToggleForm();
            // Base damage 12 × 1.15 gives 13.8, armor 10 + 20 gives 30 and speed 7.5 × 1.1 gives
            // 8.25, each compared to three decimals.
            Assert.Equal(12f * 1.15f, grimm.damage, 3);
            Assert.Equal(30f, grimm.armor, 3);
            Assert.Equal(7.5f * 1.1f, grimm.moveSpeed, 3);

            Host.ToggleForm();
            // Leaving the form restores all three base values exactly.
            Assert.Equal((12f, 10f, 7.5f), (grimm.damage, grimm.armor, grimm.moveSpeed));
        }

        [Fact]
        public void NightmareFlamesAreFastAndAlwaysIgnite()
        {
            Host.ToggleForm();
            // Each use must succeed, so the primary has to be ready again within 0.3 s.
            for (int i = 0; i < 10; i++) Host.Use(grimm.skillLocator.primary, 0.3f);

            var bolts = Host.Lines("projectile GrimmNightmareBolt");
            Assert.Equal(10, bolts.Count);
            Assert.All(bolts, b => Assert.EndsWith("IgniteOnHit", b));
            // The expected 22.08 is 1.6 times the nightmare damage of 13.8.
            Assert.Equal(1.6f * 13.8f, Host.Damage(bolts[0]), 3);
            Assert.Equal(130f, GrimmAssets.nightmareBoltProjectile.GetComponent<RoR2.Projectile.ProjectileSimple>().desiredForwardSpeed);
        }

        [Fact]
        public void BalloonLiftsAndFiresTiltedRingsWithArmorUntilItDeflates()
        {
            Host.ToggleForm();
            Host.Use(grimm.skillLocator.secondary, 0.5f);
            Assert.True(grimm.transform.position.y > 1f);
            // The 30 armor of the form plus 100 while the balloon is up.
            Assert.Equal(130f, grimm.armor, 3);

            World.Run(2.2f);
            Assert.Single(Host.Lines("sound Play_Grimm_Deflate"));
            // The second vector in each line is taken as the shot's direction.
            var shots = Host.Lines("projectile GrimmBalloonFireball").Select(l => Host.Vectors(l)[1]).ToArray();
            Assert.Equal(48, shots.Length);
            // Indices 0, 8, 16 and 24 pick the first shot of each group of eight; the tilt cycles
            // through three heights and then repeats.
            Assert.Equal(new[] { -0.14f, 0.07f, 0.28f, -0.14f }, new[] { 0, 8, 16, 24 }.Select(i => shots[i].y));
            // The first shot of the second group points 22.5 degrees round from forward.
            Assert.Equal(22.5f, Host.Yaw(shots[8]), 0);

            World.Run(0.5f);
            // Once the balloon has deflated, the armor falls back to the form's 30.
            Assert.Equal(30f, grimm.armor, 3);
        }

        [Fact]
        public void DashGoesAlongTheMoveOrTheFlatAimOnTheGroundAndTheAimInTheAir()
        {
            Host.ToggleForm();
            // A move to the right makes the dash run along +x with z unchanged.
            grimm.inputBank.moveVector = Vector3.right;
            Host.Use(grimm.skillLocator.utility, 0.5f);
            Assert.True(grimm.transform.position.x > 10f);
            Assert.Equal(0f, grimm.transform.position.z, 3);
            string hit = Host.Lines("overlap attack through DashGroup").First();
            Assert.EndsWith("IgniteOnHit", hit);
            // 3 × 13.8 gives 41.4.
            Assert.Equal(3f * 13.8f, Host.Damage(hit), 3);

            grimm.inputBank.moveVector = Vector3.zero;
            // With no move input, the aim's downward part is dropped on the ground, so the dash
            // runs forward along +z.
            grimm.inputBank.aimDirection = new Vector3(0f, -0.6f, 0.8f);
            Host.Use(grimm.skillLocator.utility, 0.5f);
            Assert.True(grimm.transform.position.z > 10f);

            // The wait lets the dash come off cooldown; the step registers the new height before
            // the air dash.
            World.Run(3f);
            grimm.transform.position = new Vector3(0f, 30f, 0f);
            World.Step();
            Host.Use(grimm.skillLocator.utility, 0.2f);
            Assert.Single(Host.Lines("sound Play_Grimm_AirDash"));
            // In the air the dash follows the downward aim, so after 0.2 s Grimm has dropped from
            // 30 to between 24 and 25.
            Assert.InRange(grimm.transform.position.y, 24f, 25f);
        }

        [Fact]
        public void GroundSpikesBlastTheFeetThenFanFiveWaves()
        {
            Host.ToggleForm();
            Host.Use(grimm.skillLocator.special, 1.4f);

            // The trailing space after radius 7 keeps a radius such as 70 from matching.
            string blast = Host.Lines("blast at (0.00, 0.00, 0.00) radius 7 ").Single();
            Assert.Equal(3f * 13.8f, Host.Damage(blast), 3);
            var waves = Host.Lines("projectile GrimmSpikeWave").Select(l => Host.Yaw(Host.Vectors(l)[1])).ToArray();
            // Yaws are rounded to the nearest half degree: five waves 17.5 degrees apart, from -35
            // to 35.
            Assert.Equal(new[] { -35f, -17.5f, 0f, 17.5f, 35f }, waves.Select(w => (float)System.Math.Round(w * 2f) / 2f));
        }
    }
}
