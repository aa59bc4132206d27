/*
 * Holds fixed tuning numbers for a survivor's skills, grouped by name prefix: fireball, firebats,
 * teleport, pillars, nightmare bolt, balloon, dash, spikes and transform. Every member is a public
 * const, so the compiler copies each value into any code that reads it. Changing a number
 * therefore takes effect only where that code is rebuilt. Counts and stock amounts are int, and
 * every other value is float.
 */
using RoR2;
using UnityEngine;
using BepInEx.Configuration;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
namespace GrimmMod.Survivors.Grimm
{
    public static class GrimmStaticValues
	{
		public const float fireballDamageCoefficient = 1.8f;

		public const float fireballDuration = 0.4f;

		/// <summary>
		/// Multiplied by fireballDuration, this fraction works out to 0.4 × 0.3 = 0.12.
		/// </summary>
		public const float fireballFireFraction = 0.3f;

		public const float fireballSpeed = 95f;

		public const float fireballIgniteChance = 25f;

		public const float fireballHomingCone = 18f;

		public const float fireballHomingRange = 80f;

		public const float fireballHomingTurn = 180f;

		/// <summary>
		/// This is an int because it is a whole count, unlike the float values around it.
		/// </summary>
		public const int firebatCount = 9;

		public const float firebatInterval = 0.08f;

		public const float firebatFanDegrees = 2.5f;

		public const float firebatDamageCoefficient = 1f;

		public const float firebatSpeed = 70f;

		public const float firebatCooldown = 4f;

		public const float teleportRange = 30f;

		public const float teleportOutDuration = 0.18f;

		public const float teleportInDuration = 0.3f;

		public const float teleportCooldown = 4f;

		/// <summary>
		/// Stock counts such as this one and dashStocks are ints, kept apart from the float
		/// cooldowns.
		/// </summary>
		public const int teleportStocks = 2;

		public const int pillarCount = 3;

		public const float pillarDamageCoefficient = 5f;

		public const float pillarSearchRange = 45f;

		public const float pillarInterval = 0.2f;

		public const float pillarCooldown = 10f;

		public const float pillarLifetime = 5f;

		public const float nightmareBoltDamageCoefficient = 1.6f;

		public const float nightmareBoltDuration = 0.22f;

		public const float nightmareBoltSpeed = 130f;

		public const float balloonDuration = 2.6f;

		public const float balloonVolleyInterval = 0.4f;

		public const int balloonFireballsPerVolley = 8;

		public const float balloonFireballDamageCoefficient = 1.6f;

		public const float balloonFireballSpeed = 26f;

		public const float balloonCooldown = 8f;

		public const float dashDuration = 0.28f;

		public const float dashSpeedCoefficient = 6f;

		public const float dashDamageCoefficient = 3f;

		public const float dashCooldown = 3f;

		public const int dashStocks = 2;

		public const float spikeAnticDuration = 0.4f;

		public const float spikeDuration = 0.9f;

		public const int spikeWaves = 5;

		public const float spikeFanAngle = 70f;

		public const float spikeDamageCoefficient = 4f;

		public const float spikeNearDamageCoefficient = 3f;

		public const float spikeNearRadius = 7f;

		public const float spikeCooldown = 10f;

		public const float transformDuration = 1f;

		/// <summary>
		/// Multiplied by transformDuration of 1, this fraction works out to 0.33.
		/// </summary>
		public const float transformSwapFraction = 0.33f;
    }
}
