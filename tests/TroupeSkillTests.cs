/*
 * Exercises Grimm's four skills through the `Host` stub and the projectile and position lines it
 * logs. The primary fires homing fireballs from alternating hands. The secondary fans out nine
 * firebats, the utility hides Grimm and moves him toward the aim within range, and the special
 * raises pillars under chosen enemies or at the aim point.
 */
using System.Linq;
using GrimmMod.Survivors.Grimm;
using RoR2.Projectile;
using RoR2;
using Stubs;
using UnityEngine;
using Xunit;

namespace GrimmMod.Tests
{
    public class TroupeSkillTests : GrimmTest
    {
        [Fact]
        public void FireballAlternatesHandsAndSometimesIgnites()
        {
            for (int i = 0; i < 100; i++) Host.Use(grimm.skillLocator.primary, 0.5f);

            var shots = Host.Lines("projectile GrimmFireball ");
            Assert.Equal(100, shots.Count);
            // The first shot leaves from x = -0.5 and the next from +0.5, confirming the
            // alternating hands.
            Assert.Equal(new Vector3(-0.5f, 1.5f, 0.3f), Host.Vectors(shots[0])[0]);
            Assert.Equal(new Vector3(0.5f, 1.5f, 0.3f), Host.Vectors(shots[1])[0]);
            // The damage is 1.8 × 12 = 21.6.
            Assert.Equal(1.8f * 12f, Host.Damage(shots[0]), 3);
            // Ignite is random, so out of 100 shots a wide band of 15 to 35 is accepted.
            Assert.InRange(shots.Count(s => s.EndsWith("IgniteOnHit")), 15, 35);

            ProjectileDirectionalTargetFinder finder = GrimmAssets.fireballProjectile.GetComponent<ProjectileDirectionalTargetFinder>();
            // The fireball seeks targets in an 18° cone out to 80 units and turns at 180°/s.
            Assert.Equal((18f, 80f), (finder.lookCone, finder.lookRange));
            Assert.Equal(180f, GrimmAssets.fireballProjectile.GetComponent<ProjectileSteerTowardTarget>().rotationSpeed);
            Assert.True(GrimmAssets.fireballProjectile.GetComponent<ProjectileSimple>().updateAfterFiring);
        }

        [Fact]
        public void FirebatsFanOutFromAlternatingHeights()
        {
            Host.Use(grimm.skillLocator.secondary, 1.2f);

            var bats = Host.Lines("projectile GrimmFirebatProjectile");
            Assert.Equal(9, bats.Count);
            for (int i = 0; i < 9; i++)
            {
                Vector3[] v = Host.Vectors(bats[i]);
                // Even-indexed bats start at a height of 2.2 and odd ones at 1.2.
                Assert.Equal(i % 2 == 0 ? 2.2f : 1.2f, v[0].y, 2);
                // Yaw runs (i-4)×2.5° with ±0.5° tolerance: bat 0 at -10°, bat 4 straight ahead,
                // bat 8 at +10°.
                Assert.InRange(Host.Yaw(v[1]), (i - 4) * 2.5f - 0.5f, (i - 4) * 2.5f + 0.5f);
            }
            Assert.Equal(0, grimm.skillLocator.secondary.stock);
        }

        [Fact]
        public void VanishHidesAndReappearsAtTheAimWithinRange()
        {
            CharacterModel model = grimm.modelLocator.modelTransform.GetComponent<CharacterModel>();
            grimm.inputBank.aimDirection = new Vector3(0f, 0f, 1f);
            Assert.True(grimm.skillLocator.utility.ExecuteIfReady());
            World.Run(0.14f);
            // 0.14 s after the cast, the model is hidden once.
            Assert.Equal(1, model.invisibilityCount);
            grimm.healthComponent.TakeDamage(new DamageInfo { damage = 50f });
            // A 50-point hit while hidden must leave health at 120.
            Assert.Equal(120f, grimm.healthComponent.health);
            World.Run(0.1f);
            Assert.Equal(0, model.invisibilityCount);
            World.Run(0.4f);
            Assert.Equal(0, model.invisibilityCount);
            // Aimed along +z at open space, Grimm reappears 30 units ahead, with one charge still
            // left.
            Assert.Equal(new Vector3(0f, 0f, 30f), grimm.transform.position);
            Assert.Equal(1, grimm.skillLocator.utility.stock);

            // Aimed at the floor: pulled back from where the aim hits, then dropped onto it.
            grimm.inputBank.aimDirection = (new Vector3(0f, 0f, 40f) - grimm.inputBank.aimOrigin).normalized;
            Host.Use(grimm.skillLocator.utility, 0.6f);
            // Aimed at the floor point z=40, Grimm lands on the floor at y=0 and z≈38.52, about
            // 1.48 short of the hit point.
            Assert.Equal(0f, grimm.transform.position.y);
            Assert.Equal(38.52f, grimm.transform.position.z, 2);
            Assert.Equal(0, grimm.skillLocator.utility.stock);
            // With no charges left, the skill refuses to run until 4 s of recharge restore one.
            Assert.False(grimm.skillLocator.utility.ExecuteIfReady());
            World.Run(4f);
            Assert.Equal(1, grimm.skillLocator.utility.stock);
        }

        [Fact]
        public void PillarsRiseUnderTheThreeEnemiesNearestTheAim()
        {
            // Seven enemies are placed on the flat floor around and ahead of Grimm.
            foreach ((float x, float z) in new[] { (0f, 20f), (5f, 25f), (-5f, 30f), (0f, 40f), (0f, -10f), (0f, 50f), (20f, 5f) }) Host.Enemy(x, z);
            Host.Use(grimm.skillLocator.special, 1.4f);

            var pillars = Host.Lines("projectile GrimmFirePillar").Select(l => Host.Vectors(l)[0]).ToArray();
            // Only (0,40), (0,20) and (-5,30) get pillars, in that order. The enemies at (5,25),
            // (0,-10), (0,50) and (20,5) are skipped.
            Assert.Equal(new[] { new Vector3(0f, 0f, 40f), new Vector3(0f, 0f, 20f), new Vector3(-5f, 0f, 30f) }, pillars);
            // Pillar damage is 5 × 12 = 60.
            Assert.Equal(5f * 12f, Host.Damage(Host.Lines("projectile GrimmFirePillar")[0]), 3);
        }

        [Fact]
        public void PillarFallsWhereTheAimDoesWithNoEnemyAround()
        {
            Host.Enemy(0f, -10f);
            Host.Use(grimm.skillLocator.special, 1.4f);

            // The only enemy stands behind Grimm, so the single pillar falls at the aim point
            // (0,0,20).
            Assert.Equal(new Vector3(0f, 0f, 20f), Host.Vectors(Host.Lines("projectile GrimmFirePillar").Single())[0]);
        }
    }
}
