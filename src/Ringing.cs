/*
 * Tracks a stacking ringing debuff on enemies. On the server, hits tagged with either of two
 * reserved modded damage types add stacks. A timer component on each victim clears the stacks
 * after a quiet period and limits how often the vibrate sound plays. A persistent spawner polls
 * every character body each frame and creates one floating phone indicator for each body that has
 * stacks. Each indicator destroys itself once the stacks are gone, and the spawner then drops its
 * entry. Init must run first, because everything else reads the buff and sprites it sets.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JohnPorkMod.Survivors.JohnPork
{
    /// <summary>Stack de ringing: o celular do JohnPork que toca em quem for pego pelo golpe dele.</summary>
    public static class Ringing
    {
        /// <summary>
        /// Stays null until Init runs, which is why the spawner checks it before reading any buff
        /// counts.
        /// </summary>
        public static BuffDef buff;
        public static DamageAPI.ModdedDamageType applyOne;
        public static DamageAPI.ModdedDamageType applyTwo;
        public static Sprite phoneSprite;
        public static Sprite pipSprite;

        public static void Init()
        {
            phoneSprite = JohnPorkAssets.LoadSprite("Icons/texRingingBuff.png", 256f, false);
            pipSprite = JohnPorkAssets.LoadSprite("Icons/texPip.png", 256f, false);

            buff = Modules.Content.CreateAndAddBuff("bdJohnPorkRinging", phoneSprite, new Color(0.35f, 0.85f, 0.45f), canStack: true, isDebuff: true);

            // A hit tagged applyOne adds one stack, and a hit tagged applyTwo adds the configured
            // phone stack count. A hit carrying both tags adds both amounts.
            applyOne = DamageAPI.ReserveDamageType();
            applyTwo = DamageAPI.ReserveDamageType();
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;

            // Keeping the host object alive across scene loads lets the spawner go on polling from
            // one stage to the next.
            GameObject spawnerHost = new GameObject("JohnPorkRingingIndicators");
            UnityEngine.Object.DontDestroyOnLoad(spawnerHost);
            spawnerHost.AddComponent<RingingIndicatorSpawner>();
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            if (report?.damageInfo is null || !report.victimBody) return;
            DamageInfo info = report.damageInfo;
            if (info.procChainMask.mask != 0u) return;                    // golpe que nasceu de proc não aplica
            if (info.damageColorIndex == DamageColorIndex.Item) return;   // nem dano de item
            // Hits with a proc coefficient of zero or less never add stacks.
            if (info.procCoefficient <= 0f) return;

            int amount = 0;
            if (DamageAPI.HasModdedDamageType(info, applyOne)) amount += 1;
            if (DamageAPI.HasModdedDamageType(info, applyTwo)) amount += JohnPorkConfig.phoneStacks.Value;
            // For example, a hit with both tags and phoneStacks set to 3 adds 4 stacks.
            if (amount > 0) AddStacks(report.victimBody, amount);
        }

        [Server]
        public static void AddStacks(CharacterBody victim, int amount)
        {
            if (!NetworkServer.active || !victim || !victim.healthComponent || !victim.healthComponent.alive) return;

            int max = JohnPorkConfig.ringingMaxStacks.Value;
            // The count is set outright, not added, so it is clamped here. With a max of 5, 4
            // current stacks and 3 new ones, the result is 5.
            int stacks = Mathf.Min(max, victim.GetBuffCount(buff) + amount);
            victim.SetBuffCount(buff.buffIndex, stacks);

            // The timer component is added once per body and reused on every later hit.
            RingingTimer timer = victim.GetComponent<RingingTimer>();
            if (!timer) timer = victim.gameObject.AddComponent<RingingTimer>();
            // Each new hit restarts the expiry window, even when the body is already at max
            // stacks. Buzz then plays the vibrate sound, subject to its own throttle.
            timer.Refresh();
            timer.Buzz();
        }

        [Server]
        public static int Consume(CharacterBody victim)
        {
            // Returns the count as it was before clearing, or 0 when the body has no stacks. The
            // caller uses this number for damage and healing.
            int stacks = victim.GetBuffCount(buff);
            if (stacks > 0) victim.SetBuffCount(buff.buffIndex, 0);
            return stacks;
        }
    }

    /// <summary>Apaga o ringing depois que ninguém mexe no celular por alguns segundos.</summary>
    public class RingingTimer : MonoBehaviour
    {
        private CharacterBody body;
        private float lastRefresh;
        /// <summary>
        /// Starting at -10 lets the first Buzz play straight away.
        /// </summary>
        private float lastBuzz = -10f;

        private void Awake() => body = GetComponent<CharacterBody>();

        /// <summary>
        /// Uses fixedTime, because FixedUpdate compares against this value.
        /// </summary>
        public void Refresh() => lastRefresh = Time.fixedTime;

        /// <summary>Um toque de celular por vez, senão os golpes que se sobrepõem empilham o Wwise.</summary>
        public void Buzz()
        {
            // A call within 0.5 seconds of the last played buzz is dropped.
            if (Time.time - lastBuzz < 0.5f) return;
            lastBuzz = Time.time;
            Util.PlaySound("Play_JohnPork_Vibrate", gameObject);
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body) return;
            if (body.GetBuffCount(Ringing.buff) <= 0) return;
            // For example, with a duration of 4 and a last refresh at fixedTime 10, the stacks
            // clear at the first fixed step at or after 14. Any new AddStacks call pushes that
            // point back.
            if (Time.fixedTime - lastRefresh >= JohnPorkConfig.ringingDuration.Value)
                body.SetBuffCount(Ringing.buff.buffIndex, 0);
        }
    }

    /// <summary>Sinal de ringing em vez de buff, porque o jogo já cobre cada inimigo de ícones.</summary>
    public class RingingIndicatorSpawner : MonoBehaviour
    {
        /// <summary>
        /// Maps each body to its single indicator. The dead list is reused so that entries are
        /// never removed from the dictionary while it is being iterated.
        /// </summary>
        private readonly Dictionary<CharacterBody, RingingIndicator> active = new Dictionary<CharacterBody, RingingIndicator>();
        private readonly List<CharacterBody> dead = new List<CharacterBody>();

        private void Update()
        {
            if (Ringing.buff == null || Ringing.buff.buffIndex == BuffIndex.None) return;

            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                // A body whose indicator has just been destroyed stays in the map until the
                // pruning below. A new indicator for it appears on a later frame at the earliest.
                if (!body || active.ContainsKey(body)) continue;
                if (body.GetBuffCount(Ringing.buff) > 0)
                    active[body] = RingingIndicator.Create(body);
            }

            dead.Clear();
            // Indicators destroy themselves, and a destroyed Unity object tests false, so those
            // entries are collected here and removed.
            foreach (var kvp in active)
                if (!kvp.Value) dead.Add(kvp.Key);
            foreach (var body in dead) active.Remove(body);
        }
    }

    /// <summary>Celular balançando acima de quem está com ringing, quicando quando ganha stack.</summary>
    public class RingingIndicator : MonoBehaviour
    {
        private CharacterBody body;
        private Transform phone;
        private SpriteRenderer[] pips;
        private SpriteRenderer phoneSr;
        private float baseScale;
        private int lastCount;
        private float pop;

        public static RingingIndicator Create(CharacterBody body)
        {
            GameObject go = new GameObject("RingingIndicator");
            RingingIndicator indicator = go.AddComponent<RingingIndicator>();
            indicator.body = body;
            // For example, a radius of 2 gives a scale of 1.2, while a radius of 0.5 gives 0.3,
            // which is raised to the 0.6 floor.
            indicator.baseScale = Mathf.Clamp(body.bestFitRadius * 0.6f, 0.6f, 2.5f);

            GameObject phoneGo = new GameObject("Phone");
            phoneGo.transform.SetParent(go.transform, false);
            SpriteRenderer phoneSr = phoneGo.AddComponent<SpriteRenderer>();
            phoneSr.sprite = Ringing.phoneSprite;
            phoneSr.color = new Color(0.45f, 1f, 0.55f);
            phoneSr.sortingOrder = 100;
            indicator.phone = phoneGo.transform;
            indicator.phoneSr = phoneSr;

            int max = JohnPorkConfig.ringingMaxStacks.Value;
            // The number of pips is fixed from the configured max at the moment the indicator is
            // created.
            indicator.pips = new SpriteRenderer[max];
            for (int i = 0; i < max; i++)
            {
                GameObject pipGo = new GameObject("Pip" + i);
                pipGo.transform.SetParent(go.transform, false);
                // Centres the row of pips under the phone. With a max of 5, the offsets run from
                // -0.44 to 0.44 in steps of 0.22.
                pipGo.transform.localPosition = new Vector3((i - (max - 1) * 0.5f) * 0.22f, -0.62f, 0f);
                pipGo.transform.localScale = Vector3.one * 0.35f;
                SpriteRenderer pipSr = pipGo.AddComponent<SpriteRenderer>();
                pipSr.sprite = Ringing.pipSprite;
                // A sorting order above the phone's 100 draws the pips over it.
                pipSr.sortingOrder = 101;
                indicator.pips[i] = pipSr;
            }
            return indicator;
        }

        private void LateUpdate()
        {
            int count = body ? body.GetBuffCount(Ringing.buff) : 0;
            // Once the indicator destroys itself here, the spawner removes it from its map on its
            // next pass.
            if (count <= 0 || !body.healthComponent || !body.healthComponent.alive)
            {
                Destroy(gameObject);
                return;
            }

            // A rise in the count restarts the bounce. The bounce decays at 5 per second, so it
            // lasts 0.2 seconds.
            if (count > lastCount) pop = 1f;
            lastCount = count;
            pop = Mathf.Max(0f, pop - Time.deltaTime * 5f);

            int max = JohnPorkConfig.ringingMaxStacks.Value;
            bool full = count >= max;

            float height = body.bestFitRadius + 0.9f;
            transform.position = body.corePosition + Vector3.up * height;

            // A smoothstep of pop, which eases the bounce from 1 down to 0.
            float e = pop * pop * (3f - 2f * pop);
            // For example, on a fresh stack that reaches the max, the scale is baseScale times
            // 1.85. Resting at the max it is 1.15, and resting below the max it is 1.
            transform.localScale = Vector3.one * baseScale * (1f + 0.7f * e + (full ? 0.15f : 0f));

            // verde e só esquenta ao ganhar stack, pra ninguém confundir com vida
            phoneSr.color = full
                ? Color.Lerp(new Color(0.45f, 1f, 0.55f), Color.white, 0.5f + 0.5f * Mathf.Sin(Time.time * 18f))
                : Color.Lerp(new Color(0.45f, 1f, 0.55f), Color.white, e);

            Camera cam = Camera.main;
            // Points the forward axis along the direction from the camera to the indicator, so the
            // sprite faces the camera.
            if (cam) transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position, cam.transform.up);

            // balança em toques, sem pausa e mais forte no máximo
            float wobble = ((Time.time % 0.8f) < 0.45f || full) ? Mathf.Sin(Time.time * 90f) * (full ? 1.6f : 1f) : 0f;
            // Wobble is 0 for the last 0.35 seconds of each 0.8-second cycle unless stacks are at
            // the max. At the max, the amplitude of 1.6 gives tilts of up to 19.2 degrees.
            phone.localPosition = new Vector3(wobble * 0.05f, 0f, 0f);
            phone.localRotation = Quaternion.Euler(0f, 0f, wobble * 12f);

            // For example, 3 stacks out of a max of 5 show the first three pips.
            for (int i = 0; i < pips.Length; i++) pips[i].enabled = i < count;
        }
    }
}
