/*
 * Checks the projectile prefabs that `GrimmAssets` builds. The fireball is a pink copy whose
 * ghost, light, trail and impacts are recoloured, while the stock Lemurian ghost keeps its colour.
 * The nightmare bolt uses a shrunken ghost and one shared impact, and the firebat and balloon
 * fireball have fixed speed, lifetime and damage type. The fire pillar's timers all agree on 5 s,
 * and the spawned pillar is destroyed on that schedule.
 */
using System.Linq;
using GrimmMod.Survivors.Grimm;
using GrimmMod.Survivors.Grimm.Components;
using RoR2;
using RoR2.Projectile;
using Stubs;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace GrimmMod.Tests
{
    public class ProjectileTests : GrimmTest
    {
        /// <summary>
        /// `RGBToHSV` gives a hue in 0..1, so colours compare by hue alone; the callers check it to
        /// 3 decimals.
        /// </summary>
        static float HueOf(Color color)
        {
            Color.RGBToHSV(color, out float hue, out _, out _);
            return hue;
        }

        [Fact]
        public void FireballIsAPinkCloneWithPinkImpactsAndTheStockOneStaysAsItWas()
        {
            ProjectileController controller = GrimmAssets.fireballProjectile.GetComponent<ProjectileController>();
            GameObject ghost = controller.ghostPrefab;
            Assert.Equal("GrimmFireballGhost", ghost.name);
            // The pink ghost is referenced directly, with no addressable key set alongside it.
            Assert.False(controller.ghostPrefabAddress.RuntimeKeyIsValid());
            Assert.Equal(95f, GrimmAssets.fireballProjectile.GetComponent<ProjectileSimple>().desiredForwardSpeed);

            Material pink = ghost.GetComponent<Renderer>().sharedMaterials[0];
            Assert.Equal(GrimmAssets.PinkHue, HueOf(pink.GetColor("_TintColor")), 3);
            Texture2D ramp = (Texture2D)pink.GetTexture("_RemapTex");
            // Every pixel of the remap ramp must carry the pink hue. Pixel 1 must also have an
            // alpha of 0.5.
            Assert.All(ramp.GetPixels(), p => Assert.Equal(GrimmAssets.PinkHue, HueOf(p), 3));
            Assert.Equal(0.5f, ramp.GetPixels()[1].a);
            Assert.Equal(GrimmAssets.PinkHue, HueOf(ghost.GetComponent<ParticleSystem>().main.startColor.color), 3);
            Assert.Equal(GrimmAssets.PinkHue, HueOf(ghost.GetComponent<Light>().color), 3);
            Assert.Equal(GrimmAssets.PinkHue, HueOf(ghost.GetComponent<TrailRenderer>().colorGradient.colorKeys[0].color), 3);

            // The stock ghost loaded from its address must not be pink, which shows the recolour
            // was applied to a copy and not to the shared asset.
            GameObject stock = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lemurian/FireballGhost.prefab").WaitForCompletion();
            Assert.NotEqual(GrimmAssets.PinkHue, HueOf(stock.GetComponent<Renderer>().sharedMaterials[0].GetColor("_TintColor")), 3);

            ProjectileImpactExplosion impact = GrimmAssets.fireballProjectile.GetComponent<ProjectileImpactExplosion>();
            Assert.Equal("GrimmFireballImpact0", impact.impactEffect.name);
            // One effect object serves as both the impact and the explosion, and it is listed in
            // `Registry.effects`.
            Assert.Same(impact.impactEffect, impact.explosionEffect);
            Assert.Contains(impact.impactEffect, Registry.effects);
        }

        [Fact]
        public void NightmareBoltWearsTheSmallGhostAndOnePinkImpactEverywhere()
        {
            GameObject bolt = GrimmAssets.nightmareBoltProjectile;
            GameObject ghost = bolt.GetComponent<ProjectileController>().ghostPrefab;
            // The bolt's ghost is scaled down to 0.45.
            Assert.Equal(("GrimmNightmareBoltGhost", 0.45f), (ghost.name, ghost.transform.localScale.x));
            Assert.Equal(GrimmAssets.PinkHue, HueOf(ghost.GetComponent<Light>().color), 3);
            GameObject impact = bolt.GetComponent<ProjectileOverlapAttack>().impactEffect;
            Assert.Equal("GrimmNightmareBoltImpact0", impact.name);
            // The overlap-attack and single-target components share the same impact object.
            Assert.Same(impact, bolt.GetComponent<ProjectileSingleTargetImpact>().impactEffect);

            GameObject bat = GrimmAssets.firebatProjectile;
            Assert.Equal("MageFireboltGhost", bat.GetComponent<ProjectileController>().ghostPrefab.name);
            // At 70 units/s for 2 s, a firebat travels at most 140 units.
            Assert.Equal((70f, 2f), (bat.GetComponent<ProjectileSimple>().desiredForwardSpeed, bat.GetComponent<ProjectileSimple>().lifetime));
            Assert.Equal(DamageType.IgniteOnHit, GrimmAssets.balloonFireballProjectile.GetComponent<ProjectileDamage>().damageType.damageType);
        }

        [Fact]
        public void FirePillarIsCappedAtFiveSecondsAndDestroyedOnTheServer()
        {
            // Five separate 5 s limits are checked, one on each component that could otherwise
            // keep the pillar alive longer.
            GameObject pillar = GrimmAssets.pillarProjectile;
            Assert.Equal(5f, pillar.GetComponent<ProjectileSimple>().lifetime);
            Assert.Equal(5f, pillar.GetComponent<DestroyOnTimer>().duration);
            Assert.Equal(5f, pillar.GetComponentInChildren<ProjectileDotZone>(true).lifetime);
            Assert.Equal(5f, pillar.GetComponentInChildren<ProjectileImpactExplosion>(true).lifetime);
            Assert.Equal(5f, pillar.GetComponent<GrimmProjectileLifetime>().seconds);

            Host.Use(grimm.skillLocator.special, 0.5f);
            Assert.Single(Host.Lines("projectile GrimmFirePillar"));
            // Counted from when `Host.Use` returns, the pillar survives 4.9 s and is gone by 5.1
            // s. The logged name shows the spawned clone was destroyed, not the prefab.
            World.Run(4.9f);
            Assert.Empty(Host.Lines("destroyed"));
            World.Run(0.2f);
            Assert.Equal("destroyed GrimmFirePillar(Clone)", Host.Lines("destroyed").Single());
        }
    }
}
