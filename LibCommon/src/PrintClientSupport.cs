/*
 * Chooses which browser-side print client a request should get and writes the markup that loads
 * it. GetPrintClientType turns an Auto setting into a concrete type from the browser's reported
 * capabilities. SupportsPrintClient checks one type against the request. CreatePrintClientControl
 * adds the matching hidden element to a placeholder. The private constructor and static members
 * mean the class is never instantiated.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public class PrintClientSupport
{
    private PrintClientSupport()
    {
    }

    public static PrintClientType GetPrintClientType(Config config, HttpRequest request)
    {
        // A null config yields None. Under Auto, ActiveX wins first, then PureJava; if neither
        // test matches, the result stays Auto.
        PrintClientType returnVal = PrintClientType.None;
        if(config != null)
        {
            returnVal = config.PrintClient;
            if(returnVal == PrintClientType.Auto)
            {
                if(request.Browser.ActiveXControls || request.UserAgent.ToLowerInvariant().Contains("trident"))
                    returnVal = PrintClientType.ActiveX;
                else if(request.Browser.JavaApplets || request.UserAgent.ToLowerInvariant().Contains("trident"))
                    returnVal = PrintClientType.PureJava;
            }
        }
        return returnVal;
    }

    public static bool SupportsPrintClient(HttpRequest request, PrintClientType printClientType)
    {
        // Browsers with no script support and mobile devices are rejected before the type is
        // examined. None and Auto fall to the default branch and return false.
        if (request.Browser.EcmaScriptVersion.Major < 1)
            return false;

        if (request.Browser.IsMobileDevice)
            return false;

        switch (printClientType)
        {
            case PrintClientType.ActiveX:
                return (request.Browser.ActiveXControls || request.UserAgent.ToLowerInvariant().Contains("trident"));
            case PrintClientType.PureJava:
                return (request.Browser.JavaApplets || request.UserAgent.ToLowerInvariant().Contains("trident"));
            default:
                return false;
        }
    }

    public static void CreatePrintClientControl(PrintClientType printClientType, PlaceHolder placeHolder, string serverPath)
    {
        // Types other than ActiveX and PureJava add nothing. Both elements are zero-sized and
        // hidden, so they are loaded into the page but never shown.
        switch (printClientType)
        {
            case PrintClientType.ActiveX:
                placeHolder.Controls.Add(new LiteralControl("<object id='BarTenderPrintClientWPS.Printers' classid='CLSID:A96A3A78-9C20-4e7b-AFD0-A47CCD2F7A71' codebase='./ClientComponents/BarTenderPrintClientWPS.cab#Version=1,13,0,0'  width='0' height='0' style='visibility:hidden;'></object>"));
                break;
            case PrintClientType.PureJava:
                string appletString = "<div id='appletContainer' style='visibility:hidden;height:0px;'><applet ID='BarTenderPrintClient' codebase='./ClientComponents/' archive='BarTenderPrintClient.jar' code='BarTenderPrintClient.class' width='0' height='0' style='visibility:hidden;' MAYSCRIPT><param name='classloader_cache' value='false' /></applet></div>";
                placeHolder.Controls.Add(new LiteralControl(appletString));
                break;
        }

    }
}
