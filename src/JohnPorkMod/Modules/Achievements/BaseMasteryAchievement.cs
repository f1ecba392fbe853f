/*
 * Grants the achievement from a game-over handler that is attached only while the body requirement
 * holds and detached when it breaks, so a run played as another body never reaches the check. The
 * handler grants only if the ending is a win or obliteration and the run's difficulty scaling is
 * high enough.
 */
using RoR2;
using RoR2.Achievements;

namespace JohnPorkMod.Modules.Achievements
{
    /// <summary>Granted for a win or obliteration as the required body at the required difficulty or higher.</summary>
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }

        public abstract float RequiredDifficultyCoefficient { get; }

        protected override BodyIndex LookUpRequiredBodyIndex() => BodyCatalog.FindBodyIndex(RequiredCharacterBody);

        protected override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }

        protected override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            GameEndingDef ending = runReport.gameEnding;
            // A null ending fails the first test. For example, with a required coefficient of 3, a
            // difficulty whose scalingValue is 3.5 grants, and one at 2.5 does not.
            if (ending && (ending.isWin || ending == RoR2Content.GameEndings.ObliterationEnding) && DifficultyCatalog.GetDifficultyDef(runReport.ruleBook.FindDifficulty()).scalingValue >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
