// The strings of Resources.resx, in the form the resource designer gives them.
using System.Globalization;
using System.Resources;

namespace Seagull.Security.Configuration.Properties
{
    internal class Resources
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_resourceManager == null)
                    s_resourceManager = new ResourceManager("Seagull.Security.Configuration.Properties.Resources", typeof(Resources).Assembly);
                return s_resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ExpiredTrial { get { return ResourceManager.GetString("ExpiredTrial", Culture); } }
        internal static string SecurityCenterName { get { return ResourceManager.GetString("SecurityCenterName", Culture); } }
        internal static string RequiresAutomationLicense { get { return ResourceManager.GetString("RequiresAutomationLicense", Culture); } }
        internal static string DenySecurityCenter { get { return ResourceManager.GetString("DenySecurityCenter", Culture); } }
    }
}
