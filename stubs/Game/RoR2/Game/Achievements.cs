// Stand-in for the game's achievements (RoR2, RoR2.Achievements): definitions from [RegisterAchievement], one tracker per local user with its body requirement, granting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2.Achievements;

namespace RoR2
{
    public partial class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier, unlockableRewardIdentifier;

        /// <summary>
        /// Only the identifier and reward identifier are kept here. The prerequisite, lunar coin
        /// reward and server tracker type are dropped, all of which the game's attribute stores.
        /// </summary>
        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType)
        {
            (this.identifier, this.unlockableRewardIdentifier) = (identifier, unlockableRewardIdentifier);
        }
    }

    public partial class AchievementDef
    {
        public string identifier, unlockableRewardIdentifier, nameToken;
        public Type type;
    }

    public static partial class AchievementManager
    {
        private static readonly Dictionary<string, AchievementDef> defs = new Dictionary<string, AchievementDef>();

        public static AchievementDef GetAchievementDef(string identifier) => defs.TryGetValue(identifier, out var d) ? d : null;

        /// <summary>Stand-in entry: a definition for each [RegisterAchievement] class.</summary>
        public static void CollectAchievementDefs(IEnumerable<Assembly> assemblies)
        {
            foreach (var t in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && typeof(BaseAchievement).IsAssignableFrom(t)))
            {
                var a = t.GetCustomAttribute<RegisterAchievementAttribute>();
                if (a == null) continue;
                defs[a.identifier] = new AchievementDef
                {
                    identifier = a.identifier, unlockableRewardIdentifier = a.unlockableRewardIdentifier, nameToken = "ACHIEVEMENT_" + a.identifier.ToUpperInvariant() + "_NAME", type = t,
                };
            }
        }

        internal static void OnLocalUserAdded(LocalUser user)
        {
            foreach (var def in defs.Values.Where(d => !user.userProfile.HasAchievement(d.identifier)))
            {
                var a = (BaseAchievement)Activator.CreateInstance(def.type);
                (a.achievementDef, a.localUser, a.userProfile) = (def, user, user.userProfile);
                a.Install();
            }
        }
    }
}

namespace RoR2.Achievements
{
    /// <summary>One achievement tracked for one local user, while its body is the required one.</summary>
    public abstract partial class BaseAchievement
    {
        public LocalUser localUser;
        public UserProfile userProfile;
        public AchievementDef achievementDef;
        private BodyIndex requiredBodyIndex;
        private bool meetsBodyRequirement;

        internal void Install()
        {
            requiredBodyIndex = LookUpRequiredBodyIndex();
            localUser.onBodyChanged += UpdateBodyRequirement;
            UpdateBodyRequirement();
        }

        protected virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        protected virtual void OnBodyRequirementMet() { }
        protected virtual void OnBodyRequirementBroken() { }

        private void UpdateBodyRequirement() => SetMeets(localUser.cachedBody && localUser.cachedBody.bodyIndex == requiredBodyIndex);

        private void SetMeets(bool meets)
        {
            if (meets == meetsBodyRequirement) return;
            meetsBodyRequirement = meets;
            if (meets) OnBodyRequirementMet();
            else OnBodyRequirementBroken();
        }

        public void Grant()
        {
            userProfile.AddAchievement(achievementDef.identifier);
            localUser.onBodyChanged -= UpdateBodyRequirement;
            SetMeets(false);
        }
    }
}
