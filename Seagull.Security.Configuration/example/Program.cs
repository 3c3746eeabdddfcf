// Example host: the security program's part. Its main window opens the security configuration
// dialog once shown, then closes; the exit code is 0 when the security center closed with OK.
using System;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Security.Configuration;

namespace SecurityConfigurationExample
{
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            Application.EnableVisualStyles();
            bool accepted = false;
            Form owner = new Form();
            owner.Text = "Security program";
            owner.Shown += delegate
            {
                accepted = new SecurityConfigurationDialog(BtEdition.EnterpriseAutomation).Show(owner);
                owner.Close();
            };
            Application.Run(owner);
            Console.WriteLine(accepted ? "Security center closed with OK." : "Security center not accepted.");
            return accepted ? 0 : 1;
        }
    }
}
