namespace Melmera
{
    /// <summary>
    /// Whether the library's debug logging is on.
    /// </summary>
    public static class DebugU
    {
        public static bool enabled = false;
    }
}
