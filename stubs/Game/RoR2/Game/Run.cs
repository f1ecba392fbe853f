// Stand-in for the game's run (RoR2): difficulties, the rule book, game endings, the run with its difficulty clock, the stage and the run report.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public enum DifficultyIndex { Invalid = -1, Easy, Normal, Hard }

    public partial class DifficultyDef
    {
        public readonly float scalingValue;
        public readonly string nameToken;
        public DifficultyDef(float scalingValue, string nameToken) => (this.scalingValue, this.nameToken) = (scalingValue, nameToken);
    }

    public static partial class DifficultyCatalog
    {
        private static readonly List<DifficultyDef> defs = new List<DifficultyDef>
        {
            new DifficultyDef(1f, "DIFFICULTY_EASY_NAME"), new DifficultyDef(2f, "DIFFICULTY_NORMAL_NAME"), new DifficultyDef(3f, "DIFFICULTY_HARD_NAME"),
        };

        public static DifficultyDef GetDifficultyDef(DifficultyIndex i) => i >= 0 && (int)i < defs.Count ? defs[(int)i] : null;

        /// <summary>Stand-in entry: the difficulty with this scaling value, added (as a mod's difficulty would be) when there is none.</summary>
        public static DifficultyIndex FindOrAdd(float scalingValue)
        {
            int i = defs.FindIndex(d => d.scalingValue == scalingValue);
            if (i >= 0) return (DifficultyIndex)i;
            defs.Add(new DifficultyDef(scalingValue, "DIFFICULTY_CUSTOM_NAME"));
            return (DifficultyIndex)(defs.Count - 1);
        }
    }

    /// <summary>The run's rules; here only the difficulty choice.</summary>
    public partial class RuleBook
    {
        private DifficultyIndex difficulty = DifficultyIndex.Normal;
        public void SetDifficulty(DifficultyIndex i) => difficulty = i;
        public DifficultyIndex FindDifficulty() => difficulty;
    }

    public partial class GameEndingDef : ScriptableObject
    {
        public string cachedName;
        public bool isWin;
        internal static GameEndingDef Make(string name, bool win)
        {
            var def = CreateInstance<GameEndingDef>();
            def.name = def.cachedName = name;
            def.isWin = win;
            return def;
        }
    }

    public static partial class RoR2Content
    {
        public static partial class GameEndings
        {
            public static readonly GameEndingDef MainEnding = GameEndingDef.Make("MainEnding", true);
            public static readonly GameEndingDef ObliterationEnding = GameEndingDef.Make("ObliterationEnding", false);
            public static readonly GameEndingDef StandardLoss = GameEndingDef.Make("StandardLoss", false);
        }
    }

    public partial class RunReport
    {
        public GameEndingDef gameEnding;
        public RuleBook ruleBook;
    }

    /// <summary>The current run: difficulty, time and stages cleared, and how it ends.</summary>
    public partial class Run : MonoBehaviour
    {
        public static Run instance { get; private set; }
        public static event Action<Run, RunReport> onClientGameOverGlobal;

        public RuleBook ruleBook = new RuleBook();
        public int stageClearCount;
        public float time;
        public float difficultyCoefficient = 1f;
        public bool isGameOverServer { get; private set; }

        public DifficultyIndex selectedDifficulty
        {
            get => ruleBook.FindDifficulty();
            set => ruleBook.SetDifficulty(value);
        }

        private void Awake() => instance = this;
        private void OnDestroy() => instance = instance == this ? null : instance;

        /// <summary>The game's difficulty clock: grows with minutes played times the difficulty's scaling, and per stage cleared.</summary>
        private void FixedUpdate()
        {
            time += Time.fixedDeltaTime;
            float scaling = DifficultyCatalog.GetDifficultyDef(selectedDifficulty).scalingValue;
            difficultyCoefficient = (1f + 0.0506f * scaling * time / 60f) * Mathf.Pow(1.15f, stageClearCount);
        }

        /// <summary>Ends the run with this ending: every client hears of it with the run's report.</summary>
        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            if (isGameOverServer) return;
            isGameOverServer = true;
            Debug.Log("Run over: " + gameEndingDef.cachedName);
            onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = gameEndingDef, ruleBook = ruleBook });
        }
    }

    /// <summary>The current stage.</summary>
    public partial class Stage : MonoBehaviour
    {
        public static Stage instance { get; private set; }
        private void Awake() => instance = this;
        private void OnDestroy() => instance = instance == this ? null : instance;
    }
}
