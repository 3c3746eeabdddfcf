// The permissions the programs check; built once at run time from the rights of SecurityManager
// and the checks of SecuritySupport, and offered by the security center.
using System;
using System.Collections.Generic;
using Seagull.BtSystem.Support;

namespace Seagull.Security
{
    public static class SecurityPermissions
    {
        private static List<string> s_permissions;

        public static IList<string> Permissions
        {
            get
            {
                if (s_permissions == null)
                    InitializeDynamicPermissions();
                return s_permissions;
            }
        }

        public static void InitializeDynamicPermissions()
        {
            List<string> permissions = new List<string>(Enum.GetNames(typeof(SecurityPermission)));
            foreach (string name in new string[] { SecuritySupport.ReprintPermission,
                SecuritySupport.AdministerPermission, SecuritySupport.ExitFullScreenPermission })
            {
                if (!permissions.Contains(name))
                    permissions.Add(name);
            }
            s_permissions = permissions;
        }
    }
}
