// The permissions the programs check; built once at run time (the reprint permission of
// SecuritySupport first) and offered by the security center.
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
            s_permissions = new List<string>();
            s_permissions.Add(SecuritySupport.ReprintPermission);
        }
    }
}
