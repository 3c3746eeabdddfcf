using System;
using System.Collections.Specialized;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The data service's own settings (appSettings of its .config): queue sizes, the engine
    /// choice, temp formats, the request manager and the performance counters.
    /// </summary>
    public class DataServiceSettings
    {
        private int m_messageThreadsNumber = 1;
        private int m_btThreadsNumber = 1;
        private int m_plThreadsNumber = 1;
        private int m_securityThreadsNumber = 1;
        private bool m_useBarTenderSDK;
        private bool m_useBarTenderActivator;
        private string m_tempFormatDirectory = string.Empty;
        private bool m_deleteTempFormats = true;
        private bool m_reuseTempFormats = true;
        private int m_requestManagerTimeout = 300000;
        private string m_xmlRequestDirectory = string.Empty;
        private bool m_performancePublish;

        public int MessageThreadsNumber { get { return m_messageThreadsNumber; } set { m_messageThreadsNumber = value; } }
        public int BtThreadsNumber { get { return m_btThreadsNumber; } set { m_btThreadsNumber = value; } }
        public int PlThreadsNumber { get { return m_plThreadsNumber; } set { m_plThreadsNumber = value; } }
        public int SecurityThreadsNumber { get { return m_securityThreadsNumber; } set { m_securityThreadsNumber = value; } }
        /// <summary>Run scripts through the SDK engine instead of the COM automation engine.</summary>
        public bool UseBarTenderSDK { get { return m_useBarTenderSDK; } set { m_useBarTenderSDK = value; } }
        public bool UseBarTenderActivator { get { return m_useBarTenderActivator; } set { m_useBarTenderActivator = value; } }
        /// <summary>Folder of formats written from database blobs; empty for the temp folder.</summary>
        public string TempFormatDirectory { get { return m_tempFormatDirectory; } set { m_tempFormatDirectory = value; } }
        public bool DeleteTempFormats { get { return m_deleteTempFormats; } set { m_deleteTempFormats = value; } }
        public bool ReuseTempFormats { get { return m_reuseTempFormats; } set { m_reuseTempFormats = value; } }
        /// <summary>Milliseconds without requests after which the engine is stopped and temp formats deleted.</summary>
        public int RequestManagerTimeout { get { return m_requestManagerTimeout; } set { m_requestManagerTimeout = value; } }
        /// <summary>Folder where each request and its response are kept; empty to keep none.</summary>
        public string XmlRequestDirectory { get { return m_xmlRequestDirectory; } set { m_xmlRequestDirectory = value; } }
        public bool PerformancePublish { get { return m_performancePublish; } set { m_performancePublish = value; } }

        /// <summary>Takes every setting that the collection names; the others keep their defaults.</summary>
        public void Load(NameValueCollection values)
        {
            m_messageThreadsNumber = ReadInt(values, "MessageThreadsNumber", m_messageThreadsNumber);
            m_btThreadsNumber = ReadInt(values, "BtThreadsNumber", m_btThreadsNumber);
            m_plThreadsNumber = ReadInt(values, "PlThreadsNumber", m_plThreadsNumber);
            m_securityThreadsNumber = ReadInt(values, "SecurityThreadsNumber", m_securityThreadsNumber);
            m_useBarTenderSDK = ReadBool(values, "UseBarTenderSDK", m_useBarTenderSDK);
            m_useBarTenderActivator = ReadBool(values, "UseBarTenderActivator", m_useBarTenderActivator);
            m_tempFormatDirectory = values["TempFormatDirectory"] ?? m_tempFormatDirectory;
            m_deleteTempFormats = ReadBool(values, "DeleteTempFormats", m_deleteTempFormats);
            m_reuseTempFormats = ReadBool(values, "ReuseTempFormats", m_reuseTempFormats);
            m_requestManagerTimeout = ReadInt(values, "RequestManagerTimeout", m_requestManagerTimeout);
            m_xmlRequestDirectory = values["XmlRequestDirectory"] ?? m_xmlRequestDirectory;
            m_performancePublish = ReadBool(values, "PerformancePublish", m_performancePublish);
        }

        internal static int ReadInt(NameValueCollection values, string name, int defaultValue)
        {
            int value;
            return int.TryParse(values[name], out value) ? value : defaultValue;
        }

        internal static bool ReadBool(NameValueCollection values, string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(values[name], out value) ? value : defaultValue;
        }
    }
}
