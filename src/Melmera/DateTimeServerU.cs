using System;

namespace Melmera
{
    /// <summary>
    /// The UTC clock of the time server: the local clock moved by the offset found at the last Sync.
    /// </summary>
    public static class DateTimeServerU
    {
        private static TimeSpan m_offset;
        private static bool m_synced;

        public static DateTime UtcNow
        {
            get { return DateTime.UtcNow + m_offset; }
        }

        public static bool synced
        {
            get { return m_synced; }
        }

        /// <summary>
        /// Asks the servers for the time (see TimeU.GetServerTime); synced, and done, tell whether
        /// one answered. A failed sync keeps the last offset.
        /// </summary>
        public static void Sync(Action<bool> done, params string[] url)
        {
            TimeU.GetServerTime(response => {
                if (response.success) {
                    m_offset = response.date.ToUniversalTime() - DateTime.UtcNow;
                }
                m_synced = response.success;
                if (done != null) done(response.success);
            }, url);
        }
    }
}
