/*
 * Renders a paged, searchable gallery of document thumbnails as an ASP.NET user control. On each
 * load, Page_Load fetches the document list from Common. It takes the page and search filter from
 * the query string, the posted search box or session state, filters and sorts the list, and
 * computes the current page's index range. WriteFreeLayout or WriteStaticLayout turns that range
 * into thumbnail links through getHyperlinkPanelForFormat. WritePageNumbers builds the pager,
 * whose links carry the page and filter back in the query string, while session keys PageNumber
 * and SearchString keep them between requests.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Text;

public partial class DocumentSelectionPanel : System.Web.UI.UserControl
{
    #region control parameters
    /// <summary>
    /// Zero-based page index; the query string and pager links use one-based numbers, so values are
    /// shifted by one when read and written.
    /// </summary>
    private int m_pageNum = 0;
    private string m_thumbnailPath;
    private List<WPSDocument> m_documentList;
    /// <summary>
    /// Start index is inclusive and end index exclusive, both into the filtered and sorted
    /// m_documentList; both layout writers render exactly this range.
    /// </summary>
    private int m_nStartFormat = 0;
    private int m_nEndFormat = 0;
    /// <summary>
    /// Supplies the rand query value appended to thumbnail URLs.
    /// </summary>
    private Random m_random = new Random();
    string m_sDataEntryURL;
    string m_errorURL;
    /// <summary>
    /// Null when no filter was found anywhere; an empty string clears a stored filter.
    /// </summary>
    string m_sSearchFilter;
    public string DataEntryURL
    {
        set
        {
            m_sDataEntryURL = value;
        }
        get
        {
            return m_sDataEntryURL;
        }
    }
    /// <summary>
    /// Page_Load redirects here when the application-wide error string is set.
    /// </summary>
    public string ErrorURL
    {
        set
        {
            m_errorURL = value;
        }
        get
        {
            return m_errorURL;
        }
    }
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // Do not allow Blackberry access
        if (Request.UserAgent.Contains("BlackBerry"))
        {
            // This writes to Application state, not Session, so the message is stored
            // application-wide and triggers the redirect below for later requests too.
            Application["ErrorString"] = Resources.resource.Error_BrowserNotSupported;
        }

        // Response.Redirect with one argument ends the response, so nothing below runs once a
        // message longer than three characters is stored.
        if (Application["ErrorString"] != null && Application["ErrorString"].ToString().Length > 3)
        {
            Response.Redirect(ErrorURL);
        }

        lblDemoMode.Visible = System.Configuration.ConfigurationManager.AppSettings["DemoAdmin"] == "on";

        Config config = (Config)Application["Config"];

        m_thumbnailPath = Server.MapPath(config.ThumbnailFolder);

        // Any list stored under this session key by an earlier request is gone before
        // Common.GetWPSDocumentList is called.
        Session.Remove("WPSDocumentsList");

        m_documentList = Common.GetWPSDocumentList(config, Session, Request, m_thumbnailPath, Server.MapPath("~"));

        string pageValue = Request.QueryString.Get("page");
        if (pageValue == null)
        {
            object pageObject = Session["PageNumber"];
            if (pageObject != null)
                m_pageNum = (int)pageObject;
        }
        else
        {
            try
            {
                // The query value is one-based, so ?page=3 gives index 2; a non-numeric value
                // falls back to the first page.
                m_pageNum = int.Parse(pageValue) - 1;
            }
            catch
            {
                m_pageNum = 0;
            }
        }
        // Clamps to the last page of the unfiltered list: with 25 documents and 10 per page, 25/10
        // = 2 and 25%10 = 5, so indexes above 2 become 2; with 20 documents, indexes above 1
        // become 1.
        if (m_pageNum < 0)
            m_pageNum = 0;
        else if (m_pageNum > m_documentList.Count / config.NumPerPage && m_documentList.Count % config.NumPerPage != 0)
            m_pageNum = m_documentList.Count / config.NumPerPage;
        else if (m_pageNum > m_documentList.Count / config.NumPerPage - 1 && m_documentList.Count % config.NumPerPage == 0)
            m_pageNum = m_documentList.Count / config.NumPerPage - 1;
        Session["PageNumber"] = m_pageNum;
        if (m_documentList.Count == 0)
        {
            Label noFormatFoundError = new Label();
            noFormatFoundError.Text = Resources.resource.Error_NoFormats;
            previewPanel.Controls.Add(noFormatFoundError);
            divCount.Visible = false;
        }
        else
        {
            // A posted search box value takes priority over the query string and session, and
            // resets to the first page because the result set changes.
            if (Request.Form.Get(txtSearch.UniqueID) != null)
            {
                m_sSearchFilter = txtSearch.Text;
                m_pageNum = 0;
            }
            else
            {
                // An empty search value in the query string is not null, so it replaces the
                // session filter and the unfilter link relies on this to clear it.
                if (Request.QueryString.Get("search") != null)
                {
                    m_sSearchFilter = Request.QueryString.Get("search");
                }
                else if (Session["SearchString"] != null)
                {                
                    m_sSearchFilter = (string)Session["SearchString"];
                }
            }
            if (m_sSearchFilter != null && m_sSearchFilter != "")
            {
                txtSearch.Text = m_sSearchFilter;
                List<WPSDocument> filteredDocuments = new List<WPSDocument>();
                foreach (WPSDocument document in m_documentList)
                {
                    // Case-insensitive substring match on the display name, done by upper-casing
                    // both sides.
                    if (document.DisplayName.ToUpper().Contains(m_sSearchFilter.ToUpper()))
                        filteredDocuments.Add(document);
                }
                m_documentList = filteredDocuments;
                hlUnFilter.Visible = true;
            }
            else
            {
                hlUnFilter.Visible = false;
            }
            Session["SearchString"] = m_sSearchFilter;           
            // Clamped again because filtering may shrink the list: 25 matches at 10 per page give
            // (25-1)/10 = 2, and 0 matches give Max(0, 0) = 0.
            int lastPage = Math.Max(0, (m_documentList.Count - 1) / config.NumPerPage);
            if (m_pageNum > lastPage)
                m_pageNum = lastPage;
            Session["PageNumber"] = m_pageNum;
            // Page index 2 at 10 per page with 25 matches gives start 20 and end 25, shown as 21
            // to 25 of 25.
            m_nStartFormat = m_pageNum * config.NumPerPage;
            m_nEndFormat = Math.Min((m_pageNum + 1) * config.NumPerPage, m_documentList.Count);
            if (m_documentList.Count == 0)
                divCount.Visible = false;
            lblTotal.Text = "" + m_documentList.Count;
            lblStartNum.Text = "" + (1 + m_nStartFormat);
            lblEndNum.Text = ""+m_nEndFormat;
            // The range is computed before sorting, but rendering happens after, so it slices the
            // sorted order given by the document type's own comparison.
            m_documentList.Sort();
            // The previews are built again on every request and keep no view state: a posted search
            // can put the no-formats message where the posting page had format links.
            previewPanel.EnableViewState = false;
            if (m_documentList.Count == 0)
            {
                previewPanel.Controls.Add(new LiteralControl(string.Format(Resources.resource.NoFormatsFound, HttpUtility.HtmlEncode(m_sSearchFilter))));
            }
            else if (config.Layout == "FREE")
                WriteFreeLayout();
            else if (config.Layout == "STATIC")
                WriteStaticLayout();
            WritePageNumbers();
        }
    }

    /// <summary>
    /// Builds one clickable thumbnail with its caption for the document at the given list index,
    /// regenerating the thumbnail file first if its size no longer fits the configured box; returns
    /// null when regeneration fails, and both layout writers then skip that document.
    /// </summary>
    protected HyperLink getHyperlinkPanelForFormat(int index)
    {
        WPSDocument doc = m_documentList[index];
        Config config = (Config)Application["Config"];
        String sDocFormat = Common.EscapeURIString(m_documentList[index].DisplayName);

        // To avoid thumbnail file name changes
        String thumbname = doc.ThumbnailFileName;
        // Only the file name after the last directory separator is kept, so the URL points into
        // the configured thumbnail folder.
        int pos = thumbname.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
        if (pos > 0)
           thumbname = thumbname.Substring(pos + 1);

        StringBuilder builder = new StringBuilder("../");
        // Drops the last character of ThumbnailFolder, expecting a trailing slash, before adding a
        // single slash.
        builder.Append(config.ThumbnailFolder.Substring(0, config.ThumbnailFolder.Length - 1));
        builder.Append("/");
        builder.Append(Common.EscapeURIString(thumbname));
        // The random value makes the image URL differ between requests, which keeps browsers from
        // reusing a cached copy after the thumbnail is rewritten.
        builder.Append("?rand=" + m_random.Next(0, 10000));
        String sThumbnailPath = builder.ToString();

        HtmlImage thumbnail = new HtmlImage();
        thumbnail.Src = sThumbnailPath;
        thumbnail.Width = config.Width;
        thumbnail.Height = config.Height;

        bool generateNewThumbnail = false;
        // Image.FromFile keeps the file locked until disposed, so the size is read and the image
        // disposed before SaveThumbnail may rewrite the file.
        System.Drawing.Image thumbImage = System.Drawing.Image.FromFile(doc.ThumbnailFileName);
        int thumbWidth = thumbImage.Width;
        int thumbHeight = thumbImage.Height;
        thumbImage.Dispose();
        // With neither side automatic, regeneration needs both sides to differ by more than 1 and
        // to be larger than the box; with AutoWidth only the height is checked, with AutoHeight
        // only the width, and with both automatic never.
        if ((!config.AutoHeight && !config.AutoWidth &&
             Common.Difference(thumbWidth, config.Width) > 1
          && Common.Difference(thumbHeight, config.Height) > 1
          && thumbWidth > config.Width && thumbHeight > config.Height) ||
            (!config.AutoHeight && config.AutoWidth &&
             Common.Difference(thumbHeight, config.Height) > 1) ||
            (!config.AutoWidth && config.AutoHeight && Common.Difference(thumbWidth, config.Width) >1) )
        {
            generateNewThumbnail = true;
        }

        if (generateNewThumbnail)
        {
            if (!doc.SaveThumbnail(true,config.Width,config.Height))
                return null;
        }

        HyperLink formatLink = new HyperLink();
        formatLink.CssClass = "previewImage";
        // The display name is escaped for use in the query string, so the data-entry page gets it
        // as the Name parameter.
        formatLink.NavigateUrl = "../" + DataEntryURL + "?Name=" + sDocFormat;
        
        // The link box is 10 pixels wider and 40 pixels taller than the image, leaving room around
        // it and for the caption line added below.
        formatLink.Style.Add("Height",(config.Height+10+30).ToString()+"px");
        formatLink.Style.Add("Width", (config.Width + 10).ToString() + "px");

        formatLink.Controls.Add(thumbnail);
        formatLink.Controls.Add(new LiteralControl("<br>" + doc.DisplayName));
       
        return formatLink;
    }

    protected void WriteFreeLayout()
    {
        HyperLink formatLink;
        for (int i = m_nStartFormat; i < m_nEndFormat; i++)
        {
            formatLink = getHyperlinkPanelForFormat(i);
            if (formatLink != null)
            {
                previewPanel.Controls.Add(formatLink);

                if(Request.UserAgent.Contains("BlackBerry"))
                    previewPanel.Controls.Add(new LiteralControl("<p /><p />"));
            }
        }
    }
    protected void WriteStaticLayout()
    {
        Config config = (Config)Application["Config"];
        // Rows round up: 10 per page in 3 columns gives 4 rows, the last holding one thumbnail.
        int numRows = (config.NumPerPage / config.NumCols);
        if (config.NumPerPage % config.NumCols > 0)
            numRows++;

        tblPreviews.Style["margin-top"] = "14px";
        int nFormat = m_nStartFormat;
        for (int nRow = 0; nRow < numRows; nRow++)
        {
            HtmlTableRow curRow = new HtmlTableRow();
            curRow.VAlign = "Bottom";
            tblPreviews.Rows.Add(curRow);
            // Stops at the end of the page range, so trailing rows can be added empty; a null link
            // adds no cell but still advances nFormat, leaving that row shorter.
            for (int nCol = 0; nCol < config.NumCols && nFormat < m_nEndFormat; nCol++)
            {
                HyperLink formatLink = getHyperlinkPanelForFormat(nFormat);
                if (formatLink != null)
                {
                    HtmlTableCell td = new HtmlTableCell();
                    td.Style["vertical-align"] = "top";
                    td.Controls.Add(formatLink);

                    if (Request.UserAgent.Contains("BlackBerry"))
                        td.Controls.Add(new LiteralControl("<p /><p />"));

                    curRow.Controls.Add(td);
                }
                nFormat++;
            }
        }
    }

    protected string GetURLForPage(int pageNum)
    {
        // Keeps only the last path segment including its slash, so the link is ../Name.aspx?page=N
        // with N one-based.
        string extension = Request.Url.AbsolutePath.Substring(Request.Url.AbsolutePath.LastIndexOf("/"));
        string url = ".." + extension + "?page=" + pageNum;
        // The filter travels in every pager link so changing pages keeps the same result set.
        if (m_sSearchFilter != "")
            url = url + "&search=" + HttpUtility.UrlEncode(m_sSearchFilter);
        return url;
    }

    protected HyperLink GetHyperlinkForPage(int pageNum, string sText)
    {
        HyperLink link = new HyperLink();
        link.Text = sText;
        link.NavigateUrl = GetURLForPage(pageNum);
        return link;
    }

    /// <summary>
    /// Pages are rounded up, e.g. 25 matches at 10 per page give 3. The same pager goes into both
    /// placeholders, with separate control instances because one ASP.NET control can have only one
    /// parent.
    /// </summary>
    protected void WritePageNumbers()
    {
        Config config = (Config)Application["Config"];
        int numPages = m_documentList.Count / config.NumPerPage;
        if (m_documentList.Count % config.NumPerPage != 0)
            numPages++;
        if (numPages > 1)
        {
            
            
            // Prev passes m_pageNum itself, because the zero-based current index equals the
            // one-based number of the previous page.
            if (m_pageNum > 0)
            {
                plcPageNums.Controls.Add(GetHyperlinkForPage(1, "&laquo;" + Resources.resource.First));
                plcPageNumsTop.Controls.Add(GetHyperlinkForPage(1, "&laquo;" + Resources.resource.First));
                
                plcPageNums.Controls.Add(GetHyperlinkForPage(m_pageNum, "&lt;" + Resources.resource.Prev));
                plcPageNumsTop.Controls.Add(GetHyperlinkForPage(m_pageNum, "&lt;" + Resources.resource.Prev));
            }                
            // Ellipsis when the window of four earlier pages no longer reaches page 1, i.e. from
            // index 5 on.
            if (m_pageNum > 4)
            {
                Label dots = new Label();
                dots.Text = "...";
                dots.CssClass = "current";
                plcPageNums.Controls.Add(dots);
                dots = new Label();
                dots.Text = "...";
                dots.CssClass = "current";
                plcPageNumsTop.Controls.Add(dots);
            }
            for (int i = m_pageNum - 4; i < m_pageNum; i++)
            {
                if (i >= 0)
                {
                    plcPageNums.Controls.Add(GetHyperlinkForPage(i + 1, "" + (i + 1)));
                    plcPageNumsTop.Controls.Add(GetHyperlinkForPage(i + 1, "" + (i + 1)));
                }
            }
            Label pageNumber = new Label();
            pageNumber.Text = "" + (m_pageNum+1);
            pageNumber.CssClass = "current";
            plcPageNums.Controls.Add(pageNumber);

            pageNumber = new Label();
            pageNumber.Text = "" + (m_pageNum + 1);
            pageNumber.CssClass = "current";
            plcPageNumsTop.Controls.Add(pageNumber);

            // At index 6 with 12 pages this adds pages 8 to 11; 12 - 6 = 6 > 5 then adds the
            // trailing ellipsis since page 12 is hidden.
            for (int i = m_pageNum + 1; i < m_pageNum + 5; i++)
            {
                if (i < numPages)
                {
                    plcPageNums.Controls.Add(GetHyperlinkForPage(i + 1, "" + (i + 1)));
                    plcPageNumsTop.Controls.Add(GetHyperlinkForPage(i + 1, "" + (i + 1)));
                }
            }

            if(numPages-m_pageNum > 5)
            {
                Label dots = new Label();
                dots.Text = "...";
                dots.CssClass = "current";
                plcPageNums.Controls.Add(dots);
                dots = new Label();
                dots.Text = "...";
                dots.CssClass = "current";
                plcPageNumsTop.Controls.Add(dots);
            }

            // Next is m_pageNum + 2, the one-based number after the current page; Last uses
            // numPages directly.
            if (m_pageNum < numPages - 1)
            {
                plcPageNums.Controls.Add(GetHyperlinkForPage(m_pageNum + 2, Resources.resource.Next + "&gt;"));
                plcPageNumsTop.Controls.Add(GetHyperlinkForPage(m_pageNum + 2, Resources.resource.Next + "&gt;"));

                plcPageNums.Controls.Add(GetHyperlinkForPage(numPages, Resources.resource.Last  +"&raquo;"));
                plcPageNumsTop.Controls.Add(GetHyperlinkForPage(numPages, Resources.resource.Last  +"&raquo;"));
            }
        }
        else
        {
            // With one page only the top pager container is hidden; the bottom placeholder simply
            // stays empty.
            divPageNumsTop.Visible = false;
        }

        string extension = Request.Url.AbsolutePath.Substring(Request.Url.AbsolutePath.LastIndexOf("/"));
        // page=0 parses to index -1 and is clamped to the first page, and the empty search value
        // clears the stored filter.
        hlUnFilter.NavigateUrl = ".." + extension + "?page=" + 0 + "&search=";
    }
}
