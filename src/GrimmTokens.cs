/*
 * Registers every display string for Grimm, each token in English and Brazilian Portuguese through
 * the Add helper. Init only calls AddGrimmTokens, which names tokens as GRIMM_PREFIX plus a suffix
 * and fills descriptions with numbers from GrimmStaticValues and the transform key text from
 * GrimmConfig. Those values are baked into the strings when AddGrimmTokens runs, so
 * GrimmConfig.Init must come first, and later changes to bindings or values do not show until the
 * tokens are built again.
 */
using GrimmMod.Modules;
using System;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
    public static class GrimmTokens
    {
        public static void Init()
        {
            AddGrimmTokens();
        }

        // Adds a token in English via Language.Add and in Portuguese via LanguageAPI.
        private static void Add(string token, string english, string portuguese)
        {
            // Both calls use the same token key, so every token added here must be given text in
            // both languages.
            Language.Add(token, english);
            R2API.LanguageAPI.Add(token, portuguese, "pt-BR");
        }

        // Percent of `coefficient`, for token text such as "Hurl a fireball for {0} damage".
        private static string Pct(float coefficient)
        {
            // The float is widened to double and Math.Round rounds halves to even, so 2.5 gives
            // "250%" but 0.125 gives 12.5, which rounds to "12%".
            return String.Format("{0}%", Math.Round(100f * coefficient));
        }

        public static void AddGrimmTokens()
        {
            string prefix = GrimmSurvivor.GRIMM_PREFIX;
            // Environment.NewLine depends on the platform, so the blank lines in the description
            // are "\r\n" on Windows and "\n" elsewhere.
            string newLine = Environment.NewLine;
            string key = GrimmConfig.KeyDisplay(); // e.g. "X / D-pad Up" - mentioned in the description
            // Portuguese key text built from the same bindings, used only in the pt-BR strings.
            string keyPt = GrimmConfig.KeyDisplayPt();

            Add(prefix + "NAME", "Grimm", "Grimm");
            Add(prefix + "SUBTITLE", "Troupe Master", "Mestre da Trupe");

            // Each language gets one string built by concatenation, with the key text interpolated
            // into its first bullet.
            Add(prefix + "DESCRIPTION", "Grimm, master of the Grimm Troupe, fights with fire and cape - and can become the Nightmare King at will.<color=#E8C8C8>" + newLine + newLine +
                $"< ! > Press [{key}] to transform. Each form has its own four skills." + newLine + newLine +
                "< ! > The Troupe Master controls space: firebats, teleports and pillars of fire." + newLine + newLine +
                "< ! > The Nightmare King is relentless: piercing flames, a balloon of fireballs and ground spikes." + newLine + newLine,
                "Grimm, mestre da Trupe Grimm, luta com fogo e capa - e pode se tornar o Rei do Pesadelo quando quiser.<color=#E8C8C8>" + newLine + newLine +
                $"< ! > Aperte [{keyPt}] para se transformar. Cada forma tem suas próprias quatro habilidades." + newLine + newLine +
                "< ! > O Mestre da Trupe controla o espaço: morcegos de fogo, teleportes e pilares de fogo." + newLine + newLine +
                "< ! > O Rei do Pesadelo é implacável: chamas que atravessam, um balão de bolas de fogo e espinhos do chão." + newLine + newLine);

            Add(prefix + "LORE", "Upon the stage, the Troupe performs. Within the flame, the ritual continues.", "No palco, a Trupe se apresenta. Na chama, o ritual continua.");
            Add(prefix + "OUTRO_FLAVOR", "..and so he left, the Nightmare's Heart beating on.", "..e assim partiu, com o Coração do Pesadelo ainda batendo.");
            Add(prefix + "OUTRO_FAILURE", "..and so the flame went out, waiting for the next ritual.", "..e assim a chama se apagou, à espera do próximo ritual.");
            Add(prefix + "MASTERY_SKIN_NAME", "Alternate", "Alternativa");
            Add(prefix + "PASSIVE_NAME", "Nightmare King", "Rei do Pesadelo");
            // Names the key in both languages from the text captured above; it mentions the
            // bonuses without their sizes, so changing the damage, armor or move-speed settings
            // needs no change here.
            Add(prefix + "PASSIVE_DESCRIPTION", $"Press <style=cIsUtility>[{key}]</style> to transform into the <style=cIsDamage>Nightmare King</style> and back. Each form has its own four skills. The Nightmare King also gains damage, armor and speed.", $"Aperte <style=cIsUtility>[{keyPt}]</style> para se transformar no <style=cIsDamage>Rei do Pesadelo</style> e voltar. Cada forma tem suas próprias quatro habilidades. O Rei do Pesadelo também ganha dano, armadura e velocidade.");

            // Grimm, Troupe Master (primaries/secondaries/utilities/special)
            Add(prefix + "PRIMARY_FIREBALL_NAME", "Showman's Flame", "Chama do Showman");
            // Coefficients go through Pct, but the ignite chance is printed as it is and followed
            // by a percent sign, so fireballIgniteChance holds a percent, not a fraction.
            Add(prefix + "PRIMARY_FIREBALL_DESCRIPTION", $"Throw a fireball from alternating hands for <style=cIsDamage>{Pct(GrimmStaticValues.fireballDamageCoefficient)} damage</style>, with a <style=cIsDamage>{GrimmStaticValues.fireballIgniteChance}%</style> chance to <style=cIsDamage>ignite</style>. It <style=cIsUtility>curves toward</style> enemies near your aim.", $"Arremessa uma bola de fogo, alternando as mãos, causando <style=cIsDamage>{Pct(GrimmStaticValues.fireballDamageCoefficient)} de dano</style>, com <style=cIsDamage>{GrimmStaticValues.fireballIgniteChance}%</style> de chance de <style=cIsDamage>incendiar</style>. Ela <style=cIsUtility>faz curva</style> até inimigos perto da mira.");

            Add(prefix + "SECONDARY_FIREBATS_NAME", "Firebats", "Morcegos de Fogo");
            // firebatCount is printed as it is, so 5 would read "release 5 firebats", while the
            // per-bat damage goes through Pct.
            Add(prefix + "SECONDARY_FIREBATS_DESCRIPTION", $"<style=cIsDamage>Ignite</style>. Open your cape and release <style=cIsDamage>{GrimmStaticValues.firebatCount}</style> firebats for <style=cIsDamage>{Pct(GrimmStaticValues.firebatDamageCoefficient)} damage</style> each.", $"<style=cIsDamage>Incendeia</style>. Abre a capa e solta <style=cIsDamage>{GrimmStaticValues.firebatCount}</style> morcegos de fogo, cada um causando <style=cIsDamage>{Pct(GrimmStaticValues.firebatDamageCoefficient)} de dano</style>.");

            Add(prefix + "UTILITY_TELEPORT_NAME", "Vanish", "Desaparecer");
            // Range and charge count are printed unformatted, the range with a bare "m" suffix, so
            // the text tracks GrimmStaticValues directly.
            Add(prefix + "UTILITY_TELEPORT_DESCRIPTION", $"Vanish in a burst of flame and reappear where you aim, up to <style=cIsUtility>{GrimmStaticValues.teleportRange}m</style> away. <style=cIsUtility>Invulnerable</style> while gone. Holds {GrimmStaticValues.teleportStocks} charges.", $"Some numa explosão de chamas e reaparece onde você mira, até <style=cIsUtility>{GrimmStaticValues.teleportRange}m</style>. <style=cIsUtility>Invulnerável</style> enquanto some. Guarda {GrimmStaticValues.teleportStocks} cargas.");

            Add(prefix + "SPECIAL_PILLARS_NAME", "Pillars of Flame", "Pilares de Fogo");
            Add(prefix + "SPECIAL_PILLARS_DESCRIPTION", $"Raise your hands: pillars of fire erupt under up to <style=cIsDamage>{GrimmStaticValues.pillarCount}</style> enemies where you aim, dealing <style=cIsDamage>{Pct(GrimmStaticValues.pillarDamageCoefficient)} damage</style>.", $"Ergue as mãos: pilares de fogo surgem sob até <style=cIsDamage>{GrimmStaticValues.pillarCount}</style> inimigos para onde você mira, causando <style=cIsDamage>{Pct(GrimmStaticValues.pillarDamageCoefficient)} de dano</style>.");

            // Nightmare King (primaries/secondaries/utilities/special)
            Add(prefix + "NIGHTMARE_PRIMARY_NAME", "Nightmare Flames", "Chamas do Pesadelo");
            Add(prefix + "NIGHTMARE_PRIMARY_DESCRIPTION", $"<style=cIsDamage>Ignite</style>. Rapidly hurl red fireballs that <style=cIsDamage>pierce</style> enemies for <style=cIsDamage>{Pct(GrimmStaticValues.nightmareBoltDamageCoefficient)} damage</style>.", $"<style=cIsDamage>Incendeia</style>. Arremessa rapidamente bolas de fogo vermelhas que <style=cIsDamage>atravessam</style> inimigos, causando <style=cIsDamage>{Pct(GrimmStaticValues.nightmareBoltDamageCoefficient)} de dano</style>.");

            Add(prefix + "NIGHTMARE_SECONDARY_NAME", "Nightmare Balloon", "Balão do Pesadelo");
            // The count per volley and the damage per fireball come from separate statics, so the
            // text gives the per-fireball figure: 8 fireballs at 0.5 would read "8 fireballs for
            // 50% damage each".
            Add(prefix + "NIGHTMARE_SECONDARY_DESCRIPTION", $"<style=cIsDamage>Ignite</style>. Inflate and float, spitting rings of <style=cIsDamage>{GrimmStaticValues.balloonFireballsPerVolley}</style> fireballs for <style=cIsDamage>{Pct(GrimmStaticValues.balloonFireballDamageCoefficient)} damage</style> each. Gain <style=cIsUtility>armor</style> while inflated.", $"<style=cIsDamage>Incendeia</style>. Infla e flutua, cuspindo anéis de <style=cIsDamage>{GrimmStaticValues.balloonFireballsPerVolley}</style> bolas de fogo de <style=cIsDamage>{Pct(GrimmStaticValues.balloonFireballDamageCoefficient)} de dano</style> cada. Ganha <style=cIsUtility>armadura</style> enquanto inflado.");

            Add(prefix + "NIGHTMARE_UTILITY_NAME", "Nightmare Dash", "Investida do Pesadelo");
            Add(prefix + "NIGHTMARE_UTILITY_DESCRIPTION", $"<style=cIsDamage>Ignite</style>. Dash through enemies for <style=cIsDamage>{Pct(GrimmStaticValues.dashDamageCoefficient)} damage</style>. On the ground you dash along the floor; in the air, where you aim. Holds {GrimmStaticValues.dashStocks} charges.", $"<style=cIsDamage>Incendeia</style>. Avança atravessando inimigos com <style=cIsDamage>{Pct(GrimmStaticValues.dashDamageCoefficient)} de dano</style>. No chão avança rente ao solo; no ar, para onde você mira. Guarda {GrimmStaticValues.dashStocks} cargas.");

            Add(prefix + "NIGHTMARE_SPECIAL_NAME", "Ground Spikes", "Espinhos do Chão");
            // The near burst and each outward wave have separate coefficients, both shown through
            // Pct, with spikeWaves printed as a count between them.
            Add(prefix + "NIGHTMARE_SPECIAL_DESCRIPTION", $"Drive your claws into the ground: spikes burst around you for <style=cIsDamage>{Pct(GrimmStaticValues.spikeNearDamageCoefficient)} damage</style> and race outward in <style=cIsDamage>{GrimmStaticValues.spikeWaves}</style> waves for <style=cIsDamage>{Pct(GrimmStaticValues.spikeDamageCoefficient)}</style>.", $"Crava as garras no chão: espinhos irrompem ao seu redor com <style=cIsDamage>{Pct(GrimmStaticValues.spikeNearDamageCoefficient)} de dano</style> e avançam em <style=cIsDamage>{GrimmStaticValues.spikeWaves}</style> ondas de <style=cIsDamage>{Pct(GrimmStaticValues.spikeDamageCoefficient)}</style>.");

            // Mastery achievement
            Add(Tokens.GetAchievementNameToken(Achievements.GrimmMasteryAchievement.identifier), "Grimm: Mastery", "Grimm: Maestria");
            // Both achievement tokens are derived from GrimmMasteryAchievement.identifier through
            // the Tokens helpers, so they match the name token GrimmUnlockables passes for the
            // mastery unlockable.
            Add(Tokens.GetAchievementDescriptionToken(Achievements.GrimmMasteryAchievement.identifier), "As Grimm, beat the game or obliterate on Monsoon.", "Como Grimm, vença o jogo ou se oblitere no Monção.");
        }
    }
}
