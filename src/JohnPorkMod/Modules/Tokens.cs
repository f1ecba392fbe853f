namespace JohnPorkMod.Modules
{
    /// <summary>Token keys that the game derives from other identifiers.</summary>
    public static class Tokens
    {
        /// <summary>The name token the game shows for the achievement with this identifier.</summary>
        public static string GetAchievementNameToken(string identifier) => "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_NAME";

        /// <summary>The description token the game shows for the achievement with this identifier.</summary>
        public static string GetAchievementDescriptionToken(string identifier) => "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_DESCRIPTION";
    }
}
