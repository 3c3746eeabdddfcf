using System;
using System.Windows.Forms;

namespace BatchMaker
{
    /// <summary>
    /// The program's start: runs the main form, which opens the batch file named on the command line.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            MainForm form = new MainForm();
            if (args.Length > 0)
            {
                form.FileToOpen = args[0];
            }

            Application.Run(form);
        }
    }
}
