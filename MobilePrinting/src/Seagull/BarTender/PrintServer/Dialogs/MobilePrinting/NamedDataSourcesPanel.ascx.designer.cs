namespace Seagull.BarTender.PrintServer.Dialogs.MobilePrinting
{
    public partial class NamedDataSourcesPanel
    {
        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.HtmlControls.HtmlTable tblSubStrings;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSubStrings;
    }
}
