// Stand-in for the game's run (RoR2): difficulties, the rule book, game endings, the run and the run report.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Only Invalid is named here; the other indices come from FindOrAdd in order of first use,
    /// unlike the game's fixed Easy, Normal and Hard.
    /// </summary>
    public enum DifficultyIndex { Invalid = -1 }

    public partial class DifficultyDef
    {
        public readonly float scalingValue;
        public DifficultyDef(float scalingValue) => this.scalingValue = scalingValue;
    }

    public static partial class DifficultyCatalog
    {
        private static readonly List<DifficultyDef> defs = new List<DifficultyDef>();

        public static DifficultyDef GetDifficultyDef(DifficultyIndex i) => defs[(int)i];

        /// <summary>Stand-in entry: the difficulty of this scaling, added when new.</summary>
        public static DifficultyIndex FindOrAdd(float scalingValue)
        {
            if (!defs.Any(d => d.scalingValue == scalingValue)) defs.Add(new DifficultyDef(scalingValue));
            return (DifficultyIndex)defs.FindIndex(d => d.scalingValue == scalingValue);
        }
    }

    public partial class RuleBook
    {
        internal DifficultyIndex difficulty;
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

    public partial class Run : MonoBehaviour
    {
        public static Run instance { get; private set; }
        public static event Action<Run, RunReport> onClientGameOverGlobal;

        public RuleBook ruleBook = new RuleBook();

        private void Awake() => instance = this;

        public void BeginGameOver(GameEndingDef gameEndingDef)
        {
            Debug.Log("Run over: " + gameEndingDef.cachedName);
            onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = gameEndingDef, ruleBook = ruleBook });
        }
    }
}
