// Stand-in for the game's players (RoR2, RoR2.UI.MainMenu): network and local users, the user profile with its unlocks and loadout, and the main menu.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public partial class NetworkUser : MonoBehaviour
    {
        internal static readonly List<NetworkUser> localPlayers = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyLocalPlayersList = localPlayers.AsReadOnly();

        public LocalUser localUser;
        public BodyIndex bodyIndexPreference = BodyIndex.None;
        public CharacterMaster master { get; internal set; }

        /// <summary>
        /// The preference is applied at once here, where the game sends it to the server as a
        /// network command.
        /// </summary>
        public void CallCmdSetBodyPreference(BodyIndex newBodyIndexPreference) => bodyIndexPreference = newBodyIndexPreference;
    }

    public partial class LocalUser
    {
        public UserProfile userProfile;
        public NetworkUser currentNetworkUser;

        /// <summary>The last body this user had, kept when destroyed.</summary>
        public CharacterBody cachedBody { get; private set; }
        public event Action onBodyChanged;

        internal void UpdateCachedBody()
        {
            var body = currentNetworkUser.master ? currentNetworkUser.master.GetBody() : null;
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

        /// <summary>Stand-in entry: signs in a local user preferring the first survivor.</summary>
        public static LocalUser AddUser(string profileName)
        {
            var go = new GameObject("NetworkUser " + profileName);
            UnityEngine.Object.DontDestroyOnLoad(go);
            var network = go.AddComponent<NetworkUser>();
            var user = new LocalUser { userProfile = new UserProfile { name = profileName }, currentNetworkUser = network };
            (network.localUser, network.bodyIndexPreference) = (user, SurvivorCatalog.GetBodyIndexFromSurvivorIndex(0));
            NetworkUser.localPlayers.Add(network);
            localUsers.Add(user);
            AchievementManager.OnLocalUserAdded(user);
            return user;
        }
    }

    /// <summary>A player's progress and loadout (skill variant per slot).</summary>
    public partial class UserProfile
    {
        public string name;
        public readonly List<UnlockableDef> unlockables = new List<UnlockableDef>();
        public readonly List<string> achievementsList = new List<string>();
        /// <summary>
        /// One variant per slot is shared by every body, where the game's profile keeps a loadout
        /// for each body.
        /// </summary>
        public readonly int[] skillVariants = new int[4];

        public bool HasUnlockable(UnlockableDef def) => unlockables.Contains(def);
        public bool HasAchievement(string identifier) => achievementsList.Contains(identifier);

        public void AddAchievement(string identifier)
        {
            if (HasAchievement(identifier)) return;
            achievementsList.Add(identifier);
            Debug.Log($"Profile {name}: achievement {identifier} granted");
            var def = UnlockableCatalog.GetUnlockableDef(AchievementManager.GetAchievementDef(identifier).unlockableRewardIdentifier);
            if (!def || HasUnlockable(def)) return;
            unlockables.Add(def);
            Debug.Log($"Profile {name}: unlocked {def.cachedName}");
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public partial class MainMenuController : MonoBehaviour
    {
        public static MainMenuController instance { get; private set; }
        private void Awake() => instance = this;
    }
}
