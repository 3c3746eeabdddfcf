using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;

/// <summary>
/// The print-preview page (PrintPreview.aspx?guid=format&amp;page=n): pages through the pages the
/// session's format prints (at most MaxNumberOfPrintPreviewImages); each page shows the format's
/// image, exported by the engine at the preview resolution of the paper size.
/// </summary>
public class PrintPreviewPage : CulturePage
{
    protected HtmlGenericControl divError;
    protected HtmlGenericControl divPages;
    protected HyperLink hlFirst;
    protected HyperLink hlPrevious;
    protected HyperLink hlNext;
    protected HyperLink hlLast;
    protected Label lblPage;
    protected Label lblPages;
    protected HtmlImage imgPage;

    protected void Page_Load(object sender, EventArgs e)
    {
        DataBind();
        Config config = (Config)Application["Config"];
        string guid = Request.QueryString.Get("guid");
        // Without a configuration, a guid, or a format in the session under it, only the error is
        // shown.
        LabelFormat format = config == null || guid == null ? null : new CurrentFormatDoc(Session, guid).Get();
        if (format == null)
        {
            ShowError(Resources.resource.Error_PrintPreview_Session);
            return;
        }

        // Both counts are floored at 1, so a format without a grid or copies still gives one page
        // and no division by zero.
        int labelsPerPage = Math.Max(1, format.PageSetup.LabelColumns * format.PageSetup.LabelRows);
        // Example: 3 copies × 2 serialized labels plus starting position 4 (3 skipped) gives 9
        // labels; with a 2×2 grid (4 per page) that rounds up to 3 pages.
        int labels = Math.Max(1, format.PrintSetup.IdenticalCopiesOfLabel) * Math.Max(1, format.PrintSetup.NumberOfSerializedLabels)
            + Math.Max(0, format.PrintSetup.StartingPosition - 1);
        // The page count is capped by MaxNumberOfPrintPreviewImages, which is taken as at least 1.
        int pages = Math.Min((labels + labelsPerPage - 1) / labelsPerPage, Math.Max(1, config.MaxNumberOfPrintPreviewImages));
        int page;
        // A missing, unparsable or below-one page becomes 1, and one past the end becomes the last
        // page.
        if (!int.TryParse(Request.QueryString.Get("page"), out page) || page < 1)
            page = 1;
        page = Math.Min(page, pages);

        string tempPath = Server.MapPath(config.TempFolder);
        string fileName = Common.getPreviewName(config, Session, tempPath);
        Session["nPreviewNum"] = (int)Session["nPreviewNum"] + 1;
        // Paper size times MaxPreviewResolution, truncated, e.g. 4 × 200 = 800.
        Resolution resolution = new Resolution((int)(format.PageSetup.PaperWidth * config.MaxPreviewResolution),
            (int)(format.PageSetup.PaperHeight * config.MaxPreviewResolution));
        ExportImageToFileTask task = new ExportImageToFileTask(format, fileName, (ImageType)3, resolution, (ColorDepth)4, (OverwriteOptions)2);
        task.CloseFormatAfterCompletion = !config.DocumentCachingEnabled;
        // A missing task manager is reported the same way as a failed export.
        if (Common.TaskManager == null || Common.TaskManager.TaskQueue.QueueTaskAndWait(task, Common.TaskTimeout) != TaskStatus.Succeeded)
        {
            ShowError(Resources.resource.Error_PrintPreviewFailed + (task.Exception != null ? "<br />" + Server.HtmlEncode(task.Exception.Message) : ""));
            return;
        }

        imgPage.Src = "../" + config.TempFolder.Replace("\\", "/") + System.IO.Path.GetFileName(fileName);
        lblPage.Text = page.ToString();
        lblPages.Text = pages.ToString();
        string url = "PrintPreview.aspx?guid=" + guid + "&page=";
        hlFirst.NavigateUrl = url + 1;
        hlPrevious.NavigateUrl = url + Math.Max(1, page - 1);
        hlNext.NavigateUrl = url + Math.Min(pages, page + 1);
        hlLast.NavigateUrl = url + pages;
        // First and Previous are disabled on page 1, and Next and Last on the last page.
        hlFirst.Enabled = hlPrevious.Enabled = page > 1;
        hlNext.Enabled = hlLast.Enabled = page < pages;
    }

    private void ShowError(string error)
    {
        divError.InnerHtml = error;
        divError.Visible = true;
        divPages.Visible = false;
    }
}
