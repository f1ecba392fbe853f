namespace JohnPorkMod.Modules
{
    /// <summary>Nothing to set up: JohnPorkTokens registers the texts through LanguageAPI.</summary>
    public static class Language
    {
        public static void Init()
        {
        }
    }
}
