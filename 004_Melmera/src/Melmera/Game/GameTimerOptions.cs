using System;
using UnityEngine;

namespace Melmera.Game
{
    /// <summary>
    /// Bit flags; values are powers of two so they can be combined.
    /// </summary>
    [Flags]
    public enum GameTimerOptions
    {
        ForceMax = 1,
        OnlyOnline = 2,
        AutoSaveData = 4,
    }
}
