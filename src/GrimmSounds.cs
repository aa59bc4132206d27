using System.IO;
using RoR2;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
    // Grimm's sounds, played from the Wwise SoundBank (GrimmSoundbank.bnk) registered with R2API.
    // If the bank file is missing, some cues fall back to a similar vanilla sound (Fallback) so they stay audible.
    public static class GrimmSounds
    {
        // Sound-bank file bundled under SoundBanks/.
        public const string BankFileName = "GrimmSoundbank.bnk";

        public const string VoiceAttack = "Play_Grimm_VoiceAttack";
        public const string VoiceCast = "Play_Grimm_VoiceCast";
        public const string CapeOpen = "Play_Grimm_CapeOpen";
        public const string Firebat = "Play_Grimm_Firebat";
        public const string TeleOut = "Play_Grimm_TeleOut";
        public const string TeleIn = "Play_Grimm_TeleIn";
        public const string PillarAntic = "Play_Grimm_PillarAntic";
        public const string FlameBurst = "Play_Grimm_FlameBurst";
        public const string Scream = "Play_Grimm_Scream";
        public const string Inflate = "Play_Grimm_Inflate";
        public const string BalloonLoop = "Play_Grimm_BalloonLoop";
        public const string Deflate = "Play_Grimm_Deflate";
        public const string DashAntic = "Play_Grimm_DashAntic";
        public const string AirDash = "Play_Grimm_AirDash";
        public const string GroundDash = "Play_Grimm_GroundDash";
        public const string SpikesGround = "Play_Grimm_SpikesGround";
        public const string SpikesUp = "Play_Grimm_SpikesUp";
        public const string SpikesBack = "Play_Grimm_SpikesBack";
        public const string ExplodeBats = "Play_Grimm_ExplodeBats";
        public const string BatsReform = "Play_Grimm_BatsReform";
        public const string Hurt = "Play_Grimm_Hurt";
        public const string Appear = "Play_Grimm_Appear";
        public const string Death = "Play_Grimm_Death";
        public const string Talk = "Play_Grimm_Talk";

        // Nightmare King battle music.
        public const string MusicNightmare = "Play_Grimm_MusicNightmare";

        // Whether GrimmSoundbank.bnk was found and registered (otherwise Fallback's vanilla sounds are used).
        public static bool BankLoaded { get; private set; }

        // Registers the bundled sound-bank file with R2API so its events become playable. A missing file leaves
        // BankLoaded false and logs a warning.
        public static void Init()
        {
            string path = Path.Combine(Path.GetDirectoryName(GrimmPlugin.instance.Info.Location), "SoundBanks", BankFileName);
            if (!File.Exists(path))
            {
                Log.Warning("Grimm: " + path + " not found; using vanilla fallback sounds");
                return;
            }

            R2API.SoundAPI.SoundBanks.Add(File.ReadAllBytes(path));
            BankLoaded = true;
        }

        // Plays the cue on the given object; falls back to a similar vanilla sound when the bank didn't load. Returns
        // the playing id so exit/cancel paths can Stop it.
        public static uint Play(string soundEvent, GameObject source)
        {
            string e = BankLoaded ? soundEvent : Fallback(soundEvent);
            return string.IsNullOrEmpty(e) ? 0u : Util.PlaySound(e, source);
        }

        // Same, but pitched by attack speed (Util.PlayAttackSpeedSound).
        public static void PlayAttackSpeed(string soundEvent, GameObject source, float attackSpeed)
        {
            string e = BankLoaded ? soundEvent : Fallback(soundEvent);
            if (!string.IsNullOrEmpty(e)) Util.PlayAttackSpeedSound(e, source, attackSpeed);
        }

        // Stops a sound by its playing id and resets the field to 0.
        public static void Stop(ref uint playingId)
        {
            if (playingId != 0u) AkSoundEngine.StopPlayingID(playingId);
            playingId = 0u;
        }

        private static string Fallback(string soundEvent)
        {
            switch (soundEvent)
            {
                case Firebat: return "Play_mage_m1_shoot";
                case TeleOut:
                case TeleIn: return "Play_imp_attack_blink";
                case FlameBurst: return "Play_lemurianBruiser_m1_explode";
                case Scream: return "Play_lemurianBruiser_m2_shoot";
                case Inflate: return "Play_mage_m2_charge";
                case Deflate: return "Play_mage_m2_shoot";
                case AirDash:
                case GroundDash: return "Play_huntress_shift_mini_blink";
                case SpikesUp: return "Play_beetle_guard_attack1";
                case ExplodeBats: return "Play_item_proc_igniteOnKill";
                default: return ""; // no vanilla stand-in
            }
        }
    }
}
