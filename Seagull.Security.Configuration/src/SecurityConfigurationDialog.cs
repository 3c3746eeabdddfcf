/*
 * Opens the security management center only after a license check and an administrator check pass,
 * then loads the security document from storage. If security is off, it first runs the setup form
 * and saves what that form returns. The center form opens only when security ends up enabled. Show
 * returns true only when the center form closes with OK; every early exit, a cancelled setup and
 * any caught exception give false.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Management;
using System.Security.Principal;

using Seagull.BtSystem.Support;
using Seagull.Security;
using Seagull.Framework.BtSystem.Support.Licensing;
using Seagull.Framework.Utility;
using Seagull.Security.Configuration.Properties;

namespace Seagull.Security.Configuration
{
    public class SecurityConfigurationDialog
    {
		/// <summary>
		/// Starts as the stored document, is replaced by the setup form's document when setup is
		/// accepted, and is then used for the permission update and the center form.
		/// </summary>
		internal SecurityXmlDoc _xmlDoc;
		private BtEdition _edition;
        public SecurityConfigurationDialog(BtEdition edition )
        {
			_edition = edition;
        }
		public bool Show(IntPtr parent)
		{
			// Wraps the native handle so both overloads share one code path.
			return Show((IWin32Window)new WindowWrapper(parent));
		}
        public bool Show(IWin32Window parent)
        {
			bool rtnVal = false;

			try
			{
				if(!Licensing.IsFeatureLicensed(Licensing.SecurityFeature.DataStore))
				{
					if( Licensing.ExpiredTrial )
					{
						String msg = String.Format(Resources.ExpiredTrial, 30);

						MessageBox.Show( msg, Resources.SecurityCenterName );
					}
					else
					{
						MessageBox.Show(Resources.RequiresAutomationLicense, Resources.SecurityCenterName);
					}

					return rtnVal;
				}

                CultureSupport.UpdateCurrentUICulture();

				RegisterCodejock();

                // Must be Administrator to manage the security settings
                if (!IsAdministrator())
                {
                    MessageBox.Show(parent, Resources.DenySecurityCenter, Resources.SecurityCenterName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return rtnVal;
				}

				_xmlDoc = StorageManager.GetSecurityXmlDocument();
				bool securityEnabled = _xmlDoc.Security.SecurityEnabled;

				// If no security, then prompt user to setup security
				if(!securityEnabled)
				{
					ModifyStorageSecurityForm modifySecurity = new ModifyStorageSecurityForm(true,_edition);
					modifySecurity.DataIn(null,_xmlDoc);
					// With no owner window to position against, the form is centered on the
					// screen.
					if( parent == null )
						modifySecurity.StartPosition = FormStartPosition.CenterScreen;

					if( modifySecurity.ShowDialog(parent) == DialogResult.OK )
					{
						_xmlDoc = modifySecurity.XmlDoc;
						try
						{
							StorageManager.Save( _xmlDoc );
							// If saving throws, the error is shown and the flow goes on: the
							// enabled flag is still read from the form's document.
							StorageManager.ResetCacheFilePermissions();
						}
						catch( Exception e )
						{
							SecurityMessage.Show( SecurityMessage.MsgNum.E1004_SAVE_DOCUMENT_ACCESS_ERROR,
									e.Message );
						}
						// Re-read because the user may have turned security on in the form; a
						// cancelled dialog leaves it false.
						securityEnabled = _xmlDoc.Security.SecurityEnabled;
					}
                }

                if (securityEnabled)
                {
					// Permissions are initialized, then updated from the document, and both steps
					// come before the center form is built on that document.
					SecurityPermissions.InitializeDynamicPermissions();
					DynamicPermissionSupport.UpdateUserPermissions(_xmlDoc);
					SecurityCenterForm centerForm = new SecurityCenterForm(_xmlDoc, _edition);
					// Open Security Management Center
					if(centerForm.ShowDialog(parent) == DialogResult.OK)
					{
						rtnVal = true;
					}
				}
			}
			catch(Exception)
			{
            }

			return rtnVal;
        }

		public static void RegisterCodejock()
		{
            // Sets the report control's global license before any form that uses the control is
            // shown, which is why Show calls this first.
            XtremeReportControl.ReportControlGlobalSettings grs = new XtremeReportControl.ReportControlGlobalSettingsClass();
            grs.License = "Report Control Copyright (c) 2003-2008 Codejock Software\r\n" +
                "PRODUCT-ID: Codejock.ReportControl.ActiveX.v12.1\r\n" +
                "VALIDATE-CODE: <VALIDATE-CODE>\r\n";
		}

        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Under UAC a process that is not elevated gets a filtered token, so this returns
            // false even for an administrator account.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static string GetRegistryString (Microsoft.Win32.RegistryKey key, string name, string defaultValue)
        {
            if (key != null)
            {
                // Only a string value is returned; a null key, a missing value or a non-string
                // type such as a DWORD gives defaultValue.
                object rv = key.GetValue (name, defaultValue);
                if (rv is string)
                    return rv as string;
            }
            return defaultValue;
        }
	}
}
