/*
 * Registers the Nightmare Form buff with its icon and red tint, and hooks stat recalculation so
 * any body carrying the buff gains damage, armor and movement speed from the config.
 */
using GrimmMod.Modules;
using R2API;
using RoR2;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
	public static class GrimmBuffs
	{
		// Nightmare Form buffs
		public static BuffDef nightmareForm;

		public static void Init(AssetBundle assetBundle)
		{
			nightmareForm = Content.CreateAndAddBuff("GrimmNightmareForm",
				assetBundle.LoadAsset<Sprite>("texNightmareBuffIcon"),
				new Color(0.95f, 0.15f, 0.2f),
				false,
				false);

			RecalculateStatsAPI.GetStatCoefficients += OnStats;
		}

		private static void OnStats(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
		{
			// Config values are read on every recalculation, so changes apply at the next one; a
			// damage bonus of 0.3 adds 0.3 to the damage multiplier alongside other additive
			// sources.
			if (!body || !body.HasBuff(nightmareForm)) return;
			args.damageMultAdd += GrimmConfig.nightmareDamageBonus.Value;
			args.armorAdd += GrimmConfig.nightmareArmorBonus.Value;
			args.moveSpeedMultAdd += GrimmConfig.nightmareMoveSpeedBonus.Value;
		}
	}
}
