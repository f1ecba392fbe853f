/*
 * Sets up a body's skill slots: old GenericSkills are removed, each slot gets a new GenericSkill
 * with its own empty family, defs are built from SkillDefInfo, and the defs are appended to a
 * slot's family as variants. CreateGenericSkillWithSkillFamily must run for a slot before the
 * matching Add method, which finds that slot through the SkillLocator. Families and defs go into
 * the shared content pack when they are made.
 */
using System.Linq;
using System.Reflection;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Builds skill slots, families and defs.</summary>
    public static class Skills
    {
        /// <summary>
        /// This removes components only. The SkillLocator slots keep their old references until
        /// CreateGenericSkillWithSkillFamily reassigns each one.
        /// </summary>
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>())
            {
                Object.DestroyImmediate(skill);
            }
        }

        /// <summary>Puts a GenericSkill with a new, empty family in the slot.</summary>
        public static void CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, SkillSlot skillSlot)
        {
            GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
            // For example, Primary gives the skill name JohnPorkPrimary, and a body named XBody
            // gives the family XBodyPrimaryFamily.
            skill.skillName = "JohnPork" + skillSlot;
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.name = bodyPrefab.name + skillSlot + "Family";
            skill._skillFamily = family;
            Content.AddSkillFamily(family);
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            // A slot outside these four cases still gets a skill and a family, but no place in the
            // locator.
            switch (skillSlot)
            {
                case SkillSlot.Primary:
                    skillLocator.primary = skill;
                    break;
                case SkillSlot.Secondary:
                    skillLocator.secondary = skill;
                    break;
                case SkillSlot.Utility:
                    skillLocator.utility = skill;
                    break;
                case SkillSlot.Special:
                    skillLocator.special = skill;
                    break;
            }
        }

        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo) => CreateSkillDef<SkillDef>(skillDefInfo);

        /// <summary>Adds it to the content too.</summary>
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            // CreateInstance<T> lets subclasses of SkillDef be built from the same info.
            T skillDef = ScriptableObject.CreateInstance<T>();
            // o info e o SkillDef têm os mesmos nomes de campo, menos o ícone
            foreach (FieldInfo field in typeof(SkillDefInfo).GetFields())
            {
                // An info field with no public SkillDef field of the same name, such as skillIcon,
                // gets null from GetField and is skipped by the ?. operator.
                typeof(SkillDef).GetField(field.Name)?.SetValue(skillDef, field.GetValue(skillDefInfo));
            }
            skillDef.name = skillDefInfo.skillName;
            skillDef.icon = skillDefInfo.skillIcon;
            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        /// <summary>
        /// Each of these reads its slot from the SkillLocator, so that slot's GenericSkill must
        /// already exist.
        /// </summary>
        public static void AddPrimarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkills(bodyPrefab.GetComponent<SkillLocator>().primary, skillDefs);
        public static void AddSecondarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkills(bodyPrefab.GetComponent<SkillLocator>().secondary, skillDefs);
        public static void AddUtilitySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkills(bodyPrefab.GetComponent<SkillLocator>().utility, skillDefs);
        public static void AddSpecialSkills(GameObject bodyPrefab, params SkillDef[] skillDefs) => AddSkills(bodyPrefab.GetComponent<SkillLocator>().special, skillDefs);

        private static void AddSkills(GenericSkill skill, SkillDef[] skillDefs)
        {
            // Concat keeps earlier variants and adds the new ones after them. For example, two
            // calls with one def each give two variants in call order. The node is a non-folder
            // node named by the skill's name token.
            skill.skillFamily.variants = skill.skillFamily.variants.Concat(skillDefs.Select(skillDef => new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false),
            })).ToArray();
        }
    }
}
