// The <ConnectionString> element of the data service's options file.
using System;
using System.Xml.Serialization;

namespace Seagull.BtSystem
{
    [Serializable]
    public class DataServiceDatabaseConnectionString
    {
        private string m_value = string.Empty;

        [XmlText]
        public string Value { get { return m_value; } set { m_value = value; } }
    }
}
