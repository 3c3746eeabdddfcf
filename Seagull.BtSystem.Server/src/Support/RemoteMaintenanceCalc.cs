using System;

namespace Seagull.BtSystem.Support
{
    /// <summary>
    /// Converts between this host's clock and the database server's clock, on which maintenance
    /// times are kept, and works out a plan's next run time in the server's time.
    /// </summary>
    public class RemoteMaintenanceCalc
    {
        private static readonly RemoteMaintenanceCalc m_instance = new RemoteMaintenanceCalc();
        private TimeSpan m_clockOffset = TimeSpan.Zero;
        private TimeSpan m_zoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);

        public static RemoteMaintenanceCalc Instance { get { return m_instance; } }

        /// <summary>Takes the server's UTC and local times as just read.</summary>
        public void Update(DateTime serverUTC, DateTime serverLocal)
        {
            if (serverUTC == DateTime.MinValue || serverLocal == DateTime.MinValue)
                return;
            lock (this)
            {
                m_clockOffset = serverUTC - DateTime.UtcNow;
                m_zoneOffset = serverLocal - serverUTC;
            }
        }

        public DateTime ToLocalUTC(DateTime remoteUTC)
        {
            if (remoteUTC == DateTime.MinValue || remoteUTC == DateTime.MaxValue)
                return remoteUTC;
            lock (this) { return remoteUTC - m_clockOffset; }
        }

        public DateTime ToRemoteUTC(DateTime localUTC)
        {
            if (localUTC == DateTime.MinValue || localUTC == DateTime.MaxValue)
                return localUTC;
            lock (this) { return localUTC + m_clockOffset; }
        }

        /// <summary>
        /// Sets info.NextRunTime (server UTC) to the first time after now that matches the plan's
        /// recurrence, weekday and time of day (server local time).
        /// </summary>
        public void CalcNextRunTime(DbMaintenanceInfo info)
        {
            TimeSpan zone;
            lock (this) { zone = m_zoneOffset; }
            DateTime now = ToRemoteUTC(DateTime.UtcNow) + zone;
            TimeSpan timeOfDay = DbMaintenanceInfo.IsUninitialized(info.ScheduledTime) ? TimeSpan.Zero : info.ScheduledTime.TimeOfDay;
            DateTime next = now.Date + timeOfDay;
            switch (info.Recurrence)
            {
                case EMaintenancePeriods.Hours:
                    next = now.Date.AddHours(now.Hour).AddMinutes(timeOfDay.Minutes);
                    if (next <= now)
                        next = next.AddHours(1);
                    break;
                case EMaintenancePeriods.Days:
                    if (next <= now)
                        next = next.AddDays(1);
                    break;
                case EMaintenancePeriods.Weeks:
                    next = next.AddDays(((int)info.Weekday - (int)next.DayOfWeek + 7) % 7);
                    if (next <= now)
                        next = next.AddDays(7);
                    break;
                case EMaintenancePeriods.Months:
                    if (next <= now)
                        next = next.AddMonths(1);
                    break;
                default:
                    info.NextRunTime = DbMaintenanceInfo.UninitializedTime;
                    return;
            }
            info.NextRunTime = next - zone;
        }
    }
}
