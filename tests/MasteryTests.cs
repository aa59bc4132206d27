/*
 * Checks the mastery unlock by ending a run and counting the grant lines in the event log.
 * GrantsAfter clears the log before each game over, so a count covers only that one ending; the
 * local user's cached body, set by GrimmTest's spawn or by the second test, decides whose run it
 * is.
 */
using RoR2;
using Stubs;
using Xunit;

namespace GrimmMod.Tests
{
    public class MasteryTests : GrimmTest
    {
        const string Granted = "achievement ZALRIVO_GRIMM_masteryAchievement granted, unlockable ZALRIVO_GRIMM_masteryUnlockable";

        static int GrantsAfter(GameEndingDef ending, DifficultyIndex difficulty)
        {
            Events.Clear();
            new Run { selectedDifficulty = difficulty }.BeginGameOver(ending);
            return Host.Lines(Granted).Count;
        }

        [Fact]
        public void WinOrObliterationOnMonsoonAsGrimmGrantsTheMastery()
        {
            Assert.Equal(1, GrantsAfter(RoR2Content.GameEndings.MainEnding, DifficultyIndex.Hard));
            Assert.Equal(1, GrantsAfter(RoR2Content.GameEndings.ObliterationEnding, DifficultyIndex.Hard));
            // A win on Normal grants nothing, and a loss grants nothing even on Hard.
            Assert.Equal(0, GrantsAfter(RoR2Content.GameEndings.MainEnding, DifficultyIndex.Normal));
            Assert.Equal(0, GrantsAfter(RoR2Content.GameEndings.StandardLoss, DifficultyIndex.Hard));
        }

        [Fact]
        public void AnotherBodyDoesNotEarnIt()
        {
            LocalUserManager.GetFirstLocalUser().cachedBody = Host.Enemy(0f, 5f).GetComponent<CharacterBody>();
            Assert.Equal(0, GrantsAfter(RoR2Content.GameEndings.MainEnding, DifficultyIndex.Hard));
        }
    }
}
