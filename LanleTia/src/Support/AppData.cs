using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using LanleTia.UI.Windows;

namespace LanleTia.Support
{
    /// <summary>
    /// The program's settings (the user config) and its command line. Settings are kept as
    /// named values in an XML file per user; Save raises SettingsSaving first, and a cancel there
    /// keeps the file as it was.
    /// </summary>
    public class AppData
    {
        #region Nested types

        public enum ClickMethod
        {
            SingleClick,
            DoubleClick
        }

        public enum SiteView
        {
            Thumbnail,
            Tile
        }

        public enum ArrangeItems
        {
            ByName,
            ByType
        }

        public enum ImageDockLocation
        {
            None = 0,
            OnLeft,
            OnTop
        }

        /// <summary>
        /// The names are those of the message filter choices in the general options.
        /// </summary>
        public enum SeverityLevel
        {
            Errors,
            Warnings,
            Information
        }

        #endregion

        /// <summary>
        /// These names shape the settings file; renaming them stops files already written from
        /// loading.
        /// </summary>
        private const string RootElement = "LanleTiaSettings";
        private const string SettingElement = "Setting";
        private const string NameAttribute = "Name";

        private string _settingsFilePath;
        private string[] _commandLineArgs;
        /// <summary>
        /// Names are case-insensitive, so a "showfolders" entry in the file sets ShowFolders.
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private PrintSites _publicLibraries = new PrintSites();
        private List<Guid> _librarySortOrder = new List<Guid>();
        /// <summary>
        /// The list fields are never null, because the setters replace null with empty values; Save
        /// and Load rely on that.
        /// </summary>
        private string[] _mru = new string[0];

        public event CancelEventHandler SettingsSaving;

        /// <summary>
        /// Reads the settings file when it exists; otherwise every setting has its default.
        /// </summary>
        public AppData(string settingsFilePath, string[] commandLineArgs)
        {
            _settingsFilePath = settingsFilePath;
            // Null arguments become an empty array, so GetCommandLineToggle can always loop.
            _commandLineArgs = commandLineArgs ?? new string[0];
            // A missing file leaves every default in place. A malformed file makes Load throw out
            // of this constructor.
            if (!string.IsNullOrEmpty(_settingsFilePath) && File.Exists(_settingsFilePath))
            {
                Load();
            }
        }

        /// <summary>
        /// The settings file of the current user.
        /// </summary>
        public static string DefaultSettingsFilePath
        {
            get
            {
                // The file lives in the per-user ApplicationData folder, under a "LanleTia"
                // subfolder.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LanleTia");
                return Path.Combine(folder, "LanleTia.settings.xml");
            }
        }

        #region Command line

        /// <summary>
        /// A switch on the command line: "/Name" is true, "/Name=value" is the value (true, false,
        /// yes, no, on, off, 1, 0). Null when the switch is absent or its value is none of these.
        /// </summary>
        public bool? GetCommandLineToggle(string name)
        {
            string switchName = "/" + name;
            // The first argument naming the switch decides. "/Name=no /Name" gives false, and
            // later repeats are never read.
            foreach (string argument in _commandLineArgs)
            {
                if (argument == null)
                {
                    continue;
                }

                // The match is whole-word, so "/NameX" matches neither this nor the "=" form.
                if (argument.Equals(switchName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (argument.StartsWith(switchName + "=", StringComparison.OrdinalIgnoreCase))
                {
                    // Quotes are removed, then spaces, so /Name=" On " reads as "on" and gives
                    // true.
                    string value = argument.Substring(switchName.Length + 1).Trim('"').Trim();
                    switch (value.ToLowerInvariant())
                    {
                        case "true":
                        case "yes":
                        case "on":
                        case "1":
                            return true;
                        case "false":
                        case "no":
                        case "off":
                        case "0":
                            return false;
                        default:
                            // An unknown value gives null at once; later arguments are not looked
                            // at.
                            return null;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Settings

        public string AdminPassword { get { return GetString("AdminPassword", string.Empty); } set { SetString("AdminPassword", value); } }
        public string LastSearchTerm { get { return GetString("LastSearchTerm", string.Empty); } set { SetString("LastSearchTerm", value); } }
        public string LastSitePathShown { get { return GetString("LastSitePathShown", string.Empty); } set { SetString("LastSitePathShown", value); } }
        public string SiteDefaultPrinter { get { return GetString("SiteDefaultPrinter", string.Empty); } set { SetString("SiteDefaultPrinter", value); } }

        /// <summary>
        /// The title over the browser: the stored one while OverrideDefaultTitle is on, else the
        /// default title.
        /// </summary>
        public string SiteTitle
        {
            // With OverrideDefaultTitle on but no title stored, the default title is still shown.
            get { return OverrideDefaultTitle ? GetString("SiteTitle", Properties.Resources.Control_DefaultTitle) : Properties.Resources.Control_DefaultTitle; }
            set { SetString("SiteTitle", value); }
        }

        /// <summary>
        /// A stored value other than "true" or "false" (any case) reads as the default.
        /// </summary>
        public bool AllowChangingViewOptions { get { return GetBool("AllowChangingViewOptions", true); } set { SetBool("AllowChangingViewOptions", value); } }
        public bool AllowPrinterSelection { get { return GetBool("AllowPrinterSelection", true); } set { SetBool("AllowPrinterSelection", value); } }
        public bool CloseUnusedDocuments { get { return GetBool("CloseUnusedDocuments", true); } set { SetBool("CloseUnusedDocuments", value); } }
        public bool DisablePrintQuantity { get { return GetBool("DisablePrintQuantity", false); } set { SetBool("DisablePrintQuantity", value); } }
        public bool EnableDocumentPrintPreview { get { return GetBool("EnableDocumentPrintPreview", true); } set { SetBool("EnableDocumentPrintPreview", value); } }
        public bool EnableDocumentSearch { get { return GetBool("EnableDocumentSearch", true); } set { SetBool("EnableDocumentSearch", value); } }
        public bool LimitOpenDocuments { get { return GetBool("LimitOpenDocuments", true); } set { SetBool("LimitOpenDocuments", value); } }
        public bool OpenDocumentsOnStartup { get { return GetBool("OpenDocumentsOnStartup", true); } set { SetBool("OpenDocumentsOnStartup", value); } }
        public bool OverrideDefaultTitle { get { return GetBool("OverrideDefaultTitle", false); } set { SetBool("OverrideDefaultTitle", value); } }
        public bool RequireAdminPasswordToExitFullscreen { get { return GetBool("RequireAdminPasswordToExitFullscreen", false); } set { SetBool("RequireAdminPasswordToExitFullscreen", value); } }
        public bool ShowFileComments { get { return GetBool("ShowFileComments", true); } set { SetBool("ShowFileComments", value); } }
        public bool ShowFileExtension { get { return GetBool("ShowFileExtension", false); } set { SetBool("ShowFileExtension", value); } }
        public bool ShowFileInformation { get { return GetBool("ShowFileInformation", true); } set { SetBool("ShowFileInformation", value); } }
        public bool ShowFolders { get { return GetBool("ShowFolders", true); } set { SetBool("ShowFolders", value); } }
        public bool ShowFullScreenAtStartup { get { return GetBool("ShowFullScreenAtStartup", false); } set { SetBool("ShowFullScreenAtStartup", value); } }
        public bool ShowInformationOnHover { get { return GetBool("ShowInformationOnHover", true); } set { SetBool("ShowInformationOnHover", value); } }
        public bool ShowNavigationTree { get { return GetBool("ShowNavigationTree", true); } set { SetBool("ShowNavigationTree", value); } }
        public bool ShowToolbarInFullScreen { get { return GetBool("ShowToolbarInFullScreen", true); } set { SetBool("ShowToolbarInFullScreen", value); } }
        public bool SiteShowPrintWizard { get { return GetBool("SiteShowPrintWizard", true); } set { SetBool("SiteShowPrintWizard", value); } }

        /// <summary>
        /// Ints are parsed in invariant culture; text that cannot be parsed, or that overflows int,
        /// reads as the default.
        /// </summary>
        public int ClickWaitMilliseconds { get { return GetInt("ClickWaitMilliseconds", 500); } set { SetInt("ClickWaitMilliseconds", value); } }
        public int OpenDocumentIdleTime { get { return GetInt("OpenDocumentIdleTime", 30); } set { SetInt("OpenDocumentIdleTime", value); } }
        public int OpenDocumentLimit { get { return GetInt("OpenDocumentLimit", 10); } set { SetInt("OpenDocumentLimit", value); } }
        public int ThumbnailCreateSize { get { return GetInt("ThumbnailCreateSize", 400); } set { SetInt("ThumbnailCreateSize", value); } }
        public int ThumbnailDecodeSize { get { return GetInt("ThumbnailDecodeSize", 200); } set { SetInt("ThumbnailDecodeSize", value); } }
        public int TileViewColumns { get { return GetInt("TileViewColumns", 3); } set { SetInt("TileViewColumns", value); } }

        /// <summary>
        /// Doubles are written with "R", so they read back as the same value.
        /// </summary>
        public double ZoomLevel { get { return GetDouble("ZoomLevel", 250); } set { SetDouble("ZoomLevel", value); } }
        public double LastMessageWindowWidth { get { return GetDouble("LastMessageWindowWidth", 500); } set { SetDouble("LastMessageWindowWidth", value); } }

        /// <summary>
        /// Enums are stored by name and read case-insensitively; a name no longer in the enum reads
        /// as the default.
        /// </summary>
        public ClickMethod ClickPrintMethod { get { return GetEnum("ClickPrintMethod", ClickMethod.SingleClick); } set { SetString("ClickPrintMethod", value.ToString()); } }
        public SiteView CurrentSiteView { get { return GetEnum("CurrentSiteView", SiteView.Thumbnail); } set { SetString("CurrentSiteView", value.ToString()); } }
        public ImageDockLocation ImageLocation { get { return GetEnum("ImageLocation", ImageDockLocation.OnLeft); } set { SetString("ImageLocation", value.ToString()); } }
        public ArrangeItems LastArrangeItems { get { return GetEnum("LastArrangeItems", ArrangeItems.ByName); } set { SetString("LastArrangeItems", value.ToString()); } }
        public SeverityLevel MessageSeverityLevel { get { return GetEnum("MessageSeverityLevel", SeverityLevel.Warnings); } set { SetString("MessageSeverityLevel", value.ToString()); } }
        public WindowState LastMainWindowState { get { return GetEnum("LastMainWindowState", WindowState.Normal); } set { SetString("LastMainWindowState", value.ToString()); } }
        public LanleTiaSetupWindow.OptionsTab LastSetupTab { get { return GetEnum("LastSetupTab", LanleTiaSetupWindow.OptionsTab.General); } set { SetString("LastSetupTab", value.ToString()); } }

        public Guid LastDocumentLibraryDisplayedId
        {
            get
            {
                Guid id;
                // A value that is absent or not a Guid reads as Guid.Empty.
                return Guid.TryParse(GetString("LastDocumentLibraryDisplayedId", string.Empty), out id) ? id : Guid.Empty;
            }
            set { SetString("LastDocumentLibraryDisplayedId", value.ToString()); }
        }

        /// <summary>
        /// Rect.Empty until a position was saved.
        /// </summary>
        public Rect LastMainWindowPositionAndSize
        {
            get
            {
                string value = GetString("LastMainWindowPositionAndSize", string.Empty);
                if (string.IsNullOrEmpty(value))
                {
                    return Rect.Empty;
                }
                try
                {
                    return Rect.Parse(value);
                }
                catch (FormatException)
                {
                    return Rect.Empty;
                }
                catch (InvalidOperationException)
                {
                    return Rect.Empty;
                }
            }
            // The value is written in invariant form, such as "10,20,800,600". Rect.Empty is
            // written as "Empty", which Rect.Parse reads back as Rect.Empty.
            set { SetString("LastMainWindowPositionAndSize", value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// The libraries' order on the home page, by Id.
        /// </summary>
        public List<Guid> LibrarySortOrder
        {
            get { return _librarySortOrder; }
            // The list is handed out by reference, so callers that change it change what Save
            // writes.
            set { _librarySortOrder = value ?? new List<Guid>(); }
        }

        /// <summary>
        /// The documents left open in the engine at the last exit.
        /// </summary>
        public string[] MRU
        {
            get { return _mru; }
            set { _mru = value ?? new string[0]; }
        }

        public PrintSites PublicLibraries
        {
            get { return _publicLibraries; }
            set { _publicLibraries = value ?? new PrintSites(); }
        }

        #endregion

        #region Save and load

        /// <summary>
        /// Raises SettingsSaving, then writes every setting unless a handler cancelled.
        /// </summary>
        public void Save()
        {
            CancelEventArgs e = new CancelEventArgs();
            CancelEventHandler handler = SettingsSaving;
            if (handler != null)
            {
                // Handlers run before the XML is built, so values they set are saved too, and a
                // cancel leaves the file untouched.
                handler(this, e);
            }
            // Without a path nothing is written, though the handlers have already run.
            if (e.Cancel || string.IsNullOrEmpty(_settingsFilePath))
            {
                return;
            }

            string folder = Path.GetDirectoryName(_settingsFilePath);
            if (!string.IsNullOrEmpty(folder))
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(folder);
            }

            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(RootElement);
            document.AppendChild(root);

            // Every stored value is written, including names no property reads, so such values
            // survive a save.
            foreach (KeyValuePair<string, string> value in _values)
            {
                XmlElement setting = document.CreateElement(SettingElement);
                setting.SetAttribute(NameAttribute, value.Key);
                setting.InnerText = value.Value;
                root.AppendChild(setting);
            }

            XmlElement sortOrder = document.CreateElement("LibrarySortOrder");
            foreach (Guid id in _librarySortOrder)
            {
                XmlElement item = document.CreateElement("Id");
                item.InnerText = id.ToString();
                sortOrder.AppendChild(item);
            }
            root.AppendChild(sortOrder);

            XmlElement mru = document.CreateElement("MRU");
            foreach (string path in _mru)
            {
                XmlElement item = document.CreateElement("Document");
                item.InnerText = path;
                mru.AppendChild(item);
            }
            root.AppendChild(mru);

            // The libraries are serialized into their own document and then imported. Load picks
            // them up only if the element is named "DocumentLibraries".
            XmlDocument libraries = new XmlDocument();
            using (XmlWriter writer = libraries.CreateNavigator().AppendChild())
            {
                new XmlSerializer(typeof(PrintSites)).Serialize(writer, _publicLibraries);
            }
            root.AppendChild(document.ImportNode(libraries.DocumentElement, true));

            document.Save(_settingsFilePath);
        }

        private void Load()
        {
            XmlDocument document = new XmlDocument();
            // A malformed file throws XmlException here.
            document.Load(_settingsFilePath);
            XmlElement root = document.DocumentElement;
            if (root == null)
            {
                return;
            }

            // Elements with other names are skipped.
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }

                switch (element.Name)
                {
                    case SettingElement:
                        // When a name appears twice, the later entry wins.
                        _values[element.GetAttribute(NameAttribute)] = element.InnerText;
                        break;
                    case "LibrarySortOrder":
                        foreach (XmlNode item in element.ChildNodes)
                        {
                            Guid id;
                            // Ids that are not Guids are skipped; the rest keep the file's order.
                            if (Guid.TryParse(item.InnerText, out id))
                            {
                                _librarySortOrder.Add(id);
                            }
                        }
                        break;
                    case "MRU":
                        List<string> paths = new List<string>();
                        foreach (XmlNode item in element.ChildNodes)
                        {
                            paths.Add(item.InnerText);
                        }
                        // This replaces the list, so a second MRU element overrides the first.
                        _mru = paths.ToArray();
                        break;
                    case "DocumentLibraries":
                        using (XmlReader reader = new XmlNodeReader(element))
                        {
                            // Going through the setter turns a null result into an empty
                            // PrintSites.
                            PublicLibraries = (PrintSites)new XmlSerializer(typeof(PrintSites)).Deserialize(reader);
                        }
                        break;
                }
            }
        }

        #endregion

        #region Value helpers

        private string GetString(string name, string defaultValue)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : defaultValue;
        }

        private void SetString(string name, string value)
        {
            // Null is stored as an empty string. GetString then returns "" rather than its
            // default, while bool, int, double and enum reads fall back to theirs.
            _values[name] = value ?? string.Empty;
        }

        private bool GetBool(string name, bool defaultValue)
        {
            bool value;
            // The null default makes an absent name fail TryParse, which yields defaultValue.
            return bool.TryParse(GetString(name, null), out value) ? value : defaultValue;
        }

        private void SetBool(string name, bool value)
        {
            SetString(name, value.ToString(CultureInfo.InvariantCulture));
        }

        private int GetInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private void SetInt(string name, int value)
        {
            SetString(name, value.ToString(CultureInfo.InvariantCulture));
        }

        private double GetDouble(string name, double defaultValue)
        {
            double value;
            return double.TryParse(GetString(name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private void SetDouble(string name, double value)
        {
            SetString(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        private T GetEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            // Enum.TryParse also accepts a number string, even one that no member names.
            return Enum.TryParse(GetString(name, null), true, out value) ? value : defaultValue;
        }

        #endregion
    }
}
