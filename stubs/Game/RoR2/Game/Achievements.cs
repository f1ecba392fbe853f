// Stand-in for the game's achievements (RoR2, RoR2.Achievements): definitions from [RegisterAchievement], one tracker per local user with its body requirement, granting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2.Achievements;

namespace RoR2
{
    [AttributeUsage(AttributeTargets.Class)]
    public partial class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier;
        public readonly uint lunarCoinReward;
        public readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            (this.identifier, this.unlockableRewardIdentifier, this.prerequisiteAchievementIdentifier) = (identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier);
            (this.lunarCoinReward, this.serverTrackerType) = (lunarCoinReward, serverTrackerType);
        }
    }

    public partial class AchievementDef
    {
        public string identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier, nameToken, descriptionToken;
        public uint lunarCoinReward;
        public Type type, serverTrackerType;
    }

    public static partial class AchievementManager
    {
        private static readonly Dictionary<string, AchievementDef> defs = new Dictionary<string, AchievementDef>();

        public static AchievementDef GetAchievementDef(string identifier) => identifier != null && defs.TryGetValue(identifier, out var d) ? d : null;

        /// <summary>Stand-in entry: a definition for each [RegisterAchievement] achievement class of these assemblies.</summary>
        public static void CollectAchievementDefs(IEnumerable<Assembly> assemblies)
        {
            foreach (var t in assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && typeof(BaseAchievement).IsAssignableFrom(t)))
            {
                var a = t.GetCustomAttribute<RegisterAchievementAttribute>();
                if (a == null) continue;
                string token = "ACHIEVEMENT_" + a.identifier.ToUpperInvariant();
                defs[a.identifier] = new AchievementDef
                {
                    identifier = a.identifier, unlockableRewardIdentifier = a.unlockableRewardIdentifier, prerequisiteAchievementIdentifier = a.prerequisiteAchievementIdentifier,
                    nameToken = token + "_NAME", descriptionToken = token + "_DESCRIPTION", lunarCoinReward = a.lunarCoinReward, type = t, serverTrackerType = a.serverTrackerType,
                };
            }
        }

        /// <summary>Starts tracking, for this user, each achievement its profile does not have yet.</summary>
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
    /// <summary>One achievement tracked for one local user. With a required body, OnBodyRequirementMet runs once the user's
    /// body is of it, and OnBodyRequirementBroken once it becomes another (a destroyed body changes nothing).</summary>
    public abstract partial class BaseAchievement
    {
        public LocalUser localUser;
        public UserProfile userProfile;
        public AchievementDef achievementDef;
        protected BodyIndex requiredBodyIndex = BodyIndex.None;
        protected bool meetsBodyRequirement { get; private set; }
        private bool installed;

        internal void Install()
        {
            installed = true;
            OnInstall();
        }

        protected virtual void OnInstall()
        {
            requiredBodyIndex = LookUpRequiredBodyIndex();
            if (requiredBodyIndex == BodyIndex.None) return;
            localUser.onBodyChanged += UpdateBodyRequirement;
            UpdateBodyRequirement();
        }

        protected virtual void OnUninstall()
        {
            localUser.onBodyChanged -= UpdateBodyRequirement;
            if (meetsBodyRequirement) SetMeets(false);
        }

        protected virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        protected virtual void OnBodyRequirementMet() { }
        protected virtual void OnBodyRequirementBroken() { }

        private void UpdateBodyRequirement()
        {
            bool meets = localUser.cachedBody && localUser.cachedBody.bodyIndex == requiredBodyIndex;
            if (meets != meetsBodyRequirement) SetMeets(meets);
        }

        private void SetMeets(bool meets)
        {
            meetsBodyRequirement = meets;
            if (meets) OnBodyRequirementMet();
            else OnBodyRequirementBroken();
        }

        /// <summary>Gives the achievement and its unlockable to the profile, and stops tracking it.</summary>
        public void Grant()
        {
            if (!installed) return;
            installed = false;
            userProfile.AddAchievement(achievementDef.identifier, true);
            OnUninstall();
        }
    }
}
