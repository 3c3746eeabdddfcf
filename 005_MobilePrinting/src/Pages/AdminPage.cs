using System;
using System.Web.UI.WebControls;

/// <summary>
/// The admin page (Admin.aspx): hosts the admin panel. Like the format-selection page it sends
/// the user to the error page while an application error (such as the engine not running) stands.
/// </summary>
public class AdminPage : CulturePage
{
    protected AdminPanel adminPanel;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Application["ErrorString"] != null && Application["ErrorString"].ToString().Length > 3)
        {
            Response.Redirect("Error.aspx");
            return;
        }
        // The tab texts are bound here: the panel clears the tabs' controls when the lock is held by
        // another session, so they hold no render code.
        adminPanel.FindControl("tabContent").DataBind();
        // The panel formats this text with the engine maximum, so it is set before the panel loads.
        ((Label)adminPanel.FindControl("lblBtProcessTip")).Text = Resources.resource.BtProcessesTip;
        ((Button)adminPanel.FindControl("btnLeaveSave")).Text = Resources.resource.ReturnToFormat;
        ((Button)adminPanel.FindControl("btnReloadImages")).Text = Resources.resource.ReloadButton;
    }
}
