// Stand-in for the game's catalogs (RoR2, RoR2.Audio, RoR2.Skills): each set once from the loaded content packs, giving indices in order.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using UnityEngine;

namespace RoR2
{
    public enum BuffIndex { None = -1 }
    public enum BodyIndex { None = -1 }
    public enum SurvivorIndex { None = -1 }
    public enum UnlockableIndex { None = -1 }
    public enum ItemIndex { None = -1 }

    internal static class CatalogUtil
    {
        public static T At<T>(T[] all, int i) => i >= 0 && i < all.Length ? all[i] : default;
    }

    public partial class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        public bool canStack, isDebuff;
    }

    public static partial class BuffCatalog
    {
        public static BuffDef[] buffDefs = new BuffDef[0];

        internal static void SetBuffDefs(BuffDef[] defs)
        {
            buffDefs = defs;
            for (int i = 0; i < defs.Length; i++) defs[i].buffIndex = (BuffIndex)i;
        }

        public static BuffDef GetBuffDef(BuffIndex i) => CatalogUtil.At(buffDefs, (int)i);
    }

    public static partial class BodyCatalog
    {
        public static GameObject[] bodyPrefabs = new GameObject[0];

        internal static void SetBodyPrefabs(GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            for (int i = 0; i < prefabs.Length; i++) prefabs[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
        }

        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.FindIndex(bodyPrefabs, p => p.name == bodyName);
        public static GameObject FindBodyPrefab(string bodyName) => GetBodyPrefab(FindBodyIndex(bodyName));
        public static GameObject GetBodyPrefab(BodyIndex i) => CatalogUtil.At(bodyPrefabs, (int)i);
        public static string GetBodyName(BodyIndex i) => GetBodyPrefab(i)?.name;
    }

    public static partial class MasterCatalog
    {
        public static GameObject[] masterPrefabs = new GameObject[0];
        public static GameObject FindMasterPrefab(string masterName) => masterPrefabs.FirstOrDefault(p => p.name == masterName);
    }

    public partial class SurvivorDef : ScriptableObject
    {
        public SurvivorIndex survivorIndex = SurvivorIndex.None;
        public string cachedName, displayNameToken, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public GameObject bodyPrefab, displayPrefab;
        public Color primaryColor;
        public float desiredSortPosition;
        public UnlockableDef unlockableDef;
    }

    public static partial class SurvivorCatalog
    {
        public static SurvivorDef[] survivorDefs = new SurvivorDef[0];

        internal static void SetSurvivorDefs(SurvivorDef[] defs)
        {
            survivorDefs = defs;
            for (int i = 0; i < defs.Length; i++) defs[i].survivorIndex = (SurvivorIndex)i;
        }

        public static SurvivorDef GetSurvivorDef(SurvivorIndex i) => CatalogUtil.At(survivorDefs, (int)i);
        public static SurvivorDef FindSurvivorDefFromBody(GameObject body) => body ? survivorDefs.FirstOrDefault(d => d.bodyPrefab == body) : null;
        public static BodyIndex GetBodyIndexFromSurvivorIndex(SurvivorIndex i) => GetSurvivorDef(i)?.bodyPrefab.GetComponent<CharacterBody>().bodyIndex ?? BodyIndex.None;
    }

    public static partial class EntityStateCatalog
    {
        public static Type[] stateTypes = new Type[0];
    }

    public static partial class EffectCatalog
    {
        public static EffectDef[] effectDefs = new EffectDef[0];

        internal static void SetEffectDefs(EffectDef[] defs)
        {
            effectDefs = defs;
            for (int i = 0; i < defs.Length; i++) defs[i].index = (EffectIndex)i;
        }
    }

    public static partial class ProjectileCatalog
    {
        public static GameObject[] projectilePrefabs = new GameObject[0];
    }

    public partial class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
        public uint akId;
    }

    public partial class UnlockableDef : ScriptableObject
    {
        public string cachedName, nameToken;
        public Sprite achievementIcon;
        public UnlockableIndex index = UnlockableIndex.None;
    }

    public static partial class UnlockableCatalog
    {
        public static UnlockableDef[] unlockableDefs = new UnlockableDef[0];

        internal static void SetUnlockableDefs(UnlockableDef[] defs)
        {
            unlockableDefs = defs;
            for (int i = 0; i < defs.Length; i++) defs[i].index = (UnlockableIndex)i;
        }

        public static UnlockableDef GetUnlockableDef(string name) => unlockableDefs.FirstOrDefault(d => d.cachedName == name);
    }

    public partial class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public string nameToken;
    }

    public static partial class ItemCatalog
    {
        public static ItemDef[] itemDefs = new ItemDef[0];

        internal static void SetItemDefs(ItemDef[] defs)
        {
            itemDefs = defs;
            for (int i = 0; i < defs.Length; i++) defs[i].itemIndex = (ItemIndex)i;
        }

        public static ItemIndex FindItemIndex(string name) => itemDefs.FirstOrDefault(d => d.name == name)?.itemIndex ?? ItemIndex.None;
    }

    /// <summary>A master's items: a count for each item.</summary>
    public partial class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemIndex, int> counts = new Dictionary<ItemIndex, int>();
        public event Action onInventoryChanged;

        public int GetItemCount(ItemIndex i) => counts.TryGetValue(i, out int n) ? n : 0;
        public int GetItemCount(ItemDef def) => def ? GetItemCount(def.itemIndex) : 0;

        public void GiveItem(ItemIndex i, int count = 1)
        {
            counts[i] = Math.Max(0, GetItemCount(i) + count);
            onInventoryChanged?.Invoke();
        }
    }

    public static partial class ViewablesCatalog
    {
        public partial class Node
        {
            public readonly string name;
            public readonly bool isFolder;
            public readonly Node parent;

            public Node(string name, bool isFolder, Node parent = null)
            {
                this.name = name;
                this.isFolder = isFolder;
                this.parent = parent;
            }
        }
    }
}

namespace RoR2.Audio
{
    public enum NetworkSoundEventIndex { Invalid = -1 }

    public static partial class NetworkSoundEventCatalog
    {
        public static NetworkSoundEventDef[] networkSoundEventDefs = new NetworkSoundEventDef[0];

        internal static void SetNetworkSoundEventDefs(NetworkSoundEventDef[] defs)
        {
            networkSoundEventDefs = defs;
            for (int i = 0; i < defs.Length; i++)
            {
                defs[i].index = (NetworkSoundEventIndex)i;
                defs[i].akId = StandIn.Sound.Hash(defs[i].eventName);
            }
        }

        public static string GetEventNameFromNetworkSoundEventIndex(NetworkSoundEventIndex i) => CatalogUtil.At(networkSoundEventDefs, (int)i)?.eventName;
    }
}

namespace RoR2.Skills
{
    public static partial class SkillCatalog
    {
        public static SkillDef[] allSkillDefs = new SkillDef[0];
        public static SkillFamily[] allSkillFamilies = new SkillFamily[0];

        internal static void SetSkillDefs(SkillDef[] defs, SkillFamily[] families)
        {
            allSkillDefs = defs;
            allSkillFamilies = families;
            for (int i = 0; i < defs.Length; i++) defs[i].skillIndex = i;
            for (int i = 0; i < families.Length; i++) families[i].catalogIndex = i;
        }
    }
}
