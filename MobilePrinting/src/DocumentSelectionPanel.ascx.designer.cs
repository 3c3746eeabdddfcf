// The controls of DocumentSelectionPanel.ascx (the designer half of the code-behind).
public partial class DocumentSelectionPanel
{
    protected global::System.Web.UI.WebControls.Label lblDemoMode;
    protected global::System.Web.UI.WebControls.TextBox txtSearch;
    protected global::System.Web.UI.WebControls.HyperLink hlUnFilter;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCount;
    protected global::System.Web.UI.WebControls.Label lblStartNum;
    protected global::System.Web.UI.WebControls.Label lblEndNum;
    protected global::System.Web.UI.WebControls.Label lblTotal;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPageNumsTop;
    protected global::System.Web.UI.WebControls.PlaceHolder plcPageNumsTop;
    protected global::System.Web.UI.WebControls.Panel previewPanel;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblPreviews;
    protected global::System.Web.UI.WebControls.PlaceHolder plcPageNums;
}
