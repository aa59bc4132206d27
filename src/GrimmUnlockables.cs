/*
 * Creates and registers the Mastery skin's UnlockableDef, tying the mastery achievement's
 * unlockable identifier and name token to a sprite from Grimm's asset bundle; Init needs
 * GrimmSurvivor's CharacterBase instance and its bundle already loaded.
 */
using GrimmMod.Modules;
using GrimmMod.Modules.Characters;
using RoR2;
using UnityEngine;

namespace GrimmMod.Survivors.Grimm
{
    // Only one unlock is registered: the Mastery skin.
    public static class GrimmUnlockables
    {
        public static UnlockableDef characterUnlockableDef;
        public static UnlockableDef masterySkinUnlockableDef;

        public static void Init()
        {
            masterySkinUnlockableDef = Content.CreateAndAddUnlockableDef(
                Achievements.GrimmMasteryAchievement.unlockableIdentifier,
                Modules.Tokens.GetAchievementNameToken(Achievements.GrimmMasteryAchievement.identifier),
                CharacterBase<GrimmSurvivor>.instance.assetBundle.LoadAsset<Sprite>("texMasteryAchievement"));
        }
    }
}
