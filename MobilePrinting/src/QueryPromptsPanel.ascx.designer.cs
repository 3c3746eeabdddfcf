// The controls of QueryPromptsPanel.ascx (the designer half of the code-behind).
public partial class QueryPromptsPanel
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divQueryPrompts;
}
