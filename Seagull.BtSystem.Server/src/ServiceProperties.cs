using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Text;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The data service's settings, read once from its .config (appSettings): the service's own
    /// settings, and its options (port, system database, maintenance). The options come from the
    /// options file that the "OptionsFile" setting names when it exists, else from the settings
    /// ServerPort, ClientPort, ConnectionString and SystemDbIsSetup; SaveOptions writes that file.
    /// The options' connection string is the one the data access library opens.
    /// </summary>
    public static class ServiceProperties
    {
        private static DataServiceSettings m_settings;
        private static XmlDataService m_options;
        private static string m_optionsFile;

        static ServiceProperties()
        {
            Load(ConfigurationManager.AppSettings);
        }

        public static DataServiceSettings DataServiceSettings { get { return m_settings; } }

        public static XmlDataService DataServiceOptions { get { return m_options; } }

        public static void Load(NameValueCollection values)
        {
            DataServiceSettings settings = new DataServiceSettings();
            settings.Load(values);
            if (!string.IsNullOrEmpty(settings.TempFormatDirectory))
                settings.TempFormatDirectory = FromBaseDirectory(settings.TempFormatDirectory);
            if (!string.IsNullOrEmpty(settings.XmlRequestDirectory))
                settings.XmlRequestDirectory = FromBaseDirectory(settings.XmlRequestDirectory);
            string optionsFile = values["OptionsFile"];
            if (!string.IsNullOrEmpty(optionsFile))
                optionsFile = FromBaseDirectory(optionsFile);
            XmlDataService options;
            if (!string.IsNullOrEmpty(optionsFile) && File.Exists(optionsFile))
            {
                options = XmlDataService.Deserialize(File.ReadAllText(optionsFile));
            }
            else
            {
                options = new XmlDataService();
                options.Settings.ServerPort = DataServiceSettings.ReadInt(values, "ServerPort", options.Settings.ServerPort);
                options.Settings.ClientPort = DataServiceSettings.ReadInt(values, "ClientPort", options.Settings.ClientPort);
                options.Settings.SystemDbIsSetup = DataServiceSettings.ReadBool(values, "SystemDbIsSetup", false);
                options.Database.ConnectionString.Value = values["ConnectionString"] ?? string.Empty;
                options.Maintenance.Enable = DataServiceSettings.ReadBool(values, "MaintenanceEnable", true);
            }
            m_settings = settings;
            m_options = options;
            m_optionsFile = optionsFile;
            ApplyConnectionString();
        }

        /// <summary>A folder or file setting; a relative one is taken from the program's folder.</summary>
        private static string FromBaseDirectory(string path)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.ExpandEnvironmentVariables(path)));
        }

        /// <summary>Takes new options and writes them to the options file (when one is named).</summary>
        public static bool SaveOptions(XmlDataService options)
        {
            if (options == null)
                return false;
            if (!string.IsNullOrEmpty(m_optionsFile))
            {
                string dir = Path.GetDirectoryName(m_optionsFile);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllText(m_optionsFile, options.Serialize(), Encoding.Unicode);
            }
            m_options = options;
            ApplyConnectionString();
            return true;
        }

        /// <summary>The data access library opens the connection string of the options.</summary>
        private static void ApplyConnectionString()
        {
            string connectionString = m_options.Database == null || m_options.Database.ConnectionString == null
                ? string.Empty : m_options.Database.ConnectionString.Value;
            DbProviderProperties.Instance.ConnectionString = connectionString;
            DbProviderProperties.Instance.DatabaseName = null;
        }
    }
}
