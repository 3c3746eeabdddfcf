using System.IO;
using System.Reflection;

namespace LanleTia.Support
{
    /// <summary>
    /// Opens topics of the program's help file (Help\LanleTia.chm beside the program).
    /// </summary>
    public static class HelpUtility
    {
        public const string HelpFileName = @"Help\LanleTia.chm";

        public static string HelpFilePath
        {
            get
            {
                Assembly program = Assembly.GetEntryAssembly() ?? typeof(HelpUtility).Assembly;
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(program.Location), HelpFileName);
            }
        }

        /// <summary>
        /// Shows the topic ("/topic.htm" inside the help file).
        /// </summary>
        public static void ShowHelp(string topic)
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFilePath, string.Format("/{0}.htm", topic));
        }
    }
}
