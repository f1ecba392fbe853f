using RoR2;
using RoR2.Achievements;

namespace JohnPorkMod.Modules.Achievements
{
    /// <summary>
    /// Granted when a run is won or ends in obliteration while playing the required body at the
    /// required difficulty coefficient or higher.
    /// </summary>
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
            if (runReport.gameEnding == null)
            {
                return;
            }
            bool ended = runReport.gameEnding.isWin || runReport.gameEnding == RoR2Content.GameEndings.ObliterationEnding;
            if (ended && DifficultyCatalog.GetDifficultyDef(runReport.ruleBook.FindDifficulty()).scalingValue >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
