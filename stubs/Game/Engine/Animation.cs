// Stand-in for the engine's Animator (UnityEngine): a small state machine of named layers and states with
// normalized time, timed cross-fades, layer weights and parameters, configured by serialized fields.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One layer of an Animator's configuration.</summary>
    [Serializable]
    public partial class AnimatorLayer
    {
        public string name;
        /// <summary>States as "Name[:length[:rateParameter[:exitState[:fade]]]]": length in seconds at rate 1 (default 1);
        /// the rate parameter multiplies its speed; on reaching its end it fades to the exit state over fade seconds
        /// (default 0.1), else it loops. The first is the default state.</summary>
        public List<string> states = new List<string>();
        /// <summary>The starting weight (the base layer's is always 1).</summary>
        public float weight = 1f;
    }

    public partial struct AnimatorStateInfo
    {
        internal string name, layer;
        public int shortNameHash => name == null ? 0 : Animator.StringToHash(name);
        public int fullPathHash => name == null ? 0 : Animator.StringToHash(layer + "." + name);
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string n) => n == name || n == layer + "." + name;
    }

    public partial struct AnimatorTransitionInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public partial class Animator : Behaviour
    {
        public List<AnimatorLayer> layers = new List<AnimatorLayer>();
        /// <summary>Parameters as "name" (a float), "name:bool", "name:int" or "name:trigger", each with an
        /// optional "=value" start value. Setting a parameter not listed does nothing, as in the engine.</summary>
        public List<string> parameters = new List<string>();
        public float speed = 1f;

        private sealed class State
        {
            public string name, rate, exit;
            public float length = 1f, fade = 0.1f;
        }

        private sealed class Layer
        {
            public string name;
            public State[] states;
            public State cur, next;
            public float weight, time, nextTime, fade, fadeLength;
        }

        private Layer[] run;
        private Dictionary<string, float> values;

        /// <summary>Stable across runs: 32-bit FNV-1a of the UTF-16 code units.</summary>
        public static int StringToHash(string s)
        {
            uint h = 2166136261;
            foreach (char c in s)
            {
                h ^= c;
                h *= 16777619;
            }
            return (int)h;
        }

        private static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

        private Layer[] L
        {
            get
            {
                if (run != null && run.Length == layers.Count) return run;
                run = layers.Select((l, i) =>
                {
                    var states = l.states.Select(s => s.Split(':')).Select(p => new State { name = p[0], length = p.Length > 1 ? Num(p[1]) : 1f,
                        rate = p.Length > 2 && p[2] != "" ? p[2] : null, exit = p.Length > 3 ? p[3] : null, fade = p.Length > 4 ? Num(p[4]) : 0.1f }).ToArray();
                    return new Layer { name = l.name, states = states, cur = states.FirstOrDefault(), weight = i == 0 ? 1f : l.weight };
                }).ToArray();
                return run;
            }
        }

        private Dictionary<string, float> V
        {
            get
            {
                if (values != null && values.Count == parameters.Count) return values;
                values = new Dictionary<string, float>();
                foreach (var p in parameters)
                {
                    var parts = p.Split('=');
                    string n = parts[0].Split(':')[0];
                    values[n] = parts.Length > 1 ? (parts[1] == "true" ? 1f : parts[1] == "false" ? 0f : Num(parts[1])) : 0f;
                }
                return values;
            }
        }

        public int layerCount => L.Length;
        public string GetLayerName(int i) => L[i].name;
        public int GetLayerIndex(string n) => Array.FindIndex(L, l => l.name == n);
        public float GetLayerWeight(int i) => L[i].weight;
        public void SetLayerWeight(int i, float w)
        {
            if (i > 0) L[i].weight = w;
        }

        public float GetFloat(string n) => V.TryGetValue(n, out var v) ? v : 0f;
        public void SetFloat(string n, float v)
        {
            if (V.ContainsKey(n)) values[n] = v;
        }
        public bool GetBool(string n) => GetFloat(n) != 0f;
        public void SetBool(string n, bool v) => SetFloat(n, v ? 1f : 0f);
        public void SetInteger(string n, int v) => SetFloat(n, v);
        public void SetTrigger(string n) => SetFloat(n, 1f);
        public void ResetTrigger(string n) => SetFloat(n, 0f);

        private static AnimatorStateInfo Info(Layer l, State s, float t) => s == null ? default : new AnimatorStateInfo { name = s.name, layer = l.name, normalizedTime = t, length = s.length };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => Info(L[layer], L[layer].cur, L[layer].time);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => Info(L[layer], L[layer].next, L[layer].nextTime);
        public bool IsInTransition(int layer) => L[layer].next != null;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer) =>
            new AnimatorTransitionInfo { normalizedTime = L[layer].next == null ? 0f : L[layer].fade / L[layer].fadeLength };

        /// <summary>The layer (any for -1) holding the state; null, with the engine's warning, when none does.</summary>
        private Layer Find(string state, int layer, out State s)
        {
            s = null;
            foreach (var l in L.Where((x, i) => layer < 0 || i == layer))
                if ((s = l.states.FirstOrDefault(x => x.name == state)) != null) return l;
            Debug.LogWarning("Animator.GotoState: State could not be found: " + state);
            return null;
        }

        /// <summary>Goes to the state at normalized time t: at once, or by a fade of duration seconds (a fade under way is finished first).</summary>
        private static void Go(Layer l, State s, float duration, float t)
        {
            if (l == null || s == null) return;
            if (l.next != null)
            {
                l.cur = l.next;
                l.time = l.nextTime;
            }
            l.next = duration > 0f ? s : null;
            l.fade = 0f;
            l.fadeLength = duration;
            if (l.next != null) l.nextTime = t;
            else
            {
                l.cur = s;
                l.time = t;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Go(Find(stateName, layer, out var s), s, 0f, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Go(Find(stateName, layer, out var s), s, 0f, fixedTime / (s?.length ?? 1f));
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) =>
            Go(Find(stateName, layer, out var s), s, fixedTransitionDuration, fixedTimeOffset / (s?.length ?? 1f));

        /// <summary>Cross-fade whose duration is a fraction of the current state's length.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
        {
            var l = Find(stateName, layer, out var s);
            Go(l, s, normalizedTransitionDuration * ((l?.next ?? l?.cur)?.length ?? 1f), normalizedTimeOffset);
        }

        /// <summary>Advances every layer's states and fades by dt seconds.</summary>
        public void Update(float deltaTime)
        {
            float dt = deltaTime * speed;
            foreach (var l in L)
            {
                if (l.cur != null) l.time += dt * Rate(l.cur);
                if (l.next == null && l.cur?.exit != null && l.time >= 1f) Go(l, l.states.FirstOrDefault(x => x.name == l.cur.exit), l.cur.fade, 0f);
                if (l.next == null) continue;
                l.nextTime += dt * Rate(l.next);
                l.fade += dt;
                if (l.fade < l.fadeLength) continue;
                l.cur = l.next;
                l.time = l.nextTime;
                l.next = null;
            }
        }

        private float Rate(State s) => (s.rate != null && V.TryGetValue(s.rate, out var r) ? r : 1f) / s.length;

        private void Update() => Update(Time.deltaTime);
    }
}
