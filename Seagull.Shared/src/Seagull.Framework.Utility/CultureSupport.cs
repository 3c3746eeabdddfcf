// The user interface language of the programs: a culture name stored in the registry
// (HKCU CultureRegistryPath, value CultureRegistryValue) and applied to the current thread.
using System;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>
        /// One choosable user interface language: the text shown and the culture name stored
        /// (empty for the system's language).
        /// </summary>
        public class LanguageSelection
        {
            public LanguageSelection(string displayName, string cultureSelector)
            {
                DisplayName = displayName;
                CultureSelector = cultureSelector;
            }

            public string DisplayName { get; private set; }

            public string CultureSelector { get; private set; }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// The stored culture name, or an empty string when the system's language is used.
        /// </summary>
        public static string GetCultureNameRegistryValue
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CultureRegistryPath))
                {
                    string name = key != null ? key.GetValue(CultureRegistryValue) as string : null;
                    return name ?? String.Empty;
                }
            }
        }

        /// <summary>
        /// Stores the chosen language; the system default (empty selector) removes the value.
        /// </summary>
        public static void SetCultureRegistryValue(LanguageSelection selection)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CultureRegistryPath))
            {
                if (selection == null || String.IsNullOrEmpty(selection.CultureSelector))
                    key.DeleteValue(CultureRegistryValue, false);
                else
                    key.SetValue(CultureRegistryValue, selection.CultureSelector);
            }
        }

        /// <summary>
        /// The languages a program is translated into: each culture folder beside the program that
        /// holds the named satellite resource file.
        /// </summary>
        public static IEnumerable<LanguageSelection> GetInstallLanguagesForResourceFile(string resourceFileName)
        {
            List<LanguageSelection> languages = new List<LanguageSelection>();
            string baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            if (!Directory.Exists(baseFolder))
                return languages;

            foreach (string folder in Directory.GetDirectories(baseFolder))
            {
                if (!File.Exists(Path.Combine(folder, resourceFileName)))
                    continue;
                CultureInfo culture;
                try
                {
                    culture = new CultureInfo(Path.GetFileName(folder));
                }
                catch (ArgumentException)
                {
                    continue;
                }
                languages.Add(new LanguageSelection(culture.NativeName, culture.Name));
            }
            languages.Sort(delegate(LanguageSelection a, LanguageSelection b) { return String.Compare(a.DisplayName, b.DisplayName, StringComparison.CurrentCulture); });
            return languages;
        }
    }
}
