/*
 * Loads stock game effects and builds the character's projectiles by cloning stock prefabs and
 * retuning their speed and lifetime. Some clones also get homing, a hard lifetime cap, or a pink
 * recolor of the visual and every hit effect. Init loads the effects first and then builds the
 * projectiles, storing every result in public static fields that stay empty when a stock asset
 * can't be loaded. CloneProjectile creates and registers each clone, then Pinken, AddHoming and
 * LimitLifetime edit that registered clone in place, so each later step runs only when the clone
 * exists.
 */
using System.Collections.Generic;
using GrimmMod.Modules;
using GrimmMod.Survivors.Grimm.Components;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace GrimmMod.Survivors.Grimm
{
	public static class GrimmAssets
	{
		public static GameObject clawHitEffect;
		public static GameObject fireExplosionEffect;
		public static GameObject teleportEffect;
		public static GameObject dashEffect;
		public static GameObject transformEffect;
		public static GameObject spikeNearEffect;
		public static GameObject delayBlastPrefab;

		public static GameObject fireballProjectile;
		public static GameObject nightmareBoltProjectile;
		public static GameObject firebatProjectile;
		public static GameObject balloonFireballProjectile;
		public static GameObject pillarProjectile;
		public static GameObject spikeWaveProjectile;

		// "Pink" is really a pink-scarlet; vanilla has no such effects so they
		// are recolored at runtime (hue 0.92).
		public const float PinkHue = 0.92f;

		public static void Init(AssetBundle assetBundle)
		{
			CreateEffects();
			CreateProjectiles();
		}

		private static GameObject LoadAddressable(string key)
		{
			GameObject asset = Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
			// WaitForCompletion blocks until the load finishes, so the result can be used at once;
			// an empty result only logs a warning and is returned as is, so every caller must test
			// it.
			if (!asset) Log.Warning("Grimm: missing vanilla asset " + key);
			return asset;
		}

		private static void CreateEffects()
		{
			clawHitEffect = LoadAddressable("RoR2/Base/Imp/ImpactImpSwipe.prefab");
			fireExplosionEffect = LoadAddressable("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab");
			teleportEffect = LoadAddressable("RoR2/Base/IgniteOnKill/IgniteExplosionVFX.prefab");
			dashEffect = LoadAddressable("RoR2/Base/Huntress/HuntressBlinkEffect.prefab");
			// Falls back to the teleport effect when this load comes back null.
			transformEffect = LoadAddressable("RoR2/Base/Grandparent/IgniteDirectionalExplosionVFX.prefab") ?? teleportEffect;
			spikeNearEffect = LoadAddressable("RoR2/Base/BeetleGuard/BeetleGuardGroundSlam.prefab");
			delayBlastPrefab = LoadAddressable("RoR2/Base/Common/GenericDelayBlast.prefab");
		}

		// ============================================================
		// Projectiles: clones of vanilla projectiles, tinted red-pink,
		// with homing added to some of them.
		// ============================================================
		private static GameObject CloneProjectile(string key, string name, float speed, float lifetime)
		{
			GameObject source = LoadAddressable(key);
			// Returns null for a missing stock prefab, which is why each use in CreateProjectiles
			// is guarded.
			if (!source) return null;

			GameObject clone = source.InstantiateClone(name);
			// Speed or lifetime of zero or less keeps the stock value: the fire pillar passes 0
			// and 5, so it keeps its own speed and only its lifetime becomes 5 s. A prefab without
			// ProjectileSimple keeps both.
			ProjectileSimple simple = clone.GetComponent<ProjectileSimple>();
			if (simple)
			{
				if (speed > 0f) simple.desiredForwardSpeed = speed;
				if (lifetime > 0f) simple.lifetime = lifetime;
			}

			Content.AddProjectilePrefab(clone);
			return clone;
		}

		private static void AddHoming(GameObject projectile, float cone, float range, float turnDegreesPerSecond)
		{
			ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
			// updateAfterFiring keeps ProjectileSimple pushing the projectile along its current
			// facing each frame, so the turning done by the steer component changes the flight
			// path.
			if (simple) simple.updateAfterFiring = true;

			// The target component is the slot the finder writes and the steerer reads; it is
			// added only when absent, so an existing one is reused.
			if (!projectile.GetComponent<ProjectileTargetComponent>()) projectile.AddComponent<ProjectileTargetComponent>();

			ProjectileDirectionalTargetFinder finder = projectile.GetComponent<ProjectileDirectionalTargetFinder>()
				?? projectile.AddComponent<ProjectileDirectionalTargetFinder>();
			finder.lookCone = cone;
			finder.lookRange = range;
			// Searches every 0.1 s, but only while no target is held, within the given cone and
			// range and with line of sight; losing a target lets the search resume.
			finder.targetSearchInterval = 0.1f;
			finder.onlySearchIfNoTarget = true;
			finder.allowTargetLoss = true;
			finder.testLoS = true;
			finder.ignoreAir = false;
			// Infinite altitude tolerance, together with ignoreAir off, lets flying targets
			// qualify at any height.
			finder.flierAltitudeTolerance = float.PositiveInfinity;

			ProjectileSteerTowardTarget steer = projectile.GetComponent<ProjectileSteerTowardTarget>()
				?? projectile.AddComponent<ProjectileSteerTowardTarget>();
			// The turn rate is in degrees per second: the fireball's 180 is a half turn each
			// second.
			steer.rotationSpeed = turnDegreesPerSecond;
			steer.yAxisOnly = false;
		}

		// Makes a projectile vanish after `seconds`: caps every timer, DoT zone
		// and impact explosion that could otherwise extend its life, and
		// backstops them with a self-destruct timer.
		private static void LimitLifetime(GameObject projectile, float seconds)
		{
			foreach (DestroyOnTimer timer in projectile.GetComponentsInChildren<DestroyOnTimer>(true))
			{
				// Caps only ever shorten: with seconds 5, a 10 s timer becomes 5 and a 3 s one
				// stays 3.
				timer.duration = Mathf.Min(timer.duration, seconds);
			}
			foreach (ProjectileDotZone dotZone in projectile.GetComponentsInChildren<ProjectileDotZone>(true))
			{
				// A lifetime of zero or less is replaced by the cap instead of kept, so such a
				// zone also ends at the given seconds.
				dotZone.lifetime = dotZone.lifetime <= 0f ? seconds : Mathf.Min(dotZone.lifetime, seconds);
			}
			foreach (ProjectileImpactExplosion impact in projectile.GetComponentsInChildren<ProjectileImpactExplosion>(true))
			{
				impact.lifetime = impact.lifetime <= 0f ? seconds : Mathf.Min(impact.lifetime, seconds);
			}
			// AddComponent always adds, so running this twice on one prefab gives it two guards.
			GrimmProjectileLifetime guard = projectile.AddComponent<GrimmProjectileLifetime>();
			guard.seconds = seconds;
		}

		// A controller's visual can resolve through a vanilla addressable
		// rather than the serialized reference, so read whichever is live.
		private static GameObject GetGhost(ProjectileController pc)
		{
			// Only a valid runtime key is loaded, synchronously; otherwise the serialized
			// ghostPrefab is returned, which may itself be null.
			if (pc.ghostPrefabAddress != null && pc.ghostPrefabAddress.RuntimeKeyIsValid())
			{
				return Addressables.LoadAssetAsync<GameObject>(pc.ghostPrefabAddress.RuntimeKey).WaitForCompletion();
			}
			return pc.ghostPrefab;
		}

		// Replaces the controller's visual; clearing the addressable keeps a
		// later LoadGhost from resurrecting the vanilla sprite.
		private static void SetGhost(GameObject projectile, GameObject ghost)
		{
			// The projectile must carry a ProjectileController, since pc is used without a check.
			ProjectileController pc = projectile.GetComponent<ProjectileController>();
			pc.ghostPrefabAddress = new AssetReferenceT<GameObject>("");
			pc.ghostPrefab = ghost;
		}

		// ONE pink per entity: clone the visual, recolor it to the single
		// Pink hue, and reuse the SAME color on every sub-effect
		// (impacts / explosions / overlaps) so they all show the same
		// single pink. When impactOverride is given, it replaces every
		// sub-effect in one place.
		private static void Pinken(GameObject projectile, string name, GameObject impactOverride)
		{
			ProjectileController pc = projectile.GetComponent<ProjectileController>();
			GameObject ghost = pc ? GetGhost(pc) : null;
			if (ghost)
			{
				// A ghost that is already one of ours is recolored in place
				// instead of being cloned a second time.
				if (!ghost.name.StartsWith("Grimm"))
				{
					// Cloning leaves the stock ghost, shared with the game's own projectiles, in
					// its original colors. The nightmare bolt's ghost is already
					// GrimmNightmareBoltGhost, so it skips this step and keeps its 0.45 scale.
					ghost = ghost.InstantiateClone(name + "Ghost", false);
				}
				GrimmRecolor.Apply(ghost, PinkHue);
				SetGhost(projectile, ghost);
			}

			// The cache maps each source effect to its pink clone for this call only. A stock
			// effect used in several slots therefore yields one clone and one effect def.
			Dictionary<GameObject, GameObject> pinkEffects = new Dictionary<GameObject, GameObject>();
			GameObject Pink(GameObject fx)
			{
				// With an override, every slot, even one that was null, maps to the override's
				// single pink clone; without one, null slots stay null.
				if (impactOverride) fx = impactOverride;
				if (!fx) return null;
				if (pinkEffects.TryGetValue(fx, out GameObject existing)) return existing;

				// Clones are numbered by cache size, so the first is GrimmFireballImpact0 and the
				// next GrimmFireballImpact1.
				GameObject pink = fx.InstantiateClone(name + "Impact" + pinkEffects.Count, false);
				GrimmRecolor.Apply(pink, PinkHue);
				Content.CreateAndAddEffectDef(pink);
				pinkEffects[fx] = pink;
				return pink;
			}

			// Passing true makes GetComponentsInChildren include inactive children, so disabled
			// sub-objects also get pink effects.
			foreach (ProjectileImpactExplosion imp in projectile.GetComponentsInChildren<ProjectileImpactExplosion>(true))
			{
				imp.impactEffect = Pink(imp.impactEffect);
				imp.explosionEffect = Pink(imp.explosionEffect);
			}
			foreach (ProjectileSingleTargetImpact imp in projectile.GetComponentsInChildren<ProjectileSingleTargetImpact>(true))
			{
				imp.impactEffect = Pink(imp.impactEffect);
			}
			foreach (ProjectileOverlapAttack ov in projectile.GetComponentsInChildren<ProjectileOverlapAttack>(true))
			{
				ov.impactEffect = Pink(ov.impactEffect);
			}
		}

		private static void CreateProjectiles()
		{
			// Red-pink base projectile.
			fireballProjectile = CloneProjectile("RoR2/Base/Lemurian/Fireball.prefab", "GrimmFireball", GrimmStaticValues.fireballSpeed, 1.6f);
			// Heavier bolt with a scaled-down fireball visual.
			nightmareBoltProjectile = CloneProjectile("RoR2/Base/Commando/FMJRamping.prefab", "GrimmNightmareBolt", GrimmStaticValues.nightmareBoltSpeed, 0.9f);
			GameObject nightmareGhost = LoadAddressable("RoR2/Base/LemurianBruiser/MegaFireballGhost.prefab");
			if (nightmareBoltProjectile && nightmareGhost)
			{
				GameObject bolt = nightmareGhost.InstantiateClone("GrimmNightmareBoltGhost", false);
				bolt.transform.localScale = Vector3.one * 0.45f;
				SetGhost(nightmareBoltProjectile, bolt);
			}

			if (fireballProjectile) Pinken(fireballProjectile, "GrimmFireball", null);
			if (fireballProjectile) AddHoming(fireballProjectile, GrimmStaticValues.fireballHomingCone, GrimmStaticValues.fireballHomingRange, GrimmStaticValues.fireballHomingTurn);
			// Runs after the bolt's ghost swap, so the scaled clone is recolored, and the override
			// gives every hit slot one pink copy of the Bruiser impact.
			if (nightmareBoltProjectile) Pinken(nightmareBoltProjectile, "GrimmNightmareBolt", LoadAddressable("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab"));

			// The firebat keeps its stock visuals and hit effects; only its speed of 70 and
			// lifetime of 2 s change.
			firebatProjectile = CloneProjectile("RoR2/Base/Mage/MageFireboltBasic.prefab", "GrimmFirebatProjectile", GrimmStaticValues.firebatSpeed, 2f);
			balloonFireballProjectile = CloneProjectile("RoR2/Base/Lemurian/Fireball.prefab", "GrimmBalloonFireball", GrimmStaticValues.balloonFireballSpeed, 2.5f);
			if (balloonFireballProjectile)
			{
				ProjectileDamage damage = balloonFireballProjectile.GetComponent<ProjectileDamage>();
				// IgniteOnHit replaces the stock fireball's damage type instead of being added to
				// it.
				if (damage) damage.damageType = DamageType.IgniteOnHit;
				Pinken(balloonFireballProjectile, "GrimmBalloonFireball", null);
			}

			// The vanilla firewall BlastAttack can keep igniting (and
			// recreate the projectile) after it's meant to be gone, hence
			// the hard lifetime cap here.
			pillarProjectile = CloneProjectile("RoR2/Base/Brother/BrotherFirePillar.prefab", "GrimmFirePillar", 0f, GrimmStaticValues.pillarLifetime);
			// Matching the 5 s ProjectileSimple lifetime set by CloneProjectile, so every timer on
			// the pillar ends by then.
			if (pillarProjectile) LimitLifetime(pillarProjectile, GrimmStaticValues.pillarLifetime);

			// Ground wave (Beetle Guard Sunder).
			spikeWaveProjectile = CloneProjectile("RoR2/Base/BeetleGuard/Sunder.prefab", "GrimmSpikeWave", 45f, 0.6f);
		}
	}
}
