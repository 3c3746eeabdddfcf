using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The format-selection page (Default.aspx): hosts the template browser, hides the site
/// administration link as the settings say and shows the version.
/// </summary>
public class FormatSelectionPage : CulturePage
{
    protected HtmlForm form1;
    protected HtmlGenericControl adminButton;
    protected DocumentSelectionPanel documentSelectionPanel;
    protected Label lblVersion;

    protected void Page_Load(object sender, EventArgs e)
    {
        Common.HideSiteAdministrationLink(form1, adminButton, Request.Browser.IsMobileDevice);
        Common.SetVersion(lblVersion);
    }
}
