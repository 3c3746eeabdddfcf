// The cache part of the data service's options file: keep print-job records on disk while the
// system database can't be reached, stopping when the disk's free space falls below a size (MB).
using System;
using System.Xml.Serialization;

namespace Seagull.BtSystem
{
    [Serializable]
    public class DataServiceDatabaseCache
    {
        private bool m_enable = true;
        private int m_stopIfFreeDiskSpaceLessThan = 500;
        private bool m_stopIfFreeDiskSpaceLessThanSpecified;

        public bool Enable { get { return m_enable; } set { m_enable = value; } }
        public int StopIfFreeDiskSpaceLessThan { get { return m_stopIfFreeDiskSpaceLessThan; } set { m_stopIfFreeDiskSpaceLessThan = value; } }

        [XmlIgnore]
        public bool StopIfFreeDiskSpaceLessThanSpecified { get { return m_stopIfFreeDiskSpaceLessThanSpecified; } set { m_stopIfFreeDiskSpaceLessThanSpecified = value; } }
    }
}
