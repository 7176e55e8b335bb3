/*
 * Log kinds: info, warning, error and goal.
 */
using Lunar.Sprites;
using Lunar.Utils;
using UE = UnityEngine;

namespace Lunar.Utils
{
    public enum LogKind
    {
        Info, Warning, Error, Goal
    }
}
