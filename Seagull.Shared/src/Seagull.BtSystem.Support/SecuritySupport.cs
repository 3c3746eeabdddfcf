// The permission checks programs make against the security settings (Seagull.Security.StorageManager).
using System;
using System.Security.Principal;
using Seagull.Security;

namespace Seagull.BtSystem.Support
{
    public static class SecuritySupport
    {
        public const string ReprintPermission = "Reprint";

        /// <summary>
        /// True when security is off or the current account holds the reprint permission.
        /// </summary>
        public static bool HasReprintPermission()
        {
            return HasPermission(ReprintPermission);
        }

        public const string AdministerPermission = "Administer";
        public const string ExitFullScreenPermission = "ExitFullScreen";

        /// <summary>
        /// The window the calling program shows its security prompts over.
        /// </summary>
        public static object ParentWindow { get; set; }

        public static bool HasAdministerPermission()
        {
            return HasPermission(AdministerPermission);
        }

        public static bool HasExitFullScreenPermission()
        {
            return HasPermission(ExitFullScreenPermission);
        }

        private static bool HasPermission(string permission)
        {
            SecurityXmlDoc doc = StorageManager.GetSecurityXmlDocument();
            return doc.IsGranted(permission, WindowsIdentity.GetCurrent().Name);
        }
    }
}
