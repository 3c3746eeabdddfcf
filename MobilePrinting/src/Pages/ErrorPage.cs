using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The error page (Error.aspx): shows the session's error, else the application's; "showLink=false"
/// hides the way back. The session's error is shown once; the application's stays until the
/// cause is gone (the engine pool can't start without a licence).
/// </summary>
public class ErrorPage : CulturePage
{
    protected Literal litError;
    protected HtmlGenericControl pLinks;

    protected void Page_Load(object sender, EventArgs e)
    {
        object error = Session["ErrorString"];
        if (error != null)
            Session.Remove("ErrorString");
        else
            error = Application["ErrorString"];
        litError.Text = error != null ? error.ToString() : Resources.resource.Error;
        pLinks.Visible = Request.QueryString.Get("showLink") != "false";
    }
}
