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
        // The panel's texts are bound here: the panel adds controls to itself and clears the tabs'
        // controls when another session holds the lock, so its markup holds no render code.
        adminPanel.DataBind();
        // The panel formats this text with the engine maximum, so it is set before the panel loads.
        ((Label)adminPanel.FindControl("lblBtProcessTip")).Text = Resources.resource.BtProcessesTip;
        ((Button)adminPanel.FindControl("btnLeaveSave")).Text = Resources.resource.ReturnToFormat;
        ((Button)adminPanel.FindControl("btnReloadImages")).Text = Resources.resource.ReloadButton;
    }
}
