// Stand-in for the label engine (not the engine): where the stand-in keeps its output and which
// printers it offers. Each value comes from an environment variable, else from the program's
// appSettings, else from a default.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Interop.BarTender")]
[assembly: InternalsVisibleTo("Interop.BarTenderPrintClientWPS")]

namespace Seagull.BarTender.Print
{
    internal static class StandInSettings
    {
        /// <summary>Folder that receives one output file per print job.</summary>
        public const string OutputFolderKey = "BarTenderStandIn.OutputFolder";
        public const string OutputFolderVariable = "BARTENDER_STANDIN_OUTPUT";

        /// <summary>Printers the engine offers: "name" or "name=driver", separated by ';'.</summary>
        public const string PrintersKey = "BarTenderStandIn.Printers";
        public const string PrintersVariable = "BARTENDER_STANDIN_PRINTERS";

        /// <summary>The version string the engine reports.</summary>
        public const string EngineVersion = "9.4 SR1";
        public const int BuildNumber = 2800;

        public static string Get(string variable, string key)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            if (String.IsNullOrEmpty(value))
            {
                try
                {
                    value = ConfigurationManager.AppSettings[key];
                }
                catch (ConfigurationErrorsException)
                {
                    value = null;
                }
            }
            return String.IsNullOrEmpty(value) ? null : value;
        }

        public static string OutputFolder
        {
            get
            {
                string folder = Get(OutputFolderVariable, OutputFolderKey);
                if (folder == null)
                    folder = Path.Combine(Path.GetTempPath(), "BarTenderStandIn" + Path.DirectorySeparatorChar + "Output");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>The printers as name and driver pairs; without the setting, the printers
        /// that the system itself knows.</summary>
        public static List<KeyValuePair<string, string>> Printers
        {
            get
            {
                List<KeyValuePair<string, string>> printers = new List<KeyValuePair<string, string>>();
                string setting = Get(PrintersVariable, PrintersKey);
                if (setting != null)
                {
                    foreach (string entry in setting.Split(';'))
                    {
                        string item = entry.Trim();
                        if (item.Length == 0)
                            continue;
                        int equal = item.IndexOf('=');
                        if (equal < 0)
                            printers.Add(new KeyValuePair<string, string>(item, item));
                        else
                            printers.Add(new KeyValuePair<string, string>(item.Substring(0, equal).Trim(), item.Substring(equal + 1).Trim()));
                    }
                    return printers;
                }
                try
                {
                    foreach (string name in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                        printers.Add(new KeyValuePair<string, string>(name, name));
                }
                catch (Exception)
                {
                }
                return printers;
            }
        }

        /// <summary>The first printer offered, or null when there is none.</summary>
        public static string DefaultPrinter
        {
            get
            {
                List<KeyValuePair<string, string>> printers = Printers;
                return printers.Count > 0 ? printers[0].Key : null;
            }
        }

        public static bool IsPrinter(string name)
        {
            foreach (KeyValuePair<string, string> printer in Printers)
            {
                if (String.Equals(printer.Key, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
