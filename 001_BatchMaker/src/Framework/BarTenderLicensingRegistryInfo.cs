using System;
using Microsoft.Win32;

namespace Seagull.BtSystem.Support
{
    /// <summary>
    /// The engine's licensing information in the registry
    /// (HKLM\SOFTWARE\Seagull Scientific\BarTender\Licensing\Info), read again on Refresh.
    /// </summary>
    public static class BarTenderLicensingRegistryInfo
    {
        public const string LicensingInfoPath = "SOFTWARE\\Seagull Scientific\\BarTender\\Licensing\\Info";

        private static bool m_gotLicenseInfoFromRegistry;

        public static bool IsLicenseInfoInRegistry()
        {
            return m_gotLicenseInfoFromRegistry;
        }

        public static void Refresh()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicensingInfoPath))
                {
                    m_gotLicenseInfoFromRegistry = key != null && key.ValueCount > 0;
                }
            }
            catch (Exception)
            {
                m_gotLicenseInfoFromRegistry = false;
            }
        }
    }
}
