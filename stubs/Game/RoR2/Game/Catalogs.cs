// Stand-in for the game's catalogs (RoR2, RoR2.Audio): each set once from the loaded content packs, giving indices in order.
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
        public static BuffDef GetBuffDef(BuffIndex i) => CatalogUtil.At(buffDefs, (int)i);
    }

    public static partial class BodyCatalog
    {
        public static GameObject[] bodyPrefabs = new GameObject[0];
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
        public static SurvivorDef FindSurvivorDefFromBody(GameObject body) => survivorDefs.FirstOrDefault(d => d.bodyPrefab == body);
        public static BodyIndex GetBodyIndexFromSurvivorIndex(SurvivorIndex i) => survivorDefs[(int)i].bodyPrefab.GetComponent<CharacterBody>().bodyIndex;
    }

    public static partial class EntityStateCatalog
    {
        public static Type[] stateTypes = new Type[0];
    }

    public static partial class EffectCatalog
    {
        public static EffectDef[] effectDefs = new EffectDef[0];
        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab) => effectDefs.FirstOrDefault(d => d.prefab == prefab)?.index ?? EffectIndex.Invalid;
    }

    public static partial class ProjectileCatalog
    {
        public static GameObject[] projectilePrefabs = new GameObject[0];
    }

    public partial class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
    }

    public partial class UnlockableDef : ScriptableObject
    {
        public string cachedName, nameToken;
        public Sprite achievementIcon;
    }

    public static partial class UnlockableCatalog
    {
        public static UnlockableDef[] unlockableDefs = new UnlockableDef[0];
        public static UnlockableDef GetUnlockableDef(string name) => unlockableDefs.FirstOrDefault(d => d.cachedName == name);
    }

    public partial class ItemDef : ScriptableObject { }

    public static partial class ItemCatalog
    {
        public static ItemDef[] itemDefs = new ItemDef[0];
    }

    public partial class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemDef, int> counts = new Dictionary<ItemDef, int>();

        public int GetItemCount(ItemDef def) => def && counts.TryGetValue(def, out int n) ? n : 0;

        public void GiveItem(ItemDef def, int count = 1)
        {
            counts[def] = Math.Max(0, GetItemCount(def) + count);
        }
    }

    public static partial class ViewablesCatalog
    {
        public partial class Node
        {
            /// <summary>
            /// The constructor ignores its arguments in this stub, while the game's node keeps its
            /// name and folder flag and joins its parent's children.
            /// </summary>
            public Node(string name, bool isFolder, Node parent = null) { }
        }
    }
}

namespace RoR2.Audio
{
    public enum NetworkSoundEventIndex { Invalid = -1 }

    public static partial class NetworkSoundEventCatalog
    {
        public static NetworkSoundEventDef[] networkSoundEventDefs = new NetworkSoundEventDef[0];
        public static string GetEventNameFromNetworkSoundEventIndex(NetworkSoundEventIndex i) => CatalogUtil.At(networkSoundEventDefs, (int)i)?.eventName;
    }
}
