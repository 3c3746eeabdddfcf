using System.Threading;
using System.Windows;
using LanleTia.Support;
using Seagull.Framework.About;
using Seagull.Framework.Utility;

namespace LanleTia
{
    /// <summary>
    /// The program's start: the user's language, the splash, the settings with the command line,
    /// then the main window (which closes the splash once it has loaded).
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            CultureSupport.UpdateCurrentUICulture();

            Splash.Instance.Title = LanleTia.Properties.Resources.Control_MainWindowTitle;
            Splash.Instance.SubTitle = LanleTia.Properties.Resources.Control_AboutSubTitle;
            Splash.Instance.Culture = Thread.CurrentThread.CurrentUICulture;
            Splash.Instance.CollectData();
            Splash.Instance.Show();

            AppData appData = new AppData(AppData.DefaultSettingsFilePath, e.Args);
            Main main = new Main(appData);
            MainWindow = main;
            main.Show();
        }
    }
}
