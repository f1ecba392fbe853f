/*
 * Checks that localized tokens resolve to text containing the loaded config numbers in English and
 * pt-BR, and that the mastery achievement uses the token names built by Tokens and shows the
 * expected strings.
 */
using JohnPorkMod.Modules;
using RoR2;
using Xunit;

namespace JohnPorkMod.Tests
{
    public class TextTests
    {
        [Theory]
        [InlineData("en", "JALLEREL_JOHNPORK_SECONDARY_PHONE_DESCRIPTION", "exploding for <style=cIsDamage>500% damage</style> in a 6m radius. Applies <style=cIsUtility>2 Ringing</style>. Holds 2 charges.")]
        [InlineData("pt-BR", "JALLEREL_JOHNPORK_SPECIAL_ANSWER_DESCRIPTION", "do mapa inteiro, causando <style=cIsDamage>300%</style> + <style=cIsDamage>150% por acúmulo</style> e consumindo os acúmulos. <style=cIsHealing>Cura 1.5%</style> da vida máxima por acúmulo (máx. 15%).")]
        public void TokensCarryTheLoadedConfigNumbersInEachLanguage(string language, string token, string text)
        {
            // The value is discarded, so the read happens only for its side effect, and it comes
            // before any lookup.
            _ = Harness.Game;
            // Contains rather than Equal pins just the fragment that carries the numbers, not the
            // whole description.
            Assert.Contains(text, RoR2.Language.GetString(token, language));
        }

        [Fact]
        public void AchievementTokensAreTheOnesTheGameShows()
        {
            _ = Harness.Game;
            var def = AchievementManager.GetAchievementDef("JallerelJohnPorkMastery");
            // The achievement def must carry the same name token the Tokens helper builds from the
            // identifier.
            Assert.Equal(Tokens.GetAchievementNameToken("JallerelJohnPorkMastery"), def.nameToken);
            Assert.Equal("John Pork: Maestria", RoR2.Language.GetString(def.nameToken, "pt-BR"));
            // No language is passed here, unlike the pt-BR name check above.
            Assert.Equal("As John Pork, beat the game or obliterate on Monsoon.", RoR2.Language.GetString(Tokens.GetAchievementDescriptionToken("JallerelJohnPorkMastery")));
        }
    }
}
