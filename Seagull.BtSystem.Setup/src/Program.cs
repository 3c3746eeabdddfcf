/*
 * Shows the log database setup dialog. It first sets the UI culture from the language code, or
 * from the registry when the code is empty. It then checks for Administer permission and, if that
 * is missing, shows a message and returns without opening the form. Otherwise the form is shown
 * modally over the given parent. An ArgumentException from any of these steps is caught and
 * ignored.
 */
namespace Seagull.BtSystem.Setup {
	using System;
	using System.Windows.Forms;

	using Seagull.BtSystem.BtStringResources;
	using Seagull.BtSystem.UI;
	using Seagull.Security;
	using Seagull.Framework.Utility;

	public static class Program {
		#region Members
		private const string
							cnsSeagullListener = "SeagullMessage01";
		public static string
							SeagullListenerName {
			get { return cnsSeagullListener; }
		}
		#endregion

		#region Entry point
		/// <summary>
		/// Show the log database setup dialog.
		/// </summary>
		[STAThread]
		public static void ShowDialog(IntPtr parentHWND, string langCode) {
			Application.EnableVisualStyles();
			System.Globalization.CultureInfo cultureInfo = Application.CurrentCulture;
			UiHelper.AppName = BtStrings.IDS_SYSTEM_DB_SETUP_NAME;
			try {
				// A code that CultureInfo rejects, including null, is ignored and the current
				// culture stays.
				if ( "" != langCode ) {	// from command line
					try {
						cultureInfo = new System.Globalization.CultureInfo(langCode);
						System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
						Application.CurrentCulture = cultureInfo;
					} catch ( Exception ) {
					}
				} else {	// read from the registry
					cultureInfo = UiHelper.ReadRegistryLanguagePath();
					// When the registry gives no culture, the culture is left unchanged.
					if ( null != cultureInfo ) {
						System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
						Application.CurrentCulture = cultureInfo;
					}
				}
				SecurityManager sm = new SecurityManager();
				IntPtr hwndMainform = (Application.OpenForms.Count == 0 ? IntPtr.Zero : Application.OpenForms[0].Handle);
				SeagullMessage.MsgNum	msgNum;
				using ( sm ) {
					bool isAdmin;
					if ( !sm.HasPermission( SecurityPermission.Administer, hwndMainform,
											false, out isAdmin ) ) {
						msgNum = SeagullMessage.MsgNum.IDS_BA_SVC_PERMISSION_ERR;
						SeagullMessage.Show(msgNum, System.Security.Principal.WindowsIdentity.GetCurrent().Name,
												SecurityManager.SecurityPermissionText(SecurityPermission.Administer),
												SecurityManager.SecurityApplicationText(SecurityApplication.DataService));
						return;
					}
				}
				LogDBSetupForm	logDbSetup;
				logDbSetup = new LogDBSetupForm();
				// The form is centred on its parent only when another form is open or a parent
				// handle was given; otherwise it keeps its default start position.
				if ( 0 != Application.OpenForms.Count || IntPtr.Zero != parentHWND ) {
					logDbSetup.StartPosition = FormStartPosition.CenterParent;
				}
				logDbSetup.ShowDialog(new Win32Handle(parentHWND));
			} catch ( ArgumentException  ) {
				// The *.config file(s) were most likely missing. Please verify that your installation
				// was complete and correct and try again.
			}
		}
		#endregion
	}
}
