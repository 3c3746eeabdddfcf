using System;
using System.Collections.Generic;
using BarTenderPrintClientWPS;

//! <summary>
//! \brief This class creates a list of ServerPrinters or ClientPrinters for use in the application.
//! \nosubgrouping
//! </summary>
public class PrinterList
{
    #region Class Data Members

    //! \brief The Default Printer for the <b>\Server</b> (as opposed to the client.)
	private string m_defaultPrinterName = "";    
    //! \brief This array holds the server printers.
    private PrinterInfo[] m_serverPrinters;
    //! \brief This array holds the client printers.
    private PrinterInfo[] m_clientPrinters;
    //! \brief List of unique models in the server printers.
    private List<string> m_uniqueModels;
    #endregion Class Data Members


    #region Constructors and destructor

    //! <summary>
    //! \brief This constructor Retrievs Information from the printers which are installed.
    //! </summary>
    public PrinterList(Config config)
    {
        PrintersClass printersObj = null;
        string printersString = string.Empty;
        try
        {
            printersObj = new PrintersClass();
            printersString = printersObj.GetPrinterAndModelNames();
        }
        catch
        {
            printersString = string.Empty;
            // A failure creating or querying the print component leaves an empty server list
            // instead of throwing.
            printersObj = null;
        }


        // The printer list is newline separated with a trailing newline, so the last split element
        // is dropped; an empty string gives one element and an empty array.
        string[] printersStrings = printersString.Split('\n');

        //Now build the Server Printer Array, making sure we do not
        //go past the actual number of server printers...this is because
        //the return printers may end with a line return...looks that
        //way from testing.
        m_serverPrinters = new PrinterInfo[printersStrings.Length - 1];
        // Empty lines leave a null slot in the array, which Array.Sort and later loops over the
        // server printers would then meet.
        for (int iCount = 0; iCount < printersStrings.Length - 1; ++iCount)
        {
            if (printersStrings[iCount].Length > 0)
            {
                string[] temp = printersStrings[iCount].Split(',');
                string sFriendlyName = temp[0].Trim();
                // Each line must hold a comma; a line without one throws on the driver index.
                string sDriverName = temp[1].Trim();

                bool bEnabled = config.GetServerPrinterEnabled(sFriendlyName);
                m_serverPrinters[iCount] = new PrinterInfo(sFriendlyName, sDriverName, "", bEnabled, true);
            }
        }

        Array.Sort(m_serverPrinters);
        
        // Without the print component there is no default printer and the name stays empty.
        printersString = printersObj != null ? printersObj.GetPrinterNames(true) : string.Empty;
        printersStrings = printersString.Split('\n');
        // The loop stops at the first line carrying a carriage return, which marks the default
        // printer; the trim passes no characters and so removes whitespace only.
        for (int iCount = 0; iCount < printersStrings.Length - 1 && m_defaultPrinterName.Length == 0; ++iCount)
        {
            if (printersStrings[iCount].Contains("\r"))
            {
                m_defaultPrinterName = printersStrings[iCount].TrimEnd(new char[] { });
            }
        }

        PrinterInfo[] printers = ServerPrinters;
        m_uniqueModels = new List<string>();
        for(int i = 0; i < printers.Length; i++)
        {
            // Drivers are collected once each and sorted so Models lists each model a single time
            // in order.
            if(printers[i].DriverName != null && !m_uniqueModels.Contains(printers[i].DriverName))
                m_uniqueModels.Add(printers[i].DriverName);
        }
        m_uniqueModels.Sort();
    }

    //! <summary>
    //! \brief This function Retrievs Information from the custom client printer list.
    //! </summary>
    //! <param name="clientPrinterString">Client Printer String, which is formed like so...
    //! <br/>...."Friendly Name 1, Driver Name 1, \n Friendly Name 2, Driver Name 2, \n"
    //! <br/>When this method is called...the passed server printers are already set.
    //! </param>
    public void SetClientPrintersWithModels(string clientPrinterString, Config config)
    {
        //Check to see if ClientPrintersString is empty or not
        if (clientPrinterString == null || clientPrinterString == "" || config == null)
        {
            return;
        }

        string[] printerStrings = clientPrinterString.Split('\n');

        //Build the Client Printer Array
        m_clientPrinters = new PrinterInfo[printerStrings.Length - 1];
        for (int iCount = 0; iCount < printerStrings.Length - 1; ++iCount)
        {
            if (printerStrings[iCount].Length > 0)
            {
                string[] temp = printerStrings[iCount].Split(',');
                string sFriendlyName = temp[0].Trim();
                string sDriverName = temp[1].Trim();

                SetClientPrinter(iCount, sFriendlyName, sDriverName, config);

            }
        }
        // Sorting here reorders the slots that SetClientPrinter filled by index, so indexes are
        // meaningful only while the array is being built.
        Array.Sort(m_clientPrinters);
    }

    //! <summary>
    //! \brief This function Retrievs Information from the custom client printer list.
    //! </summary>
    //! <param name="clientPrinterString">Client Printer String, which is formed like so...
    //! <br/>...."Friendly Name 1, Friendly Name 1, \n Friendly Name 2, Friendly Name 2, \n"
    //! <br/>When this method is called...the passed server printers are already set.
    //! </param>
    public void SetClientPrintersWithoutModels(string clientPrinterString, Config config)
    {
        //Check to see if ClientPrintersString is empty or not
        if (clientPrinterString == null || clientPrinterString == "" || config == null)
        {
            return;
        }

        string[] printerStrings = clientPrinterString.Split('\n');

        //Build the Client Printer Array
        m_clientPrinters = new PrinterInfo[printerStrings.Length - 1];
        for (int iCount = 0; iCount < printerStrings.Length - 1; ++iCount)
        {
            if (printerStrings[iCount].Length > 0)
            {
                string name = printerStrings[iCount].Split(',')[0].Trim();
                string sFriendlyName = name;
                string sDriverName = name;

                // The name is passed as the friendly name and reused as the driver name, so the
                // compatible printer field holds the name as well and nothing is matched against
                // the server.
                m_clientPrinters[iCount] = new PrinterInfo(name, sFriendlyName, sDriverName, true, false);
            }
        }
        Array.Sort(m_clientPrinters);
    }

    public String FindMatchingFriendlyName(String modelName, String printerNames, Config config)
    {
        bool found = false;
        string retString = string.Empty;
        int count = 0;
        string[] printers = printerNames.Split('\n');
        // The loop increments count once more after a match, so the matching entry is at count -
        // 1.
        for (count = 0; (count < printers.Length && !found); count++)
        {
            printers[count] = printers[count].Trim();
            // Here each client printer name is compared as a driver name against the given server
            // model.
            found = GetClientPrinterEnabled(printers[count], modelName, config);
        }
        if (found)
            retString = printers[count - 1];
        return retString;
    }

    //! <summary>
    //! \brief Sets an indivdual client printer and it's status.
    //! </summary>
    //! <param name="clientPrinterIndex">This will be the printer number in the Client Printer List, thus 
    //! it is able to be accessed from <b>ClientPrinters</b></param>
    //! <param name="sFriendlyName">The Friendly Name of the Client Printer.</param>
    //! <param name="sDriverName">The Driver Name of the Client Printer</param>
    //! <param name="config">The configuration file.</param>
    private void SetClientPrinter(int clientPrinterIndex, string sFriendlyName, string sDriverName, Config config)
    {
        bool found = false;
        string compatPrinterName = "";
        int count = 0;
        //Loop theough all of the ServerPrinters until hitting a Printer that
        //matches or until hitting the end of the list...at that point the
        //printer is not available.
        for (count = 0; count < m_serverPrinters.Length && !found; ++count)
        {
            found = GetClientPrinterEnabled(sDriverName, m_serverPrinters[count].DriverName, config);
        }

        if (found)
            compatPrinterName = m_serverPrinters[count - 1].FriendlyName;

        //Fill the particular printer with the proper values.
        m_clientPrinters[clientPrinterIndex] = new PrinterInfo(sFriendlyName, sDriverName, compatPrinterName, found, false);
    }

    private bool GetClientPrinterEnabled(string clientDriverName, string serverDriverName, Config config)
    {
        bool retVal = false;
        // A server model disabled for client use matches nothing, not even an identical driver
        // name.
        if (config.GetClientModelEnabled(serverDriverName))
        {
            if (serverDriverName == clientDriverName)
                retVal = true;
            else
            {
                // Each list comes from config as newline-separated wildcard patterns; entries are
                // trimmed before matching.
                string[] compatModels = config.GetCompatiblePrinters(serverDriverName).Split('\n');
                string[] incompatModels = config.GetIncompatiblePrinters(serverDriverName).Split('\n');
                bool incompatible = false;
                // Incompatible patterns are checked before compatible ones, so an exclusion
                // overrides any wildcard inclusion.
                foreach(string m in incompatModels)
                {
                    if (Common.WildCardMatch(clientDriverName, m.Trim()))
                    {
                        incompatible = true;
                        break;
                    }
                }
                if (!incompatible)
                {
                    foreach (string m in compatModels)
                    {
                        if (Common.WildCardMatch(clientDriverName, m.Trim()))
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }

        }
        return retVal;
    }

    public PrinterInfo[] ServerPrinters
    {
        get
        {
            return m_serverPrinters;
        }
    }

    public List<string> ServerPrintersList
    {
        get
        {
            List<String> returnList = new List<string>();
            foreach(PrinterInfo p in m_serverPrinters)
                returnList.Add(p.FriendlyName);
            return returnList;
        }
    }

    public PrinterInfo[] ClientPrinters
    {
        get
        {
            return m_clientPrinters;
        }
    }

    public List<String> Models
    {
        get
        {
            return m_uniqueModels;
        }
    }

    public string GetPrinterFriendlyName(string driverName)
    {
        string compatiblePrinter = null;
        for (int i = 0; i < m_serverPrinters.Length; i++)
        {
            // An exact match between friendly name and driver name wins; otherwise the first
            // server printer using that driver is returned, or an empty string if none.
            if (m_serverPrinters[i].DriverName == driverName)
            {
                string friendlyName = m_serverPrinters[i].FriendlyName;
                if (driverName == friendlyName)
                    return friendlyName;
                if (compatiblePrinter == null)
                    compatiblePrinter = friendlyName;
            }
        }
        return string.IsNullOrEmpty(compatiblePrinter) ? string.Empty : compatiblePrinter;
    }

    /// <summary>
    /// Falls back in order from the configured driver to two fixed driver names and returns empty
    /// when none is installed.
    /// </summary>
    public string GetDistillerPrinterFriendlyName(string configAcrobatDriver)
    {
        string fn = GetPrinterFriendlyName(configAcrobatDriver);
        if (string.IsNullOrEmpty(fn))
            fn = GetPrinterFriendlyName("AdobePS Acrobat Distiller");
        if (string.IsNullOrEmpty(fn))
            fn = GetPrinterFriendlyName("Adobe PDF Converter");
        return fn;
    }

    public bool HasAdobePDFDriverInstalled(string configAcrobatDriver)
    {
        string fn = GetDistillerPrinterFriendlyName(configAcrobatDriver);
        return !string.IsNullOrEmpty(fn);
    }

    public List<PrinterInfo> GetServerPrinters()
    {
        return GetPrinters(m_serverPrinters);
    }

    public List<PrinterInfo> GetClientPrinters()
    {
        return GetPrinters(m_clientPrinters);
    }

    /// <summary>
    /// Only enabled client printers are exported, each ending with a newline, which matches the
    /// format the client-list parsers split on.
    /// </summary>
    public string GetClientPrinterString()
    {
        string configString = "";
        if (m_clientPrinters != null)
        {
            for (int index = 0; index < m_clientPrinters.Length; index++)
            {
                if (m_clientPrinters[index] != null && m_clientPrinters[index].IsEnabled)
                {
                    configString += m_clientPrinters[index].PrinterString;
                }
            }
        }
        return configString;
    }

    /// <summary>
    /// Disabled printers and empty slots are left out; a null array throws.
    /// </summary>
    private List<PrinterInfo> GetPrinters(PrinterInfo[] printers)
    {
        List<PrinterInfo> printersList = new List<PrinterInfo>();
        for (int index = 0; index < printers.Length; index++)
        {
            if (printers[index] != null && printers[index].IsEnabled)
            {
                printersList.Add(printers[index]);
            }
        }
        return printersList;
    }

    //! <summary>
    //! \brief Will return the Default Printer on a \b Server (as opposed to the client.)
    //! </summary>
    public string DefaultPrinter
    {
        get
        {
            return m_defaultPrinterName;
        }
    }

    public PrinterInfo getPrinterFromCommaDelimited(string printerString)
    {
        if (printerString == null)
            return null;

        // Carriage-return newlines are normalised first so the name never keeps a stray carriage
        // return.
        printerString = printerString.Replace("\r\n", "\n");

        // The string is split on both newlines and commas; the first field is the name and the
        // second selects client or server.
        string[] criteriaArray = printerString.Split('\n', ',');
        string value = criteriaArray[0];

        if (criteriaArray.Length < 2)
        {
            return null;
        }

        PrinterList.PrinterInfo printer = null;

        // Client and pdf entries build a new client printer, while any other tag must name an
        // existing server printer or null is returned.
        if (criteriaArray[1] == "c" || criteriaArray[1] == "client" || criteriaArray[1] == "pdf")
        {
            printer = new PrinterInfo(value, "", "", true, false);
        }
        else
        {
            foreach (PrinterInfo p in this.ServerPrinters)
            {
                if (p.FriendlyName == value)
                {
                    printer = p;
                    break;
                }
            }
        }
        return printer;
    }
    #endregion Public Functions


    //!<summary>
    //!\brief This class is for use by the \b PrinterList. It encapsulates individual printer data
    //!<br/>into one neat container.
    //!</summary>
    public class PrinterInfo : IComparable
    {
        #region Construction and Destruction

        //! <summary>
        //! \brief This is the class constructor.
        //! </summary>
        //! <param name="sFriendlyName">The Friendly printer name.</param>
        //! <param name="sDriverName">The driver name of this driver.</param>
        //! <param name="sCompatPrinterName">If this is a client printer, and the printer is enabled
        //! <br/>this will be the associated compatible printer which will be under the \b Server printers
        //! <br/> Note this will be set to "" if it is not enabled as a client printer.</param>
        //! <param name="bEnabled">Is this printer enabled?</param>
        //! <param name="isServer">Is this a server printer? If it is not, it is a client printer.</param>
        public PrinterInfo(string sFriendlyName, string sDriverName, string sCompatPrinterName, bool bEnabled, bool isServer)
        {
            m_sFriendlyName = sFriendlyName;
            m_sDriverName = sDriverName;
            m_sCompatPrinterName = sCompatPrinterName;
            m_bEnabled = bEnabled;
            m_bIsServer = isServer;
        }

        private PrinterInfo()
        {
        }
        #endregion Construction and Destruction

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Comparing with anything other than a PrinterInfo throws, and a null friendly name
            // throws too.
            PrinterInfo printer = (PrinterInfo)obj;
            return this.FriendlyName.CompareTo(printer.FriendlyName);
        }

        #endregion Implements the IComparable interface

        #region Getters
        //! <summary>
        //! \brief Gets the friendly name of the printer.
        //! </summary>
        public string FriendlyName
        {
            get
            {
                return m_sFriendlyName;
            }
        }

        //! <summary>
        //! \brief Gets the driver name of the printer.
        //! </summary>
        public string DriverName
        {
            get
            {
                return m_sDriverName;
            }
        }

        //! <summary>
        //! \brief Gets the compatible printer name of a client printer.
        //! <br/>...If this printer is disabled this will be an empty string so
        //! <br/>there will not be a reference to the name on the server.
        //! </summary>
        public string CompatiblePrinterName
        {
            get
            {
                return m_sCompatPrinterName;
            }
        }

        //! <summary>
        //! \brief Gets a bool which determines of the printer is enabled for use.
        //! </summary>
        public bool IsEnabled
        {
            get
            {
                return m_bEnabled;
            }
        }

        //! <summary>
        //! \brief Gets a Prnter String, which is useful for exporting a printer list to a custom printer list.
        //! </summary>
        public string PrinterString
        {
            get
            {
                // The line format is name, driver, compatible printer and a newline.
                return m_sFriendlyName + "," + m_sDriverName + "," + m_sCompatPrinterName + "\n";
            }
        }

        public bool IsServer
        {
            get
            {
                return m_bIsServer;
            }
        }
        #endregion Getters


        #region Member Variables
        //! \brief The printer's Friendly name.
        private string m_sFriendlyName;
        //! \brief The printer's Driver name.
        private string m_sDriverName;
        //! \brief The compatible printer on the server for this <b>Client printer.</b>
		private string m_sCompatPrinterName;
        //!  \brief A boolean which says whether or not this printer is enabled.
		private bool m_bEnabled;
        //! \brief A boolean to show whether this is a client or server printer.
        private bool m_bIsServer;
        #endregion Member variables
    }
}
