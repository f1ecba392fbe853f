// Stand-in for the engine's keyboard input (UnityEngine): the stand-in has no keyboard, so keys are down only when a caller says so.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, F2 = 283, LeftShift = 304, LeftControl = 306 }

    public static partial class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }
}
