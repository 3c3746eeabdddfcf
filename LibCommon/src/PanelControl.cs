using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Seagull.BarTender.Print;
using System.Security;

#region PanelControl

/// <summary>
/// PanelControl is used to create an editable web form to take user inputs.  The inputs directly modify a session object that represents a format document.
/// A format document represents the format data to be printed that is passed by the printing system to BarTender.  
/// PanelControl's constructor accepts a CurrentFormatDoc object which abstracts the session object.
/// </summary>
public class PanelControl : System.Web.UI.UserControl
{
    #region Properties

    private CurrentFormatDoc m_currentFormatDoc;
    /// <summary>A CurrentFormatDoc object</summary> 
    public CurrentFormatDoc CurrentFormatDoc
    {
        get { return m_currentFormatDoc; }
        set { m_currentFormatDoc = value; }
    }

    private System.Web.UI.Control m_mainVisibleDiv;
    /// <summary>A reference to a parent visible div control that indicates that this panel is visible.</summary> 
    public System.Web.UI.Control MainVisibleDiv
    {
        get { return m_mainVisibleDiv; }
        set { m_mainVisibleDiv = value; }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// When overridden, the panel control re-creates the format document from the controls' data source properties.
    /// This method is to be called after the control's values have been set from the web request.
    /// </summary>
    public virtual void UpdateFormatDoc()
    {
    }

    /// <summary>
    /// When overridden, the panel control determines its visibility based on the visible objects in the format document.
    /// </summary>
    public virtual bool DeterminePanelVisibility()
    {
        return false;
    }

    public delegate void PrintErrorDelegate(string sError, bool bDisablePrint);
    private bool m_bDisablePrint = false;
    private string m_sError = "";
    public void SetPrintError(string sError, bool bDisablePrint)
    {
        // The first error always wins, unless a later one disables printing and none has yet. A
        // message that only warns never replaces an existing one.
        if (!m_bDisablePrint && bDisablePrint || m_sError == "")
        {
            m_sError = sError;
            // Once printing is disabled it stays disabled for this panel.
            m_bDisablePrint |= bDisablePrint;
            if (d != null) d(m_sError, bDisablePrint);
        }
    }
    private PrintErrorDelegate d;
    public event PrintErrorDelegate PrintErrorChanged
    {
        add { d += value; }
        remove { d -= value; }
    }

    public delegate void PrintInfoDelegate(string sInfo);
    private string m_sInfo = "";
    public void SetPrintInfo(string sInfo)
    {
        // Only the first info message is kept and raised; later ones are ignored.
        if (m_sInfo == "")
        {
            m_sInfo = sInfo;
            if (f != null) f(sInfo);
        }
    }
    private PrintInfoDelegate f;
    public event PrintInfoDelegate PrintInfoChanged
    {
        add { f += value; }
        remove { f -= value; }
    }
    #endregion

    #region Helper Methods

    protected Label MakeLabel(string sLabelText, bool bBold)
    {
        Label label = new Label();
        label.Text = sLabelText;
        label.Font.Bold = bBold;
        label.Style["padding-right"] = "6px;";
        return label;
    }
    protected Control AddLabelledTextToTable(HtmlTable table, string sName, string sValue)
    {
        HtmlTableRow row = new HtmlTableRow();
        HtmlTableCell cell = new HtmlTableCell();
        // Name and value are XML-escaped before being placed inside the single-quoted attributes
        // of the raw input tag below.
        sName = SecurityElement.Escape(sName);
        sValue = SecurityElement.Escape(sValue);
        Label label = MakeLabel(sName + ":", false);
        cell.Controls.Add(label);
        row.Cells.Add(cell);

        // The input is emitted as raw markup with the escaped name as both id and name, so it
        // posts back under that plain name.
        LiteralControl lc = new LiteralControl("<input id='" + sName + "' name='" + sName +
                        "' class='InputBox' value='" + sValue + "'/>");
        cell = new HtmlTableCell();
        cell.Controls.Add(lc);
        row.Controls.Add(cell);

        table.Rows.Add(row);
        return lc;
    }
    protected String UpdateDataIfInput(String current, String controlName)
    {
        // On a request with no body, such as a first GET, the current value is kept.
        if (Request.ContentLength == 0)
            return current;
        String val = Request.Form.Get(controlName);
        if (val == null)
            return current;
        return val;
    }
    protected int UpdateDataIfInputInt(int current, String controlName)
    {
        if (Request.ContentLength == 0)
            return current;
        // Unlike UpdateDataIfInput, the form key here is prefixed with this control's UniqueID and
        // "$".
        String val = Request.Form.Get(UniqueID + "$" + controlName);
        int n = 0;
        if (val == null)
            return current;
        try
        {
            n = int.Parse(val);
        }
        catch (Exception)
        {
            // Text that does not parse as an integer keeps the current value rather than raising
            // an error.
            return current;
        }
        return n;
    }
    protected void AddMobileSpacer()
    {
        // BlackBerry browsers get extra vertical space after the panel.
        if (Request.UserAgent != null && Request.UserAgent.Contains("BlackBerry"))
            Controls.Add(new LiteralControl("<div><br /><br /></div>"));
    }

    #endregion
}

#endregion
