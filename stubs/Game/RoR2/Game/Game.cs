// Stand-in for the game's start and its developer console (RoR2.Console): boot with the loader, the title scene, and the plain commands that play a run.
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
    /// <summary>The game's console: a bad command or argument throws.</summary>
    public partial class Console : MonoBehaviour
    {
        public static Console instance { get; private set; }
        private void Awake() => instance = this;

        public void SubmitCmd(NetworkUser sender, string cmd, bool recordSubmit = false)
        {
            // Splits on spaces only, so each call carries one command and no argument may hold a
            // space, unlike the game's console, which also reads quoted arguments and several
            // commands split by semicolons.
            var a = cmd.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return;
            var user = sender ? sender : NetworkUser.readOnlyLocalPlayersList.First();
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            Vector3 V(int i) => new Vector3(F(i), F(i + 1), F(i + 2));
            Debug.Log("> " + cmd);
            switch (a[0])
            {
                // Takes a slot (index or name) and a variant, checks them against the user's
                // preferred body, and stores the variant per slot in the profile, where the game's
                // command also names the body and keeps a loadout for each body.
                case "loadout_set_skill_variant":
                    int slot = int.TryParse(a[1], out int n) ? n : Array.IndexOf(StandIn.Game.slotNames, a[1]);
                    var locator = BodyCatalog.GetBodyPrefab(user.bodyIndexPreference)?.GetComponent<SkillLocator>();
                    var skill = locator ? locator.GetSkill((SkillSlot)slot) : null;
                    int variant = int.Parse(a[2]);
                    if (!skill || variant < 0 || variant >= skill.skillFamily.variants.Length) throw new ArgumentException($"no variant {variant} in slot {a[1]}");
                    user.localUser.userProfile.skillVariants[slot] = variant;
                    break;
                case "run_begin":
                    StandIn.Game.BeginRun(F(1));
                    break;
                case "spawn_enemy":
                    var prefab = MasterCatalog.FindMasterPrefab(a[1]);
                    if (!prefab) throw new ArgumentException("no master " + a[1]);
                    var master = Instantiate(prefab).GetComponent<CharacterMaster>();
                    master.teamIndex = TeamIndex.Monster;
                    var body = master.SpawnBody(V(2), Quaternion.identity);
                    if (F(3) > 0f && body.characterMotor) body.characterMotor.useGravity = false;
                    break;
                case "spawn_wall":
                    StandIn.Game.AddWorldBox("Wall", V(1), V(4));
                    break;
                case "language":
                    Language.SetCurrentLanguage(a[1]);
                    break;
                case "give_item":
                    var item = ItemCatalog.itemDefs.FirstOrDefault(d => d.name == a[1]);
                    if (!item || !user.master) throw new ArgumentException(!item ? "no item " + a[1] : "no run");
                    user.master.inventory.GiveItem(item, a.Length > 2 ? int.Parse(a[2]) : 1);
                    break;
                case "run_end":
                    int e = Array.IndexOf(new[] { "win", "obliterate", "lose" }, a[1]);
                    if (e < 0 || !Run.instance) throw new ArgumentException(e < 0 ? "ending: win, obliterate or lose" : "no run");
                    StandIn.Game.EndRun(new[] { RoR2Content.GameEndings.MainEnding, RoR2Content.GameEndings.ObliterationEnding, RoR2Content.GameEndings.StandardLoss }[e]);
                    break;
                default:
                    throw new ArgumentException("unknown command " + a[0]);
            }
        }
    }
}

namespace StandIn
{
    /// <summary>The game's side of the stand-in: boot, frames, a run's begin and end.</summary>
    public static partial class Game
    {
        internal static readonly string[] slotNames = { "primary", "secondary", "utility", "special" };

        /// <summary>Starts the game on this folder, up to the title with one local user.</summary>
        public static void Boot(string gameDir)
        {
            BepInEx.Paths.SetGameRoot(gameDir);
            Chainloader.Start();
            ContentManager.LoadContent();
            AchievementManager.CollectAchievementDefs(Chainloader.PluginInfos.Values.Where(p => p.Instance).Select(p => p.Instance.GetType().Assembly));
            UnityEngine.Object.DontDestroyOnLoad(new GameObject("GameRoot", typeof(RoR2.Console)));
            LocalUserManager.AddUser("Player");
            OpenTitle();
        }

        public static void Frame(float dt) => Engine.Step(dt);

        private static void OpenTitle()
        {
            Engine.LoadScene("title");
            new GameObject("MainMenu", typeof(MainMenuController));
        }

        /// <summary>Opens the flat stage; each player's survivor comes in its pod, a camera following it.</summary>
        internal static void BeginRun(float difficultyScaling)
        {
            Engine.LoadScene("stage");
            AddWorldBox("Floor", new Vector3(0f, -5f, 0f), new Vector3(4000f, 10f, 4000f));
            new GameObject("Run").AddComponent<Run>().ruleBook.difficulty = DifficultyCatalog.FindOrAdd(difficultyScaling);

            foreach (var user in NetworkUser.readOnlyLocalPlayersList)
            {
                var master = new GameObject("PlayerMaster", typeof(Inventory), typeof(CharacterMaster)).GetComponent<CharacterMaster>();
                (master.bodyPrefab, master.teamIndex, user.master) = (BodyCatalog.GetBodyPrefab(user.bodyIndexPreference), TeamIndex.Player, master);
                var body = master.SpawnBody(Vector3.zero, Quaternion.identity);
                if (body.preferredPodPrefab)
                    UnityEngine.Object.Instantiate(body.preferredPodPrefab, Vector3.zero, Quaternion.identity).GetComponent<VehicleSeat>().AssignPassenger(body.gameObject);
                for (int i = 0; i < 4; i++)
                {
                    var skill = body.skillLocator.GetSkill((SkillSlot)i);
                    int v = user.localUser.userProfile.skillVariants[i];
                    if (skill && v < skill.skillFamily.variants.Length) skill.SetBaseSkill(skill.skillFamily.variants[v].skillDef);
                }
                user.localUser.UpdateCachedBody();
                var rig = new GameObject("CameraRig", typeof(Camera), typeof(CameraRigController)) { tag = "MainCamera" }.GetComponent<CameraRigController>();
                (rig.localUserViewer, rig.target) = (user.localUser, body.gameObject);
                rig.cameraMode = CameraModePlayerBasic.playerBasic;
                Debug.Log($"Run begun at difficulty {difficultyScaling} with {body.name}");
            }
        }

        /// <summary>A box of world geometry: the stage floor or a wall.</summary>
        internal static void AddWorldBox(string name, Vector3 center, Vector3 size)
        {
            var box = new GameObject(name) { layer = LayerIndex.world.intVal };
            box.transform.position = center;
            box.AddComponent<BoxCollider>().size = size;
        }

        internal static void EndRun(GameEndingDef ending)
        {
            Run.instance.BeginGameOver(ending);
            OpenTitle();
        }
    }
}
