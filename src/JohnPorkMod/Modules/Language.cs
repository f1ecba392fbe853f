namespace JohnPorkMod.Modules
{
    /// <summary>Language setup of the plug-in.</summary>
    public static class Language
    {
        /// <summary>
        /// Nothing to load: every text is registered through R2API's LanguageAPI in
        /// JohnPorkTokens, which needs no setup of its own.
        /// </summary>
        public static void Init()
        {
        }
    }
}
