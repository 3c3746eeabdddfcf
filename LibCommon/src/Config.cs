/*
 * Holds the application's printing, preview, layout and repository settings, loading them from and
 * saving them to an XML file whose root element is CONFIG. Read writes a default file when none
 * exists, then pulls each value by tag name through GetNode. Many values pass through property
 * setters whose validation leaves a flag and message in m_isError and m_errorText, and Read
 * collects these into one error string. Write reopens the existing file and overwrites or appends
 * the matching elements, including the per-printer and per-model entries kept in four Hashtables.
 * NeedsImageReload records later changes to preview and repository settings made through the
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

public class Config : ICloneable
{
    /// <summary>
    /// Combined view of the two save flags; SaveOptions shows how each member maps onto
    /// m_saveIfSerialized and m_saveIfFormatDataChanged.
    /// </summary>
    public enum SaveOptionsType
    {
        None,
        IfSerialized,
        IfModified
    }

    /// <summary>
    /// Read falls back to the thumbnail folder here when REPOSITORY_TYPE or REPOSITORY_PATH is
    /// missing.
    /// </summary>
    private string m_repositoryPath;
    /// <summary>
    /// Once set through ThumbnailFolder, always holds backslashes and ends with one trailing
    /// backslash, or is a lone backslash when given null or empty.
    /// </summary>
    private string m_thumbnailFolder;
    private string m_tempFolder;

    //Server print method
    private string m_serverPrintMethod;

    //sizing options
    private bool m_autoHeight;
    /// <summary>
    /// Read writes this directly from the VALUE child of PREVIEW_HEIGHT, so the non-negative check
    /// in Height does not apply to loaded values.
    /// </summary>
    private int m_height;
    private bool m_autoWidth;
    private int m_width;

    //Batch processing specific stuff
    private string m_previewFile;
    private string m_printerFile;
    private string m_pdfFile;
    /// <summary>
    /// Holds "FREE" or "STATIC" in upper case once accepted by Layout; stays null if every
    /// assignment so far was rejected.
    /// </summary>
    private string m_layout;
    private int m_numCols;

    private bool m_isServerPrintEnabled;
    private bool m_isClientPrintEnabled;
    private bool m_isPDFEnabled;
    private bool m_useGraphicPrompt;
    private bool m_useSubstrings;
    private bool m_useQueryStrings;
    private bool m_usePreview;
    private bool m_useStartingPositionPanel;
    private bool m_showFormatName;
    
    private string m_culture;
    private int m_numPerPage;
    /// <summary>
    /// Read raises parsed values of 0 or less to 1, but the NumBtProcesses setter stores whatever
    /// it is given.
    /// </summary>
    private int m_numBtProcesses;

    private string m_acrobatPrinterDriverName;

    /// <summary>
    /// Parsed case-insensitively from the PrintClient element; ActiveX when the element is missing
    /// or names no member.
    /// </summary>
    private PrintClientType m_printClient;

    private bool m_comPrintingEnabled;
    private bool m_lptPrintingEnabled;
    private bool m_tcpPrintingEnabled;

    /// <summary>
    /// LocalRepository has the same underlying value as SystemFile, so the two compare equal and
    /// Write stores either as SYSTEM_FILE.
    /// </summary>
    public enum RepositoryType
    {
        SystemFile,
        Librarian,
        LocalRepository = SystemFile
    }

    private RepositoryType m_repositoryType = RepositoryType.SystemFile;

    /// <summary>
    /// Together with m_saveIfFormatDataChanged this encodes SaveOptions; Write saves only the
    /// combined SaveOptions value, and Read lets that element override both flags.
    /// </summary>
    private bool m_saveIfSerialized;
    private bool m_saveIfFormatDataChanged;
    private bool m_showPrintConfirmation;

    /// <summary>
    /// At least 1 after any assignment through MaxNumberOfPrintPreviewImages; 100 when
    /// MAX_PREVIEW_IMAGES is missing or not a number.
    /// </summary>
    private int m_maxNumberPrintPreviewImages;
    /// <summary>
    /// Read takes this from the PrintPreviewImageDpi application setting rather than from the XML
    /// file, defaulting to 72.
    /// </summary>
    private int m_maxPreviewResolution;

    /// <summary>
    /// Never negative when set through DocumentCacheLimit; 0 turns DocumentCachingEnabled off.
    /// </summary>
    private int m_documentCacheLimit;

    //server printing stuff
    private Hashtable m_ServerPrinters = new Hashtable();

    //client printing stuff
    private Hashtable m_ClientModels = new Hashtable();

    //printer compatible stuff
    private Hashtable m_CompatibleModels = new Hashtable();
    /// <summary>
    /// Like m_CompatibleModels, maps a model name to a printer list stored as the raw text of its
    /// XML element; m_ServerPrinters and m_ClientModels instead map a name to a boxed bool.
    /// </summary>
    private Hashtable m_IncompatibleModels = new Hashtable();

    //error message to display if something is screwy with the XML file
    private bool m_isError;
    /// <summary>
    /// Message from the most recent rejected setter value. Every accepted setter call clears
    /// m_isError, so the pair only describes the last setter call made.
    /// </summary>
    private string m_errorText;

    /// <summary>
    /// Set by the preview-size and repository setters when their value actually changes, and
    /// cleared at the end of Read.
    /// </summary>
    private bool m_bNeedsImageReload = false;

    /// <summary>
    /// Set only when Read finishes without any accumulated message; a later failing Read does not
    /// clear it.
    /// </summary>
    private bool m_isLoaded = false;

    public Config()
    {
    }

    #region ICloneable Members

    /// <summary>
    /// Explicit interface implementation, so the public Clone can return Config instead of object;
    /// it calls the virtual method, so overrides apply here too.
    /// </summary>
    object ICloneable.Clone()
    {
        return this.Clone();
    }

    /// <summary>
    /// MemberwiseClone copies fields one by one, so the four Hashtables are shared:
    /// SetServerPrinterEnabled and similar calls on the clone also change the original. Value
    /// fields and immutable strings are independent.
    /// </summary>
    public virtual Config Clone()
    {
        Config cloned = base.MemberwiseClone() as Config;
        return cloned;
    }

    #endregion

    /// <summary>
    /// Returns an empty string on success, or "Error in config.xml:" followed by one line per
    /// problem. A missing element surfaces as an exception from GetNode; where a try surrounds the
    /// read, its catch supplies a default or appends a message and reading continues. Reads outside
    /// any try, such as CULTURE_ID, LAYOUT, PREVIEW_FILE, the DirectPortPrinting attributes and the
    /// compatible-model lists, throw out of Read instead.
    /// </summary>
    public string Read(string sXMLFile)
    {
        string ret = "";

        // A missing file is first replaced by the defaults from CreateConfigIfNotFound, so a first
        // run loads a complete configuration.
        if (!System.IO.File.Exists(sXMLFile))
        {
            CreateConfigIfNotFound(sXMLFile);
        }

        XmlDocument xmlConfigDoc = new XmlDocument();
        xmlConfigDoc.Load(sXMLFile);

        // If THUMBNAIL_FOLDER is absent, GetNode throws and the older RESOURCE_FOLDER name is
        // tried; if both are absent, the second exception leaves Read.
        try
        {
            //These values must be set first since they are used as defauls for all the other settings
            this.ThumbnailFolder = this.GetNode(xmlConfigDoc, "THUMBNAIL_FOLDER");
        }
        catch
        {
            //Support legacy name
            this.ThumbnailFolder = this.GetNode(xmlConfigDoc, "RESOURCE_FOLDER");
        }
        // Same fallback for the temp folder, using the older SESSION_FOLDER name.
        try
        {
            string folder = this.GetNode(xmlConfigDoc, "TEMP_FOLDER");
            this.TempFolder = folder;
        }
        catch
        {
            //Support legacy name
            string folder = this.GetNode(xmlConfigDoc, "SESSION_FOLDER");
            this.TempFolder = folder;
        }

        //Culture id
        this.Culture = this.GetNode(xmlConfigDoc, "CULTURE_ID");

        //Server print method
        this.ServerPrintingMethod = this.GetNode(xmlConfigDoc, "SERVER_PRINT_METHOD");

        //target layout
        this.Layout = this.GetNode(xmlConfigDoc, "LAYOUT");
        // Layout rejects anything but FREE or STATIC in any case, keeping the old value and
        // setting IsError, and the message is collected here. In the default file, the LAYOUT
        // element under FORMAT_SELECT comes before the LAYOUT container, so GetNode returns "FREE"
        // from it.
        if (this.IsError)
            ret = ret + this.ErrorText + "\n";

        //num columns
        try
        {
            // Non-numeric text makes Int32.Parse throw and reaches the catch. A parsed value of 0
            // or less is refused by the setter and reported through IsError instead; for example
            // "0" yields the "Invalid number of columns" message.
            this.NumCols = Int32.Parse(this.GetNode(xmlConfigDoc, "NUM_COLS"));
            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch
        {
            ret = ret + "Num cols must be a positive number greater than 0.\n";
        }

        //Number of forms per page
        try
        {
            this.NumPerPage = Int32.Parse(this.GetNode(xmlConfigDoc, "NUM_PER_PAGE"));
            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch
        {
            ret = ret + "Num per page must be a positive number greater than 0.\n";
        }

        //NUMBER OF BT PROCESSES
        try
        {
            // Assigned to the field, not the property, so the clamp below is the only check; "-2"
            // parses and becomes 1, while "abc" keeps the previous value and adds a message.
            this.m_numBtProcesses =
                Int32.Parse(this.GetNode(xmlConfigDoc, "NUM_BT_PROCESSES"));
            if (this.m_numBtProcesses <= 0)
                this.m_numBtProcesses = 1;   //default

            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch
        {
            ret = ret + "Num BT Processes must be a positive number greater than 0.\n";
        }

        //preview file
        this.m_previewFile = this.GetNode(xmlConfigDoc, "PREVIEW_FILE");
        if (this.IsError)
            ret = ret + this.ErrorText + "\n";

        //printer file
        this.m_printerFile = this.GetNode(xmlConfigDoc, "PRINTER_FILE");
        if (this.IsError)
            ret = ret + this.ErrorText + "\n";

        //PDF File
        this.m_pdfFile = this.GetNode(xmlConfigDoc, "PDF_FILE");
        if (this.IsError)
            ret = ret + this.ErrorText + "\n";

        // Acrobat printer driver name
        try
        {
            // Only a missing element reaches the catch and its built-in driver name; an empty
            // element yields an empty string.
            this.m_acrobatPrinterDriverName = this.GetNode(xmlConfigDoc, "AcrobatPrinterDriver");
            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch (Exception)
        {
            this.m_acrobatPrinterDriverName = "Adobe PDF Converter";
        }

        // Printer client type
        try
        {
            // Enum.Parse with ignoreCase true accepts any casing of a PrintClientType member name,
            // e.g. "activex".
            this.m_printClient = (PrintClientType)Enum.Parse(
                PrintClientType.ActiveX.GetType(),
                this.GetNode(xmlConfigDoc, "PrintClient"), true);
            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch (Exception)
        {
            this.m_printClient = PrintClientType.ActiveX;
        }

        // SaveIfSerialized
        try
        {
            // Both save flags default to true when their elements are missing or not True/False;
            // the SaveOptions element read next overrides them when it is present.
            m_saveIfSerialized = Boolean.Parse(this.GetNode(xmlConfigDoc, "SaveIfSerialized"));
            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch (Exception)
        {
            m_saveIfSerialized = true;
        }

        // SaveIfFormatDataChanged
        try
        {
            m_saveIfFormatDataChanged = Boolean.Parse(this.GetNode(xmlConfigDoc, "SaveIfChanged"));
            if (this.IsError)
                ret = ret + this.ErrorText + "\n";
        }
        catch (Exception)
        {
            m_saveIfFormatDataChanged = true;
        }

        // Print Options
        try
        {
            // When valid, this overwrites both flags read above: "IfSerialized" gives
            // m_saveIfSerialized true and m_saveIfFormatDataChanged false, whatever
            // SaveIfSerialized and SaveIfChanged held. The empty catch keeps the individual flags
            // when the element is missing or invalid.
            this.SaveOptions = (Config.SaveOptionsType)Enum.Parse(
                Config.SaveOptionsType.None.GetType(),
                this.GetNode(xmlConfigDoc, "SaveOptions"), true);
        }
        catch (Exception)
        { }
        
        // Show Print Confirmation
        try
        {
            this.m_showPrintConfirmation = Boolean.Parse(this.GetNode(xmlConfigDoc, "ShowPrintConfirmation"));
        }
        catch (Exception)
        {
            m_showPrintConfirmation = true;
        }

        // Only the exact upper-case text LIBRARIAN selects the librarian repository; any other
        // text, lower case included, means a system-file repository. If either element is missing,
        // the catch uses a system-file repository rooted at the thumbnail folder, which is why
        // ThumbnailFolder is read first. Fields are assigned directly, so NeedsImageReload is not
        // touched.
        try
        {
            string sRepositoryType = GetNode(xmlConfigDoc, "REPOSITORY_TYPE");
            switch (sRepositoryType)
            {
                case "LIBRARIAN":
                    this.m_repositoryType = RepositoryType.Librarian;
                    break;
                case "SYSTEM_FILE":
                default:
                    this.m_repositoryType = RepositoryType.SystemFile;
                    break;
            }

            this.m_repositoryPath = GetNode(xmlConfigDoc, "REPOSITORY_PATH");
        }
        catch
        {
            this.m_repositoryType = RepositoryType.SystemFile;
            this.m_repositoryPath = m_thumbnailFolder;
        }

        //Print to server/any client/PDF
        try
        {
            // The three flags are parsed in order inside one try, so a bad SERVER value leaves
            // CLIENT and PDF at their previous values, and one message covers all three.
            this.IsServerPrintEnabled = Boolean.Parse(this.GetNode(xmlConfigDoc, "SERVER"));
            this.IsClientPrintEnabled = Boolean.Parse(this.GetNode(xmlConfigDoc, "CLIENT"));
            this.IsPDFEnabled = Boolean.Parse(this.GetNode(xmlConfigDoc, "PDF"));
        }
        catch
        {
            ret = ret + "Server, client and PDF must be set to True or False\n";
        }

        //target layout
        try
        {
            // Same single-try pattern: the first flag that fails to parse stops the rest, which
            // keep their previous values.
            this.UseSubstrings = Boolean.Parse(this.GetNode(xmlConfigDoc, "USE_SUBSTRINGS"));
            this.UseQueryStrings = Boolean.Parse(this.GetNode(xmlConfigDoc, "USE_QUERY_PROMPT"));
            this.UsePreviewImage = Boolean.Parse(this.GetNode(xmlConfigDoc, "USE_PREVIEW_IMAGE"));
            this.UseGraphicPrompt = Boolean.Parse(this.GetNode(xmlConfigDoc, "USE_GRAPHIC_PROMPT"));
            this.ShowFormatName = Boolean.Parse(this.GetNode(xmlConfigDoc, "SHOW_FORMAT_NAME"));
        }
        catch
        {
            ret = ret + "USE_SUBSTRINGS, USE_QUERY_PROMPT, USE_PREVIEW_IMAGE, and USE_GRAPHIC_PROMPT must be set to True or False\n";
        }

        // use the starting position panel?
        try
        {
            // The default file has USE_STARTING_POSITION at the root and USE_START_POSITION under
            // LAYOUT; only the former is read here. If it is missing or invalid, the panel is on.
            this.UseStartingPositionPanel = Boolean.Parse(this.GetNode(xmlConfigDoc, "USE_STARTING_POSITION"));
        }
        catch
        {
            this.UseStartingPositionPanel = true;
        }

        // Preview Images
        try
        {
            // The setter raises values below 1 to 1; a missing or non-numeric element gives 100.
            this.MaxNumberOfPrintPreviewImages = Int32.Parse(this.GetNode(xmlConfigDoc, "MAX_PREVIEW_IMAGES"));
        }
        catch (Exception)
        {
            this.MaxNumberOfPrintPreviewImages = 100;
        }

        // Preview resolution
        try
        {
            // Read through ConfigurationManager from the application's own configuration, not from
            // sXMLFile; a missing key makes Int32.Parse(null) throw, which gives 72.
            this.MaxPreviewResolution = Int32.Parse(
                System.Configuration.ConfigurationManager.AppSettings["PrintPreviewImageDpi"]);
        }
        catch (Exception)
        {
            this.MaxPreviewResolution = 72;
        }

        // Document cache limit
        try
        {
            // The setter turns negative values into 0, which disables caching; a missing element
            // gives 10.
            this.DocumentCacheLimit = Int32.Parse(this.GetNode(xmlConfigDoc, "DOCUMENT_CACHE_LIMIT"));
        }
        catch (Exception)
        {
            this.DocumentCacheLimit = 10;
        }

        //Preview height and width
        try
        {
            // Children are read by position: the first is the auto flag and the second the number,
            // matching AUTO and VALUE in the default file. The fields are set directly, so the
            // checks in Height and Width and the image-reload tracking are bypassed.
            XmlNodeList elements = xmlConfigDoc.GetElementsByTagName("PREVIEW_HEIGHT");
            XmlNode previewHeight = elements.Item(0);

            //set height
            this.m_autoHeight = Boolean.Parse(previewHeight.ChildNodes.Item(0).InnerText);
            this.m_height = Int32.Parse(previewHeight.ChildNodes.Item(1).InnerText);

            elements = xmlConfigDoc.GetElementsByTagName("PREVIEW_WIDTH");
            XmlNode previewWidth = elements.Item(0);

            //set width
            this.m_autoWidth = Boolean.Parse(previewWidth.ChildNodes.Item(0).InnerText);
            this.m_width = Int32.Parse(previewWidth.ChildNodes.Item(1).InnerText);
        }
        catch
        {
            ret = ret + "Preview Height and Preview Width must have a value greater than 0 and an auto that's True or False.\n";
        }

        //Direct Port printing (Serial/Parallel/TCP)
        XmlNode directPortNode = xmlConfigDoc.SelectSingleNode("/CONFIG/DirectPortPrinting");
        // With no DirectPortPrinting element under the CONFIG root, all three ports are off. When
        // it exists, each of its three attributes must be present and parse as a boolean, since
        // this block is not in a try.
        if (directPortNode == null)
        {
            //Direct port printing is not configured
            this.m_comPrintingEnabled = false;
            this.m_lptPrintingEnabled = false;
            this.m_tcpPrintingEnabled = false; 
        }
        else
        {
            this.m_comPrintingEnabled = bool.Parse(directPortNode.Attributes["COMEnabled"].Value);
            this.m_lptPrintingEnabled = bool.Parse(directPortNode.Attributes["LPTEnabled"].Value);
            this.m_tcpPrintingEnabled = bool.Parse(directPortNode.Attributes["TCPEnabled"].Value);

        }

        //Spools stuff
        try
        {
            //get the list of printers
            PrinterList printers = new PrinterList(this);
            // PrinterList receives this partly loaded instance, so it sees the settings read
            // above. Only names it reports are applied: SERVER_PRINTER entries not in
            // ServerPrintersList and CLIENT_MODEL entries not in Models are skipped. An exception
            // from PrinterList or a non-boolean ENABLED stops the remaining entries and adds one
            // message.
            List<string> printerList = printers.ServerPrintersList;
            List<string> clientModelNameList = printers.Models;

            //set up server printer enableds
            XmlNodeList printerNodes = xmlConfigDoc.GetElementsByTagName("SERVER_PRINTER");
            for (int i = 0; i < printerNodes.Count; i++)
            {
                XmlNode printernode = printerNodes.Item(i);
                string node = printernode.ChildNodes.Item(0).InnerText;
                bool bEnabled = Boolean.Parse(printernode.ChildNodes.Item(1).InnerText);
                if (printerList.Contains(node))
                    this.SetServerPrinterEnabled(node, bEnabled);
            }

            //set up client printer enabled
            printerNodes = xmlConfigDoc.GetElementsByTagName("CLIENT_MODEL");
            for (int i = 0; i < printerNodes.Count; i++)
            {
                XmlNode printernode = printerNodes.Item(i);
                string node = printernode.ChildNodes.Item(0).InnerText;
                bool bEnabled = Boolean.Parse(printernode.ChildNodes.Item(1).InnerText);
                if (printers.Models.Contains(node))
                    this.SetClientModelEnabled(node, bEnabled);
            }


        }
        catch
        {
            ret = ret + "The list of server printers and client models must consist of a printer name and if it's enabled.\n";
        }

        //Set lists of compatible printers for each model
        XmlNodeList modelNodes = xmlConfigDoc.GetElementsByTagName("COMPATIBLE_MODELS");
        // Each COMPATIBLE_MODELS element holds the model name in its first child and the printer
        // list in its second, and the list text is stored unparsed. A repeated model name keeps
        // the last list, because SetCompatiblePrinters replaces earlier entries.
        for (int i = 0; i < modelNodes.Count; i++)
        {
            XmlNode modelnode = modelNodes.Item(i);
            string modelName = modelnode.ChildNodes.Item(0).InnerText;
            string modelList = modelnode.ChildNodes.Item(1).InnerText;
            this.SetCompatiblePrinters(modelName, modelList);
        }

        //Set lists of incompatible printers for each model
        modelNodes = xmlConfigDoc.GetElementsByTagName("INCOMPATIBLE_MODELS");
        // Same two-child shape, filling m_IncompatibleModels; like the loop above it is outside
        // any try.
        for (int i = 0; i < modelNodes.Count; i++)
        {
            XmlNode modelnode = modelNodes.Item(i);
            string modelName = modelnode.ChildNodes.Item(0).InnerText;
            string modelList = modelnode.ChildNodes.Item(1).InnerText;
            this.SetIncompatiblePrinters(modelName, modelList);
        }

        // Cleared after loading so values read from the file do not count as pending changes; only
        // setter edits made afterwards raise it again.
        this.m_bNeedsImageReload = false;

        // Any accumulated message marks the whole load as failed and skips setting m_isLoaded,
        // although every value that was read successfully stays in place.
        if (ret.Length > 0)
            return "Error in config.xml:\n" + ret;
        
        this.m_isLoaded = true;
        return "";
    }

    /// <summary>
    /// Linear search returning the first node whose first child's text equals printerName exactly,
    /// case included, or null. Write uses it for all four entry kinds because each keeps its key in
    /// the first child.
    /// </summary>
    public XmlNode getPrinterNode(XmlNodeList nodeList, string printerName)
    {
        for (int i = 0; i < nodeList.Count; i++)
        {
            if (nodeList.Item(i).ChildNodes.Item(0).InnerText == printerName)
                return nodeList.Item(i);
        }

        return null;
    }

    /// <summary>
    /// Updates sXMLFile in place: the file must already exist and is reloaded, so elements this
    /// class does not handle are kept. Returns null on success or the
    /// Error_UnableToWriteAdminSettings resource string if saving fails; load errors and a missing
    /// PREVIEW_HEIGHT or PREVIEW_WIDTH element throw instead.
    /// </summary>
    public string Write(string sXMLFile)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(sXMLFile);

        // SetNode updates the first element with each tag at any depth, so values land where Read
        // finds them, e.g. TEMP_FOLDER under FOLDERS in the default file; absent tags are appended
        // directly under the root.
        SetNode(xmlDoc, "THUMBNAIL_FOLDER", this.m_thumbnailFolder);
        SetNode(xmlDoc, "TEMP_FOLDER", this.m_tempFolder);
        SetNode(xmlDoc, "CULTURE_ID", this.Culture);

        // Concatenating with an empty string turns a null field into "" and formats numbers, e.g.
        // m_numCols 4 becomes "4".
        SetNode(xmlDoc, "SERVER_PRINT_METHOD", "" + this.m_serverPrintMethod);
        SetNode(xmlDoc, "LAYOUT", this.m_layout);
        SetNode(xmlDoc, "NUM_COLS", "" + this.m_numCols);
        SetNode(xmlDoc, "NUM_PER_PAGE", "" + this.m_numPerPage);
        SetNode(xmlDoc, "NUM_BT_PROCESSES", "" + this.m_numBtProcesses);
        SetNode(xmlDoc, "PREVIEW_FILE", this.m_previewFile);
        SetNode(xmlDoc, "PRINTER_FILE", this.m_printerFile);
        SetNode(xmlDoc, "PDF_FILE", this.m_pdfFile);

        // bool.ToString produces True or False, which Boolean.Parse in Read accepts.
        SetNode(xmlDoc, "SERVER", this.m_isServerPrintEnabled.ToString());
        SetNode(xmlDoc, "CLIENT", this.m_isClientPrintEnabled.ToString());
        SetNode(xmlDoc, "PDF", this.m_isPDFEnabled.ToString());
        
        SetNode(xmlDoc, "USE_SUBSTRINGS", this.UseSubstrings.ToString());
        SetNode(xmlDoc, "USE_QUERY_PROMPT", this.UseQueryStrings.ToString());
        SetNode(xmlDoc, "USE_PREVIEW_IMAGE", this.UsePreviewImage.ToString());
        SetNode(xmlDoc, "USE_GRAPHIC_PROMPT", this.UseGraphicPrompt.ToString());
        SetNode(xmlDoc, "USE_STARTING_POSITION", this.UseStartingPositionPanel.ToString());
        SetNode(xmlDoc, "SHOW_FORMAT_NAME", this.ShowFormatName.ToString());
        
        SetNode(xmlDoc, "PrintClient", PrintClient.ToString());

        // Only the combined value is saved: m_saveIfSerialized false with
        // m_saveIfFormatDataChanged true is written as IfModified and reads back with both flags
        // true.
        SetNode(xmlDoc, "SaveOptions", SaveOptions.ToString());

        SetNode(xmlDoc, "ShowPrintConfirmation", m_showPrintConfirmation.ToString());

        SetNode(xmlDoc, "MAX_PREVIEW_IMAGES", m_maxNumberPrintPreviewImages.ToString());
        // Written under MAX_PREVIEW_DIMENSION_PIXEL_SIZE, a tag Read does not consult, since Read
        // takes the resolution from the application setting.
        SetNode(xmlDoc, "MAX_PREVIEW_DIMENSION_PIXEL_SIZE", m_maxPreviewResolution.ToString());

        SetNode(xmlDoc, "DOCUMENT_CACHE_LIMIT", m_documentCacheLimit.ToString());

        // LIBRARIAN is written in the exact case Read tests for; LocalRepository shares
        // SystemFile's value and lands in the SYSTEM_FILE branch.
        switch (Repository)
        {
            case RepositoryType.Librarian:
                SetNode(xmlDoc, "REPOSITORY_TYPE", "LIBRARIAN");
                break;
            case RepositoryType.SystemFile:
            default:
                SetNode(xmlDoc, "REPOSITORY_TYPE", "SYSTEM_FILE");
                break;
        }

        SetNode(xmlDoc, "REPOSITORY_PATH", this.m_repositoryPath);

        // Unlike SetNode, nothing is created here: PREVIEW_HEIGHT and PREVIEW_WIDTH must already
        // exist with at least two children, or the accesses below throw.
        XmlNodeList elements = xmlDoc.GetElementsByTagName("PREVIEW_HEIGHT");
        XmlNode previewHeight = elements.Item(0);

        //set height
        previewHeight.ChildNodes.Item(0).InnerText = "" + this.m_autoHeight;
        previewHeight.ChildNodes.Item(1).InnerText = "" + this.m_height;

        elements = xmlDoc.GetElementsByTagName("PREVIEW_WIDTH");
        XmlNode previewWidth = elements.Item(0);

        //set width
        previewWidth.ChildNodes.Item(0).InnerText = "" + this.m_autoWidth;
        previewWidth.ChildNodes.Item(1).InnerText = "" + this.m_width;

        //Direct port printing
        XmlNode directPortNode = xmlDoc.SelectSingleNode("/CONFIG/DirectPortPrinting");
        // When absent, the element is created with empty attributes so the three assignments below
        // have targets; it is appended under the document root, where Read's
        // /CONFIG/DirectPortPrinting path finds it when the root is CONFIG.
        if (directPortNode == null)
        {
            directPortNode = xmlDoc.CreateElement("DirectPortPrinting");
            xmlDoc.DocumentElement.AppendChild(directPortNode);

            XmlAttribute deviceEmulationAttribute = xmlDoc.CreateAttribute("COMEnabled");
            directPortNode.Attributes.Append(deviceEmulationAttribute);
            deviceEmulationAttribute = xmlDoc.CreateAttribute("LPTEnabled");
            directPortNode.Attributes.Append(deviceEmulationAttribute);
            deviceEmulationAttribute = xmlDoc.CreateAttribute("TCPEnabled");
            directPortNode.Attributes.Append(deviceEmulationAttribute);
        }
        directPortNode.Attributes["COMEnabled"].Value = this.m_comPrintingEnabled.ToString();
        directPortNode.Attributes["LPTEnabled"].Value = this.m_lptPrintingEnabled.ToString();
        directPortNode.Attributes["TCPEnabled"].Value = this.m_tcpPrintingEnabled.ToString();

        //set Server printer enabled
        XmlNodeList printerNodes = xmlDoc.GetElementsByTagName("SERVER_PRINTER");

        // Every name in the map is written back; names present only in the file are left as they
        // are, so entries are never removed. New entries use PRINTER_NAME and ENABLED children,
        // the two-child shape Read expects.
        IDictionaryEnumerator en = this.m_ServerPrinters.GetEnumerator();
        while (en.MoveNext())
        {
            XmlNode printernode = this.getPrinterNode(printerNodes, en.Key.ToString());
            if (printernode != null)
            {
                printernode.ChildNodes.Item(1).InnerText = "" + (bool)en.Value;
            }
            else
            {
                //did not find an existing printer node
                printernode = xmlDoc.CreateElement("SERVER_PRINTER");
                XmlElement printerNameNode = xmlDoc.CreateElement("PRINTER_NAME");
                printerNameNode.InnerText = en.Key.ToString();
                XmlElement printerEnabledNode = xmlDoc.CreateElement("ENABLED");
                printerEnabledNode.InnerText = "" + (bool)en.Value;
                printernode.AppendChild(printerNameNode);
                printernode.AppendChild(printerEnabledNode);
                xmlDoc.DocumentElement.AppendChild(printernode);
            }
        }

        //set Client Model enabled
        printerNodes = xmlDoc.GetElementsByTagName("CLIENT_MODEL");

        // Same update-or-append pass for client models, keyed on the first child; new entries use
        // MODEL_NAME and ENABLED.
        en = this.m_ClientModels.GetEnumerator();
        while (en.MoveNext())
        {
            XmlNode printernode = this.getPrinterNode(printerNodes, en.Key.ToString());
            if (printernode != null)
            {
                printernode.ChildNodes.Item(1).InnerText = "" + (bool)en.Value;
            }
            else
            {
                //did not find an existing printer node
                printernode = xmlDoc.CreateElement("CLIENT_MODEL");
                XmlElement modelNameNode = xmlDoc.CreateElement("MODEL_NAME");
                modelNameNode.InnerText = en.Key.ToString();
                XmlElement modelEnabledNode = xmlDoc.CreateElement("ENABLED");
                modelEnabledNode.InnerText = "" + (bool)en.Value;
                printernode.AppendChild(modelNameNode);
                printernode.AppendChild(modelEnabledNode);
                xmlDoc.DocumentElement.AppendChild(printernode);
            }
        }


        //set the list of printer models that can print to a given printer
        printerNodes = xmlDoc.GetElementsByTagName("COMPATIBLE_MODELS");
        // Lists go back as the same raw text Read stored. GetCompatiblePrinters adds an empty
        // entry for any unknown model it is asked about, so such models gain an empty
        // COMPATIBLE_MODELS element here.
        en = this.m_CompatibleModels.GetEnumerator();
        while (en.MoveNext())
        {
            XmlNode printernode = this.getPrinterNode(printerNodes, en.Key.ToString());
            if (printernode != null)
            {
                printernode.ChildNodes.Item(1).InnerText = "" + en.Value;
            }
            else
            {
                //did not find an existing printer node
                printernode = xmlDoc.CreateElement("COMPATIBLE_MODELS");
                XmlElement printerNameNode = xmlDoc.CreateElement("MODEL_NAME");
                printerNameNode.InnerText = en.Key.ToString();
                XmlElement modelListNode = xmlDoc.CreateElement("COMPATIBLE_MODEL_NAMES");
                modelListNode.InnerText = "" + en.Value;
                printernode.AppendChild(printerNameNode);
                printernode.AppendChild(modelListNode);
                xmlDoc.DocumentElement.AppendChild(printernode);
            }
        }

        //set the list of printer models that cannot print to a given printer
        printerNodes = xmlDoc.GetElementsByTagName("INCOMPATIBLE_MODELS");
        // Mirror of the compatible pass, using INCOMPATIBLE_MODEL_NAMES for the list child.
        en = this.m_IncompatibleModels.GetEnumerator();
        while (en.MoveNext())
        {
            XmlNode printernode = this.getPrinterNode(printerNodes, en.Key.ToString());
            if (printernode != null)
            {
                printernode.ChildNodes.Item(1).InnerText = "" + en.Value;
            }
            else
            {
                //did not find an existing printer node
                printernode = xmlDoc.CreateElement("INCOMPATIBLE_MODELS");
                XmlElement printerNameNode = xmlDoc.CreateElement("MODEL_NAME");
                printerNameNode.InnerText = en.Key.ToString();
                XmlElement modelListNode = xmlDoc.CreateElement("INCOMPATIBLE_MODEL_NAMES");
                modelListNode.InnerText = "" + en.Value;
                printernode.AppendChild(printerNameNode);
                printernode.AppendChild(modelListNode);
                xmlDoc.DocumentElement.AppendChild(printernode);
            }
        }

        try
        {
            // Only the save step is guarded, so a write failure becomes the resource message
            // rather than an exception.
            xmlDoc.Save(sXMLFile);
        }
        catch
        {
            return Resources.resource.Error_UnableToWriteAdminSettings;
        }

        return null;
    }

    /// <summary>
    /// Sets the text of the first element named nodeName at any depth, creating it as the root's
    /// last child when none exists. Setting InnerText replaces any child elements, so this suits
    /// only leaf elements.
    /// </summary>
    private void SetNode(XmlDocument doc, string nodeName, string nodeVal)
    {
        XmlNodeList nodes = doc.GetElementsByTagName(nodeName);
        XmlNode node = null;
        if (nodes.Count == 0)
        {
            node = doc.CreateElement(nodeName);
            doc.DocumentElement.AppendChild(node);
        }
        else
        {
            node = nodes.Item(0);
        }
        node.InnerText = nodeVal;
    }

    /// <summary>
    /// Returns the text of the first element with that tag anywhere in the document; an empty
    /// element gives "". When none exists, Item(0) returns null and reading InnerText throws a
    /// NullReferenceException, which is how Read detects missing settings.
    /// </summary>
    private string GetNode(XmlDocument doc, string sNodeName)
    {
        XmlNodeList nodes = doc.GetElementsByTagName(sNodeName);
        return (nodes.Item(0).InnerText);
    }

    /// <summary>
    /// Settings are nested in grouping elements such as FOLDERS, PRINTING and FORMAT_SELECT, which
    /// Read handles because GetNode searches by tag at any depth. Elements such as
    /// SaveIfSerialized, MAX_PREVIEW_IMAGES and DOCUMENT_CACHE_LIMIT are not written, so Read uses
    /// its defaults for them. A save failure is recorded in m_isError and m_errorText instead of
    /// thrown.
    /// </summary>
    private void CreateConfigIfNotFound(string xmlPath)
    {
        // Create the XmlDocument.
        XmlDocument doc = new XmlDocument();

        // Create the xml declaration 
        XmlDeclaration xmldecl;
        xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);

        // Add the new node to the document.
        doc.AppendChild(xmldecl);

        // Create the root element
        XmlElement root = doc.CreateElement("CONFIG");
        doc.AppendChild(root);

        //Culture id
        XmlElement cultureIdNode = doc.CreateElement("CULTURE_ID");
        root.AppendChild(cultureIdNode);

        //Folders
        XmlElement foldersNode = doc.CreateElement("FOLDERS");
        XmlElement runtimeFolderNode = doc.CreateElement("RUNTIME_FOLDER");
        runtimeFolderNode.InnerText = "ClientComponents\\";
        XmlElement resourceFolderNode = doc.CreateElement("THUMBNAIL_FOLDER");
        resourceFolderNode.InnerText = "Thumbnails\\";
        XmlElement sessionFolderNode = doc.CreateElement("TEMP_FOLDER");
        sessionFolderNode.InnerText = "Temp\\";
        foldersNode.AppendChild(runtimeFolderNode);
        foldersNode.AppendChild(resourceFolderNode);
        foldersNode.AppendChild(sessionFolderNode);

        root.AppendChild(foldersNode);

        //Printing
        XmlElement printingNode = doc.CreateElement("PRINTING");
        XmlElement serverPrintMethodNode = doc.CreateElement("SERVER_PRINT_METHOD");
        serverPrintMethodNode.InnerText = "asynch";
        XmlElement serverNode = doc.CreateElement("SERVER");
        serverNode.InnerText = "True";
        XmlElement clientNode = doc.CreateElement("CLIENT");
        clientNode.InnerText = "True";
        XmlElement pdfNode = doc.CreateElement("PDF");
        pdfNode.InnerText = "True";
        printingNode.AppendChild(serverPrintMethodNode);
        printingNode.AppendChild(serverNode);
        printingNode.AppendChild(clientNode);
        printingNode.AppendChild(pdfNode);

        root.AppendChild(printingNode);

        //Acrobat printer driver name
        XmlElement acrobatPrinterDriverNode = doc.CreateElement("AcrobatPrinterDriver");
        acrobatPrinterDriverNode.InnerText = "Adobe PDF Converter";
        root.AppendChild(acrobatPrinterDriverNode);

        //Format Select form settings
        XmlElement formatSelectNode = doc.CreateElement("FORMAT_SELECT");
        XmlElement previewHeightNode = doc.CreateElement("PREVIEW_HEIGHT");
        XmlElement autoHeight = doc.CreateElement("AUTO");
        autoHeight.InnerText = "False";
        XmlElement height = doc.CreateElement("VALUE");
        height.InnerText = "210";
        XmlElement previewWidthNode = doc.CreateElement("PREVIEW_WIDTH");
        XmlElement autoWidth = doc.CreateElement("AUTO");
        autoWidth.InnerText = "False";
        XmlElement width = doc.CreateElement("VALUE");
        width.InnerText = "250";
        previewHeightNode.AppendChild(autoHeight);
        previewHeightNode.AppendChild(height);
        previewWidthNode.AppendChild(autoWidth);
        previewWidthNode.AppendChild(width);
        formatSelectNode.AppendChild(previewHeightNode);
        formatSelectNode.AppendChild(previewWidthNode);

        // This LAYOUT element precedes the LAYOUT container appended later to the root, so GetNode
        // and SetNode both pick it. Reordering would make them use the container, whose
        // concatenated child text Layout would reject.
        XmlElement layoutNode = doc.CreateElement("LAYOUT");
        layoutNode.InnerText = "FREE";
        formatSelectNode.AppendChild(layoutNode);
        XmlElement numColsNode = doc.CreateElement("NUM_COLS");
        numColsNode.InnerText = "4";
        formatSelectNode.AppendChild(numColsNode);
        XmlElement numPerPageNode = doc.CreateElement("NUM_PER_PAGE");
        numPerPageNode.InnerText = "10";
        formatSelectNode.AppendChild(numPerPageNode);

        root.AppendChild(formatSelectNode);

        //NUMBER OF BT PROCESSES
        XmlElement numBtProcessesNode = doc.CreateElement("NUM_BT_PROCESSES");
        // Read would raise a value of 0 or less to 1.
        numBtProcessesNode.InnerText = "3";
        root.AppendChild(numBtProcessesNode);

        //Spools
        XmlElement spoolsNode = doc.CreateElement("DATA_ENTRY");
        XmlElement previewFileNode = doc.CreateElement("PREVIEW_FILE");
        previewFileNode.InnerText = "pre";
        XmlElement printerFileNode = doc.CreateElement("PRINTER_FILE");
        printerFileNode.InnerText = "print";
        XmlElement pdfFileNode = doc.CreateElement("PDF_FILE");
        pdfFileNode.InnerText = "pdf";
        spoolsNode.AppendChild(previewFileNode);
        spoolsNode.AppendChild(printerFileNode);
        spoolsNode.AppendChild(pdfFileNode);

        root.AppendChild(spoolsNode);

        //Layout
        XmlElement layoutsNode = doc.CreateElement("LAYOUT");
        XmlElement useSubstringsNode = doc.CreateElement("USE_SUBSTRINGS");
        useSubstringsNode.InnerText = "False";
        XmlElement useTextDbNode = doc.CreateElement("USE_TEXT_DB");
        useTextDbNode.InnerText = "False";
        XmlElement useQueryStringsNode = doc.CreateElement("USE_QUERY_PROMPT");
        useQueryStringsNode.InnerText = "True";
        XmlElement usePreviewNode = doc.CreateElement("USE_PREVIEW_IMAGE");
        usePreviewNode.InnerText = "True";
        XmlElement useDbOptionsNode = doc.CreateElement("USE_DB_OPTIONS");
        useDbOptionsNode.InnerText = "False";
        XmlElement useGraphicPromptNode = doc.CreateElement("USE_GRAPHIC_PROMPT");
        useGraphicPromptNode.InnerText = "True";
        XmlElement useCopyControlNode = doc.CreateElement("USE_COPY_CONTROL");
        useCopyControlNode.InnerText = "True";
        XmlElement useShowNameNode = doc.CreateElement("SHOW_FORMAT_NAME");
        useShowNameNode.InnerText = "True";
        XmlElement useStartPosition = doc.CreateElement("USE_START_POSITION");
        useStartPosition.InnerText = "True";
        layoutsNode.AppendChild(useSubstringsNode);
        layoutsNode.AppendChild(useTextDbNode);
        layoutsNode.AppendChild(useQueryStringsNode);
        layoutsNode.AppendChild(usePreviewNode);
        layoutsNode.AppendChild(useDbOptionsNode);
        layoutsNode.AppendChild(useGraphicPromptNode);
        layoutsNode.AppendChild(useCopyControlNode);
        layoutsNode.AppendChild(useShowNameNode);
        layoutsNode.AppendChild(useStartPosition);

        root.AppendChild(layoutsNode);

        //Print Client type
        XmlElement printClientTypeNode = doc.CreateElement("PrintClient");
        printClientTypeNode.InnerText = "ActiveX";
        root.AppendChild(printClientTypeNode);

        // Direct Port printing
        XmlElement directPortNode = doc.CreateElement("DirectPortPrinting");
        XmlAttribute comEnabledAttr = doc.CreateAttribute("COMEnabled");
        comEnabledAttr.Value = "True";
        XmlAttribute lptEnabledAttr = doc.CreateAttribute("LPTEnabled");
        lptEnabledAttr.Value = "True";
        XmlAttribute tcpEnabledAttr = doc.CreateAttribute("TCPEnabled");
        tcpEnabledAttr.Value = "True";
        XmlAttribute defaultModelAttr = doc.CreateAttribute("DefaultModel");
        defaultModelAttr.Value = "Zebra LP2844";
        directPortNode.Attributes.Append(comEnabledAttr);
        directPortNode.Attributes.Append(lptEnabledAttr);
        directPortNode.Attributes.Append(tcpEnabledAttr);
        directPortNode.Attributes.Append(defaultModelAttr);
        root.AppendChild(directPortNode);

        // Repository Type
        XmlElement repositoryTypeNode = doc.CreateElement("REPOSITORY_TYPE");
        repositoryTypeNode.InnerText = "SYSTEM_FILE";
        root.AppendChild(repositoryTypeNode);

        // Repository Path
        XmlElement repositoryPathNode = doc.CreateElement("REPOSITORY_PATH");
        repositoryPathNode.InnerText = "Documents\\";
        root.AppendChild(repositoryPathNode);

        // Starting Position Panel
        XmlElement useStartingPositionNode = doc.CreateElement("USE_STARTING_POSITION");
        // This root-level element is the one Read consults for the starting position panel.
        useStartingPositionNode.InnerText = "True";
        root.AppendChild(useStartingPositionNode);

        // Save Options
        XmlElement saveOptionsNode = doc.CreateElement("SaveOptions");
        // IfModified makes both save flags true when read back.
        saveOptionsNode.InnerText = "IfModified";
        root.AppendChild(saveOptionsNode);

        XmlElement showPrintConfirmationNode = doc.CreateElement("ShowPrintConfirmation");
        showPrintConfirmationNode.InnerText = "True";
        root.AppendChild(showPrintConfirmationNode);

        try
        {
            // Finally save the document to disk
            doc.Save(xmlPath);

        }
        catch (Exception ex)
        {
            m_isError = true;
            m_errorText = string.Format("Could not create config.xml at {0}. {1}",
                xmlPath, ex);
        }
    }

    /// <summary>
    /// Normalises to backslashes with one trailing backslash, e.g. "Thumbs/img" becomes
    /// "Thumbs\img\"; null or empty becomes a lone backslash. Read also uses this value as the
    /// repository path fallback.
    /// </summary>
    public string ThumbnailFolder
    {
        set
        {
            this.m_thumbnailFolder = value;

            if (!string.IsNullOrEmpty(this.m_thumbnailFolder))
            {
                this.m_thumbnailFolder = this.m_thumbnailFolder.Replace('/', '\\');
                if (!this.m_thumbnailFolder.EndsWith("\\")) this.m_thumbnailFolder += "\\";
            }
            else
                this.m_thumbnailFolder = "\\";

            this.m_isError = false;
        }
        get
        {
            return this.m_thumbnailFolder;
        }
    }

    /// <summary>
    /// Same normalisation as ThumbnailFolder, e.g. "Temp" becomes "Temp\".
    /// </summary>
    public string TempFolder
    {
        set
        {
            this.m_tempFolder = value;

            if (!string.IsNullOrEmpty(this.m_tempFolder))
            {
                this.m_tempFolder = this.m_tempFolder.Replace('/', '\\');
                if (!this.m_tempFolder.EndsWith("\\")) this.m_tempFolder += "\\";
            }
            else
                this.m_tempFolder = "\\";

            this.m_isError = false;
        }
        get
        {
            return this.m_tempFolder;
        }
    }

    /// <summary>
    /// Stored as given with no validation; the default file uses "asynch".
    /// </summary>
    public string ServerPrintingMethod
    {
        set
        {
            this.m_serverPrintMethod = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_serverPrintMethod;
        }
    }

    /// <summary>
    /// Raises NeedsImageReload only when the value actually changes, so reassigning the same value
    /// leaves the flag as it was.
    /// </summary>
    public bool AutoHeight
    {
        set
        {
            if (this.m_autoHeight != value)
                m_bNeedsImageReload = true;

            this.m_autoHeight = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_autoHeight;
        }
    }

    /// <summary>
    /// 0 is accepted, while a negative value keeps the old height and sets IsError with a message
    /// instead of throwing. Only an accepted change raises NeedsImageReload.
    /// </summary>
    public int Height
    {
        set
        {
            if (value < 0)
            {
                this.m_isError = true;
                this.m_errorText = "Invalid preview height. Must be 0 or greater";
            }
            else
            {
                if (this.m_height != value)
                    m_bNeedsImageReload = true;

                this.m_height = value;
                this.m_isError = false;
            }
        }
        get
        {
            return this.m_height;
        }
    }

    /// <summary>
    /// Same change-only reload tracking as AutoHeight.
    /// </summary>
    public bool AutoWidth
    {
        set
        {
            if (this.m_autoWidth != value)
                m_bNeedsImageReload = true;

            this.m_autoWidth = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_autoWidth;
        }
    }

    /// <summary>
    /// Same rules as Height: 0 or more is accepted, negatives are rejected through IsError.
    /// </summary>
    public int Width
    {
        set
        {
            if (value < 0)
            {
                this.m_isError = true;
                this.m_errorText = "Invalid preview width. Must be 0 or greater";
            }
            else
            {
                if (this.m_width != value)
                    m_bNeedsImageReload = true;

                this.m_width = value;
                this.m_isError = false;
            }
        }
        get
        {
            return this.m_width;
        }
    }

    public string PreviewFile
    {
        set
        {
            this.m_previewFile = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_previewFile;
        }
    }

    public string PrinterFile
    {
        set
        {
            this.m_printerFile = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_printerFile;
        }
    }

    public string PdfFile
    {
        set
        {
            this.m_pdfFile = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_pdfFile;
        }
    }

    /// <summary>
    /// Compares case-insensitively against FREE and STATIC and stores the upper-case form, e.g.
    /// "Static" becomes "STATIC". Anything else keeps the old layout and sets IsError; a null value
    /// throws from ToUpper.
    /// </summary>
    public string Layout
    {
        set
        {
            if (value.ToUpper() == "FREE" || value.ToUpper() == "STATIC")
            {
                this.m_layout = value.ToUpper();
                this.m_isError = false;
            }
            else
            {
                this.m_isError = true;
                this.m_errorText = "Invalid layout format. Valid formats are Free and Static";
            }
        }
        get
        {
            return this.m_layout;
        }
    }

    /// <summary>
    /// Must be at least 1; 0 or a negative value keeps the old count and sets IsError.
    /// </summary>
    public int NumCols
    {
        set
        {
            if (value <= 0)
            {
                this.m_isError = true;
                this.m_errorText = "Invalid number of columns. Must be greater than 0.";
            }
            else
            {
                this.m_numCols = value;
                this.m_isError = false;
            }
        }
        get
        {
            return this.m_numCols;
        }
    }

    public bool IsServerPrintEnabled
    {
        set
        {
            this.m_isServerPrintEnabled = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_isServerPrintEnabled;
        }
    }

    public bool IsClientPrintEnabled
    {
        set
        {
            this.m_isClientPrintEnabled = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_isClientPrintEnabled;
        }
    }

    /// <summary>
    /// True when any of COM, LPT or TCP printing is on; it has no field of its own and is not saved
    /// separately.
    /// </summary>
    public bool IsDirectPortEnabled
    {
        get
        {
            return COMPrintingEnabled || LPTPrintingEnabled || TCPPrintingEnabled;
        }
    }

    public bool IsPDFEnabled
    {
        set
        {
            this.m_isPDFEnabled = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_isPDFEnabled;
        }
    }

    /// <summary>
    /// Reflects only the most recent setter call, since any accepted value clears it; callers check
    /// it right after each assignment, as Read does.
    /// </summary>
    public bool IsError
    {
        get
        {
            return this.m_isError;
        }
    }

    public string ErrorText
    {
        get
        {
            return this.m_errorText;
        }
    }

    /// <summary>
    /// Read-only; only Read assigns it, from AcrobatPrinterDriver or its built-in default.
    /// </summary>
    public string AcrobatPrinterDriverName
    {
        get
        {
            return this.m_acrobatPrinterDriverName;
        }
    }

    public bool UseGraphicPrompt
    {
        set
        {
            this.m_useGraphicPrompt = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_useGraphicPrompt;
        }
    }

    public bool UseSubstrings
    {
        set
        {
            this.m_useSubstrings = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_useSubstrings;
        }
    }

    public bool UseQueryStrings
    {
        set
        {
            this.m_useQueryStrings = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_useQueryStrings;
        }
    }

    public bool UsePreviewImage
    {
        set
        {
            this.m_usePreview = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_usePreview;
        }
    }

    public bool UseStartingPositionPanel
    {
        set
        {
            this.m_useStartingPositionPanel = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_useStartingPositionPanel;
        }
    }

    public bool ShowFormatName
    {
        set
        {
            this.m_showFormatName = value;
            this.m_isError = false;
        }
        get
        {
            return this.m_showFormatName;
        }
    }

    /// <summary>
    /// Unlike the other string setters, this one does not clear IsError.
    /// </summary>
    public string Culture
    {
        set
        {
            this.m_culture = value;
        }
        get
        {
            return this.m_culture;
        }
    }

    /// <summary>
    /// Remove then Add replaces any existing entry, so a repeated name keeps the last value. The
    /// Hashtable compares string keys case-sensitively, so names differing only in case are
    /// separate entries.
    /// </summary>
    public void SetServerPrinterEnabled(string printerName, bool enabled)
    {
        if (this.m_ServerPrinters.ContainsKey(printerName))
        {
            this.m_ServerPrinters.Remove(printerName);
        }
        this.m_ServerPrinters.Add(printerName, enabled);
    }

    /// <summary>
    /// An unknown printer is added to the map as enabled and reported true, so this lookup also
    /// makes the next Write save an entry for it. A null name throws from the Hashtable.
    /// </summary>
    public bool GetServerPrinterEnabled(string printerName)
    {
        if (!this.m_ServerPrinters.ContainsKey(printerName))
        {
            this.m_ServerPrinters.Add(printerName, true);
            return true;
        }
        else
            return (bool)this.m_ServerPrinters[printerName];
    }

    /// <summary>
    /// Same replace-by-remove-and-add behaviour as SetServerPrinterEnabled, for client models.
    /// </summary>
    public void SetClientModelEnabled(string modelName, bool enabled)
    {
        if (this.m_ClientModels.ContainsKey(modelName))
        {
            this.m_ClientModels.Remove(modelName);
        }
        this.m_ClientModels.Add(modelName, enabled);
    }

    /// <summary>
    /// Null gives false without touching the map; an unknown model is added as enabled, so it
    /// reports true and is saved by the next Write.
    /// </summary>
    public bool GetClientModelEnabled(string modelName)
    {
        if (modelName == null)
            return false;

        if (!this.m_ClientModels.ContainsKey(modelName))
        {
            this.m_ClientModels.Add(modelName, true);
        }
        return (bool)this.m_ClientModels[modelName];
    }

    /// <summary>
    /// Determines if there is a client (remote or DP) printer enabled
    /// </summary>
    public bool HasClientModelsEnabled
    {
        get
        {
            // False unless client printing or a direct port is on; then true as soon as any stored
            // model is true. With no stored models the result is false even when printing is on.
            if (this.IsClientPrintEnabled || this.IsDirectPortEnabled)
            {
                foreach (bool bEnabled in this.m_ClientModels.Values)
                {
                    if (bEnabled)
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Determines if there is a client (remote or DP) printer definition in the config file
    /// </summary>
    public bool HasClientPrinters
    {
        // Counts entries whether enabled or not, including ones added by GetClientModelEnabled
        // lookups.
        get { return m_ClientModels.Count > 0; }
    }

    /// <summary>
    /// Requires server printing to be on and at least one stored printer to be true; an empty map
    /// gives false.
    /// </summary>
    public bool HasServerModelsEnabled
    {
        get
        {
            if (this.IsServerPrintEnabled)
            {
                foreach (bool bEnabled in this.m_ServerPrinters.Values)
                {
                    if (bEnabled)
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the raw list text stored for the model, or "" for null. Unknown models are added
    /// with an empty list, which Write then saves.
    /// </summary>
    public string GetCompatiblePrinters(string modelName)
    {
        if (modelName == null)
            return "";

        if (!this.m_CompatibleModels.ContainsKey(modelName))
        {
            this.m_CompatibleModels.Add(modelName, "");
        }
        return this.m_CompatibleModels[modelName].ToString();
    }

    /// <summary>
    /// Replaces any existing list for the model, so the last call wins.
    /// </summary>
    public void SetCompatiblePrinters(string modelName, string printerList)
    {
        if (this.m_CompatibleModels.ContainsKey(modelName))
        {
            this.m_CompatibleModels.Remove(modelName);
        }
        this.m_CompatibleModels.Add(modelName, printerList);
    }

    /// <summary>
    /// Same lookup-and-add behaviour as GetCompatiblePrinters, over the incompatible map.
    /// </summary>
    public string GetIncompatiblePrinters(string modelName)
    {
        if (modelName == null)
            return "";

        if (!this.m_IncompatibleModels.ContainsKey(modelName))
        {
            this.m_IncompatibleModels.Add(modelName, "");
        }
        return this.m_IncompatibleModels[modelName].ToString();
    }

    public void SetIncompatiblePrinters(string modelName, string printerList)
    {
        if (this.m_IncompatibleModels.ContainsKey(modelName))
        {
            this.m_IncompatibleModels.Remove(modelName);
        }
        this.m_IncompatibleModels.Add(modelName, printerList);
    }

    /// <summary>
    /// These three port setters neither clear IsError nor raise NeedsImageReload; Write saves them
    /// as attributes of DirectPortPrinting.
    /// </summary>
    public bool COMPrintingEnabled
    {
        set { this.m_comPrintingEnabled = value; }
        get { return this.m_comPrintingEnabled; }
    }

    public bool LPTPrintingEnabled
    {
        set { this.m_lptPrintingEnabled = value; }
        get { return this.m_lptPrintingEnabled; }
    }


    public bool TCPPrintingEnabled
    {
        set { this.m_tcpPrintingEnabled = value; }
        get { return this.m_tcpPrintingEnabled; }
    }

    public bool IsLoaded
    {
        get { return m_isLoaded; }
    }

    /// <summary>
    /// Must be at least 1, like NumCols; a rejected value keeps the old count and sets IsError.
    /// </summary>
    public int NumPerPage
    {
        set
        {
            if (value <= 0)
            {
                this.m_isError = true;
                this.m_errorText = "Invalid number of formats per page. Must be greater than 0.";
            }
            else
            {
                this.m_numPerPage = value;
                this.m_isError = false;
            }
        }
        get
        {
            return this.m_numPerPage;
        }
    }

    /// <summary>
    /// Indicates whether the config parameters have changed and the stored images will need to be regenerated
    /// </summary>
    public bool NeedsImageReload
    {
        // The public setter lets callers clear the flag once images are regenerated; the size and
        // repository setters raise it again on change.
        get { return m_bNeedsImageReload; }
        set { m_bNeedsImageReload = value; }
    }

    /// <summary>
    /// Unlike Read, this setter stores any value, including 0 or negative.
    /// </summary>
    public int NumBtProcesses
    {
        get { return m_numBtProcesses; }
        set { m_numBtProcesses = value; }
    }

    public PrintClientType PrintClient
    {
        get { return m_printClient; }
        set { m_printClient = value; }
    }

    /// <summary>
    /// Setting this directly changes what SaveOptions reports, e.g. false while SaveIfChanged is
    /// false makes it None.
    /// </summary>
    public bool SaveIfSerialized
    {
        get { return m_saveIfSerialized; }
        set { m_saveIfSerialized = value; }
    }

    public bool SaveIfChanged
    {
        get { return m_saveIfFormatDataChanged; }
        set { m_saveIfFormatDataChanged = value; }
    }

    public SaveOptionsType SaveOptions
    {
        // Derived from the two flags: both false gives None; m_saveIfFormatDataChanged true gives
        // IfModified whatever m_saveIfSerialized holds; otherwise IfSerialized.
        get
        {
            if (!m_saveIfSerialized && !m_saveIfFormatDataChanged)
                return SaveOptionsType.None;

            if (m_saveIfFormatDataChanged)
                return SaveOptionsType.IfModified;

            return SaveOptionsType.IfSerialized;
        }

        // IfModified sets both flags true, so reading back returns what was set; a value outside
        // the three members leaves both flags unchanged.
        set
        {
            switch (value)
            {
                case SaveOptionsType.None:
                    m_saveIfSerialized = false;
                    m_saveIfFormatDataChanged = false;
                    break;
                case SaveOptionsType.IfSerialized:
                    m_saveIfSerialized = true;
                    m_saveIfFormatDataChanged = false;
                    break;
                case SaveOptionsType.IfModified:
                    m_saveIfSerialized = true;
                    m_saveIfFormatDataChanged = true;
                    break;
            }
        }
    }

    public bool ShowPrintConfirmation
    {
        get { return m_showPrintConfirmation; }
        set { m_showPrintConfirmation = value; }
    }

    /// <summary>
    /// Clamps anything below 1 up to 1, e.g. 0 or -5 is stored as 1.
    /// </summary>
    public int MaxNumberOfPrintPreviewImages
    {
        get { return m_maxNumberPrintPreviewImages; }
        set
        {
            m_maxNumberPrintPreviewImages = value;
            if (m_maxNumberPrintPreviewImages < 1) m_maxNumberPrintPreviewImages = 1;
        }
    }

    public int MaxPreviewResolution
    {
        get { return m_maxPreviewResolution; }
        set { m_maxPreviewResolution = value; }
    }

    /// <summary>
    /// Raises NeedsImageReload only on an actual change; Read bypasses this by assigning the field
    /// directly.
    /// </summary>
    public RepositoryType Repository
    {
        set
        {
            if (this.m_repositoryType != value)
                m_bNeedsImageReload = true;

            this.m_repositoryType = value;
        }
        get
        {
            return this.m_repositoryType;
        }
    }

    /// <summary>
    /// Compares the strings by value, so assigning an equal path does not raise NeedsImageReload.
    /// </summary>
    public string RepositoryPath
    {
        set
        {
            if (this.m_repositoryPath != value)
                m_bNeedsImageReload = true;

            this.m_repositoryPath = value;
        }
        get
        {
            return this.m_repositoryPath;
        }
    }

    /// <summary>
    /// Negative values are stored as 0; e.g. -3 stores 0 and DocumentCachingEnabled becomes false.
    /// </summary>
    public int DocumentCacheLimit
    {
        get
        {
            return m_documentCacheLimit;
        }
        set
        {
            if (value < 0)
                m_documentCacheLimit = 0;
            else
                m_documentCacheLimit = value;
        }
    }

    /// <summary>
    /// True only for a limit of 1 or more.
    /// </summary>
    public bool DocumentCachingEnabled
    {
        get { return 0 < m_documentCacheLimit; }
    }
}
