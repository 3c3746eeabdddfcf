// The controls of StartingPositionPanel.ascx (the designer half of the code-behind).
public partial class StartingPositionPanel
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divStartingPosition;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSelectorBackground;
    protected global::System.Web.UI.WebControls.Table tblStartingPositionSelector;
    protected global::DevExpress.Web.ASPxEditors.ASPxSpinEdit startingPositionSpinner;
}
