// The maintenance part of the data service's options file.
using System;
using System.Xml.Serialization;

namespace Seagull.BtSystem
{
    [Serializable]
    public class DataServiceMaintenance
    {
        /// <summary>
        /// True by default, so a new section, or one read without an Enable value, has maintenance
        /// on.
        /// </summary>
        private bool m_enable = true;
        private DataServiceMaintenanceTasksTask[] m_tasks;

        public bool Enable { get { return m_enable; } set { m_enable = value; } }

        [XmlArrayItem("Task")]
        public DataServiceMaintenanceTasksTask[] Tasks { get { return m_tasks; } set { m_tasks = value; } }
    }
}
