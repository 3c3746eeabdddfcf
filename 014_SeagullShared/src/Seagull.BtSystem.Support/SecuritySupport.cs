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

        private static bool HasPermission(string permission)
        {
            SecurityXmlDoc doc = StorageManager.GetSecurityXmlDocument();
            return doc.IsGranted(permission, WindowsIdentity.GetCurrent().Name);
        }
    }
}
