// Help for the suite's programs: the technical support page, named by
// HKLM\SOFTWARE\Seagull Scientific\Common value TechSupportUrl; without it, support is not offered.
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Seagull.Framework.Utility
{
    public static class HelpUtility
    {
        public const string TechSupportUrlValue = "TechSupportUrl";

        private static string TechSupportUrl
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SeagullAppManager.InstallRegistryPath))
                    {
                        return key != null ? key.GetValue(TechSupportUrlValue) as string : null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>Whether a technical support page is configured.</summary>
        public static bool CanShowTechSupport
        {
            get { return !String.IsNullOrEmpty(TechSupportUrl); }
        }

        /// <summary>Opens the technical support page; false when none is configured or it can't be opened.</summary>
        public static bool ShowTechSupport(IWin32Window owner)
        {
            string url = TechSupportUrl;
            if (String.IsNullOrEmpty(url))
                return false;
            try
            {
                Process.Start(url);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public const string RegisterUrlValue = "RegisterUrl";
        public const string WebSiteUrlValue = "WebSiteUrl";

        /// <summary>Opens the product registration page named by the RegisterUrl value; false when none is configured.</summary>
        public static bool ShowRegisterOnTheWeb()
        {
            return OpenConfiguredUrl(RegisterUrlValue);
        }

        /// <summary>Opens the maker's web site named by the WebSiteUrl value; false when none is configured.</summary>
        public static bool ShowSeagullOnTheWeb()
        {
            return OpenConfiguredUrl(WebSiteUrlValue);
        }

        private static bool OpenConfiguredUrl(string valueName)
        {
            string url = null;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SeagullAppManager.InstallRegistryPath))
                {
                    url = key != null ? key.GetValue(valueName) as string : null;
                }
            }
            catch (Exception)
            {
            }
            if (String.IsNullOrEmpty(url))
                return false;
            Process.Start(url);
            return true;
        }
            /// <summary>
        /// The help file in the current UI language's folder beside the program (e.g. de\Help\x.chm)
        /// when there is one, else the program's own (Help\x.chm).
        /// </summary>
        public static string GetLocalizedHelpFilePath(string helpFile)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string relative = helpFile.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            string localized = System.IO.Path.Combine(System.IO.Path.Combine(baseDir,
                System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName), relative);
            return System.IO.File.Exists(localized) ? localized : System.IO.Path.Combine(baseDir, relative);
        }
    }
}
