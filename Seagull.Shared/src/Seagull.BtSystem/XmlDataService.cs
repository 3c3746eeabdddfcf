// The data service's options file (<DataService>): settings, maintenance and database.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Seagull.BtSystem
{
    /// <summary>
    /// [Serializable] plays no part in XmlSerializer. XmlRoot makes the root element
    /// &lt;DataService&gt;, and Deserialize throws InvalidOperationException for any other root.
    /// </summary>
    [Serializable]
    [XmlRoot("DataService")]
    public class XmlDataService
    {
        /// <summary>
        /// Each section starts as a new object, and XmlSerializer leaves a member alone when its
        /// element is absent. A file that lacks a section still yields a non-null one.
        /// </summary>
        private XmlDataServiceSettings m_settings = new XmlDataServiceSettings();
        private DataServiceMaintenance m_maintenance = new DataServiceMaintenance();
        private DataServiceDatabase m_database = new DataServiceDatabase();
        private DataServiceDatabaseCache m_databaseCache = new DataServiceDatabaseCache();
        private DataServiceDatabaseMessages m_messages = new DataServiceDatabaseMessages();

        public XmlDataServiceSettings Settings { get { return m_settings; } set { m_settings = value; } }
        public DataServiceMaintenance Maintenance { get { return m_maintenance; } set { m_maintenance = value; } }
        public DataServiceDatabase Database { get { return m_database; } set { m_database = value; } }
        public DataServiceDatabaseCache DatabaseCache { get { return m_databaseCache; } set { m_databaseCache = value; } }
        public DataServiceDatabaseMessages Messages { get { return m_messages; } set { m_messages = value; } }

        public static XmlDataService Deserialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlDataService));
            using (StringReader reader = new StringReader(xml))
            {
                return (XmlDataService)serializer.Deserialize(reader);
            }
        }

        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlDataService));
            // A StringWriter reports UTF-16, so the declaration reads encoding="utf-16". Text
            // saved to a file in another encoding then disagrees with its own declaration.
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
