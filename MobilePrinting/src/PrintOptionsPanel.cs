using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ASP;

// This user control manages the print options window
public class PrintOptionsPanel : UserControl
{
#region Types

    // Defines what should be shown in this control.
    // It depends on client local printer availability 
    // and printer/port selectable setting.
    public enum OptionVisibility
    {
        Server,
        Client_DiretToPort,
        Client_Queue,
        Client_Pdf,
    };

#endregion

#region Controls

    protected Label Label12;
    protected DropDownList _printerQueueList;
    protected HtmlTableRow _printerQueueRow;
    protected Label _printerPortLabel;
    protected DropDownList _printerPortList;
    protected HtmlTableRow _printerPortRow;
    protected Label _newTCPAddressLabel;
    protected HtmlInputText _newTCPAddressInput;
    protected Label _newTCPPortLabel;
    protected HtmlInputText _newTCPPortInput;
    protected Panel _printOptionsControlPanel;

#endregion

#region Pargram event handlers

    // Page load handler
    protected void Page_Load(object sender, EventArgs e)
    {
        // Fill the printer combo box with printer names and initial selection method.

        // This page is loaded by a handshake AJAX call to get server printer list,
        // even if configuration is put to query client printers only.
        // In that case if we request client, we will invoke client printer detection twice,
        // at the beginning of loading and at the  end for response to AJAX call.
        // This is because this printer detection method is not thread safe.
        // To avoid this bad situation, we don't query client here directly.
        // We initialize the list as the server query and then AJAX response in LabelingPage will
        // overwrite this as a result of this same AJAX call.

        Config config = ((Config)Application["Config"]);
        InitializePortList(config, Request);
        InitializePrinterQueueList(config);
    }

#endregion

#region Public properties / methods

    // returns to selected port name or "newtcp:$address:$port"
    public string Port
    {
        get
        {
            if (IsPortAddNewAddress)
            {
                TCPLocation tcpLocation = new TCPLocation(NewAddress, NewPort);
                // The location is built from posted fields here, so the text depends on what the
                // user typed this request.
                return tcpLocation.Value;
            }
            else
                return SelectedPort;
        }
    }

    // Save the selected port name
    public string PortCookie
    {
        get { return ReadCookieValue("WPS_DirectPort_Port"); }
        set { SaveCookieValue("WPS_DirectPort_Port", value); }
    }

    // returns to selected queue name
    public string Queue
    {
        get { return SelectedQueue; }
    }

    // Save the selected queue name
    public string QueueCookie
    {
        get { return ReadCookieValue("WPS_DirectPort_Model"); }
        set { SaveCookieValue("WPS_DirectPort_Model", value); }
    }

    public string TCPLocationCookie
    {
        get { return ReadCookieValue("WPS_DirectPort_TCPLocation"); }
        set { SaveCookieValue("WPS_DirectPort_TCPLocation", value); }
    }

    public Control PrinterQueueControl
    {
        get { return _printerQueueList; }
    }

    public DropDownList PrinterPortControl
    {
        get { return _printerPortList; }
    }

    public Control PrinterPortRow
    {
        get { return _printerPortRow; }
    }

    public Control PrinterQueueRow
    {
        get { return _printerQueueRow; }
    }

    public Panel Panel
    {
        get { return _printOptionsControlPanel; }
    }

    // The main form calls this. Add new port tcp location if seleced before updating cookie
    public void OnPrint(bool bClientPrint, bool bPrintToPort)
    {
        string port = SelectedPort;
        if (bClientPrint && bPrintToPort)
        {
            // Only the "newtcp" placeholder becomes a real location, which is added to the session
            // list, the cookie and the port list before it is selected.
            if (!string.IsNullOrEmpty(port) && port == "newtcp")
            {
                // To work around grayed newtcp on non-IE browsers, try valdiate the new location now.
                // In the last invocation of this method, it might not be valid and will be reset to newtcp
                TCPLocation tcpLocation = new TCPLocation(NewAddress, NewPort);
                AddTCPLocationToPortListAndSession(tcpLocation);
                port = tcpLocation.Value;
            }

            // if the currently selected port is newtcp and user entered a valid tcp,
            // update the list to the selected new port.
            Common.SelectListItemByValue(PrinterPortControl, port);
        }
        // TCP port will be handled at the last Print call.
        QueueCookie = Queue;
        PortCookie = Port;
    }

    // Show or hide user controls on this panel
    public void ShowPanel(bool bShow)
    {
        // An empty display value removes the inline override so the stylesheet default applies
        // again.
        Panel.Style.Add("display", bShow ? "" : "none");
    }

    // Validate user controls on this panel and return error message
    public bool Validate(out string message)
    {
        message = string.Empty;

        // The address and port fields are checked only when the new-address placeholder is
        // selected; any other port is accepted without checks.
        if (IsPortAddNewAddress)
        {
            if (string.IsNullOrEmpty(NewAddress))
            {
                message = Resources.resource.Error_InvalidTCPNewAddress;
                return false;
            }
            if (string.IsNullOrEmpty(NewPortString))
            {
                message = Resources.resource.Error_InvalidTCPNewPort;
                return false;
            }
            int p = 0;
            // Any integer is accepted; the range is not checked here.
            if (!int.TryParse(NewPortString, out p))
            {
                message = Resources.resource.Error_InvalidTCPNewPort;
                return false;
            }
        }
        return true;
    }

    // Show conditional user controls
    // In client printing mode, port printing control is mutually exclusive with queue printing control.
    // In server printing mode, none of them is shown.
    public void ShowOptions(OptionVisibility optionVisibility)
    {
        // Values not listed leave the panel and rows as they are.
        switch (optionVisibility)
        {
            case OptionVisibility.Server:
            case OptionVisibility.Client_Pdf:
                ShowPanel(false);
                break;
            case OptionVisibility.Client_DiretToPort:
                ShowRow(_printerPortRow, true);
                ShowRow(_printerQueueRow, false);
                ShowPanel(true);
                break;
            case OptionVisibility.Client_Queue:
                ShowRow(_printerPortRow, false);
                ShowRow(_printerQueueRow, true);
                ShowPanel(true);
                break;
        }
    }

#endregion

#region Private methods

    private void InitializePrinterQueueList(Config config)
    {
        _printerQueueList.Attributes.Add("onChange", "OnPrinterQueueChange();");
    }

    // Fill the printerPorts combo box with port names and initial selection method.
    // This will list up port from any of following sources.
    // 1. Predefined port names
    // 2. IP port location which is sent by AJAX and in Session.
    private void InitializePortList(Config config, HttpRequest request)
    {
        bool client = false;
        bool remoteClient = false;
        bool TCPPrintingEnabled = false;
        bool COMPrintingEnabled = false;
        bool LPTPrintingEnabled = false;
        // This reads the posted form value, or the session or cookie fallback in SelectedPort. It
        // is never null here, so the cookie branch below only runs if that getter changes.
        string sRequestPort = Port;

        TCPLocation tcpLocationToSelect = null;

        if (config != null)
        {
            PrintClientType clientType = PrintClientSupport.GetPrintClientType(config, Request);
            client = (clientType == PrintClientType.Local);
            remoteClient = (clientType == PrintClientType.Remote);
            TCPPrintingEnabled = config.TCPPrintingEnabled;
            COMPrintingEnabled = config.COMPrintingEnabled;
            LPTPrintingEnabled = config.LPTPrintingEnabled;
        }
        // The list is rebuilt on every load. TCP entries are inserted at the front, so the entries
        // added last appear first.
        _printerPortList.Items.Clear();

        if (TCPPrintingEnabled)
        {
            // Get default print port from request
            if (sRequestPort == null)
            {
                sRequestPort = PortCookie;
                if (sRequestPort != null)
                {
                    string[] sRequestPortParse = sRequestPort.Split(new char[] { ':' });
                    if (sRequestPortParse.Length > 1 && sRequestPortParse[0] == "tcp")
                    {
                        // This code is prepared for future version of selectable port
                        // In the current version, cookie is for internal selection and
                        // shouldn't be used for default port.

                        // For TCP, value is part of the name, which was saved in cookie.
                        // Reconstruct the TCPLocation from the value in cookie.
                        TCPLocation tcpLocation = TCPLocation.FromValue(sRequestPort);
                        if (tcpLocation != null)
                        {
                            // Save into the session list. 
                            // For the named device this is unnecessary but some date must be there.
                            if (AddTCPLocationToPortListAndSession(tcpLocation))
                                tcpLocationToSelect = tcpLocation;
                        }
                    }
                }
            }

            // TCP port list to be aggregated from cookie, sessoin and postback value.
            //
            // The session is for storing the port list returned by the client AJAX call.
            List<TCPLocation> listTCPPort = (List<TCPLocation>)Session["PortIPAddresses"];
            if (listTCPPort != null)
            {
                foreach (TCPLocation location in listTCPPort)
                {
                    // This compares references, so an equal location held by a different instance
                    // is still handed to AddTCPLocationToPortList, which ignores it when the value
                    // is already listed.
                    if (location != tcpLocationToSelect)
                        AddTCPLocationToPortList(location);
                }
            }
            // The cookie is to preserve the TCP location among client session
            foreach (TCPLocation location in GetTCPLocationsFromCookie())
            {
                AddTCPLocationToPortList(location);
            }

            // postback(client side script) may pass already selected tcp port, and it must be validated here.
            if (!string.IsNullOrEmpty(sRequestPort) && sRequestPort == "newtcp")
            {
                // It might be that user has typed tcp location after "AddNewAddress".
                // At this point the validation must occur to handle properly invalid task.
                string tempMessage;
                if (!Validate(out tempMessage))
                {
                    TCPLocation tcpLocation = new TCPLocation(NewAddress, NewPort);
                    if (tcpLocation.Value != "newtcp")
                        sRequestPort = tcpLocation.ToString();
                }
            }
            // At this point, TCP port, if any, is selected in the sRequestPort.
        }
        if (client)
        {
            // sample queue name in Mac and Linux, because they are clearly different.
            bool bIsMac = (request.UserAgent.Contains("Macintosh"));
            if (!bIsMac)
            {
                bool bIsLinuxOrUnix = 
                    (request.UserAgent.IndexOf("Linux") != -1)
                    || (request.UserAgent.IndexOf("X11") != -1);

                string sQueueFormatLPT = string.Empty;
                string sQueueFormatCOM = string.Empty;
                int startIndex = 0;

                if (bIsLinuxOrUnix)
                {
                    sQueueFormatLPT = "/dev/lp{0}";
                    sQueueFormatCOM = "/dev/ttyS{0}";
                    startIndex = 0;
                }
                else
                {
                    sQueueFormatLPT = "LPT{0}:";
                    sQueueFormatCOM = "COM{0}:";
                    // Windows device names start at 1 and Unix device names start at 0. This gives
                    // LPT1: to LPT3: and COM1: to COM8:, or /dev/lp0 to /dev/lp2 and /dev/ttyS0 to
                    // /dev/ttyS7.
                    startIndex = 1;
                }

                if (LPTPrintingEnabled)
                {
                    for (int iPort = startIndex; iPort < startIndex + 3; iPort++)
                    {
                        _printerPortList.Items.Add(String.Format(sQueueFormatLPT, iPort));
                    }
                }
                if (COMPrintingEnabled)
                {
                    for (int iPort = startIndex; iPort < startIndex + 8; iPort++)
                    {
                        _printerPortList.Items.Add(String.Format(sQueueFormatCOM, iPort));
                    }
                }
            }
        }

        // The port list built here is a starting point; the startup script asks the client for its
        // ports and can replace the list.
        if (RequiresScript(config))
            RegisterClientScript_GetClientPorts(
                sRequestPort, TCPPrintingEnabled, Resources.resource.AddNewTCPPort, COMPrintingEnabled, LPTPrintingEnabled);
    }

    // This method registers the POST function for page startup *without 
    // * ajax handshake process, it will load client ports and then press POST button.
    private void RegisterClientScript_GetClientPorts(
        string selectedPort, 
        bool bShowNewTCPPortOption, 
        string sNewTCPPortOptionText, 
        bool comPrintingEnabled,
        bool lptPrintingEnabled)
    {
        string sName = "function OnPageGetClientPorts() {{OnGetClientPorts(\"{0}\",\"{1}\",{2},{3},{4});}}\n";
        string sScript =
            string.Format(sName,
                HttpUtility.JavaScriptStringEncode(sNewTCPPortOptionText), HttpUtility.JavaScriptStringEncode(selectedPort), bShowNewTCPPortOption.ToString().ToLower(),
                comPrintingEnabled.ToString().ToLower(), lptPrintingEnabled.ToString().ToLower());

        // Registering with a fixed key means the script is emitted at most once per page, even if
        // this runs more than once.
        Page.ClientScript.RegisterStartupScript(
            GetType(), "GetClientPorts", sScript, true);
    }

    // Check if the configured setting requires page startup AJAX handshake for 
    // * client local information.
    private bool RequiresScript(Config config)
    {
        // The startup script is needed for client printing, direct port or PDF; with none of them
        // the page uses only the server-side lists.
        return
            (config.IsClientPrintEnabled || config.IsDirectPortEnabled)
            || config.IsPDFEnabled;
    }

    // Helper function to convert a string to a short number.
    // Th empty or invalid string on success numerical conversion are treatedas 0.
    private int GetPortFromString(string sPort)
    {
        if (string.IsNullOrEmpty(sPort))
            return 0;
        else
        {
            int iPort = 0;
            // A failed parse leaves 0, so "abc", "" and null all give port 0.
            int.TryParse(sPort, out iPort);
            return iPort;
        }
    }

    // Save the printer status
    private void SaveCookieValue(string name, string value)
    {
        HttpCookie cookie = Request.Cookies[name];
        if (cookie == null)
            cookie = new HttpCookie(name);
        // Each cookie holds one subkey per value of the "Name" query string, so each label name
        // keeps its own saved choice.
        cookie.Values[Request.QueryString.Get("Name")] = value;
        // Each save pushes the expiry one year from now, so a cookie used regularly does not
        // expire.
        cookie.Expires = DateTime.Now.AddYears(1);
        Response.Cookies.Add(cookie);
    }

    private void ShowRow(HtmlTableRow tableRow, bool bShow)
    {
        tableRow.Style.Add("display", bShow ? "" : "none");
    }

    private string ReadCookieValue(string name)
    {
        HttpCookie cookie = Request.Cookies[name];
        if (cookie != null)
            return HttpUtility.UrlDecode(cookie.Values[Request.QueryString.Get("Name")]);
        else
            return null;
    }

    // Add TCP location to port list and Session list, and also to cookie.
    private bool AddTCPLocationToPortListAndSession(TCPLocation tcpLocation)
    {
        // The cookie is updated even when the location is already in the session list. The return
        // value reports only whether the session list was new for it.
        StoreTcpLocationInCookie(tcpLocation);

        List<TCPLocation> listTCPPort = (List<TCPLocation>)Session["PortIPAddresses"];
        if (listTCPPort == null)
        {
            listTCPPort = new List<TCPLocation>();
            Session["PortIPAddresses"] = listTCPPort;
        }
        // Contains uses TCPLocation equality; with only reference equality the same address from
        // another request would be added twice.
        if (!listTCPPort.Contains(tcpLocation))
        {
            listTCPPort.Add(tcpLocation);

            AddTCPLocationToPortList(tcpLocation);
            return true;
        }
        return false;
    }

    // Store the TCP location in WPS_DirectPort_TCPLocation cookie.
    // Different cookie name can avoid overlapping cookie value issue if required.
    // Since we are storing multiple data with single cookie,
    // newline separated string is stored and retrieved because
    // the value must be of ASCII.
    private bool StoreTcpLocationInCookie(TCPLocation tcpLocation)
    {
        // special value "newtcp" as the location is not acceptable.
        if (tcpLocation == null || tcpLocation.Value.StartsWith("newtcp"))
            return false;

        // TCPLocationCookie is provided as a global property with Name-based propperty naming.
        if (string.IsNullOrEmpty(TCPLocationCookie))
            TCPLocationCookie = tcpLocation.Value;
        else
        {
            string sCookie = TCPLocationCookie;

            // Values are separated by newlines, so a location value must not contain a newline or
            // it would read back as two entries.
            string[] tokens = sCookie.Split(new char[] { '\n' });
            // to aviod putting the same location multiple times
            bool bExistSameValue = false;
            foreach (string token in tokens)
            {
                if (token == tcpLocation.Value)
                {
                    bExistSameValue = true;
                    break;
                }
            }
            if (!bExistSameValue)
            {
                TCPLocationCookie = sCookie + "\n" + tcpLocation.Value;
                return true;
            }
        }
        return false;
    }

    // Read the newline separated TCP location string from cookie
    private List<TCPLocation> GetTCPLocationsFromCookie()
    {
        List<TCPLocation> sessionList = new List<TCPLocation>();

        string sCookie = TCPLocationCookie;
        if (string.IsNullOrEmpty(sCookie))
            return sessionList;

        string[] tokens = sCookie.Split(new char[] { '\n' });
        foreach (string token in tokens)
        {
            // Tokens that FromValue cannot parse are dropped instead of failing the whole list.
            TCPLocation tcpLocation = TCPLocation.FromValue(token);
            if (tcpLocation != null)
                sessionList.Add(tcpLocation);
        }
        return sessionList;
    }

    // Add a TCP location to printer port list if not exist
    private void AddTCPLocationToPortList(TCPLocation location)
    {
        bool bAlreadyExist = false;
        foreach (ListItem li in _printerPortList.Items)
        {
            if (li.Value == location.Value)
            {
                bAlreadyExist = true;
                break;
            }
        }
        if (!bAlreadyExist)
            _printerPortList.Items.Insert(0, new ListItem(location.Description, location.Value));
    }

    // Check if the Port selection is for new address addition.
    // Client script should be aware of the location of "newtcp" in the list.
    private bool IsPortAddNewAddress
    {
        get
        {
            string sPort = SelectedPort;
            return !string.IsNullOrEmpty(sPort) && sPort == "newtcp";
        }
    }

    // new TCP port specification by user, if permited by configuration
    private int NewPort
    {
        get
        {
            return GetPortFromString(NewPortString);
        }
    }
    // new TCP port specification by user, if permited by configuration
    private string NewPortString
    {
        get
        {
            // The field name is built from the naming container ID, "$" and the control ID, the
            // name the Web Forms naming scheme gives the input.
            return Request.Form.Get(_printerPortList.NamingContainer.UniqueID + "$" + "_newTCPPortInput");
        }
    }

    //new TCP port specification by user, if permited by configuration
    private string NewAddress
    {
        get
        {
            return Request.Form.Get(_printerPortList.NamingContainer.UniqueID + "$" + "_newTCPAddressInput");
        }
    }

    private string m_clientPrinterName;

    // Return the selected port name
    private string SelectedPort
    {
        get
        {
            string sPort = Request.Form.Get(_printerPortList.NamingContainer.UniqueID + "$" + "_printerPortList");
            // When nothing was posted, the port falls back to a session entry keyed by the printer
            // name, then to a cookie subkey for that printer. It is never null; the result is
            // empty when all three are missing.
            if (string.IsNullOrEmpty(sPort) && !string.IsNullOrEmpty(ClientPrinterName))
            {
                // sweaty session
                string sKey = ClientPrinterName + "\n" + "SelectedPortName";
                if (Session[sKey] != null)
                    sPort = Session[sKey] as string;
                if (string.IsNullOrEmpty(sPort))
                {
                    // really disappearing session
                    HttpCookie cookie = Request.Cookies["WPS_PrinterSelectedPortName"];
                    if (cookie != null)
                        sPort = HttpUtility.UrlDecode(cookie.Values[ClientPrinterName]);
                }
            }
            // Empty string stands for no selection, so callers can compare without null checks.
            return sPort != null ? sPort : string.Empty;
        }
    }

    public string ClientPrinterName
    {
        get { return m_clientPrinterName; }
        set { m_clientPrinterName = value; }
    }


    // Return the selected queue name
	private string SelectedQueue
	{
		get
		{
			string sQueue = Request.Form.Get(_printerQueueList.NamingContainer.UniqueID + "$" + "_printerQueueList");
			return sQueue != null ? sQueue : string.Empty;
		}
	}

	new protected DefaultProfile Profile
	{
		get { return (DefaultProfile) Context.Profile; }
	}
	new protected global_asax ApplicationInstance
	{
        get { return (global_asax)Context.ApplicationInstance; }
	}

#endregion
}
