// Stand-in for the game's achievements (RoR2, RoR2.Achievements): definitions from [RegisterAchievement], one tracker per local user, body requirements and granting.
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
        public readonly string identifier;
        public readonly string unlockableRewardIdentifier;
        public readonly string prerequisiteAchievementIdentifier;
        public readonly uint lunarCoinReward;
        public readonly Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.lunarCoinReward = lunarCoinReward;
            this.serverTrackerType = serverTrackerType;
        }
    }

    public partial class AchievementDef
    {
        public string identifier;
        public string unlockableRewardIdentifier;
        public string prerequisiteAchievementIdentifier;
        public string nameToken;
        public string descriptionToken;
        public uint lunarCoinReward;
        public Type type;
        public Type serverTrackerType;
    }

    public static partial class AchievementManager
    {
        private static readonly Dictionary<string, AchievementDef> defs = new Dictionary<string, AchievementDef>();
        private static readonly List<BaseAchievement> installed = new List<BaseAchievement>();
        public static int achievementCount => defs.Count;

        public static AchievementDef GetAchievementDef(string identifier) => identifier != null && defs.TryGetValue(identifier, out var d) ? d : null;

        /// <summary>Stand-in entry: makes a definition for each [RegisterAchievement] class in these assemblies.</summary>
        public static void CollectAchievementDefs(IEnumerable<Assembly> assemblies)
        {
            foreach (var t in assemblies.Distinct().SelectMany(Types).Where(t => t != null && !t.IsAbstract && typeof(BaseAchievement).IsAssignableFrom(t)))
            {
                var a = t.GetCustomAttribute<RegisterAchievementAttribute>();
                if (a == null) continue;
                string id = a.identifier.ToUpperInvariant();
                defs[a.identifier] = new AchievementDef
                {
                    identifier = a.identifier,
                    unlockableRewardIdentifier = a.unlockableRewardIdentifier,
                    prerequisiteAchievementIdentifier = a.prerequisiteAchievementIdentifier,
                    nameToken = "ACHIEVEMENT_" + id + "_NAME",
                    descriptionToken = "ACHIEVEMENT_" + id + "_DESCRIPTION",
                    lunarCoinReward = a.lunarCoinReward,
                    type = t,
                    serverTrackerType = a.serverTrackerType,
                };
            }
        }

        private static IEnumerable<Type> Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        /// <summary>Starts tracking, for this user, every achievement its profile does not have yet.</summary>
        internal static void OnLocalUserAdded(LocalUser user)
        {
            foreach (var def in defs.Values.Where(d => !user.userProfile.HasAchievement(d.identifier)))
            {
                var a = (BaseAchievement)Activator.CreateInstance(def.type);
                a.achievementDef = def;
                a.localUser = user;
                a.userProfile = user.userProfile;
                installed.Add(a);
                a.Install();
            }
        }

        internal static void Uninstall(BaseAchievement a)
        {
            if (installed.Remove(a)) a.Uninstall();
        }
    }
}

namespace RoR2.Achievements
{
    /// <summary>One achievement tracked for one local user.</summary>
    public abstract partial class BaseAchievement
    {
        public LocalUser localUser;
        public UserProfile userProfile;
        public AchievementDef achievementDef;
        protected BodyIndex requiredBodyIndex = BodyIndex.None;
        protected bool meetsBodyRequirement { get; private set; }

        internal void Install() => OnInstall();
        internal void Uninstall() => OnUninstall();

        /// <summary>Looks up the required body and follows the user's body changes when there is one.</summary>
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
            if (!meetsBodyRequirement) return;
            meetsBodyRequirement = false;
            OnBodyRequirementBroken();
        }

        protected virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        protected virtual void OnBodyRequirementMet() { }
        protected virtual void OnBodyRequirementBroken() { }

        private void UpdateBodyRequirement()
        {
            bool meets = localUser.cachedBody && localUser.cachedBody.bodyIndex == requiredBodyIndex;
            if (meets == meetsBodyRequirement) return;
            meetsBodyRequirement = meets;
            if (meets) OnBodyRequirementMet();
            else OnBodyRequirementBroken();
        }

        /// <summary>Gives the achievement (and its unlockable) to the profile and stops tracking it.</summary>
        public void Grant()
        {
            if (userProfile.HasAchievement(achievementDef.identifier)) return;
            userProfile.AddAchievement(achievementDef.identifier, true);
            AchievementManager.Uninstall(this);
        }
    }
}
