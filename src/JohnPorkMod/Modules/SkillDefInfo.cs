/*
 * Holds the values a skill def is built from. The field names match SkillDef's own, so
 * Skills.CreateSkillDef copies them across by name through reflection, and a renamed field is
 * skipped without error. The field defaults give one charge, a one-second recharge, a combat skill
 * on the Weapon machine that cancels sprinting; the second constructor changes these for a
 * primary.
 */
using EntityStates;
using UnityEngine;

namespace JohnPorkMod.Modules
{
    /// <summary>Values for Skills.CreateSkillDef; defaults as a plain SkillDef.</summary>
    public class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        /// <summary>
        /// This is an empty array rather than null, so a copied def never gets null keywords.
        /// </summary>
        public string[] keywordTokens = new string[0];
        public Sprite skillIcon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName = "Weapon";
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1;
        public bool fullRestockOnAssign = true;
        public bool mustKeyPress;
        public bool isCombatSkill = true;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState;

        public SkillDefInfo()
        {
        }

        /// <summary>Primary-style: no cooldown; agile keeps sprinting and shows the Agile keyword.</summary>
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon,
            SerializableEntityStateType activationState, string activationStateMachineName, bool agile)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            baseRechargeInterval = 0f;
            // agile true sets this to false, so sprinting continues while the skill fires. agile
            // false keeps the default, which cancels sprinting.
            cancelSprintingOnActivation = !agile;
            if (agile)
            {
                // Only agile skills replace the empty keyword array.
                keywordTokens = new[] { "KEYWORD_AGILE" };
            }
        }
    }
}
