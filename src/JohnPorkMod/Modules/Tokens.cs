/*
 * The identifier is upper-cased inside fixed text. For example, johnPorkMastery gives
 * ACHIEVEMENT_JOHNPORKMASTERY_NAME and ACHIEVEMENT_JOHNPORKMASTERY_DESCRIPTION.
 */
namespace JohnPorkMod.Modules
{
    /// <summary>Tokens the game derives from achievement identifiers.</summary>
    public static class Tokens
    {
        public static string GetAchievementNameToken(string identifier) => "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_NAME";
        public static string GetAchievementDescriptionToken(string identifier) => "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_DESCRIPTION";
    }
}
