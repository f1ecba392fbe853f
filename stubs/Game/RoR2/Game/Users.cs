// Stand-in for the game's players (RoR2, RoR2.UI.MainMenu): network and local users, the user profile with its unlocks and loadout, and the main menu.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    /// <summary>A player in the session; lives across scenes.</summary>
    public partial class NetworkUser : MonoBehaviour
    {
        private static readonly List<NetworkUser> instances = new List<NetworkUser>();
        private static readonly List<NetworkUser> localPlayers = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyInstancesList = instances.AsReadOnly();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyLocalPlayersList = localPlayers.AsReadOnly();

        public LocalUser localUser;
        public BodyIndex bodyIndexPreference = BodyIndex.None;
        public CharacterMaster master { get; internal set; }
        public string userName => localUser?.userProfile.name ?? name;
        public bool isLocalPlayer => localUser != null;

        private void Awake() => instances.Add(this);
        private void OnDestroy()
        {
            instances.Remove(this);
            localPlayers.Remove(this);
        }

        internal void SetLocalUser(LocalUser user)
        {
            localUser = user;
            user.currentNetworkUser = this;
            localPlayers.Add(this);
        }

        public void CallCmdSetBodyPreference(BodyIndex newBodyIndexPreference) => bodyIndexPreference = newBodyIndexPreference;
        public CharacterBody GetCurrentBody() => master ? master.GetBody() : null;

        private void Update() => localUser?.UpdateCachedBody();
    }

    /// <summary>A player at this machine, with a profile.</summary>
    public partial class LocalUser
    {
        public UserProfile userProfile;
        public NetworkUser currentNetworkUser;
        public CameraRigController cameraRigController;
        public int id;

        /// <summary>The last body this user controlled; kept when it is destroyed, replaced when another body comes.</summary>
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

        /// <summary>Stand-in entry: signs in a local user with a new profile and its network user (on a kept object).</summary>
        public static LocalUser AddUser(string profileName)
        {
            var user = new LocalUser { id = localUsers.Count, userProfile = new UserProfile { name = profileName } };
            var go = new GameObject("NetworkUser " + profileName);
            UnityEngine.Object.DontDestroyOnLoad(go);
            var nu = go.AddComponent<NetworkUser>();
            nu.bodyIndexPreference = SurvivorCatalog.GetBodyIndexFromSurvivorIndex(0);
            nu.SetLocalUser(user);
            localUsers.Add(user);
            AchievementManager.OnLocalUserAdded(user);
            return user;
        }
    }

    /// <summary>A player's saved progress: unlockables, achievements and the loadout (skill variant per slot).</summary>
    public partial class UserProfile
    {
        public string name;
        public readonly List<UnlockableDef> unlockables = new List<UnlockableDef>();
        public readonly List<string> achievementsList = new List<string>();
        /// <summary>Stand-in for the loadout: the chosen variant of each skill slot (primary..special) for the next run.</summary>
        public readonly int[] skillVariants = new int[4];

        public bool HasUnlockable(UnlockableDef def) => def != null && unlockables.Contains(def);
        public bool HasAchievement(string identifier) => achievementsList.Contains(identifier);

        public void GrantUnlockable(UnlockableDef def)
        {
            if (def == null || HasUnlockable(def)) return;
            unlockables.Add(def);
            Debug.Log($"Profile {name}: unlocked {def.cachedName}");
        }

        public void AddUnlockToken(string unlockableName) => GrantUnlockable(UnlockableCatalog.GetUnlockableDef(unlockableName));

        /// <summary>Records the achievement and grants its reward unlockable.</summary>
        public void AddAchievement(string identifier, bool isExternal)
        {
            if (HasAchievement(identifier)) return;
            achievementsList.Add(identifier);
            Debug.Log($"Profile {name}: achievement {identifier} granted");
            var def = AchievementManager.GetAchievementDef(identifier);
            if (def?.unlockableRewardIdentifier != null) AddUnlockToken(def.unlockableRewardIdentifier);
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public partial class MainMenuController : MonoBehaviour
    {
        public static MainMenuController instance { get; private set; }
        private void Awake() => instance = this;
        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
