namespace Seagull.BarTender.PrintServer.Dialogs.MobilePrinting
{
    public partial class PromptPanel
    {
        protected global::System.Web.UI.WebControls.Label lblDataEntryFormTitle;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl promptTitle;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPrompt;
    }
}
