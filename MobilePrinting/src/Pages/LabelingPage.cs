using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;
using Seagull.BarTender.PrintServer.Dialogs.MobilePrinting;

/// <summary>
/// The labeling page (LabelingPage.aspx?Name=format): opens the format through the engine, keeps
/// it in the session under a GUID, hands it to the panels, and prints it to a server printer or to
/// PDF through the Distiller, or into a print file that the browser's print client sends to a
/// client printer or port (the client script posts the client's printers as "name,driver" lines).
/// </summary>
public class LabelingPage : CulturePage
{
    /// <summary>
    /// Each field is bound to the control of the same name in the markup.
    /// </summary>
    protected HtmlForm form1;
    protected HiddenField hfFormatGuid;
    protected HtmlGenericControl formatName;
    protected HtmlGenericControl divError;
    protected HtmlGenericControl divInfo;
    protected PromptPanel promptPanel;
    protected NamedDataSourcesPanel namedDataSourcesPanel;
    protected QueryPromptsPanel queryPromptsPanel;
    protected StartingPositionPanel startingPositionPanel;
    protected PrintOptionsPanel printOptionsPanel;
    protected PreviewPanel previewPanel;
    protected DropDownList lstPrinter;
    protected TextBox txtCopies;
    protected Button btnPrint;
    protected HyperLink hlPdf;
    protected HyperLink hlPrintFile;
    protected HyperLink hlPrintPreview;
    protected PlaceHolder plcPrintClient;

    /// <summary>
    /// Wraps the session entry that holds this page's format under the GUID from hfFormatGuid.
    /// </summary>
    private CurrentFormatDoc m_formatDoc;

    private PanelControl[] Panels
    {
        get { return new PanelControl[] { promptPanel, namedDataSourcesPanel, queryPromptsPanel, startingPositionPanel, previewPanel }; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // An application-wide error string longer than three characters sends every request to the
        // error page before any format or session state is touched.
        if (Application["ErrorString"] != null && Application["ErrorString"].ToString().Length > 3)
        {
            Response.Redirect("Error.aspx");
            return;
        }
        Config config = (Config)Application["Config"];
        DataBind();

        // A first load makes a new GUID, and postbacks reuse the one kept in the hidden field, so
        // each open page keeps its own format in the session.
        string guid = IsPostBack ? hfFormatGuid.Value : Guid.NewGuid().ToString("N");
        m_formatDoc = new CurrentFormatDoc(Session, guid);
        if (!IsPostBack)
        {
            LabelFormat opened = OpenFormat(config, Request.QueryString.Get("Name"));
            if (opened == null)
            {
                Session["ErrorString"] = Resources.resource.Error_FormatFileNotFound;
                Response.Redirect("Error.aspx");
                return;
            }
            // The format is stored before its GUID is written to the page, so a postback always
            // finds a key that was set.
            m_formatDoc.Set(opened);
            hfFormatGuid.Value = guid;
        }
        else if (m_formatDoc.Get() == null)
        {
            // A postback whose GUID no longer finds a format in the session is treated as a
            // timed-out session.
            Session["ErrorString"] = Resources.resource.Error_SessionTimeOut;
            Response.Redirect("Error.aspx");
            return;
        }
        LabelFormat format = m_formatDoc.Get();

        // Handlers and the document are attached on every request, because event subscriptions do
        // not survive a postback. A visible panel writes its posted values into the format here,
        // before any print handler runs.
        foreach (PanelControl panel in Panels)
        {
            panel.CurrentFormatDoc = m_formatDoc;
            panel.PrintErrorChanged += ShowError;
            panel.PrintInfoChanged += ShowInfo;
            if (panel.DeterminePanelVisibility())
                panel.UpdateFormatDoc();
        }

        formatName.InnerText = config.ShowFormatName ? Request.QueryString.Get("Name") : string.Empty;
        // Copies are read from the format only on first load, so a postback keeps what the user
        // typed.
        if (!IsPostBack)
            txtCopies.Text = format.PrintSetup.IdenticalCopiesOfLabel.ToString();
        // Runs before the PrinterItem below is built, since it refills the list and restores its
        // selection.
        FillPrinters(config);
        if (config.IsClientPrintEnabled || config.IsDirectPortEnabled)
        {
            PrintClientType clientType = PrintClientSupport.GetPrintClientType(config, Request);
            if (PrintClientSupport.SupportsPrintClient(Request, clientType))
                PrintClientSupport.CreatePrintClientControl(clientType, plcPrintClient, (string)Application["ServerPath"]);
        }
        // List values are built in FillPrinters as three newline-separated parts: display name,
        // print method and server printer (or "port").
        PrinterItem chosen = new PrinterItem(lstPrinter.SelectedValue);
        printOptionsPanel.ShowOptions(chosen.PrintMethod != PrintMethod.Client ? PrintOptionsPanel.OptionVisibility.Server
            : (chosen.PrintToPort ? PrintOptionsPanel.OptionVisibility.Client_DiretToPort : PrintOptionsPanel.OptionVisibility.Client_Queue));
        hlPrintPreview.NavigateUrl = "PrintPreview.aspx?guid=" + guid;

        // Every request takes a new preview file name and advances the session's preview counter.
        previewPanel.PreviewFilename = Common.getPreviewName(config, Session, Server.MapPath(config.TempFolder));
        Session["nPreviewNum"] = (int)Session["nPreviewNum"] + 1;
        if (promptPanel.HasPrompt)
            previewPanel.SetHeight(promptPanel.GetHeight());
        ((Button)previewPanel.FindControl("btnUpdate")).Click += previewPanel.SetPreviewImagesListener;
        // Preview images are made only on first load; later ones come from the Update button wired
        // above.
        if (!IsPostBack && previewPanel.DeterminePanelVisibility())
            previewPanel.SetPreviewImages();
    }

    /// <summary>Opens the named format of the template list through the engine.</summary>
    private LabelFormat OpenFormat(Config config, string name)
    {
        // Matches by display name, and the first match wins. An unknown name or a failed engine
        // task returns null.
        List<WPSDocument> documents = Common.GetWPSDocumentList(config, Session, Request, Server.MapPath(config.ThumbnailFolder), Server.MapPath("~"));
        foreach (WPSDocument document in documents)
        {
            if (document.DisplayName != name)
                continue;
            GetLabelFormatTask task = new GetLabelFormatTask(new LabelFormat(document.RepositoryFile.FullName));
            // With document caching off, the engine closes the format once the task is done.
            task.CloseFormatAfterCompletion = !config.DocumentCachingEnabled;
            if (Common.TaskManager.TaskQueue.QueueTaskAndWait(task, Common.TaskTimeout) != TaskStatus.Succeeded)
                return null;
            return task.LabelFormat;
        }
        return null;
    }

    /// <summary>The print choices as PrinterItem strings: the enabled server printers, and PDF.</summary>
    private void FillPrinters(Config config)
    {
        // The selection is remembered before the list is cleared, and restored at the end if that
        // value still exists.
        string selected = lstPrinter.SelectedValue;
        lstPrinter.Items.Clear();
        PrinterList printerList = new PrinterList(config);
        if (config.IsServerPrintEnabled)
        {
            foreach (PrinterList.PrinterInfo printer in printerList.ServerPrinters)
            {
                // Names of one character or less are skipped, as are printers disabled in the
                // configuration.
                if (printer.FriendlyName.Length > 1 && config.GetServerPrinterEnabled(printer.FriendlyName))
                    lstPrinter.Items.Add(new ListItem(printer.FriendlyName, printer.FriendlyName + "\nasynch\n" + printer.FriendlyName));
            }
        }
        // Client printers posted by the client script are kept in the session, so later postbacks
        // without them still list those printers.
        string clientPrinters = Request.Form.Get("clientPrinters");
        if (!string.IsNullOrEmpty(clientPrinters))
            Session["ClientPrinters"] = clientPrinters;
        if (config.IsClientPrintEnabled && Session["ClientPrinters"] != null)
        {
            printerList.SetClientPrintersWithModels((string)Session["ClientPrinters"], config);
            foreach (PrinterList.PrinterInfo printer in printerList.GetClientPrinters())
                lstPrinter.Items.Add(new ListItem(printer.FriendlyName, printer.FriendlyName + "\nclient\n" + printer.CompatiblePrinterName));
        }
        if (config.IsDirectPortEnabled)
        {
            // For the port entry, the queue list is refilled with every server printer, not only
            // enabled ones, and its previous selection is kept.
            lstPrinter.Items.Add(new ListItem(Resources.resource.DirectToPort, Resources.resource.DirectToPort + "\nclient\nport"));
            DropDownList queues = (DropDownList)printOptionsPanel.PrinterQueueControl;
            string queue = queues.SelectedValue;
            queues.Items.Clear();
            foreach (PrinterList.PrinterInfo printer in printerList.ServerPrinters)
                queues.Items.Add(printer.FriendlyName);
            Common.SelectListItemByValue(queues, queue);
        }
        string distiller = printerList.GetDistillerPrinterFriendlyName(config.AcrobatPrinterDriverName);
        // PDF is offered only when it is enabled and a Distiller printer is found for the
        // configured driver name.
        if (config.IsPDFEnabled && !string.IsNullOrEmpty(distiller))
            lstPrinter.Items.Add(new ListItem("PDF", "PDF\npdf\n" + distiller));
        // With nothing to print to, the Print button is disabled as well as showing the error.
        if (lstPrinter.Items.Count == 0)
            ShowError(Resources.resource.Error_AllPrintMethodsDisabled, true);
        Common.SelectListItemByValue(lstPrinter, selected);
    }

    protected void btnPrint_Click(object sender, EventArgs e)
    {
        Config config = (Config)Application["Config"];
        LabelFormat format = m_formatDoc.Get();

        string failedData;
        // An unmet minimum stops the print before anything on the format is changed.
        Minimum minimum = FormatDataValidator.CheckMinimums(format, out failedData);
        if (minimum != null)
        {
            ShowError(string.Format("{0} {1}: \"{2}\" ({3})", Resources.resource.Error_MinimumNotMet, minimum.BTName, failedData, minimum.CharacterCount), false);
            return;
        }

        int copies;
        // Unparsable, zero or negative copies leave the format's count as it was.
        if (int.TryParse(txtCopies.Text, out copies) && copies > 0)
            format.PrintSetup.IdenticalCopiesOfLabel = copies;

        PrinterItem printer = new PrinterItem(lstPrinter.SelectedValue);
        if (!printer.IsValid)
        {
            ShowError(Resources.resource.Error_NoPrinterSelected, false);
            return;
        }
        switch (printer.PrintMethod)
        {
            case PrintMethod.Server:
                // The confirmation shows only when the print succeeded and the configuration asks
                // for it.
                if (Print(config, format, printer.ServerPrinter, null) && config.ShowPrintConfirmation)
                    ShowInfo(Resources.resource.PrintSpooled);
                break;
            case PrintMethod.Client_PDF:
                PrintToPdf(config, format, printer.ServerPrinter);
                break;
            case PrintMethod.Client:
                PrintForClient(config, format, printer);
                break;
        }
    }

    /// <summary>Prints through the engine pool, to the printer or into the file; shows the engine's messages.</summary>
    private bool Print(Config config, LabelFormat format, string printerName, string fileName)
    {
        format.PrintSetup.PrinterName = printerName;
        format.PrintSetup.PrintToFile = fileName != null;
        format.PrintSetup.PrintToFileName = fileName;
        PrintLabelFormatTask task = new PrintLabelFormatTask(format);
        task.CloseFormatAfterCompletion = !config.DocumentCachingEnabled;
        TaskStatus status = Common.TaskManager.TaskQueue.QueueTaskAndWait(task, Common.TaskTimeout);
        // Print-to-file is cleared again right after the task, so it lasts for this one print
        // only.
        format.PrintSetup.PrintToFile = false;
        // The task's format goes back into the session, since later requests read the format from
        // there.
        m_formatDoc.Set(task.LabelFormat);

        if (status != TaskStatus.Succeeded)
        {
            string error = Common.GetMessageString(task.Messages, task.Exception != null ? task.Exception.Message : null, true);
            ShowError(Resources.resource.Error_PrintFailed + (error.Length > 0 ? "<br />" + error : ""), false);
            return false;
        }
        string info = Common.GetMessageString(task.Messages, null, false);
        if (info.Length > 0)
            ShowInfo(info);
        return true;
    }

    /// <summary>Prints into a print file of the session in the temp folder and has the Distiller make the PDF of it.</summary>
    private void PrintToPdf(Config config, LabelFormat format, string distillerPrinter)
    {
        string tempFolder = Server.MapPath(config.TempFolder);
        // The session ID plus a new GUID keeps concurrent prints from sharing files, e.g.
        // "label_<session>_<guid>.ps" and ".pdf" when PdfFile is "label".
        string name = config.PdfFile + "_" + Session.SessionID + "_" + Guid.NewGuid().ToString("N");
        string printFile = Path.Combine(tempFolder, name + ".ps");
        string pdfFile = Path.Combine(tempFolder, name + ".pdf");
        if (!Print(config, format, distillerPrinter, printFile))
            return;
        // A missing Distiller instance counts as a failure, as does any FileToPDF result other
        // than 1.
        if (Common.PDFDistiller.DistillerInstance == null || Common.PDFDistiller.DistillerInstance.FileToPDF(printFile, pdfFile, "") != 1)
        {
            ShowError(Resources.resource.Error_PDFFailed, false);
            return;
        }
        // TempFolder is joined to the name without a separator, so its value must end with one.
        hlPdf.NavigateUrl = "../" + config.TempFolder.Replace("\\", "/") + name + ".pdf";
        hlPdf.Visible = true;
    }

    /// <summary>Prints into a print file of the session with the client printer's compatible server
    /// printer (or, to a port, with the chosen queue) and hands the file to the print client.</summary>
    private void PrintForClient(Config config, LabelFormat format, PrinterItem printer)
    {
        string message;
        if (!printOptionsPanel.Validate(out message))
        {
            ShowError(message, false);
            return;
        }
        printOptionsPanel.OnPrint(true, printer.PrintToPort);
        // Port prints render with the queue chosen in the options, and client printers with their
        // compatible server printer.
        string serverPrinter = printer.PrintToPort ? printOptionsPanel.Queue : printer.ServerPrinter;
        string name = Session.SessionID + "_" + Guid.NewGuid().ToString("N") + ".prn";
        if (!Print(config, format, serverPrinter, Path.Combine(Server.MapPath(config.TempFolder), name)))
            return;
        string url = "../" + config.TempFolder.Replace("\\", "/") + name;
        hlPrintFile.NavigateUrl = url;
        hlPrintFile.Visible = true;
        // The escaped file URL, printer name and port (empty for a queue) are passed to the client
        // script's PrintFileToClient.
        ClientScript.RegisterStartupScript(GetType(), "PrintFileToClient", string.Format("PrintFileToClient(\"{0}\", \"{1}\", \"{2}\");",
            Common.JavascriptEscape(url), Common.JavascriptEscape(printer.PrinterName), Common.JavascriptEscape(printer.PrintToPort ? printOptionsPanel.Port : "")), true);
    }

    private void ShowError(string error, bool disablePrint)
    {
        // A new error replaces the previous one, while info messages accumulate.
        divError.InnerHtml = error;
        divError.Visible = true;
        if (disablePrint)
            btnPrint.Enabled = false;
    }

    private void ShowInfo(string info)
    {
        // Messages from one request are joined with line breaks.
        divInfo.InnerHtml = divInfo.Visible ? divInfo.InnerHtml + "<br />" + info : info;
        divInfo.Visible = true;
    }
}
