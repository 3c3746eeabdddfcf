// The user interface language of the programs: a culture name stored in the registry
// (HKCU CultureRegistryPath, value CultureRegistryValue) and applied to the current thread.
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace Seagull.Framework.Utility
{
    public static class CultureSupport
    {
        public const string CultureRegistryPath = "Software\\Seagull Scientific\\Common";
        public const string CultureRegistryValue = "Culture";

        /// <summary>
        /// Sets the thread's UI culture to the stored language; with none stored the system's stays.
        /// </summary>
        public static void UpdateCurrentUICulture()
        {
            string name = null;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CultureRegistryPath))
            {
                if (key != null)
                    name = key.GetValue(CultureRegistryValue) as string;
            }

            if (!String.IsNullOrEmpty(name))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
        }
    }
}
