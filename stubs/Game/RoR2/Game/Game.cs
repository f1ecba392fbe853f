// Stand-in for the game's start and its developer console (RoR2.Console): booting with the loader, the title scene, and the plain commands that play a run.
using System;
using System.Globalization;
using System.Linq;
using BepInEx.Bootstrap;
using RoR2;
using RoR2.CameraModes;
using RoR2.ContentManagement;
using RoR2.UI.MainMenu;
using UnityEngine;

namespace RoR2
{
    /// <summary>The game's console; commands run at once, a bad command or argument throws.</summary>
    public partial class Console : MonoBehaviour
    {
        public static Console instance { get; private set; }
        private void Awake() => instance = this;

        public void SubmitCmd(NetworkUser sender, string cmd, bool recordSubmit = false)
        {
            var a = cmd.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return;
            var user = sender ? sender : NetworkUser.readOnlyLocalPlayersList.First();
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            Vector3 V(int i) => new Vector3(F(i), F(i + 1), F(i + 2));
            Debug.Log("> " + cmd);
            switch (a[0])
            {
                case "loadout_set_skill_variant":
                    SetSkillVariant(user, a[1], int.Parse(a[2]));
                    break;
                case "run_begin":
                    StandIn.Game.BeginRun(F(1));
                    break;
                case "spawn_enemy":
                    SpawnEnemy(a[1], V(2));
                    break;
                case "spawn_wall":
                    var wall = new GameObject("Wall") { layer = LayerIndex.world.intVal };
                    wall.transform.position = V(1);
                    wall.AddComponent<BoxCollider>().size = V(4);
                    break;
                case "language":
                    Language.SetCurrentLanguage(a[1]);
                    break;
                case "give_item":
                    var item = ItemCatalog.FindItemIndex(a[1]);
                    if (item == ItemIndex.None) throw new ArgumentException("no item " + a[1]);
                    if (!user.master) throw new InvalidOperationException("no run");
                    user.master.GetComponent<Inventory>().GiveItem(item, a.Length > 2 ? int.Parse(a[2]) : 1);
                    break;
                case "run_end":
                    var ending = a[1] == "win" ? RoR2Content.GameEndings.MainEnding : a[1] == "obliterate" ? RoR2Content.GameEndings.ObliterationEnding
                        : a[1] == "lose" ? RoR2Content.GameEndings.StandardLoss : throw new ArgumentException("ending: win, obliterate or lose");
                    StandIn.Game.EndRun(ending);
                    break;
                default:
                    throw new ArgumentException("unknown command " + a[0]);
            }
        }

        /// <summary>loadout_set_skill_variant &lt;primary|secondary|utility|special|0..3&gt; &lt;variant&gt;: for the next run.</summary>
        private static void SetSkillVariant(NetworkUser user, string slotName, int variant)
        {
            int slot = int.TryParse(slotName, out int n) ? n : Array.IndexOf(StandIn.Game.slotNames, slotName);
            var skill = StandIn.Game.Slots(BodyCatalog.GetBodyPrefab(user.bodyIndexPreference)?.GetComponent<SkillLocator>())[slot];
            if (!skill || variant < 0 || variant >= skill.skillFamily.variants.Length) throw new ArgumentException($"no variant {variant} in slot {slotName}");
            user.localUser.userProfile.skillVariants[slot] = variant;
        }

        /// <summary>spawn_enemy &lt;master&gt; &lt;x y z&gt;: a monster-team copy of that master with its body there; above the ground it floats.</summary>
        private static void SpawnEnemy(string masterName, Vector3 position)
        {
            var prefab = MasterCatalog.FindMasterPrefab(masterName);
            if (!prefab) throw new ArgumentException("no master " + masterName);
            var master = Instantiate(prefab).GetComponent<CharacterMaster>();
            master.teamIndex = TeamIndex.Monster;
            var body = master.SpawnBody(position, Quaternion.identity);
            if (position.y > 0f && body.characterMotor) body.characterMotor.useGravity = false;
        }
    }
}

namespace StandIn
{
    /// <summary>The game's side of the stand-in: boot, frames, and the run's begin and end.</summary>
    public static partial class Game
    {
        internal static readonly string[] slotNames = { "primary", "secondary", "utility", "special" };

        internal static GenericSkill[] Slots(SkillLocator l) => l ? new[] { l.primary, l.secondary, l.utility, l.special } : new GenericSkill[4];

        /// <summary>Starts the game on this folder: loader and plugins, content, achievements, one local user, the title.</summary>
        public static void Boot(string gameDir)
        {
            BepInEx.Paths.SetGameRoot(gameDir);
            Chainloader.Start();
            ContentManager.LoadContent();
            AchievementManager.CollectAchievementDefs(Chainloader.PluginInfos.Values.Where(p => p.Instance).Select(p => p.Instance.GetType().Assembly));
            var root = new GameObject("GameRoot");
            UnityEngine.Object.DontDestroyOnLoad(root);
            root.AddComponent<RoR2.Console>();
            LocalUserManager.AddUser("Player");
            OpenTitle();
        }

        public static void Frame(float dt) => Engine.Step(dt);

        private static void OpenTitle()
        {
            Engine.LoadScene("title");
            new GameObject("MainMenu").AddComponent<MainMenuController>();
        }

        /// <summary>Opens the flat stage and starts a run at this difficulty with each local player's chosen survivor, loadout and camera.</summary>
        internal static void BeginRun(float difficultyScaling)
        {
            Engine.LoadScene("stage");
            var stage = new GameObject("Stage");
            stage.AddComponent<Stage>();
            var floor = new GameObject("Floor") { layer = LayerIndex.world.intVal };
            floor.transform.SetParent(stage.transform);
            floor.transform.position = new Vector3(0f, -5f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(4000f, 10f, 4000f);
            new GameObject("Run").AddComponent<Run>().selectedDifficulty = DifficultyCatalog.FindOrAdd(difficultyScaling);

            foreach (var user in RoR2.NetworkUser.readOnlyLocalPlayersList)
            {
                var master = new GameObject("PlayerMaster", typeof(Inventory), typeof(CharacterMaster)).GetComponent<CharacterMaster>();
                master.bodyPrefab = BodyCatalog.GetBodyPrefab(user.bodyIndexPreference);
                master.teamIndex = TeamIndex.Player;
                user.master = master;
                var body = master.SpawnBody(Vector3.zero, Quaternion.identity);
                if (body.preferredPodPrefab)
                    UnityEngine.Object.Instantiate(body.preferredPodPrefab, body.transform.position, body.transform.rotation).GetComponent<VehicleSeat>().AssignPassenger(body.gameObject);
                var skills = Slots(body.skillLocator);
                for (int i = 0; i < 4; i++)
                {
                    int v = user.localUser.userProfile.skillVariants[i];
                    if (skills[i] && v < skills[i].skillFamily.variants.Length) skills[i].SetBaseSkill(skills[i].skillFamily.variants[v].skillDef);
                }
                var rig = new GameObject("CameraRig").AddComponent<CameraRigController>();
                rig.localUserViewer = user.localUser;
                rig.target = body.gameObject;
                rig.cameraMode = CameraModePlayerBasic.playerBasic;
                user.localUser.cameraRigController = rig;
                Debug.Log($"Run begun at difficulty {difficultyScaling} with {body.name}");
            }
        }

        /// <summary>Ends the run with this ending (every client hears it) and goes back to the title.</summary>
        internal static void EndRun(GameEndingDef ending)
        {
            if (!Run.instance) throw new InvalidOperationException("no run");
            foreach (var user in LocalUserManager.readOnlyLocalUsersList) user.UpdateCachedBody();
            Run.instance.BeginGameOver(ending);
            OpenTitle();
        }
    }
}
