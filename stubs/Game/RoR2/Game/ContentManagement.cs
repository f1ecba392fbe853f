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

    /// <summary>What a provider's step gets: a place to report its progress (0..1).</summary>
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

    /// <summary>A list of assets of one kind in a content pack.</summary>
    public partial class NamedAssetCollection<T> : IEnumerable<T>, ICopyable
    {
        private readonly List<T> items = new List<T>();
        public void Add(T[] assets) => items.AddRange(assets);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        void ICopyable.CopyTo(object dest) => ((NamedAssetCollection<T>)dest).Add(items.ToArray());
    }

    internal interface ICopyable
    {
        void CopyTo(object dest);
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

        /// <summary>Adds everything in src to dest.</summary>
        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            foreach (var f in typeof(ContentPack).GetFields().Where(f => typeof(ICopyable).IsAssignableFrom(f.FieldType)))
                ((ICopyable)f.GetValue(src)).CopyTo(f.GetValue(dest));
        }
    }

    public static partial class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);

        /// <summary>Raised once at load: each subscriber adds its providers.</summary>
        public static event CollectContentPackProvidersDelegate collectContentPackProviders;

        public static ContentPack[] allLoadedContentPacks = new ContentPack[0];

        /// <summary>Collects the providers (the game's own first), runs their three steps to the end and builds the catalogs.</summary>
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider> { new StandIn.GameContent() };
            collectContentPackProviders?.Invoke(providers.Add);
            var packs = new List<ContentPack>();
            foreach (var p in providers) RunToEnd(p.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
            foreach (var p in providers)
            {
                var args = new GetContentPackAsyncArgs();
                RunToEnd(p.GenerateContentPackAsync(args));
                args.output.identifier = args.output.identifier ?? p.identifier;
                packs.Add(args.output);
            }
            foreach (var p in providers) RunToEnd(p.FinalizeAsync(new FinalizeAsyncArgs()));
            allLoadedContentPacks = packs.ToArray();

            T[] All<T>(Func<ContentPack, NamedAssetCollection<T>> f) => packs.SelectMany(f).ToArray();
            BuffCatalog.SetBuffDefs(All(p => p.buffDefs));
            BodyCatalog.SetBodyPrefabs(All(p => p.bodyPrefabs));
            MasterCatalog.masterPrefabs = All(p => p.masterPrefabs);
            SurvivorCatalog.SetSurvivorDefs(All(p => p.survivorDefs));
            SkillCatalog.SetSkillDefs(All(p => p.skillDefs), All(p => p.skillFamilies));
            EntityStateCatalog.stateTypes = All(p => p.entityStateTypes).Distinct().ToArray();
            EffectCatalog.SetEffectDefs(All(p => p.effectDefs));
            ProjectileCatalog.projectilePrefabs = All(p => p.projectilePrefabs);
            Audio.NetworkSoundEventCatalog.SetNetworkSoundEventDefs(All(p => p.networkSoundEventDefs));
            UnlockableCatalog.SetUnlockableDefs(All(p => p.unlockableDefs));
            ItemCatalog.SetItemDefs(All(p => p.itemDefs));
        }

        /// <summary>Runs a coroutine to its end at once, nested IEnumerators included.</summary>
        private static void RunToEnd(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext()) stack.Pop();
                else if (stack.Peek().Current is IEnumerator nested) stack.Push(nested);
            }
        }
    }
}
