using System;
using Microsoft.Win32;

namespace Seagull.Framework.Utility
{
    // *************************************************************************
    //
    //  Class:  FrameworkVersionFinder
    //
    //  Which .NET Framework releases the registry lists as installed
    //  (HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP), and their service
    //  packs. The release this program runs on counts as installed.
    //
    // *************************************************************************
    public static class FrameworkVersionFinder
    {
        private const string cnsNdpKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        private static string KeyName(FrameworkVersion version)
        {
            switch (version)
            {
                case FrameworkVersion.Net10: return "v1.0";
                case FrameworkVersion.Net11: return "v1.1.4322";
                case FrameworkVersion.Net20: return "v2.0.50727";
                case FrameworkVersion.Net30: return "v3.0";
                case FrameworkVersion.Net35: return "v3.5";
                // 4.0 and 4.5 share the v4\Full key, so both read the same Install and SP values.
                case FrameworkVersion.Net40:
                case FrameworkVersion.Net45: return @"v4\Full";
            }
            return null;
        }

        private static object ReadValue(FrameworkVersion version, string sValue)
        {
            string sKey = KeyName(version);
            if (sKey == null)
            {
                return null;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(cnsNdpKey + sKey))
            {
                return key == null ? null : key.GetValue(sValue);
            }
        }

        public static bool IsVersionInstalled(FrameworkVersion version)
        {
            if (version == FrameworkVersion.Unknown)
            {
                return false;
            }
            // Relies on the enum order Net20 to Net45: on runtime 4 or later these count as
            // installed without a registry check.
            if (version >= FrameworkVersion.Net20 && version <= FrameworkVersion.Net45 && Environment.Version.Major >= 4)
            {
                return true;
            }
            object installed = ReadValue(version, "Install");
            // Install must be the integer 1; a missing key, a missing value or another type gives
            // false.
            return installed is int && (int)installed == 1;
        }

        public static int GetServicePackLevel(FrameworkVersion version)
        {
            object sp = ReadValue(version, "SP");
            // A missing key or value, a non-integer value or an unknown version reads as service
            // pack 0.
            return sp is int ? (int)sp : 0;
        }
    }
}
