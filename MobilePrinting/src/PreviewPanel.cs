using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Profile;
using System.IO;
using System.Drawing;
using System.Globalization;

using ASP;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;

// This user control manages the preview window
public class PreviewPanel : PanelControl
{
    #region Controls

    protected System.Web.UI.HtmlControls.HtmlImage imgPreview;
    protected Button btnUpdate;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divImgPreview;

    #endregion

    #region Public properties

    public string ErrorURL
    {
        get
        {
            return m_errorURL;
        }
        set
        {
            m_errorURL = value;
        }
    }
    protected new DefaultProfile Profile
    {
	    get { return (DefaultProfile) Context.Profile; }
    }
    protected new global_asax ApplicationInstance
    {
        get { return (global_asax) Context.ApplicationInstance;}
    }

    #endregion

    #region Event handlers

    // Page load handler
    protected void Page_Load(object sender, EventArgs e)
    {
        Common.CreateJavaScriptControlName(Page, this.GetType(), divImgPreview);
        Common.CreateJavaScriptControlName(Page, this.GetType(), btnUpdate);
        Common.CreateJavaScriptControlName(Page, this.GetType(), imgPreview);

		Config config = (Config) Application["Config"];
		// If the preview is turned off, the whole control is hidden for this request.
		if (config.UsePreviewImage == true)
		{
            AddMobileSpacer();
        }
		else
		{
			Visible = false;
		}
    }

    public override bool DeterminePanelVisibility()
    {
        Config config = (Config)Application["Config"];
        // A missing configuration counts as no preview, so the panel is not shown.
        if (config == null)
            return false;
        return config.UsePreviewImage;
    }

    // preview file name, full path
    public string PreviewFilename
    {
        set
        {
            m_previewFilename = value;
        }
    }

    public void SetPreviewImagesListener(object sender, EventArgs args)
    {
        SetPreviewImages();
    }

    /// <summary>
    /// The height is written with invariant culture so the CSS value always uses a dot as the
    /// decimal separator.
    /// </summary>
    public void SetHeight(decimal height)
    {
        divImgPreview.Style["height"] = height.ToString(CultureInfo.InvariantCulture) + "px";
        m_panelHeight = height;
    }

    // Export the image of the current label format.
    public void SetPreviewImages()
    {
		Config config = (Config) Application["Config"];

        LabelFormat format = CurrentFormatDoc.Get();
        bool bImageResult = (format != null) && config.UsePreviewImage;
        if (!bImageResult)
        {
			Visible = false;
            return;
        }
        // Panel width and height become the export resolution, so SetHeight must run before this
        // to change the image size.
        if (!ExportImage(format, new Resolution(
            (int) m_panelWidth, (int) m_panelHeight)))
        {
            Response.Redirect(m_errorURL);
            return;
        }

        string filename = System.IO.Path.GetFileName(m_previewFilename);
        // Backslashes in the temp folder are turned into URL slashes, and the path is made
        // relative to the parent folder of the page. For example, a temp folder of "Temp\" and a
        // file "a.png" give "../Temp/a.png".
        imgPreview.Src = "../" + config.TempFolder.Replace("\\", "/") + filename;
        ScaleImageSize();

        // if the label has rounded corners, apply rounded corners
        bImageResult = (format.PageSetup.LabelCorners == Shape.ROUNDED_SHAPE_ALL_CORNERS)
            && System.IO.File.Exists(m_previewFilename);
        if (bImageResult)
        {
            if (format.PageSetup.LabelShape == Shape.ROUNDED_RECTANGLE)
            {
                // sample it with 1em radius.
                imgPreview.Style.Add("border-radius", "1em");
                imgPreview.Style.Add("-moz-border-radius", "1em");
                imgPreview.Style.Add("-webkit-border-radius", "1em");
            }
            else if (format.PageSetup.LabelShape == Shape.ELLIPSE)
            {
                // sample it with X / Y part of the image.
                // If it is a legacy fashion browser, this doesn't do anything.
                System.Drawing.Image img = System.Drawing.Image.FromFile(m_previewFilename);
                int x = img.Width / 2;
                int y = img.Height / 2;
                string xy = x + "px / " + y + "px";
                // The image is disposed right after its size is read, so the file is not left
                // locked for the next export, which overwrites it.
                img.Dispose();
                imgPreview.Style.Add("border-radius", xy);
                imgPreview.Style.Add("-moz-border-radius", xy);
                imgPreview.Style.Add("-webkit-border-radius", xy);
            }
        }
    }
    #endregion

    #region Private methods

    // Export the image of the passed format using the passed parameters
    private bool ExportImage(LabelFormat format, Resolution resolution)
    {
        if (format == null)
            return false;

		Config config = (Config) Application["Config"];
		if (config == null)
			return false;

		// ExportImageToFileTask has a side effect of marking format modified.
        // Remember the state before the export.
        bool bIsModified = format.IsModified;

        // The format's modified flag is captured just above, before this task is created and run,
        // so the comparison after the task reflects only the export's side effect.
        ExportImageToFileTask eitft = new ExportImageToFileTask(format,
            m_previewFilename, (ImageType)3, resolution, (ColorDepth)4, (OverwriteOptions)2);

		// With document caching on, the format is kept open after the export so the cached
		// document stays usable.
		if (config.DocumentCachingEnabled == true)
			eitft.CloseFormatAfterCompletion = false;

		format.ViewRecordNavigator.Enabled = true;

        // This blocks until the task finishes or Common.TaskTimeout expires. Any status other than
        // the one checked below counts as failure.
        TaskStatus taskStatus = Common.TaskManager.TaskQueue.QueueTaskAndWait(eitft, Common.TaskTimeout);

        // Check for errors.
        if (taskStatus != TaskStatus.Completed)
        {
            string errorStr = Resources.resource.Error_BarTender;

            if (eitft.Exception != null)
            {
                errorStr = errorStr + "<br /><br />" +
                    Resources.resource.Error_BarTender_Details;

                // The exception text is HTML-encoded because it is placed next to the literal <br
                // /> markup in the stored error string.
                string message = Server.HtmlEncode(eitft.Exception.Message);
                errorStr = errorStr + "<br />" + message;
            }

            // On failure the error is only stored in session for another page to show; the format
            // is not stored back and the method returns false.
            Session["ErrorString"] = errorStr;

            return false;
        }
        // The export marks the format modified as a side effect, so the flag is cleared only when
        // it was clear before the export; a format the user had already changed keeps its modified
        // flag.
        if (bIsModified == false && eitft.LabelFormat.IsModified == true)
        {
            // this ensures ExportImageToFileTask doesn't affect the modified flag.
            // this property doesn't raise a document changed event if the value is not changed.
            eitft.LabelFormat.IsModified = false;
        }
        // The exported format is stored as the current document again, so later requests use the
        // instance the task worked on.
        CurrentFormatDoc.Set(eitft.LabelFormat);
        return true;
    }

    // A helper function to fit a landscape image to the 
    // standard portrait preview area
    private void ScaleImageSize()
    {
        if (!System.IO.File.Exists(m_previewFilename))
            return;

        System.Drawing.Image img = null;
        try
        {
            img = System.Drawing.Image.FromFile(m_previewFilename);

            decimal imgWidth = (decimal)img.Width;
            decimal imgHeight = (decimal)img.Height;

            decimal divWidth = m_panelWidth;
            // 50 pixels of the panel height are kept free for the controls below the image. With
            // the defaults this leaves 260 by 450.
            decimal divHeight = m_panelHeight - 50;

            decimal xRatio = imgWidth / divWidth;
            decimal yRatio = imgHeight / divHeight;

            // Only the dimension that overflows more is fixed, so the browser scales the other and
            // keeps the aspect ratio. For example, a 520 by 300 image gives ratios 2 and about
            // 0.67, so the width is set to 260.
            if (yRatio > xRatio)
                imgPreview.Height = (int)divHeight;
            else
                imgPreview.Width = (int)divWidth;
        }
        finally
        {
            // The finally block releases the file handle even when the file cannot be read as an
            // image.
            if (img != null) img.Dispose();
        }
    }

    #endregion

    #region Private fields

    // panel height is set from outside
    private decimal m_panelHeight = 500;
    private decimal m_panelWidth = 260;

	// error URL to display errors
    private string m_errorURL;

    // image file name
    private string m_previewFilename;

    #endregion
}
