using System.Collections;
using RoR2.ContentManagement;

namespace JohnPorkMod.Modules
{
    /// <summary>Hands the content collected in <see cref="Content"/> to the game.</summary>
    public class ContentPacks : IContentPackProvider
    {
        private readonly ContentPack contentPack = new ContentPack();

        public string identifier => JohnPorkPlugin.MODUID;

        /// <summary>Registers this provider with the game's content manager.</summary>
        public void Initialize()
        {
            ContentManager.collectContentPackProviders += (addContentPackProvider) => addContentPackProvider(this);
        }

        /// <summary>Fills the content pack from <see cref="Content"/>.</summary>
        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.identifier = identifier;
            contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Content.masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
            contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
            contentPack.unlockableDefs.Add(Content.unlockableDefs.ToArray());
            contentPack.skillDefs.Add(Content.skillDefs.ToArray());
            contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
            contentPack.entityStateTypes.Add(Content.entityStates.ToArray());
            contentPack.buffDefs.Add(Content.buffDefs.ToArray());
            contentPack.effectDefs.Add(Content.effectDefs.ToArray());
            contentPack.networkSoundEventDefs.Add(Content.networkSoundEventDefs.ToArray());
            args.ReportProgress(1f);
            yield break;
        }

        /// <summary>Copies the filled pack to the game's output.</summary>
        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        /// <summary>Nothing left to do once the pack is in.</summary>
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
