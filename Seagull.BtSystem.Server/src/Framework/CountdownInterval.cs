// An interval that reports Expired once each time its length has passed, and then starts again.
using System;

namespace Seagull.Framework.Threading
{
    public class CountdownInterval
    {
        private readonly TimeSpan m_length;
        private DateTime m_start = DateTime.UtcNow;

        public CountdownInterval(TimeSpan length)
        {
            m_length = length;
        }

        public static CountdownInterval FromMinutes(double minutes)
        {
            return new CountdownInterval(TimeSpan.FromMinutes(minutes));
        }

        public bool Expired
        {
            get
            {
                DateTime now = DateTime.UtcNow;
                if (now - m_start < m_length)
                    return false;
                m_start = now;
                return true;
            }
        }
    }
}
