// Stand-in for the scepter mod (AncientScepter): its item, given through the game's content, and the skill upgrades other mods register, put on a body's slot while its master holds the item.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace AncientScepter
{
    [BepInPlugin("com.DestroyedClone.AncientScepter", "StandaloneAncientScepter", "1.1.1")]
    [BepInDependency("com.bepis.r2api")]
    public partial class AncientScepterMain : BaseUnityPlugin, IContentPackProvider
    {
        public string identifier => Info.Metadata.GUID;

        private void Awake()
        {
            new AncientScepterItem();
            ContentManager.collectContentPackProviders += add => add(this);
        }

        private void FixedUpdate() => AncientScepterItem.instance.UpdateOverrides();

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            args.output.itemDefs.Add(new[] { AncientScepterItem.instance.ItemDef });
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            yield break;
        }
    }

    public abstract partial class ItemBase<T> where T : ItemBase<T>
    {
        public static T instance { get; private set; }
        public ItemDef ItemDef;
        protected ItemBase() { instance = (T)this; }
    }

    public partial class AncientScepterItem : ItemBase<AncientScepterItem>
    {
        private readonly List<(SkillDef def, string bodyName, SkillSlot slot, int variant)> upgrades = new List<(SkillDef, string, SkillSlot, int)>();

        public AncientScepterItem()
        {
            ItemDef = ScriptableObject.CreateInstance<ItemDef>();
            ItemDef.name = "AncientScepter";
        }

        /// <summary>With the item, that slot on that variant becomes replacingDef; false for a repeat.</summary>
        public bool RegisterScepterSkill(SkillDef replacingDef, string targetBodyName, SkillSlot targetSlot, int targetVariant)
        {
            if (!replacingDef || targetVariant < 0 || upgrades.Any(u => u.bodyName == targetBodyName && u.slot == targetSlot && u.variant == targetVariant)) return false;
            upgrades.Add((replacingDef, targetBodyName, targetSlot, targetVariant));
            return true;
        }

        internal void UpdateOverrides()
        {
            foreach (var body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || !body.skillLocator) continue;
                string bodyName = BodyCatalog.GetBodyName(body.bodyIndex);
                bool held = body.master && body.master.inventory.GetItemCount(ItemDef) > 0;
                foreach (var u in upgrades.Where(u => u.bodyName == bodyName))
                {
                    var slot = body.skillLocator.GetSkill(u.slot);
                    if (!slot) continue;
                    var variants = slot.skillFamily.variants;
                    if (held && u.variant < variants.Length && slot.baseSkill == variants[u.variant].skillDef)
                        slot.SetSkillOverride(this, u.def, GenericSkill.SkillOverridePriority.Upgrade);
                    else slot.UnsetSkillOverride(this, u.def, GenericSkill.SkillOverridePriority.Upgrade);
                }
            }
        }
    }
}
