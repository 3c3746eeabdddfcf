// The viewer's help: opens a named topic of the reprint help file (Help\Reprint.chm beside the program).
using System;
using System.IO;
using System.Windows.Forms;

namespace Seagull.DataViewer.BarTender
{
    internal static class Support
    {
        public static string HelpFile
        {
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help"), "Reprint.chm"); }
        }

        public static void ShowNamedHelpTopic(Form parent, string topicName)
        {
            Help.ShowHelp(parent, HelpFile, HelpNavigator.Topic, topicName);
        }
    }
}
