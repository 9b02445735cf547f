// Stand-in for OPS.AntiCheat (a field protection library): the ProtectField attribute, and the
// detector's event, which the host raises as the library would on a tampered field.
using System;

namespace OPS.AntiCheat.Attribute
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class ProtectFieldAttribute : System.Attribute { }
}

namespace OPS.AntiCheat.Detector
{
    public static class FieldCheatDetector
    {
        public static event Action OnFieldCheatDetected;

        /// <summary>Reports a tampered field to the listeners.</summary>
        public static void Detect() { if (OnFieldCheatDetected != null) OnFieldCheatDetected(); }
    }
}
