// One global data field (name, id, folder path, version, last write time and value blob); passed by value to remote clients.
using System;

namespace Seagull.BtSystem
{
    [Serializable]
    public class GlobalDataInfo
    {
        private string m_name = string.Empty;
        private Guid m_id = Guid.Empty;
        private string m_path = string.Empty;
        private int m_version;
        private DateTime m_lastWriteTimeUTC = DateTime.MinValue;
        private byte[] m_blob;

        public GlobalDataInfo()
        {
        }

        public string Name { get { return m_name; } set { m_name = value; } }
        public Guid Id { get { return m_id; } set { m_id = value; } }
        /// <summary>Folder path of the field ('/' between folders); empty for the root.</summary>
        public string Path { get { return m_path; } set { m_path = value; } }
        public int Version { get { return m_version; } set { m_version = value; } }
        public DateTime LastWriteTimeUTC { get { return m_lastWriteTimeUTC; } set { m_lastWriteTimeUTC = value; } }
        public byte[] Blob { get { return m_blob; } set { m_blob = value; } }

        public void Clear()
        {
            m_name = string.Empty;
            m_id = Guid.Empty;
            m_path = string.Empty;
            m_version = 0;
            m_lastWriteTimeUTC = DateTime.MinValue;
            m_blob = null;
        }

        public void CopyMembers(GlobalDataInfo rhs)
        {
            if (rhs == null)
            {
                Clear();
                return;
            }
            m_name = rhs.m_name;
            m_id = rhs.m_id;
            m_path = rhs.m_path;
            m_version = rhs.m_version;
            m_lastWriteTimeUTC = rhs.m_lastWriteTimeUTC;
            m_blob = rhs.m_blob;
        }
    }
}
