// Stand-in for the engine's Animator (UnityEngine): a small state machine of named layers and states with
// normalized time, timed cross-fades, layer weights and parameters, configured by serialized fields.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public partial class AnimatorLayer
    {
        public string name;
        // "Name[:length[:rateParameter[:exitState[:fade]]]]" (1 s, 0.1 s fade); no exit state loops. The first is the default.
        public List<string> states = new List<string>();
    }

    public partial struct AnimatorStateInfo
    {
        internal string name;
        public int shortNameHash => name == null ? 0 : Animator.StringToHash(name);
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public partial struct AnimatorTransitionInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public partial class Animator : Behaviour
    {
        public List<AnimatorLayer> layers = new List<AnimatorLayer>();
        // "name[:type][=start value]", all held as floats; unlisted names are ignored, as in the engine.
        public List<string> parameters = new List<string>();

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

        // Stable across runs: 32-bit FNV-1a.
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
                run = layers.Select(l =>
                {
                    var states = l.states.Select(s => s.Split(':')).Select(p => new State { name = p[0], length = p.Length > 1 ? Num(p[1]) : 1f,
                        rate = p.Length > 2 && p[2] != "" ? p[2] : null, exit = p.Length > 3 ? p[3] : null, fade = p.Length > 4 ? Num(p[4]) : 0.1f }).ToArray();
                    return new Layer { name = l.name, states = states, cur = states.FirstOrDefault(), weight = 1f };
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

        private static AnimatorStateInfo Info(State s, float t) => s == null ? default : new AnimatorStateInfo { name = s.name, normalizedTime = t, length = s.length };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => Info(L[layer].cur, L[layer].time);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => Info(L[layer].next, L[layer].nextTime);
        public bool IsInTransition(int layer) => L[layer].next != null;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer) =>
            new AnimatorTransitionInfo { normalizedTime = L[layer].next == null ? 0f : L[layer].fade / L[layer].fadeLength };

        // At once, or by a fade of duration seconds (finishing a fade under way first).
        private static void Go(Layer l, string state, float duration)
        {
            var s = l.states.FirstOrDefault(x => x.name == state);
            if (s == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + state);
                return;
            }
            if (l.next != null)
            {
                l.cur = l.next;
                l.time = l.nextTime;
            }
            l.next = duration > 0f ? s : null;
            l.fade = 0f;
            l.fadeLength = duration;
            if (l.next != null) l.nextTime = 0f;
            else
            {
                l.cur = s;
                l.time = 0f;
            }
        }

        /// <summary>
        /// In this stub, fixedTime is ignored and the state always starts at time 0, whereas Unity
        /// starts it that many seconds in. A layer of -1, which Unity accepts to search every
        /// layer, is not handled here.
        /// </summary>
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) => Go(L[layer], stateName, 0f);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => Go(L[layer], stateName, fixedTransitionDuration);

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (var l in L)
            {
                if (l.cur != null) l.time += dt * Rate(l.cur);
                if (l.next == null && l.cur?.exit != null && l.time >= 1f) Go(l, l.cur.exit, l.cur.fade);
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
    }
}
