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
            masterySkinUnlockableDef = Content.CreateAndAddUnlockbleDef(
                "ZALRIVO_GRIMM_masteryUnlockable",
                Modules.Tokens.GetAchievementNameToken("ZALRIVO_GRIMM_masteryAchievement"),
                CharacterBase<GrimmSurvivor>.instance.assetBundle.LoadAsset<Sprite>("texMasteryAchievement"));
        }
    }
}
