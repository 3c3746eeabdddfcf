// One maintenance task of the data service's options file (<Maintenance><Tasks><Task>).
using System;
using System.Xml.Serialization;

namespace Seagull.BtSystem
{
    [Serializable]
    public class DataServiceMaintenanceTasksTask
    {
        public const string ActionBackup = "Backup";
        public const string ActionPurge = "Purge";

        private string m_name = string.Empty;
        /// <summary>
        /// These defaults make up the default task: Backup and Purge every week on Sunday at 02:00,
        /// purging records older than 15 days.
        /// </summary>
        private string[] m_actions = new string[] { ActionBackup, ActionPurge };
        private EMaintenancePeriods m_recurrence = EMaintenancePeriods.Weeks;
        private DayOfWeek m_dayOfWeek = DayOfWeek.Sunday;
        /// <summary>
        /// Only the time of day, 02:00, matters; the date is just a valid value to hold it.
        /// </summary>
        private DateTime m_time = new DateTime(2000, 1, 1, 2, 0, 0);
        private int m_olderThan = 15;
        private EMaintenancePeriods m_olderThanUnits = EMaintenancePeriods.Days;
        private string m_backupFile = string.Empty;
        private bool m_serializeFiles = true;

        /// <summary>
        /// Written as an XML attribute of the Task element, not as a child element.
        /// </summary>
        [XmlAttribute]
        public string Name { get { return m_name; } set { m_name = value; } }

        /// <summary>What the task does: Backup, Purge (records older than OlderThan), or both.</summary>
        [XmlArrayItem("Action")]
        public string[] Actions { get { return m_actions; } set { m_actions = value; } }

        public EMaintenancePeriods Recurrence { get { return m_recurrence; } set { m_recurrence = value; } }
        public DayOfWeek DayOfWeek { get { return m_dayOfWeek; } set { m_dayOfWeek = value; } }
        /// <summary>Time of day the task runs (the date part is not used).</summary>
        public DateTime Time { get { return m_time; } set { m_time = value; } }
        public int OlderThan { get { return m_olderThan; } set { m_olderThan = value; } }
        public EMaintenancePeriods OlderThanUnits { get { return m_olderThanUnits; } set { m_olderThanUnits = value; } }
        public string BackupFile { get { return m_backupFile; } set { m_backupFile = value; } }
        public bool SerializeFiles { get { return m_serializeFiles; } set { m_serializeFiles = value; } }

        public bool HasAction(string action)
        {
            if (m_actions == null)
                return false;
            foreach (string a in m_actions)
            {
                // Case is ignored, so "backup" matches ActionBackup. Null Actions or null entries
                // never match a non-null action.
                if (string.Equals(a, action, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
