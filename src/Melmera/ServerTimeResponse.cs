/*
 * Holds the result of a server time query, a success flag and a date. When success is false, or
 * true with no date, the date is the local DateTime.Now taken when the struct is built.
 */
using System;
using UnityEngine;

namespace Melmera
{
    public struct ServerTimeResponse
    {
        private bool m_success;
        private DateTime m_date;

        public ServerTimeResponse(bool success, DateTime? date)
        {
            m_success = success;

            if (m_success)
            {
                m_date = date.HasValue ? date.Value : DateTime.Now;
            }
            else
            {
                m_date = DateTime.Now;
            }
        }

        // Read Only Variables
        public bool success { get { return m_success; } }
        public DateTime date { get { return m_date; } }
    }
}
