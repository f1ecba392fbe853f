using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Builds the body's skill slots, skill families and skill defs.</summary>
    public static class Skills
    {
        /// <summary>Removes every GenericSkill from the body.</summary>
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>())
            {
                Object.DestroyImmediate(skill);
            }
        }

        /// <summary>Adds a GenericSkill with a new, empty skill family and puts it in the SkillLocator slot.</summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, SkillSlot skillSlot)
        {
            GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
            skill.skillName = "JohnPork" + skillSlot;

            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.name = bodyPrefab.name + skillSlot + "Family";
            family.variants = new SkillFamily.Variant[0];
            skill._skillFamily = family;
            Content.AddSkillFamily(family);

            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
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
            return skill;
        }

        /// <summary>Creates and adds a SkillDef from the info.</summary>
        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo) => CreateSkillDef<SkillDef>(skillDefInfo);

        /// <summary>Creates and adds a skill def of type T from the info.</summary>
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            T skillDef = ScriptableObject.CreateInstance<T>();
            skillDef.name = skillDefInfo.skillName;
            skillDef.skillName = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            skillDef.keywordTokens = skillDefInfo.keywordTokens;
            skillDef.icon = skillDefInfo.skillIcon;

            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;

            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;

            skillDef.resetCooldownTimerOnUse = skillDefInfo.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = skillDefInfo.dontAllowPastMaxStocks;
            skillDef.beginSkillCooldownOnSkillEnd = skillDefInfo.beginSkillCooldownOnSkillEnd;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;

            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        /// <summary>Adds the skill defs as variants of the primary slot.</summary>
        public static void AddPrimarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) =>
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);

        /// <summary>Adds the skill defs as variants of the secondary slot.</summary>
        public static void AddSecondarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) =>
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);

        /// <summary>Adds the skill defs as variants of the utility slot.</summary>
        public static void AddUtilitySkills(GameObject bodyPrefab, params SkillDef[] skillDefs) =>
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);

        /// <summary>Adds the skill defs as variants of the special slot.</summary>
        public static void AddSpecialSkills(GameObject bodyPrefab, params SkillDef[] skillDefs) =>
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);

        private static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
        {
            skillFamily.variants = skillFamily.variants.Concat(skillDefs.Select(skillDef => new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null),
            })).ToArray();
        }
    }
}
