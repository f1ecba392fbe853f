/*
 * Once Initialize has run, this offers itself to the game's content loader. During the load stages
 * it stamps the shared pack with the plug-in identifier and then copies everything gathered in
 * Content into the game's output pack. Initialize must run before collection starts, and content
 * added after the copy is not part of the output.
 */
using System.Collections;
using RoR2.ContentManagement;

namespace JohnPorkMod.Modules
{
    /// <summary>Hands the content collected in <see cref="Content"/> to the game.</summary>
    public class ContentPacks : IContentPackProvider
    {
        public string identifier => JohnPorkPlugin.MODUID;

        public void Initialize()
        {
            ContentManager.collectContentPackProviders += (addContentPackProvider) => addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            Content.contentPack.identifier = identifier;
            // Each stage finishes at once, reporting full progress and ending without yielding.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(Content.contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
