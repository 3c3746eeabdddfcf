// Answers whether the current account holds a right, from the security settings that
// StorageManager reads (with security off every account holds every right).
using System;
using System.Security.Principal;

namespace Seagull.Security
{
    public class SecurityManager : IDisposable
    {
        private SecurityXmlDoc m_doc;

        public SecurityManager()
        {
            m_doc = StorageManager.GetSecurityXmlDocument();
        }

        public bool HasPermission(SecurityPermission permission)
        {
            bool bIsAdministrator;
            return HasPermission(permission, IntPtr.Zero, false, out bIsAdministrator);
        }

        /// <summary>
        /// True when the settings grant the right to the current account. bIsAdministrator tells
        /// whether the account is a member of the administrators.
        /// </summary>
        public bool HasPermission(SecurityPermission permission, IntPtr hwndOwner, bool bPrompt, out bool bIsAdministrator)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            bIsAdministrator = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            return m_doc.IsGranted(permission.ToString(), identity.Name);
        }

        public static string SecurityPermissionText(SecurityPermission permission)
        {
            return permission.ToString();
        }

        public static string SecurityApplicationText(SecurityApplication application)
        {
            return application.ToString();
        }

        public void Dispose()
        {
            m_doc = null;
        }
    }
}
