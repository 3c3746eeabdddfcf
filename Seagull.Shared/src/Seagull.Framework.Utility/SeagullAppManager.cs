// Finds and starts the suite's programs. They are installed side by side, in the folder named
// by HKLM\SOFTWARE\Seagull Scientific\Common value InstallDir, else in this program's folder.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Seagull.Framework.Utility
{
    public static class SeagullAppManager
    {
        public const string InstallRegistryPath = "SOFTWARE\\Seagull Scientific\\Common";
        public const string InstallDirValue = "InstallDir";

        /// <summary>The folder that holds the suite's programs.</summary>
        public static string InstallDirectory
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstallRegistryPath))
                    {
                        string folder = key != null ? key.GetValue(InstallDirValue) as string : null;
                        if (!String.IsNullOrEmpty(folder))
                            return folder;
                    }
                }
                catch (Exception)
                {
                }
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static string GetPath(string exeName)
        {
            return Path.Combine(InstallDirectory, exeName);
        }

        public static bool IsInstalled(string exeName)
        {
            return File.Exists(GetPath(exeName));
        }

        /// <summary>Starts an installed program; throws FileNotFoundException when it is not installed.</summary>
        public static Process Launch(string exeName, string arguments)
        {
            string path = GetPath(exeName);
            if (!File.Exists(path))
                throw new FileNotFoundException(String.Format("The program '{0}' is not installed.", exeName), path);
            ProcessStartInfo startInfo = new ProcessStartInfo(path, arguments ?? String.Empty);
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = Path.GetDirectoryName(path);
            return Process.Start(startInfo);
        }

        public static Process Launch(string exeName)
        {
            return Launch(exeName, null);
        }

        public static void LaunchSystemInfo()
        {
            Launch("SysInfo.exe");
        }

        public static void LaunchSupportCollector()
        {
            Launch("SupportCollector.exe");
        }
    }
}
