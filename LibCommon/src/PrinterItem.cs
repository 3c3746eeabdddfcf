/*
 * Parses one newline-separated printer entry into a printer name, a print method and an optional
 * server printer, and reports through IsValid whether the entry had the required parts. All
 * setters are private, so an item's values come only from the string given to the constructor.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using Seagull.BarTender.Print;

public class PrinterItem
{
    #region Fields
    private bool _bIsValid = false;

    private PrintMethod _printMethod = PrintMethod.None;
    private string _printerName = string.Empty;
    private string _serverPrinter = string.Empty;

    #endregion

    #region Constructor(s)

    public PrinterItem(string sPrinterItem) // parse string sPrinterItem in <printer name>\n<print type>\n<server printer name>
    {
        this.Parse(sPrinterItem);
    }
		
    #endregion

    #region Properties

    public bool IsValid//reflects the validity of the parsed printer string. Ordinarily, if false then so should be the printer item.
    {
        get { return _bIsValid; }
        private set { _bIsValid = value; }
    }
    public string PrinterName
    {
        get { return _printerName; }
        private set { _printerName = value; }
    }
    public PrintMethod PrintMethod
    {
        get { return _printMethod; }
        private set { _printMethod = value; }
    }
    public string ServerPrinter
    {
        get { return _serverPrinter; }
        private set { _serverPrinter = value; }
    }
    public bool PrintToPort
    {
        // True only when the trimmed third part is exactly the lower-case word port.
        get { return this.ServerPrinter == "port"; }
    }

    #endregion

    #region Private Methods

    private void Parse(string sPrinterItem)
    {
        string[] sParts;
        string sType;

        // An empty string gives a single empty part, which fails the name check below.
        sParts = sPrinterItem.Split(new Char[] { '\n' });

        if (sParts == null || sParts.Length <= 0)
            IsValid = false;
        else
        {
            // Trim also removes a trailing carriage return left by Windows line breaks.
            PrinterName = sParts[0].Trim();

            // An entry needs a non-empty first line and a second line; a lone line HP1 is invalid,
            // although PrinterName is still set to HP1.
            if (string.IsNullOrEmpty(PrinterName) || sParts.Length < 2)
                IsValid = false;
            else
            {
                sType = sParts[1].Trim();

                if (string.IsNullOrEmpty(sType))
                    IsValid = false;
                else
                {
                    PrintMethod = PrintMethod.None;

                    // Type names match ignoring case, and asynch maps to Server; an unknown type
                    // such as fax still gives a valid item with PrintMethod None.
                    switch (sType.ToLower())
                    {
                        case "client":
                            PrintMethod = PrintMethod.Client;
                            break;
                        case "pdf":
                            PrintMethod = PrintMethod.Client_PDF;
                            break;
                        case "asynch":
                            PrintMethod = PrintMethod.Server;
                            break;
                        default:
                            PrintMethod = PrintMethod.None;
                            break;
                    }

                    ServerPrinter = string.Empty;
                    // Example: HP1\npdf\n port gives PrinterName HP1, PrintMethod Client_PDF and
                    // ServerPrinter port, so PrintToPort is true.
                    if (sParts.Length > 2 && sParts[2] != null)
                        ServerPrinter = sParts[2].Trim();

                    IsValid = true;
                }
            }
        }
    }
	
    #endregion
}
