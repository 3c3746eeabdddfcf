// Reads and writes the security settings file. Its location is the environment setting
// SEAGULL_SECURITY_SETTINGS, else Security/SecuritySettings.xml under the common application data folder.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Seagull.Security
{
    public static class StorageManager
    {
        public const string SettingsVariable = "SEAGULL_SECURITY_SETTINGS";

        public static string SecurityFilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(SettingsVariable);
                if (String.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        Path.Combine("Seagull", Path.Combine("Security", "SecuritySettings.xml")));
                }
                return path;
            }
        }

        /// <summary>
        /// The stored settings; a new document with security off when no file exists yet.
        /// </summary>
        public static SecurityXmlDoc GetSecurityXmlDocument()
        {
            string path = SecurityFilePath;
            if (!File.Exists(path))
                return new SecurityXmlDoc();

            using (FileStream stream = File.OpenRead(path))
            {
                return (SecurityXmlDoc)new XmlSerializer(typeof(SecurityXmlDoc)).Deserialize(stream);
            }
        }

        public static void Save(SecurityXmlDoc doc)
        {
            string path = SecurityFilePath;
            string folder = Path.GetDirectoryName(path);
            if (!String.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(SecurityXmlDoc)).Serialize(stream, doc);
            }
        }

        /// <summary>
        /// Returns the stored file to plain attributes so that every program can read it.
        /// </summary>
        public static void ResetCacheFilePermissions()
        {
            string path = SecurityFilePath;
            if (File.Exists(path))
                File.SetAttributes(path, FileAttributes.Normal);
        }
    }
}
