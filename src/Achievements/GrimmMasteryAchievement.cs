/*
 * Registers a mastery achievement whose base class receives this survivor's body name and a
 * required difficulty coefficient of 3 through the two overrides below.
 */
using RoR2;

namespace GrimmMod.Survivors.Grimm.Achievements
{
	[RegisterAchievement(GrimmMasteryAchievement.identifier, GrimmMasteryAchievement.unlockableIdentifier, null, 10, null)]
	public class GrimmMasteryAchievement : Modules.Achievements.BaseMasteryAchievement
	{
		public const string identifier = "ZALRIVO_GRIMM_masteryAchievement";
		public const string unlockableIdentifier = "ZALRIVO_GRIMM_masteryUnlockable";

		public override string RequiredCharacterBody
		{
			get
			{
                // Read from the survivor's shared instance, so the required body follows whatever
                // name that instance holds.
                return Modules.Characters.CharacterBase<GrimmSurvivor>.instance.bodyName;
			}
		}

		public override float RequiredDifficultyCoefficient
		{
			get
			{
				return 3;
			}
		}
	}
}
