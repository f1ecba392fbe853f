// Stand-in for the game's players (RoR2, RoR2.UI.MainMenu): network and local users, the user profile with its unlocks and loadout, and the main menu.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    /// <summary>A player in the session, kept across scenes.</summary>
    public partial class NetworkUser : MonoBehaviour
    {
        internal static readonly List<NetworkUser> localPlayers = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyLocalPlayersList = localPlayers.AsReadOnly();

        public LocalUser localUser;
        public BodyIndex bodyIndexPreference = BodyIndex.None;
        public CharacterMaster master { get; internal set; }

        public void CallCmdSetBodyPreference(BodyIndex newBodyIndexPreference) => bodyIndexPreference = newBodyIndexPreference;
        public CharacterBody GetCurrentBody() => master ? master.GetBody() : null;
        private void OnDestroy() => localPlayers.Remove(this);
        private void Update() => localUser?.UpdateCachedBody();
    }

    /// <summary>A player at this machine, with a profile.</summary>
    public partial class LocalUser
    {
        public UserProfile userProfile;
        public NetworkUser currentNetworkUser;
        public CameraRigController cameraRigController;

        /// <summary>The last body this user had: kept when destroyed, replaced when another comes.</summary>
        public CharacterBody cachedBody { get; private set; }
        public event Action onBodyChanged;

        internal void UpdateCachedBody()
        {
            var body = currentNetworkUser ? currentNetworkUser.GetCurrentBody() : null;
            if (!body || body == cachedBody) return;
            cachedBody = body;
            onBodyChanged?.Invoke();
        }
    }

    public static partial class LocalUserManager
    {
        private static readonly List<LocalUser> localUsers = new List<LocalUser>();
        public static readonly ReadOnlyCollection<LocalUser> readOnlyLocalUsersList = localUsers.AsReadOnly();

        public static LocalUser GetFirstLocalUser() => localUsers.FirstOrDefault();

        /// <summary>Stand-in entry: signs in a local user with a new profile and a network user preferring the first survivor.</summary>
        public static LocalUser AddUser(string profileName)
        {
            var go = new GameObject("NetworkUser " + profileName);
            UnityEngine.Object.DontDestroyOnLoad(go);
            var user = new LocalUser { userProfile = new UserProfile { name = profileName }, currentNetworkUser = go.AddComponent<NetworkUser>() };
            user.currentNetworkUser.localUser = user;
            user.currentNetworkUser.bodyIndexPreference = SurvivorCatalog.GetBodyIndexFromSurvivorIndex(0);
            NetworkUser.localPlayers.Add(user.currentNetworkUser);
            localUsers.Add(user);
            AchievementManager.OnLocalUserAdded(user);
            return user;
        }
    }

    /// <summary>A player's progress: unlockables, achievements, and the loadout (skill variant per slot, primary to special).</summary>
    public partial class UserProfile
    {
        public string name;
        public readonly List<UnlockableDef> unlockables = new List<UnlockableDef>();
        public readonly List<string> achievementsList = new List<string>();
        public readonly int[] skillVariants = new int[4];

        public bool HasUnlockable(UnlockableDef def) => def && unlockables.Contains(def);
        public bool HasAchievement(string identifier) => achievementsList.Contains(identifier);
        public void AddUnlockToken(string unlockableName) => GrantUnlockable(UnlockableCatalog.GetUnlockableDef(unlockableName));

        public void GrantUnlockable(UnlockableDef def)
        {
            if (!def || HasUnlockable(def)) return;
            unlockables.Add(def);
            Debug.Log($"Profile {name}: unlocked {def.cachedName}");
        }

        /// <summary>Records the achievement and grants its reward unlockable.</summary>
        public void AddAchievement(string identifier, bool isExternal)
        {
            if (HasAchievement(identifier)) return;
            achievementsList.Add(identifier);
            Debug.Log($"Profile {name}: achievement {identifier} granted");
            string reward = AchievementManager.GetAchievementDef(identifier)?.unlockableRewardIdentifier;
            if (reward != null) AddUnlockToken(reward);
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public partial class MainMenuController : MonoBehaviour
    {
        public static MainMenuController instance { get; private set; }
        private void Awake() => instance = this;
        private void OnDestroy() => instance = instance == this ? null : instance;
    }
}
