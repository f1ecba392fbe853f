/*
 * Lets an outside process drive the running game through two text files, but only when the dev
 * config flag is set at startup. Init binds the config entries and, if the flag is on, creates a
 * persistent object that carries the component. Update polls the command file every quarter
 * second, queues its non-blank lines and starts one Run coroutine at a time. Run splits each line
 * into a command word and an argument string, then dispatches to small helpers that inspect or
 * drive the local player, camera, materials, animator and scene. Every reply is appended to the
 * output file through Write, and commands that span frames hand back a coroutine that Run waits on
 * before the next line starts.
 */
using BepInEx.Configuration;
using KinematicCharacterController;
using RoR2;
using RoR2.UI.MainMenu;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace JohnPorkMod.Survivors.JohnPork
{
    // Ponte de desenvolvimento: roda só com a config da ponte ligada.
    // O agente escreve uma linha em cmd.txt, este arquivo executa no jogo e responde em out.txt.
    public class DevBridge : MonoBehaviour
    {
        /// <summary>
        /// Read once by Init; when it is false at startup, no bridge object is created at all.
        /// </summary>
        public static ConfigEntry<bool> bridgeEnabled;
        /// <summary>
        /// Base folder for cmd.txt, out.txt, the shots folder and the ref folder used by matdump;
        /// it is read on every access through Dir, so the path properties follow the current config
        /// value.
        /// </summary>
        public static ConfigEntry<string> folder;
        /// <summary>
        /// Trimmed, non-blank command lines waiting to run, in file order.
        /// </summary>
        private readonly Queue<string> queue = new();
        /// <summary>
        /// True while a Run coroutine is in progress, including any coroutine it waits on; Update
        /// starts nothing new while it is set.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Seconds left until the next check for cmd.txt, counted in unscaled time.
        /// </summary>
        private float poll;
        private string Dir
        {
            get { return folder.Value; }
        }
        private string CmdPath
        {
            get { return Path.Combine(Dir, "cmd.txt"); }
        }
        private string OutPath
        {
            get { return Path.Combine(Dir, "out.txt"); }
        }

        public static void Init()
        {
            // Both entries are bound before the flag check so they exist in the config even when
            // the bridge stays off.
            bridgeEnabled = JohnPorkPlugin.instance.Config.Bind("9. Dev", "Ponte de testes", false, "Só para desenvolvimento");
            folder = JohnPorkPlugin.instance.Config.Bind("9. Dev", "Pasta da ponte", @"C:\mods\johnpork\.bridge", "Pasta de comandos");
            if (!bridgeEnabled.Value)
            {
                return;
            }
            // CreateDirectory leaves an existing folder as it is, so repeated launches need no
            // check, and later appends and screenshot writes have their folders ready.
            Directory.CreateDirectory(folder.Value);
            Directory.CreateDirectory(Path.Combine(folder.Value, "shots"));
            var go = new GameObject("JohnPorkDevBridge");
            // Kept across scene loads so the queue and polling survive moves between the title
            // screen and stages.
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<DevBridge>();
            // Keeps Update running while the game window is unfocused, so commands are still
            // picked up when another program has focus.
            Application.runInBackground = true;
            Log.Warning("Ponte de testes ATIVA em " + folder.Value);
        }
        private void Write(string line)
        {
            // Each reply is one appended line prefixed with real seconds since startup to one
            // decimal, so 12.345 becomes [12.3]; this class never clears the file, so replies
            // accumulate.
            File.AppendAllText(OutPath, string.Format("[{0:0.0}] {1}\n", Time.realtimeSinceStartup, line), System.Text.Encoding.UTF8);
        }
        /// <summary>
        /// Polling and dispatch are split: the file is read at most every 0.25 s, but a queued
        /// command can start on any frame once the previous one has finished.
        /// </summary>
        private void Update()
        {
            // Unscaled time keeps polling going when the time scale is zero.
            poll -= Time.unscaledDeltaTime;
            if (poll <= 0f)
            {
                poll = 0.25f;
                if (File.Exists(CmdPath))
                {
                    var lines = File.ReadAllLines(CmdPath);
                    // The file is deleted right after reading so each batch of lines is queued
                    // only once; the writer makes a new cmd.txt for the next batch.
                    File.Delete(CmdPath);
                    foreach (var c in lines)
                    {
                        if (!string.IsNullOrWhiteSpace(c))
                        {
                            queue.Enqueue(c.Trim());
                        }
                    }
                }
            }
            // Only one command runs at a time, so lines run strictly in the order they were
            // written.
            if (!busy && queue.Count > 0)
            {
                StartCoroutine(Run(queue.Dequeue()));
            }
        }
        /// <summary>
        /// First local player's network user, or null when that list is empty.
        /// </summary>
        private static NetworkUser LocalUser
        {
            get { return NetworkUser.readOnlyLocalPlayersList.FirstOrDefault(); }
        }
        /// <summary>
        /// Null when there is no local user or it has no master; callers check it before use.
        /// </summary>
        private static CharacterBody PlayerBody
        {
            get { return LocalUser?.master?.GetBody(); }
        }
        /// <summary>
        /// Waits in real time, for up to 180 s, for the title scene with a loaded local user and a
        /// main menu; it checks every 0.5 s and writes a timeout line if the limit passes.
        /// </summary>
        private IEnumerator WaitReady()
        {
            float end = Time.realtimeSinceStartup + 180f;
            while (Time.realtimeSinceStartup < end)
            {
                if (SceneManager.GetActiveScene().name == "title" && LocalUserManager.readOnlyLocalUsersList.Count > 0 && MainMenuController.instance)
                {
                    // An extra 3 s settle after the conditions first hold, before reporting ready.
                    yield return new WaitForSecondsRealtime(3f);
                    Write("pronto: título e perfil carregados");
                    yield break;
                }
                yield return new WaitForSecondsRealtime(0.5f);
            }
            Write("waitready: tempo esgotado");
        }
        /// <summary>
        /// Used by the sleep command so a script can pause between queued commands without blocking
        /// frames.
        /// </summary>
        private IEnumerator Sleep(float s)
        {
            yield return new WaitForSecondsRealtime(s);
        }
        /// <summary>
        /// Sets the local user's body preference to the survivor built from the mod's body prefab;
        /// a missing user or survivor throws into Run's catch and comes back as an ERRO line.
        /// </summary>
        private void Select()
        {
            var def = SurvivorCatalog.FindSurvivorDefFromBody(JohnPorkSurvivor.bodyPrefab);
            LocalUser.CallCmdSetBodyPreference(SurvivorCatalog.GetBodyIndexFromSurvivorIndex(def.survivorIndex));
            Write("select ok: " + def.cachedName);
        }
        /// <summary>
        /// Presses the named slot once per physics step until the deadline; the do-while makes even
        /// a zero duration try once, and an unknown slot name only waits out the time without
        /// firing.
        /// </summary>
        private IEnumerator UseSkill(string slot, float seconds)
        {
            // The deadline uses scaled Time.time, so while game time is stopped the loop does not
            // reach its end.
            float end = Time.time + seconds;
            do
            {
                // The body is fetched on every step because it can appear, die or be replaced
                // while the coroutine runs.
                var body = PlayerBody;
                if (body)
                {
                    GenericSkill sk = null;
                    switch (slot)
                    {
                        case "primary":
                            sk = body.skillLocator.primary;
                            break;
                        case "secondary":
                            sk = body.skillLocator.secondary;
                            break;
                        case "utility":
                            sk = body.skillLocator.utility;
                            break;
                        case "special":
                            sk = body.skillLocator.special;
                            break;
                    }
                    if (sk)
                    {
                        sk.ExecuteIfReady();
                    }
                }
                yield return new WaitForFixedUpdate();
            }
            while (Time.time < end);
        }
        /// <summary>
        /// Returns the closest living body on any team other than the player's, compared by squared
        /// distance, which gives the same order as true distance without a square root; it is null
        /// when none qualify, and the player is excluded by the team test.
        /// </summary>
        private CharacterBody NearestEnemy(CharacterBody player)
        {
            return CharacterBody.readOnlyInstancesList
                .Where(b => b && b.healthComponent && b.healthComponent.alive && b.teamComponent.teamIndex != player.teamComponent.teamIndex)
                .OrderBy(b => (b.corePosition - player.corePosition).sqrMagnitude)
                .FirstOrDefault();
        }
        /// <summary>
        /// Applies the damage directly to the local body; NonLethal keeps the hit from killing and
        /// BypassArmor skips armor reduction, so with no shield, hurt 50 at 110 hp reports about
        /// 60.
        /// </summary>
        private void Hurt(float amount)
        {
            var body = PlayerBody;
            if (!body)
            {
                Write("sem corpo");
                return;
            }
            body.healthComponent.TakeDamage(new DamageInfo { damage = amount, position = body.corePosition, procCoefficient = 0f, damageType = DamageType.NonLethal | DamageType.BypassArmor });
            Write(string.Format("hurt {0}: hp {1:0}", amount, body.healthComponent.health));
        }
        /// <summary>
        /// Launches the body straight up at v units per second, replacing its current velocity, so
        /// any horizontal motion is dropped.
        /// </summary>
        private void Hop(float v)
        {
            var body = PlayerBody;
            if (!body)
            {
                Write("sem corpo");
                return;
            }
            // Ungrounding first keeps the motor from snapping the body back to the floor on its
            // next update, which would cancel the upward velocity.
            body.characterMotor.Motor.ForceUnground(0.1f);
            body.characterMotor.velocity = new Vector3(0f, v, 0f);
        }
        /// <summary>
        /// Ejects the local body from whatever vehicle seat holds it, such as a drop pod, and
        /// reports when there is no body or no seat.
        /// </summary>
        private void ExitPod()
        {
            var body = PlayerBody;
            if (!body)
            {
                Write("sem corpo");
                return;
            }
            var seat = body.currentVehicle;
            if (!seat)
            {
                Write("não está em veículo");
                return;
            }
            seat.EjectPassenger(body.gameObject);
            Write("saiu da cápsula");
        }
        private void Look()
        {
            var body = PlayerBody;
            if (!body)
            {
                Write("sem corpo");
                return;
            }
            var near = NearestEnemy(body);
            if (!near)
            {
                Write("sem inimigos");
                return;
            }
            // Measured from the aim origin rather than the body center, so the camera pitch points
            // where shots start.
            var to = near.corePosition - body.inputBank.aimOrigin;
            // Olha igual ao mouse: pela visão de quem comanda a câmera, não pela direção do corpo.
            var cam = CameraRigController.readOnlyInstancesList.FirstOrDefault(c => c.localUserViewer != null);
            // The as cast yields null for any camera mode other than the basic player one; in that
            // case only the body is turned.
            var mode = cam ? cam.cameraMode?.DebugGetInstanceData(cam) as RoR2.CameraModes.CameraModePlayerBasic.InstanceData : null;
            if (mode != null)
            {
                mode.SetPitchYawFromLookVector(to.normalized);
            }
            // Zeroing y keeps the body upright while turning it toward the target.
            body.characterDirection.forward = new Vector3(to.x, 0f, to.z);
            Write(string.Format("look {0} a {1:0.0}m", near.GetDisplayName(), to.magnitude));
        }
        /// <summary>
        /// Logs each renderer's material, shader keywords and shader properties for one body, then
        /// saves its main and normal textures as PNGs under ref; it works on a live instance or, if
        /// none is spawned, on the catalog prefab.
        /// </summary>
        private void MatDump(string bodyName)
        {
            // StartsWith matches spawned instances whose names carry a suffix, such as
            // XBody(Clone) for XBody.
            var body = CharacterBody.readOnlyInstancesList.FirstOrDefault(b => b && b.name.StartsWith(bodyName));
            var prefab = body ? body.gameObject : BodyCatalog.FindBodyPrefab(bodyName);
            var model = prefab ? prefab.GetComponent<ModelLocator>()?.modelTransform : null;
            var cm = model ? model.GetComponent<CharacterModel>() : null;
            if (!cm)
            {
                Write("matdump: sem CharacterModel em " + bodyName);
                return;
            }
            Write(string.Format("matdump {0}: {1} renderers", bodyName, cm.baseRendererInfos.Length));
            var dir = Path.Combine(Dir, "ref");
            Directory.CreateDirectory(dir);
            var order = 0;
            // Uses the model's declared renderer infos when there are any; otherwise it falls back
            // to every mesh or skinned renderer under the model, inactive ones included, with no
            // default material.
            var list = cm.baseRendererInfos.Length > 0
                ? cm.baseRendererInfos.Select(r => (r.renderer, r.defaultMaterial)).ToArray()
                : model.GetComponentsInChildren<Renderer>(true).Where(r => r is SkinnedMeshRenderer || r is MeshRenderer).Select(r => (r, (Material)null)).ToArray();
            foreach (var (r, im) in list)
            {
                // Prefers the declared default material and otherwise takes the renderer's shared
                // material, so the fallback list still finds materials.
                var mat = im ? im : r ? r.sharedMaterial : null;
                if (!mat)
                {
                    Write(string.Format("matdump {0}[{1}] {2}: sem material", bodyName, order, r?.name));
                    // The index advances even for skipped renderers, so log indices and file names
                    // keep each renderer's position in the list.
                    order++;
                    continue;
                }
                var sb = new System.Text.StringBuilder();
                sb.Append(string.Format("matdump {0}[{1}] {2} mat {3} shader {4} keywords [{5}]", bodyName, order, r?.name, mat.name, mat.shader.name, string.Join(",", mat.shaderKeywords)));
                // Only float, range, color and texture properties are printed; other property
                // types and unset textures are left out.
                for (var i = 0; i < mat.shader.GetPropertyCount(); i++)
                {
                    var pn = mat.shader.GetPropertyName(i);
                    var pt = mat.shader.GetPropertyType(i);
                    if (pt == ShaderPropertyType.Float || pt == ShaderPropertyType.Range)
                    {
                        sb.Append(string.Format(" {0}={1:0.###}", pn, mat.GetFloat(pn)));
                    }
                    else if (pt == ShaderPropertyType.Color)
                    {
                        sb.Append(string.Format(" {0}={1}", pn, mat.GetColor(pn)));
                    }
                    else if (pt == ShaderPropertyType.Texture)
                    {
                        var t = mat.GetTexture(pn);
                        if (t)
                        {
                            sb.Append(string.Format(" {0}={1}({2}x{3})", pn, t.name, t.width, t.height));
                        }
                    }
                }
                Write(sb.ToString());
                // Salva a textura como ela sai do shader: BC3 do jogo não lê direto, então descompacta via GPU.
                foreach (var tn in new[] { "_MainTex", "_NormalTex" })
                {
                    Write("  tex " + tn);
                    var t = mat.HasProperty(tn) ? mat.GetTexture(tn) : null;
                    if (t)
                    {
                        // The temporary target matches the source size and uses 8-bit sRGB, so
                        // Blit writes decoded colors that ReadPixels can copy back to the CPU.
                        var rt = RenderTexture.GetTemporary(t.width, t.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                        Graphics.Blit(t, rt);
                        // ReadPixels reads from the active render target, so the target is
                        // switched here and the previous one is restored before release so later
                        // rendering is undisturbed.
                        var prev = RenderTexture.active;
                        RenderTexture.active = rt;
                        var png = new Texture2D(t.width, t.height, TextureFormat.RGBA32, false);
                        png.ReadPixels(new Rect(0, 0, t.width, t.height), 0, 0);
                        png.Apply();
                        RenderTexture.active = prev;
                        RenderTexture.ReleaseTemporary(rt);
                        // The file name joins body, renderer index and property, so XBody, 0 and
                        // _MainTex give XBody_0_MainTex.png; a rerun overwrites it.
                        File.WriteAllBytes(Path.Combine(dir, string.Format("{0}_{1}{2}.png", bodyName, order, tn)), png.EncodeToPNG());
                        // The readback texture is destroyed after encoding because Unity objects
                        // are not freed by the garbage collector.
                        UnityEngine.Object.Destroy(png);
                    }
                }
                order++;
            }
        }
        /// <summary>
        /// Turns the view by yawDelta degrees from where the camera now faces, sets an absolute
        /// pitch of pitchUp degrees above the horizon, and then faces the body the same way.
        /// </summary>
        private void Aim(float yawDelta, float pitchUp)
        {
            var cam = CameraRigController.readOnlyInstancesList.FirstOrDefault(c => c.localUserViewer != null);
            var mode = cam ? cam.cameraMode?.DebugGetInstanceData(cam) as RoR2.CameraModes.CameraModePlayerBasic.InstanceData : null;
            if (mode == null)
            {
                Write("sem câmera");
                return;
            }
            // Giro relativo na horizontal (mira livre entre cena e tela) e inclinação vertical controlada.
            var flat = Vector3.ProjectOnPlane(cam.transform.forward, Vector3.up).normalized;
            flat = Quaternion.AngleAxis(yawDelta, Vector3.up) * flat;
            var up = pitchUp * Mathf.Deg2Rad;
            // flat is horizontal and of unit length, so flat times cos plus up times sin is a unit
            // vector at the pitch angle; pitchUp 30 gives 0.866 flat plus 0.5 up, and a negative
            // value looks down.
            mode.SetPitchYawFromLookVector(flat * Mathf.Cos(up) + Vector3.up * Mathf.Sin(up));
            var body = PlayerBody;
            if (body)
            {
                body.characterDirection.forward = flat;
            }
            Write(string.Format("aim giro {0} inclinação {1}", yawDelta, pitchUp));
        }
        /// <summary>
        /// For each body with a model, logs the world-space box that covers all its mesh and
        /// skinned renderers, plus the model's world scale.
        /// </summary>
        private void Size()
        {
            foreach (var body in CharacterBody.readOnlyInstancesList.Where(b => b && b.modelLocator && b.modelLocator.modelTransform))
            {
                var rs = body.modelLocator.modelTransform.GetComponentsInChildren<Renderer>(true).Where(r => r is SkinnedMeshRenderer || r is MeshRenderer).ToArray();
                if (rs.Length == 0)
                {
                    continue;
                }
                // Seeding from the first renderer's bounds keeps the box from also covering the
                // world origin, as an empty Bounds would.
                var b = rs[0].bounds;
                foreach (var r in rs)
                {
                    b.Encapsulate(r.bounds);
                }
                // Height is the box's y size and width its x size in world axes, so the width
                // changes with the body's facing.
                Write(string.Format("size {0}: altura {1:0.00} largura {2:0.00} escala modelo {3}", body.name, b.size.y, b.size.x, body.modelLocator.modelTransform.lossyScale));
            }
        }
        /// <summary>
        /// Known state names; the animator reports only hashes, so Anim hashes each of these names
        /// to turn a hash back into readable text.
        /// </summary>
        private static readonly string[] animStates = { "BufferEmpty", "Idle", "Run", "Sprint", "Jump", "AscendDescend", "Slap1", "Slap2", "Slap3", "Throw", "Answer", "Charge" };
        private void Anim()
        {
            // Falls back to the raw hash number for states not in the list.
            string Name(int h)
            {
                return animStates.FirstOrDefault(n => Animator.StringToHash(n) == h) ?? h.ToString();
            }
            var body = PlayerBody;
            var anim = body && body.modelLocator ? body.modelLocator.modelTransform.GetComponent<Animator>() : null;
            if (!anim)
            {
                Write("sem animator");
                return;
            }
            // Writes one line per animator layer with its weight, current state and normalized
            // time; normalizedTime counts loops, so 2.5 means halfway through the third pass.
            for (var i = 0; i < anim.layerCount; i++)
            {
                var it = anim.GetCurrentAnimatorStateInfo(i);
                // During a transition, the destination state is appended after an arrow.
                var lbl = anim.IsInTransition(i) ? " -> " + Name(anim.GetNextAnimatorStateInfo(i).shortNameHash) : "";
                Write(string.Format("anim [{0}] {1} peso {2:0.00} estado {3} t {4:0.00}{5}", i, anim.GetLayerName(i), anim.GetLayerWeight(i), Name(it.shortNameHash), it.normalizedTime, lbl));
            }
        }
        /// <summary>
        /// Writes one line of player stats, skill cooldowns and stocks, the charge armor buff and
        /// grounding, then one line per other living body of any team, with its health,
        /// Ringing.buff stack count, distance, and the state its hurt-stun machine is in.
        /// </summary>
        private void State()
        {
            var player = PlayerBody;
            if (!player)
            {
                Write("sem corpo");
                return;
            }
            var sl = player.skillLocator;
            Write(string.Format("player {0} hp {1:0}/{2:0} armor {3:0} dmg {4:0.0} speed {5:0.0} lvl {6} ",
                player.GetDisplayName(), player.healthComponent.health, player.healthComponent.fullHealth, player.armor, player.damage, player.moveSpeed, player.level) +
                string.Format("cd p {0:0.0} s {1:0.0}({2}) u {3} {4:0.0}({5}) r {6} {7:0.0} ",
                sl.primary.cooldownRemaining, sl.secondary.cooldownRemaining, sl.secondary.stock,
                sl.utility.skillDef?.skillName, sl.utility.cooldownRemaining, sl.utility.stock,
                sl.special.skillDef?.skillName, sl.special.cooldownRemaining) +
                string.Format("chargeArmor {0} pos {1} grounded {2}", player.HasBuff(JohnPorkSurvivor.chargeArmorBuff), player.footPosition, player.characterMotor.isGrounded));
            foreach (var b in CharacterBody.readOnlyInstancesList.Where(b => b && b != player && b.healthComponent && b.healthComponent.alive))
            {
                var d = (b.corePosition - player.corePosition).magnitude;
                // The stun column is empty when the body has no SetStateOnHurt or its machine has
                // no state.
                Write(string.Format("  {0} hp {1:0}/{2:0} tocando {3} dist {4:0.0} stun {5}", b.GetDisplayName(), b.healthComponent.health, b.healthComponent.fullHealth, b.GetBuffCount(Ringing.buff), d, b.GetComponent<SetStateOnHurt>()
                    ?.targetStateMachine?.state?.GetType().Name));
            }
        }
        /// <summary>
        /// Runs one command line: the first word, lowercased, picks the action and the rest of the
        /// line is its argument. Synchronous actions finish inside the try, while longer ones set
        /// hold, which is awaited outside the try because C# forbids yield return in a try block
        /// that has a catch.
        /// </summary>
        private IEnumerator Run(string line)
        {
            busy = true;
            var parts = line.Split(' ');
            var cmd = parts[0].ToLowerInvariant();
            // Only the command word's length is used, so 'skill secondary 0.5' gives arg
            // 'secondary 0.5', and a bare 'look' gives an empty arg.
            var arg = line.Length > cmd.Length ? line.Substring(cmd.Length).Trim() : "";
            Write("> " + line);
            // ExecuteIfReady precisa rodar dentro do FixedUpdate do jogo; por isso o disparo fica numa espera curta do próprio jogo.
            IEnumerator hold = null;
            // Any exception from parsing or a helper, such as a missing number for hurt, becomes
            // an ERRO line instead of stopping the bridge, and busy is still cleared below.
            try
            {
                switch (cmd)
                {
                    case "console":
                        RoR2.Console.instance.SubmitCmd(LocalUser, arg, false);
                        break;
                    case "select":
                        Select();
                        break;
                    case "shot":
                        var path = Path.Combine(Dir, "shots", arg + ".png");
                        ScreenCapture.CaptureScreenshot(path);
                        Write("shot " + path);
                        break;
                    case "skill":
                        var sa = arg.Split(' ');
                        // Without a duration, the slot is pressed for 0.1 s.
                        hold = UseSkill(sa[0], sa.Length > 1 ? Single.Parse(sa[1], CultureInfo.InvariantCulture) : 0.1f);
                        break;
                    case "hurt":
                        Hurt(Single.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "hop":
                        Hop(Single.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "exitpod":
                        ExitPod();
                        break;
                    case "look":
                        Look();
                        break;
                    case "size":
                        Size();
                        break;
                    case "aim":
                        var ap = arg.Split(' ');
                        // Both the yaw and pitch numbers are required; a missing one throws and is
                        // reported by the catch.
                        Aim(Single.Parse(ap[0], CultureInfo.InvariantCulture), Single.Parse(ap[1], CultureInfo.InvariantCulture));
                        break;
                    case "matdump":
                        // Several body names separated by spaces are dumped one after another.
                        var mds = arg.Split(' ');
                        for (var i = 0; i < mds.Length; i++)
                        {
                            MatDump(mds[i]);
                        }
                        break;
                    case "skin":
                        var body = PlayerBody;
                        var ctrl = body ? body.modelLocator.modelTransform.GetComponent<ModelSkinController>() : null;
                        if (ctrl)
                        {
                            // The index is applied and then looked up in the skin list for the
                            // reply; an index outside the list ends in the catch.
                            ctrl.ApplySkin(Int32.Parse(arg));
                            Write(string.Format("skin {0} de {1}: {2}", arg, ctrl.skins.Length, ctrl.skins[Int32.Parse(arg)].nameToken));
                        }
                        else
                        {
                            Write("sem ModelSkinController");
                        }
                        break;
                    case "token":
                        Write("token " + arg + " = " + Language.GetString(arg));
                        break;
                    case "ach":
                        // Reports whether the achievement exists, its reward unlockable, and
                        // whether the first local profile owns that unlockable and has the
                        // achievement.
                        var ad = AchievementManager.GetAchievementDef(arg);
                        var ud = ad != null ? UnlockableCatalog.GetUnlockableDef(ad.unlockableRewardIdentifier) : null;
                        var prof = LocalUserManager.GetFirstLocalUser()?.userProfile;
                        Write(string.Format("ach {0}: def {1} unlockable {2} tem {3} conquista feita {4}", arg, ad != null, ud?.cachedName, prof != null && ud != null && prof.HasUnlockable(ud), prof != null && prof.HasAchievement(arg)));
                        break;
                    case "badshaders":
                        // Scans the renderers on active objects; disabled renderers are skipped.
                        var allr = UnityEngine.Object.FindObjectsOfType<Renderer>();
                        for (int i = 0; i < allr.Length; i++)
                        {
                            var rr = allr[i];
                            if (!rr.enabled) continue;
                            var ms = rr.sharedMaterials;
                            for (int j = 0; j < ms.Length; j++)
                            {
                                var m = ms[j];
                                // On a particle renderer, the second slot is the trail material,
                                // so it is checked only when trails are enabled.
                                if (rr is ParticleSystemRenderer && j == 1 && rr.GetComponent<ParticleSystem>()?.trails.enabled != true) continue;
                                // Flags a slot whose material or shader is missing, whose shader
                                // the GPU cannot run, or whose shader name contains Error.
                                if (!m || !m.shader || !m.shader.isSupported || m.shader.name.Contains("Error"))
                                {
                                    Write($"shader ruim: {rr.transform.root.name}/{rr.name} ({rr.GetType().Name}) slot {j} mat {(m ? m.name : "NULL")} shader {(m ? (m.shader ? m.shader.name : "null") : "null")}");
                                }
                            }
                        }
                        Write("badshaders fim");
                        break;
                    case "anim":
                        Anim();
                        break;
                    case "state":
                        State();
                        break;
                    case "waitready":
                        hold = WaitReady();
                        break;
                    case "sleep":
                        hold = Sleep(Single.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    default:
                        Write("comando desconhecido");
                        break;
                }
            }
            catch (Exception e)
            {
                Write("ERRO " + e.GetType().Name + ": " + e.Message);
            }
            // Waiting on the nested coroutine keeps busy set until waitready, sleep or skill
            // completes, so the next queued line waits too.
            if (hold != null)
            {
                yield return hold;
            }
            // Cleared last so Update can start the next queued line.
            busy = false;
        }
    }
}
