/*
 * Registers a mastery achievement that grants the alt skin unlockable, giving the base class this
 * survivor's body name and a required difficulty coefficient of 3.
 */
using RoR2;
using JohnPorkMod.Modules;
using JohnPorkMod.Modules.Achievements;

namespace JohnPorkMod.Survivors.JohnPork
{
    [RegisterAchievement(IDENTIFIER, UNLOCKABLE_IDENTIFIER, null, 10U, null)]
    public class JohnPorkMasteryAchievement : BaseMasteryAchievement
    {
        public const string IDENTIFIER = "JallerelJohnPorkMastery";
        public const string UNLOCKABLE_IDENTIFIER = "Skins.JallerelJohnPork.Alt";

        public override string RequiredCharacterBody => JohnPorkSurvivor.BODY_NAME;

        public override float RequiredDifficultyCoefficient => 3f;
    }
}
