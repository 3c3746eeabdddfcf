// Small helpers of the system's programs: host names, temp folder, blob files, plan names, id checks.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace Seagull.BtSystem.Support
{
    public static class Utils
    {
        /// <summary>This machine's name as the network knows it (with its domain when it has one).</summary>
        public static string LocalMachineName
        {
            get
            {
                try
                {
                    return Dns.GetHostEntry(Environment.MachineName).HostName;
                }
                catch (Exception)
                {
                    return Environment.MachineName;
                }
            }
        }

        /// <summary>This machine's name without its domain, upper case.</summary>
        public static string SimpleHostName
        {
            get { return Environment.MachineName.ToUpperInvariant(); }
        }

        /// <summary>The user's temp folder; false when it does not exist.</summary>
        public static bool GetTempPath(out string path)
        {
            path = Path.GetTempPath();
            return Directory.Exists(path);
        }

        /// <summary>Writes a blob stored compressed (GZip) in the database to a file; an uncompressed blob is written as it is.</summary>
        public static void DecompressBlobToFile(byte[] blob, string fileName)
        {
            if (blob == null)
                throw new ArgumentNullException("blob");
            bool gzip = blob.Length > 2 && blob[0] == 0x1f && blob[1] == 0x8b;
            using (FileStream output = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                if (!gzip)
                {
                    output.Write(blob, 0, blob.Length);
                    return;
                }
                using (GZipStream input = new GZipStream(new MemoryStream(blob), CompressionMode.Decompress))
                {
                    input.CopyTo(output);
                }
            }
        }

        /// <summary>The display name of a maintenance plan kind.</summary>
        public static string NameFromPlanType(Seagull.BtSystem.EMaintenanceTypes planType)
        {
            switch (planType)
            {
                case Seagull.BtSystem.EMaintenanceTypes.Backup:
                    return "Backup";
                case Seagull.BtSystem.EMaintenanceTypes.BackupDelete:
                    return "Backup and delete old records";
                case Seagull.BtSystem.EMaintenanceTypes.Delete:
                    return "Delete old records";
                case Seagull.BtSystem.EMaintenanceTypes.Purge:
                    return "Purge";
                case Seagull.BtSystem.EMaintenanceTypes.Restore:
                    return "Restore";
                default:
                    return planType.ToString();
            }
        }

        /// <summary>A database id is valid when it is not int.MinValue (the "not set" value of the entities) and not negative.</summary>
        public static bool IsValidID(int id)
        {
            return id != int.MinValue && id >= 0;
        }
            /// <summary>Compares two texts in the invariant culture, with or without case.</summary>
        public static bool EqualInvariantCulture(string a, string b, bool bIgnoreCase)
        {
            return string.Compare(a, b, bIgnoreCase, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// The folder backups go to (ends with a separator): the setting SEAGULL_ARCHIVE_PATH, else
        /// Archive under the common application data folder, created when missing; false when it can't be.
        /// </summary>
        public static bool GetArchivePath(out string path)
        {
            path = Environment.GetEnvironmentVariable("SEAGULL_ARCHIVE_PATH");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    Path.Combine("Seagull", "Archive"));
            }
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
