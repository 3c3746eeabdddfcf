using System;
using System.IO;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Seagull.BarTender.Print;

using System.Configuration;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;


public partial class AdminPanel : System.Web.UI.UserControl
{

    # region Properties

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)this.Context.Profile); }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)this.Context.ApplicationInstance); }
    }

    #endregion

    #region Page Actions;

    protected string UpdateDataIfInput(string current, System.Web.UI.Control control)
    {
        // If there is no data, then the page has been loaded and data cannot
        // be input.
        if (Request.ContentLength == 0)
            return current;
        
        return Request.Form.Get(control.UniqueID);
    }

    protected int UpdateDataIfInput(int current, System.Web.UI.Control control)
    {
        if (Request.ContentLength == 0)
            return current;

        try { return Int32.Parse(Request.Form.Get(control.UniqueID)); }
        catch { return current; }
    }

    protected bool UpdateDataIfInput(bool current, System.Web.UI.Control control)
    {
        // If there is no data, then the page has been loaded and data cannot
        // be input.
        if (Request.ContentLength == 0)
            return current;

        try
        {
            string data = Request.Form.Get(control.UniqueID);
            
            // data == null if the checkbox is unchecked.
            return data != null;
        }
        catch { return current; }
    }

    protected bool UpdateDataIfInput(bool current, string controlName)
    {
        // If there is no data, then the page has been loaded and data cannot
        // be input.
        if (Request.ContentLength == 0)
            return current;

        try
        {
            string data = Request.Form.Get(controlName);

            // data == null if the checkbox is unchecked.
            return data != null;
        }
        catch { return current; }
    }

    protected string UpdateDataIfInput(string current, string controlName)
    {
        // If there is no data, then the page has been loaded and data cannot
        // be input.
        if (Request.ContentLength == 0)
            return current;

        try { return Request.Form.Get(controlName); }
        catch { return current; }
    }


    protected void UpdateCultureList()
    {
        lstCulture.Items.Clear();
        lstCulture.Items.Add(new ListItem(Resources.resource.UseBrowsersLanguage, ""));
        lstCulture.Items.Add(new ListItem("English", "en-US"));

        //Add cultures that have resources that correspond to directories in Bin. They'll have resources
        //in the form "App_GlobalResources.resources.dll"
        String binPath = Server.MapPath("./Bin/");
        foreach (String binDir in System.IO.Directory.GetDirectories(binPath))
        {
            // Only subfolders of Bin that contain a satellite resource assembly count as
            // languages. The folder name is used as the culture code.
            if (!System.IO.File.Exists(System.IO.Path.Combine(binDir, "App_GlobalResources.resources.dll"))) continue;

            AddCultureToCulturesList(System.IO.Path.GetFileName(binDir));
        }

        //Add cultures that have resources that correspond to resx files in App_GlobalResources. They'll have resources
        //in the form "resource.xx-yy.resx"
        if (System.IO.Directory.Exists(Server.MapPath("App_GlobalResources")))
        {
            foreach (String resFile in System.IO.Directory.GetFiles(Server.MapPath("App_GlobalResources"), "*.resx"))
            {
                String filenameNoExt = System.IO.Path.GetFileNameWithoutExtension(resFile);

                //Ignore DevExpress resource files
                if (filenameNoExt.StartsWith("DevExpress", StringComparison.InvariantCultureIgnoreCase)) continue;

                //Now we have to munge the filename into a CultureInfo name. In the form resource.xx.yy.resx, we need to get the xx-yy part.
                String culture = filenameNoExt.Replace("resource", "").Replace(".", "");
                if (String.IsNullOrEmpty(culture)) continue; //The default resouce file, resource.resx

                AddCultureToCulturesList(culture);
            }
        }

        // The value "" selects the browser-language entry added at the top.
        lstCulture.SelectedValue = m_tempConfig.Culture;
    }


    protected void AddCultureToCulturesList(string cultureCode) 
    {        
        CultureInfo culture;
        try
        {
            // Names that CultureInfo does not accept are left out rather than causing an error.
            culture = new CultureInfo(cultureCode);
        }
        catch (ArgumentException)
        {
            return;
        }

        ListItem item = new ListItem(culture.DisplayName, cultureCode);
        // A culture found both in Bin and in App_GlobalResources is listed once, and the first
        // display name wins.
        if (lstCulture.Items.FindByValue(item.Value) == null) lstCulture.Items.Add( item );
    }

    protected void SaveConfig(int configPage) 
    {
        // If we are in demo mode, do not save changes on this page
        if (DemoMode) return;

        // The temporary config holds temporary changes, then is written out after
        // all tabs are done
        if (m_tempConfig == null)
        {
            if (this.Page.IsPostBack && Session["TempConfig"] != null)
                m_tempConfig = (Config)Session["TempConfig"];
            else
            {
                // Only the session copy is edited. Application["Config"] changes only after a
                // successful write in Page_Load, so other users keep the old settings until then.
                m_tempConfig = ((Config)Application["Config"]).Clone();
                Session["TempConfig"] = m_tempConfig;
            }
        }

        switch (configPage)
        {
            case 0: // General
                int iNumBtProcesses = UpdateDataIfInput(m_tempConfig.NumBtProcesses, btProcessSpinner);

                int maxBtProcesses = 8;
                // TryParse always writes its out argument, so the default of 8 is restored when
                // parsing fails.
                if (!Int32.TryParse(ConfigurationManager.AppSettings["MaxBtProcesses"], out maxBtProcesses))
                    maxBtProcesses = 8;

                // The lower bound is applied first and the upper bound last, so if the upper limit
                // read from AppSettings is below 1, the upper limit wins.
                if (iNumBtProcesses < 1) iNumBtProcesses = 1;
                if (iNumBtProcesses > maxBtProcesses) iNumBtProcesses = maxBtProcesses;
                m_tempConfig.NumBtProcesses = iNumBtProcesses;

                string tempCulture = m_tempConfig.Culture;
                m_tempConfig.Culture = UpdateDataIfInput(m_tempConfig.Culture, this.lstCulture);
                // This flag makes Page_Load resubmit the form so the page renders again in the new
                // language.
                if (tempCulture != m_tempConfig.Culture) m_bCultureChange = true;

                break;

            case 1: // Formats                
                bool heightAuto = m_tempConfig.AutoHeight;
                bool widthAuto = m_tempConfig.AutoWidth;
                int height = m_tempConfig.Height;
                int width = m_tempConfig.Width;

                m_tempConfig.AutoHeight = UpdateDataIfInput(m_tempConfig.AutoHeight ? "AUTO" : "CUSTOM", this.lstPreviewHeight) == "AUTO";
                // With automatic height the stored value is fixed at 210 and the spinner is
                // ignored. Width works the same way at 250. These sizes are also used when
                // thumbnails are regenerated.
                m_tempConfig.Height = m_tempConfig.AutoHeight ? 210 : UpdateDataIfInput(m_tempConfig.Height, this.previewHeightSpinner);

                m_tempConfig.AutoWidth = UpdateDataIfInput(m_tempConfig.AutoWidth ? "AUTO" : "CUSTOM", this.lstPreviewWidth) == "AUTO";
                m_tempConfig.Width = m_tempConfig.AutoWidth ? 250 : UpdateDataIfInput(m_tempConfig.Width, this.previewWidthSpinner);

                m_tempConfig.Layout = UpdateDataIfInput(m_tempConfig.Layout, this.lstLayout);
                

                m_tempConfig.NumCols = UpdateDataIfInput(m_tempConfig.NumCols, this.numColumnsSpinner);
                m_tempConfig.NumPerPage = UpdateDataIfInput(m_tempConfig.NumPerPage, this.numPerPageSpinner);

                // Use Librarian
                if (rdoUseLibrarian.Checked)
                {
                    m_tempConfig.Repository = Config.RepositoryType.Librarian;
                    m_tempConfig.RepositoryPath = UpdateDataIfInput(m_tempConfig.RepositoryPath, this.txtLibrarianFolderPath);
                } 
                
                // Use local files
                else
                {
                    m_tempConfig.Repository = Config.RepositoryType.LocalRepository;                
                    m_tempConfig.RepositoryPath = UpdateDataIfInput(m_tempConfig.RepositoryPath, this.txtLocalDocumentsPath);              
                }

                // Update the amount of memory to use for cached documents
                int oldCacheLimit = m_tempConfig.DocumentCacheLimit;
                
                // A limit of 0 means caching is off. Page_Load reads it back that way to set the
                // checkbox.
                if (chkEnableDocumentCaching.Checked)
                    m_tempConfig.DocumentCacheLimit = UpdateDataIfInput(m_tempConfig.DocumentCacheLimit, this.documentCacheSpinner);
                else
                    m_tempConfig.DocumentCacheLimit = 0;

                // If the cache setting has changed, rebuild the threads that use that cache.
                if (oldCacheLimit != m_tempConfig.DocumentCacheLimit)
                {
                    Common.CleanupTaskManager();
                    Common.InitializeBarTenderProcessesForPage(Response, Session, Application, m_tempConfig.NumBtProcesses, m_tempConfig.DocumentCacheLimit);
                }

                // Save options
                m_tempConfig.SaveOptions = (Config.SaveOptionsType)this.saveOptions.SelectedIndex;

                break;

            case 2: // Printing

                m_tempConfig.IsServerPrintEnabled = UpdateDataIfInput(m_tempConfig.IsServerPrintEnabled, this.chkServer);
                m_tempConfig.IsClientPrintEnabled = UpdateDataIfInput(m_tempConfig.IsClientPrintEnabled, this.chkClient);
                m_tempConfig.IsPDFEnabled = UpdateDataIfInput(m_tempConfig.IsPDFEnabled, this.chkAcrobat);
                m_tempConfig.PrintClient = (PrintClientType)this.printClientList.SelectedIndex;

                // Server printers

                for (int iCount = 0; iCount < m_printerControls.Count; ++iCount)
                {
                    string strPrinter = (string)m_printerControls[iCount];
                    m_tempConfig.SetServerPrinterEnabled(strPrinter, UpdateDataIfInput(m_tempConfig.GetServerPrinterEnabled(strPrinter), this.UniqueID + "$server_" + strPrinter));
                }

                // Client printers
                for (int iCount = 0; iCount < m_modelControls.Count; ++iCount)
                {
                    string strModel = (string)m_modelControls[iCount];
                    m_tempConfig.SetClientModelEnabled(strModel, UpdateDataIfInput(m_tempConfig.GetClientModelEnabled(strModel), this.UniqueID + "$client_" + strModel));
                }


                m_tempConfig.UseGraphicPrompt = UpdateDataIfInput(m_tempConfig.UseGraphicPrompt, this.chkGraphicalPrompt);
                m_tempConfig.UseQueryStrings = UpdateDataIfInput(m_tempConfig.UseQueryStrings, this.chkQueryPromptList);
                m_tempConfig.UseSubstrings = UpdateDataIfInput(m_tempConfig.UseSubstrings, this.chkSubstringList);
                m_tempConfig.UsePreviewImage = UpdateDataIfInput(m_tempConfig.UsePreviewImage, this.chkPreview);
                m_tempConfig.UseStartingPositionPanel = UpdateDataIfInput(m_tempConfig.UseStartingPositionPanel, this.chkStartingPosition);
                m_tempConfig.ShowFormatName = UpdateDataIfInput(m_tempConfig.ShowFormatName, chkShowFormatName);
                m_tempConfig.ShowPrintConfirmation = UpdateDataIfInput(m_tempConfig.ShowPrintConfirmation, chkShowConfirmationMessage);
                m_tempConfig.MaxNumberOfPrintPreviewImages = UpdateDataIfInput(m_tempConfig.MaxNumberOfPrintPreviewImages, maxPreviewSpinner);

                // Compatible Printers
                for (int iCount = 0; iCount < m_compatibleModelControls.Count; ++iCount)
                {
                    string strModel = (string)m_compatibleModelControls[iCount];
                    
                    m_tempConfig.SetCompatiblePrinters(strModel, UpdateDataIfInput(m_tempConfig.GetCompatiblePrinters(strModel), 
                        this.UniqueID + "$compatible_" + strModel));

                    m_tempConfig.SetIncompatiblePrinters(strModel, UpdateDataIfInput(m_tempConfig.GetIncompatiblePrinters(strModel), 
                        this.UniqueID + "$incompatible_" + strModel));
                }
                
                // Get the hidden fields for each printer
                // The current might not be the hidden fields, though - there's no callback to the admin panel, so the server never
                // knows which printer is selected!
                m_tempConfig.SetCompatiblePrinters(lstCompatibleModels.SelectedValue, txtAllowModels.Value);
                m_tempConfig.SetIncompatiblePrinters(lstCompatibleModels.SelectedValue, txtNeverAllowModels.Value);

                // Generic printing - hold off verifying these - it may cause printing problems to be silently ignored!
                m_tempConfig.COMPrintingEnabled = UpdateDataIfInput(m_tempConfig.COMPrintingEnabled, this.chkCOMPrinting);
                m_tempConfig.LPTPrintingEnabled = UpdateDataIfInput(m_tempConfig.LPTPrintingEnabled, this.chkLPTPrinting);
                m_tempConfig.TCPPrintingEnabled = UpdateDataIfInput(m_tempConfig.TCPPrintingEnabled, this.chkTCPPrinting);
                
                break;

        }
    }

    // Holds temporary changes, then is writtent out after all tabs are done
    private Config m_tempConfig;
    private bool m_demoAdminMode = false;
    private bool m_bCultureChange = false;

    protected void Page_Init()
    {
        // DemoAdmin must be exactly "on", compared case-sensitively.
        m_demoAdminMode = ConfigurationManager.AppSettings["DemoAdmin"] == "on";

        if (m_demoAdminMode)
            m_debugBypassLock = true;
        
        Common.CreateJavaScriptControlName(Page, GetType(), lstPreviewWidth);
        Common.CreateJavaScriptControlName(Page, GetType(), lstPreviewHeight);
        Common.CreateJavaScriptControlName(Page, GetType(), lstLayout);
        Common.CreateJavaScriptControlName(Page, GetType(), Parent, "form");

        Common.CreateJavaScriptControlName(Page, GetType(), hfTabNum);
        Common.CreateJavaScriptControlName(Page, GetType(), lstCompatibleModels);
        Common.CreateJavaScriptControlName(Page, GetType(), txtAllowModels);
        Common.CreateJavaScriptControlName(Page, GetType(), txtNeverAllowModels);
        Common.CreateJavaScriptControlName(Page, GetType(), chkCOMPrinting);
        Common.CreateJavaScriptControlName(Page, GetType(), chkLPTPrinting);
        Common.CreateJavaScriptControlName(Page, GetType(), chkTCPPrinting);

        Common.CreateJavaScriptControlName(Page, GetType(), chkClient);
        Common.CreateJavaScriptControlName(Page, GetType(), printClientList);
        Common.CreateJavaScriptControlName(Page, GetType(), divClientPrinters);

        Common.CreateJavaScriptControlName(Page, GetType(), divLocalDocumentsPath);       
        Common.CreateJavaScriptControlName(Page, GetType(), divLibrarianFolderPath);

        Common.CreateJavaScriptControlName(Page, GetType(), rdoUseLibrarian);
        Common.CreateJavaScriptControlName(Page, GetType(), rdoUseLocalFiles);
        Common.CreateJavaScriptControlName(Page, GetType(), txtLocalDocumentsPath);
        Common.CreateJavaScriptControlName(Page, GetType(), txtLibrarianFolderPath);

        Common.CreateJavaScriptControlName(Page, GetType(), chkEnableDocumentCaching);

        // The hidden fields to hold compatible printers lists have been generated at this point
        // The prefix in the client script needs to be set to their ids
        if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), "SetPrefixId"))
        {
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SetPrefixId",
                "controlPrefix = \"" + hfCompatiblePrinters.NamingContainer.UniqueID + "\"; ", true);
        }

        // Stylesheet fixes specifically for Opera
        if (Request.UserAgent != null && Request.UserAgent.Contains("Opera"))
        {
            Controls.Add(new LiteralControl("<link rel=\"stylesheet\" type=\"text/css\" href=\"./stylesheets/operaFixes.css\" />"));
        }
    }

    # endregion;

    # region Page Loading 

    private int m_tabNum = 0;

    /// <summary>
    /// These static lists are shared by every request and session. Each Page_Load clears and
    /// refills them, and SaveConfig uses whichever list was filled last.
    /// </summary>
    private static ArrayList m_modelControls = new ArrayList();
    private static ArrayList m_printerControls = new ArrayList();

    private static ArrayList m_compatibleModelControls = new ArrayList();

    /// <summary>
    ///   In production environments, we lock the admin panel so that other users cannot modify admin settings
    ///   while someone else is using the panel.  In demo mode, the lock is bypassed for easier testing.
    /// </summary>
    private static bool m_debugBypassLock = false;

    private int TabNum
    {
        get { return m_tabNum; }
        set { m_tabNum = value; }
    }


    private string m_leaveURL = null;
    private string m_errorURL = null;

    public string LeaveURL
    {
        get { return m_leaveURL; }
        set { m_leaveURL = value; }
    }

    public string ErrorURL
    {
        get { return m_errorURL; }
        set { m_errorURL = value; }
    }

    public bool DemoMode
    {
        get { return m_demoAdminMode; }
        set { m_demoAdminMode = value; }
    }

    /// <summary>
    /// Run when the page loads
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Headers that keep browsers and proxies from caching the panel, so every visit sends a
        // fresh request and shows the current session's pending settings.
        Response.CacheControl = "no-cache";
        Response.AddHeader("Pragma", "no-cache");
        Response.Expires = -1;

        // A missing application config is reported as a session timeout, and the Session.Timeout
        // value is shown in the message.
        if (Application["Config"] == null)
        {
            string configurationMessage = String.Format(Resources.resource.Error_SessionTimeOutAdmin, Session.Timeout);
            Session["ErrorString"] = configurationMessage;
            // Response.Redirect(string) ends the response, so the return after it only marks the
            // exit.
            Response.Redirect(ErrorURL);
            return;
        }

        // If the admin panel is already locked, indicate this on the page and load no controls
        if (!m_debugBypassLock && Application["ADMIN_LOCKED"] != null && Application["ADMIN_LOCKED"].ToString() != Session.SessionID)
        {
            tabContent.Controls.Clear();
            divLockedError.Visible = true;
            return;
        }
        
        // This changes the background and link style of different tabs
        // In addition, it sets the value of the hidden field hfTabNum
        // to 0, 1, or 2 for the general, formats and printing tabs.

        // Mark the last active tab as current and the others as unselected
        CheckTabs();

        // The temporary config holds temporary changes, then is writtent out after all tabs are done
        if (this.Page.IsPostBack && Session["TempConfig"] != null)
            m_tempConfig = (Config)Session["TempConfig"];
        else
        {
            m_tempConfig = ((Config)Application["Config"]).Clone();
            Session["TempConfig"] = m_tempConfig;
        }
        
        
        // Evaluate the Save and Leave request
        Application["ADMIN_LOCKED"] = Session.SessionID;
        bool bSave = (Request.Form.Get(btnLeaveSave.UniqueID) != null);
        bool bLeave = (Request.QueryString.Get("leave") != null);
        bool bReloadImages = (Request.Form.Get(btnReloadImages.UniqueID) != null);


        // Reloading images skips the Save and Leave step only in the sense of showing a notice.
        // The tab's values are still saved to the session copy below.
        if (bReloadImages)
        {
            // We reload the images, don't save and leave

            ReloadImages();
            divReloadedImages.Visible = true;
        }
        else
        {
            divReloadedImages.Visible = false;
        }

        // The form posts the controls of the tab that was showing, named by hfLastTabNum, not the
        // tab being switched to. So that tab's values are read here. On a first load,
        // ContentLength is 0 and tab 0 is used.
        TabNum = UpdateDataIfInput(0, hfLastTabNum);
        // SaveConfig must run after m_tempConfig is loaded from the session and before the Save
        // check, so the last edited tab is included in what gets written.
        SaveConfig(TabNum);
        // After CheckTabs, hfTabNum holds the newly shown tab. Storing it here makes the next post
        // save that tab's controls.
        hfLastTabNum.Value = hfTabNum.Value;


        if (bLeave || bSave)
        {
            string szResult = null;

            // Do not allow changes in demo mode.
            if (bSave && !m_demoAdminMode)
            {
                // Write returns null on success and an error message otherwise. Only on success
                // does the session copy replace the application config.
                szResult = m_tempConfig.Write(Server.MapPath("config.xml"));


                if (szResult == null)
                {
                    Application["Config"] = m_tempConfig;

                    // Change thread pool - try not to kill background threads either
                    Common.TaskManager.Resize(m_tempConfig.NumBtProcesses, 1000, true);

                    if (m_tempConfig.NeedsImageReload)
                    {
                        ReloadImages();
                        m_tempConfig.NeedsImageReload = false;

                    }
                }
            }

            // The lock is released even if the write failed, so another administrator can enter
            // after an error.
            Application["ADMIN_LOCKED"] = null;

            if (szResult == null)
                Response.Redirect(LeaveURL);
            else
            {
                Application["ErrorString"] = szResult;
                this.Response.Redirect(".\\Error.aspx?showLink=false");
            }

        }
        else
        {
            // The startup script posts the form again so the next render uses the new culture. The
            // control setup below is skipped this time.
            if (m_bCultureChange)
            {
                //Submit form to reload page with new culture
                m_bCultureChange = false;
                Page.ClientScript.RegisterStartupScript(this.GetType(), "SubmitForm", "SubmitForm();", true);

            }
            else
            {

                // Getting here means that we got to the page from the receiving page or that we got to the page
                // after a post back. Either way, we have to reload and reset the controls
                if (m_demoAdminMode)
                {
                    btnReloadImages.Enabled = false;

                    btnLeaveSave.Enabled = false;
                    btnLeaveSave.Text = Resources.resource.ReturnToFormatDisabled;

                }

                UpdateCultureList();

                // Setup the general update controls

                lstPreviewHeight.SelectedValue = m_tempConfig.AutoHeight ? "AUTO" : "CUSTOM";
                previewHeightSpinner.Number = m_tempConfig.Height;

                lstPreviewWidth.SelectedValue = m_tempConfig.AutoWidth ? "AUTO" : "CUSTOM";
                previewWidthSpinner.Number = m_tempConfig.Width;

                numColumnsSpinner.Number = m_tempConfig.NumCols;
                numPerPageSpinner.Number = m_tempConfig.NumPerPage;
                lstLayout.SelectedValue = m_tempConfig.Layout;
                saveOptions.SelectedIndex = (int)m_tempConfig.SaveOptions;

                // Setup the printing update controls            
                chkServer.Checked = m_tempConfig.IsServerPrintEnabled;
                chkClient.Checked = m_tempConfig.IsClientPrintEnabled;
                chkAcrobat.Checked = m_tempConfig.IsPDFEnabled;
                printClientList.SelectedIndex = (int)m_tempConfig.PrintClient;

                int maxBtProcesses = 8;
                if (!Int32.TryParse(ConfigurationManager.AppSettings["MaxBtProcesses"], out maxBtProcesses))
                    maxBtProcesses = 8;

                btProcessSpinner.MaxValue = maxBtProcesses;
                // The spinner never shows more than the configured maximum, even if the stored
                // count is higher.
                btProcessSpinner.Number = m_tempConfig.NumBtProcesses >= maxBtProcesses ? maxBtProcesses : m_tempConfig.NumBtProcesses;
                // lblBtProcessTip.Text must contain a {0} placeholder that receives the maximum.
                lblBtProcessTip.Text = String.Format(lblBtProcessTip.Text, maxBtProcesses);


                chkGraphicalPrompt.Checked = m_tempConfig.UseGraphicPrompt;
                chkSubstringList.Checked = m_tempConfig.UseSubstrings;
                chkQueryPromptList.Checked = m_tempConfig.UseQueryStrings;
                chkPreview.Checked = m_tempConfig.UsePreviewImage;
                chkStartingPosition.Checked = m_tempConfig.UseStartingPositionPanel;
                chkShowFormatName.Checked = m_tempConfig.ShowFormatName;
                chkShowConfirmationMessage.Checked = m_tempConfig.ShowPrintConfirmation;
                maxPreviewSpinner.Number = m_tempConfig.MaxNumberOfPrintPreviewImages;

                // Configure the controls to update the repository location
                switch (m_tempConfig.Repository)
                {
                    // Use Librarian
                    case Config.RepositoryType.Librarian:

                        rdoUseLibrarian.Checked = true;
                        
                        txtLibrarianFolderPath.Enabled = true;      
                        divLibrarianFolderPath.Style["color"] = "black";                    
                        txtLibrarianFolderPath.Text = m_tempConfig.RepositoryPath;


                        rdoUseLocalFiles.Checked = false;                    
                        txtLocalDocumentsPath.Enabled = false;                    
                        divLocalDocumentsPath.Style["color"] = "gray";
                        txtLocalDocumentsPath.Text = @"Documents\";


                        break;
                    // Use local files
                    case Config.RepositoryType.LocalRepository:
                    default:

                        rdoUseLocalFiles.Checked = true;
                        txtLocalDocumentsPath.Enabled = true;                    
                        divLocalDocumentsPath.Style["color"] = "black";
                        txtLocalDocumentsPath.Text = m_tempConfig.RepositoryPath;


                        rdoUseLibrarian.Checked = false;
                        txtLibrarianFolderPath.Enabled = false;
                        divLibrarianFolderPath.Style["color"] = "gray";
                        txtLibrarianFolderPath.Text = "lib://";

                        break;
                }
            }

            // Configure document caching
            if (m_tempConfig.DocumentCacheLimit > 0)
            {
                chkEnableDocumentCaching.Checked = true;
                documentCacheSpinner.Number = m_tempConfig.DocumentCacheLimit;
            }
            else
            {
                chkEnableDocumentCaching.Checked = false;
                // When caching is off, the spinner shows 20 as a starting value, but the config
                // keeps 0 until caching is enabled.
                documentCacheSpinner.Number = 20;
            }

            Page.ClientScript.RegisterStartupScript(this.GetType(), "initialDocumentCacheVisibility", "UpdateDocumentCacheOption();", true);



            // Update printer compatibility

            PrinterList printerList = new PrinterList(m_tempConfig);

            PrinterList.PrinterInfo[] infos = printerList.ServerPrinters;

            string[] friendlyNames = new string[infos.Length];
            string[] serverNames = new string[infos.Length];
            for (int iCount = 0; iCount < infos.Length; ++iCount)
            {
                friendlyNames[iCount] = infos[iCount].FriendlyName + " (" + infos[iCount].DriverName + ")";
                serverNames[iCount] = infos[iCount].FriendlyName;
            }


            // The two arrays are sorted together by printer name, and index iCount is then used to
            // pair a display name with a printer name.
            Array.Sort(serverNames, friendlyNames);
            

            m_printerControls.Clear();
            for (int iCount = 0; iCount < serverNames.Length; ++iCount)
            {
                // Sometimes serverNames has length 1, usually containing a garbage character
                if (serverNames[iCount].Length <= 1)
                    continue;

                CheckBox control = new CheckBox();
                control.Text = friendlyNames[iCount];
                control.Checked = m_tempConfig.GetServerPrinterEnabled(serverNames[iCount]);
                control.ID = "server_" + serverNames[iCount];
                m_printerControls.Add(serverNames[iCount]);

                divServerPrinters.Controls.Add(control);

                // Do not create a new line for the last printer
                if (iCount != infos.Length - 1) divServerPrinters.Controls.Add(new LiteralControl("<br/>"));
            }

            chkCOMPrinting.Checked = m_tempConfig.COMPrintingEnabled;
            chkLPTPrinting.Checked = m_tempConfig.LPTPrintingEnabled;
            chkTCPPrinting.Checked = m_tempConfig.TCPPrintingEnabled;

            // Create a list of client printer models - removing duplicates
            ArrayList models = new ArrayList();
            for (int iCount = 0; iCount < infos.Length; ++iCount)
            {
                // Several printers can share a driver. Each driver becomes one client model, and
                // null drivers are dropped. For example, three printers on two drivers give two
                // models.
                if (infos[iCount].DriverName != null && !models.Contains(infos[iCount].DriverName))
                    models.Add(infos[iCount].DriverName);
            }
            models.Sort();

            m_modelControls.Clear();

            // Clear client and compatible printer lists
            lstCompatibleModels.Items.Clear();
            m_compatibleModelControls.Clear();

            bool m_firstCheckedPrinter = false;

            for (int iCount = 0; iCount < models.Count; ++iCount)
            {
                if (models[iCount].ToString().Length <= 1)
                    continue;

                string modelName = models[iCount].ToString();
                CheckBox control = new CheckBox();
                control.ID = "client_" + modelName;
                control.Text = modelName;
                control.Checked = m_tempConfig.GetClientModelEnabled(modelName);

                // Add the printer to the list of client printers for compatibility
                // Don't clear the list...it utilizes dynamic controls that need to be the same on postback
                if (control.Checked)
                {
                    lstCompatibleModels.Items.Add(modelName);
                }

                // Checkbox will handle onselect and onlost focus
                string scriptString = String.Format("OnSelectAvailableModel(this,'{0}','{1}','{2}')",
                    modelName, txtAllowModels.ClientID, txtNeverAllowModels.ClientID);
                // The model name is inserted into a quoted script argument as it stands.
                control.InputAttributes.Add("onClick", scriptString);

                m_modelControls.Add(modelName);

                divClientPrinters.Controls.Add(control);


                // Do not create a new line for the last printer
                if (iCount != models.Count - 1) divClientPrinters.Controls.Add(new LiteralControl("<br/>"));


                // Also create a hidden control to save the state of the compatible
                // printer lists for each BarTender printer model
                HiddenField hiddenAllowModels = new HiddenField();
                hiddenAllowModels.ID = "compatible_" + modelName;
                hiddenAllowModels.Value = m_tempConfig.GetCompatiblePrinters(modelName);
                this.Controls.Add(hiddenAllowModels);


                m_compatibleModelControls.Add(modelName);

                // Create another one for disallowed models
                HiddenField hiddenNeverAllowModels = new HiddenField();
                hiddenNeverAllowModels.ID = "incompatible_" + modelName;
                hiddenNeverAllowModels.Value = m_tempConfig.GetIncompatiblePrinters(modelName);
                this.Controls.Add(hiddenNeverAllowModels);


                // Client-side won't correctly update the text fields without a post back, so
                // we must manually set it here to select the first available printer
                if (!m_firstCheckedPrinter && control.Checked)
                {
                    m_firstCheckedPrinter = true;

                    lstCompatibleModels.SelectedIndex = 0;
                    txtAllowModels.Value = hiddenAllowModels.Value;
                    txtNeverAllowModels.Value = hiddenNeverAllowModels.Value;
                }
            }

            // Disable textboxes if no printers are available
            // The textboxes were disabled, but didn't submit their data upon post back
            if (lstCompatibleModels.Items.Count == 0)
            {
                txtAllowModels.Disabled = true;
                txtNeverAllowModels.Disabled = true;
            }

            // Disable the Acrobat filter option if Acrobat isn't installed
            if (printerList.GetDistillerPrinterFriendlyName(m_tempConfig.AcrobatPrinterDriverName) == "")
            {
                chkAcrobat.Checked = false;
                chkAcrobat.Enabled = false;
            }
        }
    }

    protected void ReloadImages()
    {
        string thumbnailFolder = Server.MapPath(m_tempConfig.ThumbnailFolder);
        
        // Single files
        try
        {
            // Only generated thumbnails, file_*.png and lib_*.png, are deleted. Delete errors are
            // ignored so that regeneration still runs.
            string[] singleFiles = Directory.GetFiles(thumbnailFolder, "file_*.png");
            string[] libraryFiles = Directory.GetFiles(thumbnailFolder, "lib_*.png");

            foreach (string filePath in singleFiles)
                File.Delete(filePath);

            foreach (string filePath in libraryFiles)
                File.Delete(filePath);
        }
        catch { /* Do nothing */  }

        // Bar Tender
        try
        {
            // The cached document list is removed so GetWPSDocumentList builds it again from the
            // current repository settings.
            Session.Remove("WPSDocumentsList");
            List<WPSDocument> docs = Common.GetWPSDocumentList(m_tempConfig, Session, Request, thumbnailFolder, Server.MapPath("~"));

            foreach (WPSDocument doc in docs)
                doc.SaveThumbnail(true, m_tempConfig.Width, m_tempConfig.Height);
        }
        catch 
        {
            Session["ErrorString"] = Resources.resource.Error_BarTender;
            // Any BarTender failure during regeneration sends the user to the error page.
            // Thumbnails deleted above may remain missing.
            Response.Redirect(ErrorURL);
        }
    }
 
    
    /// <summary>
    /// Highlights the control tab and makes the appropriate updates for it and
    /// the previous tab
    /// </summary>
    /// <param name="num"> 0 is general, 1 is formats, 2 is printing </param>
    private void SwitchTab(System.Web.UI.Control tab, System.Web.UI.Control prev, int num)
    {
        // Every tab is reset to unselected before the new tab is marked current. Only tab0 and
        // tab1 can carry "prev", because tab2 is never the previous tab.
        tab0.Attributes["class"] = tab0.Attributes["class"].Replace(" current", " unselected");
        tab1.Attributes["class"] = tab1.Attributes["class"].Replace(" current", " unselected");
        tab2.Attributes["class"] = tab2.Attributes["class"].Replace(" current", " unselected");
        tab0.Attributes["class"] = tab0.Attributes["class"].Replace(" prev", " unselected");
        tab1.Attributes["class"] = tab1.Attributes["class"].Replace(" prev", " unselected");

        
        // Update dynamic things

        HtmlGenericControl dynamicTab = (HtmlGenericControl)tab;

        dynamicTab.Attributes["class"] = dynamicTab.Attributes["class"].Replace(" unselected", " current");

        // Tab 0 has no previous tab, so prev may be null only when num is 0.
        if (num > 0)
        {
            HtmlGenericControl previous = (HtmlGenericControl)prev;
            previous.Attributes["class"] = previous.Attributes["class"].Replace(" unselected", " prev");
        }


        MultiView1.ActiveViewIndex = num;
        // hfTabNum tells the next request which tab to show, and through hfLastTabNum, which tab's
        // values to save.
        hfTabNum.Value = "" + num;
    }

    /// <summary>
    /// Highlights the last active tab
    /// </summary>
    protected void CheckTabs()
    {
        // Searches the hidden fields associated with the tabs to find out
        // which one was last clicked

        if (Request.Form.Get(hfTabNum.UniqueID) == "0")
        {
            SwitchTab(tab0, null, 0);
        }

        else if (Request.Form.Get(hfTabNum.UniqueID) == "1")
        {
            SwitchTab(tab1, tab0, 1);
            // The startup script runs only when its tab is shown, because it works on controls
            // inside that tab.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "HideTextBoxes", "HideTextBoxes();", true);
        }

        else if (Request.Form.Get(hfTabNum.UniqueID) == "2")
        {
            SwitchTab(tab2, tab1, 2);
            Page.ClientScript.RegisterStartupScript(this.GetType(), "UpdateClientPrintControlVisibility", "UpdateClientPrintControlVisibility();", true);
           
        }
    }
    # endregion;
}
