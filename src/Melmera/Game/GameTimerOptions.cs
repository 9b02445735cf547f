/*
 * Timer option bit flags; the values are powers of two, so they combine with OR.
 */
using System;
using UnityEngine;

namespace Melmera.Game
{
    [Flags]
    public enum GameTimerOptions
    {
        NONE = 0,
        FORCE_MAX = 1,
        ONLY_ONLINE = 2,
        AUTO_SAVE = 4,
    }
}
