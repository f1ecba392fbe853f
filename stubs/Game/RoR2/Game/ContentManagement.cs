// Stand-in for the game's content loading (RoR2.ContentManagement): content pack providers, content packs and the catalogs built from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement
{
    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public abstract partial class ContentLoadArgs
    {
        public float progress;
        public void ReportProgress(float fraction) => progress = fraction;
    }

    public partial class LoadStaticContentAsyncArgs : ContentLoadArgs { }
    public partial class FinalizeAsyncArgs : ContentLoadArgs { }
    public partial class GetContentPackAsyncArgs : ContentLoadArgs
    {
        public ContentPack output = new ContentPack();
    }

    public partial class NamedAssetCollection<T> : List<T>
    {
        public void Add(T[] assets) => AddRange(assets);
    }

    public partial class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();
        public NamedAssetCollection<ItemDef> itemDefs = new NamedAssetCollection<ItemDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            foreach (var f in typeof(ContentPack).GetFields().Where(f => f.FieldType != typeof(string)))
                foreach (var asset in (IList)f.GetValue(src))
                    ((IList)f.GetValue(dest)).Add(asset);
        }
    }

    public static partial class ContentManager
    {
        /// <summary>Raised once at load: each subscriber adds its providers.</summary>
        public static event Action<Action<IContentPackProvider>> collectContentPackProviders;

        /// <summary>Runs the providers' steps and builds the catalogs from their packs, the game's own first.</summary>
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            var packs = new List<ContentPack> { StandIn.Resources.GameContent() };
            foreach (var p in providers) RunToEnd(p.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
            foreach (var p in providers)
            {
                var args = new GetContentPackAsyncArgs();
                RunToEnd(p.GenerateContentPackAsync(args));
                packs.Add(args.output);
            }
            foreach (var p in providers) RunToEnd(p.FinalizeAsync(new FinalizeAsyncArgs()));

            T[] All<T>(Func<ContentPack, NamedAssetCollection<T>> f, Action<T, int> index = null)
            {
                var all = packs.SelectMany(f).ToArray();
                for (int i = 0; index != null && i < all.Length; i++) index(all[i], i);
                return all;
            }
            BuffCatalog.buffDefs = All(p => p.buffDefs, (d, i) => d.buffIndex = (BuffIndex)i);
            BodyCatalog.bodyPrefabs = All(p => p.bodyPrefabs, (b, i) => b.GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i);
            MasterCatalog.masterPrefabs = All(p => p.masterPrefabs);
            SurvivorCatalog.survivorDefs = All(p => p.survivorDefs, (d, i) => d.survivorIndex = (SurvivorIndex)i);
            EntityStateCatalog.stateTypes = All(p => p.entityStateTypes).Distinct().ToArray();
            EffectCatalog.effectDefs = All(p => p.effectDefs, (d, i) => d.index = (EffectIndex)i);
            ProjectileCatalog.projectilePrefabs = All(p => p.projectilePrefabs);
            Audio.NetworkSoundEventCatalog.networkSoundEventDefs = All(p => p.networkSoundEventDefs, (d, i) => d.index = (Audio.NetworkSoundEventIndex)i);
            UnlockableCatalog.unlockableDefs = All(p => p.unlockableDefs);
            ItemCatalog.itemDefs = All(p => p.itemDefs);
        }

        /// <summary>
        /// Each step is drained synchronously in this stub and its yielded values are ignored. The
        /// game runs these steps as coroutines across frames.
        /// </summary>
        private static void RunToEnd(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }
}
