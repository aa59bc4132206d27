/*
 * Declares Grimm's BepInEx settings: Init binds each entry to a section and key of the config
 * file, and the rest of the mod reads them through the entries' Value. Init has to run before
 * ModelScale, KeyDisplay or KeyDisplayPt are used, because until then every entry field is null.
 * The two display methods turn the bound keyboard shortcut and D-pad choice into the text that
 * GrimmTokens puts into descriptions, so the shown key matches the bindings as they were when the
 * tokens were built.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
    // Plugin configuration (BepInEx config file).
    public static class GrimmConfig
    {
        public static ConfigEntry<KeyboardShortcut> transformKey;
        public static ConfigEntry<GamepadTransformButton> transformButton;
        public static ConfigEntry<float> transformCooldown;
        public static ConfigEntry<float> nightmareDamageBonus;
        public static ConfigEntry<float> nightmareArmorBonus;
        public static ConfigEntry<float> nightmareMoveSpeedBonus;
        public static ConfigEntry<bool> nightmareMusic;
        /// <summary>
        /// Raw value from the file; read it through ModelScale, which clamps it, so 0.2 gives 0.5
        /// and 10 gives 4.
        /// </summary>
        public static ConfigEntry<float> modelScale;

        // Scale applied to Grimm (model, hurtboxes, skill origins, camera), clamped to a sane range.
        public static float ModelScale => Mathf.Clamp(modelScale.Value, 0.5f, 4f);

        /// <summary>
        /// Bind returns the entry holding the value already stored in the config file for that
        /// section and key, or the given default when there is none, so the defaults here only take
        /// effect for a fresh or incomplete file.
        /// </summary>
        public static void Init(ConfigFile config)
        {
            transformKey = config.Bind(
                "Nightmare King",
                "Transform key",
                new KeyboardShortcut(KeyCode.X),
                "Keyboard key (with optional modifiers) that switches between the Troupe Master and the Nightmare King.");

            transformButton = config.Bind(
                "Nightmare King",
                "Transform gamepad button",
                GamepadTransformButton.DPadUp,
                "D-pad button that transforms when playing with a controller.");

            transformCooldown = config.Bind(
                "Nightmare King",
                "Transform cooldown",
                0f,
                "Seconds before Grimm can transform again (0 = no limit; only the transformation animation locks it).");

            nightmareDamageBonus = config.Bind(
                "Nightmare King",
                "Damage bonus",
                0.15f,
                "Extra damage while in Nightmare King form (0.15 = +15%).");

            nightmareArmorBonus = config.Bind(
                "Nightmare King",
                "Armor bonus",
                20f,
                "Extra armor while in Nightmare King form.");

            nightmareMoveSpeedBonus = config.Bind(
                "Nightmare King",
                "Move speed bonus",
                0.1f,
                "Extra move speed while in Nightmare King form (0.1 = +10%).");

            nightmareMusic = config.Bind(
                "Nightmare King",
                "Nightmare music",
                true,
                "Play the Nightmare King's battle theme for yourself while transformed (needs the soundbank with the original audio).");

            modelScale = config.Bind(
                "Model",
                "Model scale",
                1f,
                "Size of Grimm (1 = original, about the Knight's height; 2 = twice as big). Scales the model, hurtboxes, skill origins and camera; the movement collider stays the same. Restart the game after changing it.");
        }

        // Both forms share one key. The strings describe the bindings above for the tokens.
        public static string KeyDisplay()
        {
            string keyboard = transformKey.Value.ToString();
            // Appends the English name of the chosen D-pad button; with KeyCode.X and DPadLeft the
            // result is "X / D-pad Left".
            switch (transformButton.Value)
            {
                case GamepadTransformButton.DPadUp: return keyboard + " / D-pad Up";
                case GamepadTransformButton.DPadDown: return keyboard + " / D-pad Down";
                case GamepadTransformButton.DPadLeft: return keyboard + " / D-pad Left";
                case GamepadTransformButton.DPadRight: return keyboard + " / D-pad Right";
                // An enum value outside the four D-pad cases shows the keyboard shortcut alone.
                default: return keyboard;
            }
        }

        /// <summary>
        /// Portuguese twin of KeyDisplay with the same cases; a new GamepadTransformButton value
        /// needs a label in both switches, or it falls to the keyboard-only default.
        /// </summary>
        public static string KeyDisplayPt()
        {
            string keyboard = transformKey.Value.ToString();
            switch (transformButton.Value)
            {
                case GamepadTransformButton.DPadUp: return keyboard + " / direcional para cima";
                case GamepadTransformButton.DPadDown: return keyboard + " / direcional para baixo";
                case GamepadTransformButton.DPadLeft: return keyboard + " / direcional para a esquerda";
                case GamepadTransformButton.DPadRight: return keyboard + " / direcional para a direita";
                default: return keyboard;
            }
        }
    }
}
