/*
 * Mastery achievement for one body. It listens for game over only while the body requirement
 * holds, and stops listening when the requirement breaks or the achievement is uninstalled. A run
 * qualifies when it ends in any win or in obliteration, on a difficulty whose scaling value is at
 * least the required coefficient.
 */
using RoR2;
using RoR2.Achievements;

namespace GrimmMod.Modules.Achievements
{
    // Granted when a run played as RequiredCharacterBody ends in a win or an obliteration on a hard enough difficulty.
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }
        public abstract float RequiredDifficultyCoefficient { get; }

        public override BodyIndex LookUpRequiredBodyIndex() => BodyCatalog.FindBodyIndex(RequiredCharacterBody);

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnBodyRequirementBroken();
        }

        public override void OnUninstall()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnUninstall();
        }

        void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            GameEndingDef ending = runReport.gameEnding;
            // A run with no ending, or with a loss other than obliteration, grants nothing.
            if (!ending || !(ending.isWin || ending == RoR2Content.GameEndings.ObliterationEnding)) return;

            DifficultyDef difficulty = DifficultyCatalog.GetDifficultyDef(run.selectedDifficulty);
            // The comparison is inclusive, so a required 3 is met by a difficulty scaling of
            // exactly 3. A difficulty index with no definition grants nothing.
            if (difficulty != null && difficulty.scalingValue >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
