// Stand-in for the print client's COM component (BarTenderPrintClientWPS) as used on the server:
// it lists the printers that the label engine stand-in offers (setting BarTenderStandIn.Printers,
// see Seagull.BarTender.Print), the first being the default printer.
using System;
using System.Collections.Generic;
using System.Text;
using Seagull.BarTender.Print;

namespace BarTenderPrintClientWPS
{
    public class PrintersClass
    {
        public PrintersClass()
        {
        }

        /// <summary>One "name,driver" line per printer, each ended by a newline.</summary>
        public string GetPrinterAndModelNames()
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> printer in StandInSettings.Printers)
                builder.Append(printer.Key).Append(',').Append(printer.Value).Append('\n');
            return builder.ToString();
        }

        /// <summary>One name line per printer, each ended by a newline; with markDefault, the
        /// default printer's line ends with a carriage return before the newline.</summary>
        public string GetPrinterNames(bool markDefault)
        {
            StringBuilder builder = new StringBuilder();
            string defaultPrinter = StandInSettings.DefaultPrinter;
            foreach (KeyValuePair<string, string> printer in StandInSettings.Printers)
            {
                builder.Append(printer.Key);
                if (markDefault && printer.Key == defaultPrinter)
                    builder.Append('\r');
                builder.Append('\n');
            }
            return builder.ToString();
        }
    }
}
