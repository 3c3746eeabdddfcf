// Stand-in for the label engine's SDK: a label format (.btw). The stand-in's format file is its
// own plain XML, laid out as below; opening reads it and saving writes it. A document library
// path (lib://...) is read from and saved to the library's working copy (Seagull.Librarian).
//
//   <?xml version="1.0" encoding="utf-8"?>
//   <LabelFormat>
//     <PrintSetup Printer="..." IdenticalCopiesOfLabel="1" NumberOfSerializedLabels="1" StartingPosition="0"
//                 SupportsIdenticalCopies="true" SupportsSerializedLabels="true" />
//     <PageSetup PaperWidth="4" PaperHeight="6" MarginTop="0" MarginBottom="0" MarginLeft="0" MarginRight="0"
//                LabelColumns="1" LabelRows="1" LabelShape="RECTANGLE" LabelCorners="RECTANGLE"
//                StartingCorner="ELT_UPPERLEFT" StartingPositionDirection="HORIZONTAL" />
//     <SubStrings><SubString Name="Serial" Value="0001" SerialIncrement="1" /></SubStrings>
//     <Prompts><Prompt Name="Product" Value="" SubString="ProductName" /><Layout>(prompt layout XML)</Layout></Prompts>
//     <QueryPrompts><QueryPrompt Name="Lot" Value="" DefaultReply="" /><Validation>(validation XML)</Validation></QueryPrompts>
//   </LabelFormat>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Seagull.BarTender.Print.Database;

namespace Seagull.BarTender.Print
{
    [Serializable]
    public class LabelFormat
    {
        private string m_fileName;
        private bool m_loaded;
        private PrintSetup m_printSetup = new PrintSetup();
        private PageSetup m_pageSetup = new PageSetup();
        private SubStrings m_subStrings = new SubStrings();
        private Prompts m_prompts;
        private DatabaseConnections m_databaseConnections = new DatabaseConnections();
        private ViewRecordNavigator m_viewRecordNavigator = new ViewRecordNavigator();

        public LabelFormat(string fileName)
        {
            m_fileName = fileName;
            m_prompts = new Prompts(this);
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        /// <summary>The file the format is read from and saved to: for a document library path
        /// ("lib://..."), the library's working copy of it.</summary>
        internal string LocalFileName
        {
            get { return LocalPath(m_fileName); }
        }

        internal static bool IsLibraryPath(string fileName)
        {
            return fileName != null && fileName.StartsWith("lib://", StringComparison.OrdinalIgnoreCase);
        }

        internal static string LocalPath(string fileName)
        {
            return IsLibraryPath(fileName) ? Seagull.Librarian.LibrarianSupport.Instance.GetFileSystemPath(fileName) : fileName;
        }

        /// <summary>True once a value of the format changed since it was read or saved.</summary>
        public bool IsModified { get; set; }

        public PrintSetup PrintSetup
        {
            get { EnsureLoaded(); return m_printSetup; }
        }

        public PageSetup PageSetup
        {
            get { EnsureLoaded(); return m_pageSetup; }
        }

        public SubStrings SubStrings
        {
            get { EnsureLoaded(); return m_subStrings; }
        }

        public Prompts Prompts
        {
            get { EnsureLoaded(); return m_prompts; }
        }

        public DatabaseConnections DatabaseConnections
        {
            get { EnsureLoaded(); return m_databaseConnections; }
        }

        public ViewRecordNavigator ViewRecordNavigator
        {
            get { return m_viewRecordNavigator; }
        }

        private void EnsureLoaded()
        {
            if (!m_loaded && File.Exists(LocalFileName))
                Load();
        }

        /// <summary>Reads the format file; throws when it is missing or is not a format.</summary>
        internal void Load()
        {
            XmlDocument document = new XmlDocument();
            document.Load(LocalFileName);
            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != "LabelFormat")
                throw new InvalidDataException(String.Format("'{0}' is not a label format.", m_fileName));

            m_printSetup = new PrintSetup();
            m_pageSetup = new PageSetup();
            m_subStrings = new SubStrings();
            m_prompts = new Prompts(this);
            m_databaseConnections = new DatabaseConnections();

            XmlElement printSetup = root["PrintSetup"];
            if (printSetup != null)
            {
                m_printSetup.PrinterName = Text(printSetup, "Printer", null);
                m_printSetup.SavedPrinterName = m_printSetup.PrinterName;
                m_printSetup.IdenticalCopiesOfLabel = Int(printSetup, "IdenticalCopiesOfLabel", 1);
                m_printSetup.NumberOfSerializedLabels = Int(printSetup, "NumberOfSerializedLabels", 1);
                m_printSetup.StartingPosition = Int(printSetup, "StartingPosition", 0);
                m_printSetup.SupportsIdenticalCopies = Text(printSetup, "SupportsIdenticalCopies", "true") == "true";
                m_printSetup.SupportsSerializedLabels = Text(printSetup, "SupportsSerializedLabels", "true") == "true";
            }

            XmlElement pageSetup = root["PageSetup"];
            if (pageSetup != null)
            {
                m_pageSetup.PaperWidth = Float(pageSetup, "PaperWidth", m_pageSetup.PaperWidth);
                m_pageSetup.PaperHeight = Float(pageSetup, "PaperHeight", m_pageSetup.PaperHeight);
                m_pageSetup.MarginTop = Float(pageSetup, "MarginTop", 0);
                m_pageSetup.MarginBottom = Float(pageSetup, "MarginBottom", 0);
                m_pageSetup.MarginLeft = Float(pageSetup, "MarginLeft", 0);
                m_pageSetup.MarginRight = Float(pageSetup, "MarginRight", 0);
                m_pageSetup.LabelColumns = Int(pageSetup, "LabelColumns", 1);
                m_pageSetup.LabelRows = Int(pageSetup, "LabelRows", 1);
                m_pageSetup.LabelShape = Enum<Shape>(pageSetup, "LabelShape", Shape.RECTANGLE);
                m_pageSetup.LabelCorners = Enum<Shape>(pageSetup, "LabelCorners", Shape.RECTANGLE);
                m_pageSetup.StartingCorner = Enum<StartingCorners>(pageSetup, "StartingCorner", StartingCorners.ELT_UPPERLEFT);
                m_pageSetup.StartingPositionDirection = Enum<StartingPositionDirections>(pageSetup, "StartingPositionDirection", StartingPositionDirections.HORIZONTAL);
            }

            XmlElement subStrings = root["SubStrings"];
            if (subStrings != null)
            {
                foreach (XmlElement element in subStrings.GetElementsByTagName("SubString"))
                    m_subStrings.Add(new SubString(Text(element, "Name", ""), Text(element, "Value", ""), Int(element, "SerialIncrement", 0)));
            }

            XmlElement prompts = root["Prompts"];
            if (prompts != null)
            {
                foreach (XmlElement element in prompts.SelectNodes("Prompt"))
                    m_prompts.Add(new Prompt(Text(element, "Name", ""), Text(element, "Value", ""), Text(element, "SubString", null)));
                XmlElement layout = prompts["Layout"];
                m_prompts.LayoutXML = layout != null ? layout.InnerXml : String.Empty;
            }

            XmlElement queryPrompts = root["QueryPrompts"];
            if (queryPrompts != null)
            {
                foreach (XmlElement element in queryPrompts.SelectNodes("QueryPrompt"))
                    m_databaseConnections.QueryPrompts.Add(new QueryPrompt(Text(element, "Name", ""), Text(element, "Value", ""), Text(element, "DefaultReply", "")));
                XmlElement validation = queryPrompts["Validation"];
                m_databaseConnections.QueryPrompts.ValidationXML = validation != null ? validation.InnerXml : String.Empty;
            }

            m_loaded = true;
            IsModified = false;
        }

        /// <summary>Shows the format's print preview in the engine's window and returns when it is
        /// closed. The stand-in's preview is a blank page image of the format's size in the output
        /// folder, named for the format, the printer and the copies; its file name is returned.</summary>
        public string ShowPrintPreview()
        {
            EnsureLoaded();
            string printer = String.IsNullOrEmpty(m_printSetup.PrinterName) ? StandInSettings.DefaultPrinter : m_printSetup.PrinterName;
            string name = String.Format(CultureInfo.InvariantCulture, "preview-{0}-{1}-{2}x{3}.png", Path.GetFileNameWithoutExtension(m_fileName),
                printer, m_printSetup.IdenticalCopiesOfLabel, m_printSetup.NumberOfSerializedLabels);
            name = String.Join("_", name.Split(Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/' }).ToArray()));
            return PrintJobWriter.ExportImage(Path.Combine(StandInSettings.OutputFolder, name), ImageType.PNG,
                Math.Max(1, (int)Math.Round(m_pageSetup.PaperWidth * 96)), Math.Max(1, (int)Math.Round(m_pageSetup.PaperHeight * 96)),
                ColorDepth.Colors24Bit, OverwriteOptions.AppendNumber);
        }

        /// <summary>Writes the format to the given file, in the layout that Load reads.</summary>
        internal void Save(string fileName)
        {
            EnsureLoaded();
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("LabelFormat");
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            document.AppendChild(root);

            XmlElement printSetup = Add(root, "PrintSetup");
            if (m_printSetup.PrinterName != null)
                printSetup.SetAttribute("Printer", m_printSetup.PrinterName);
            printSetup.SetAttribute("IdenticalCopiesOfLabel", Str(m_printSetup.IdenticalCopiesOfLabel));
            printSetup.SetAttribute("NumberOfSerializedLabels", Str(m_printSetup.NumberOfSerializedLabels));
            printSetup.SetAttribute("StartingPosition", Str(m_printSetup.StartingPosition));
            printSetup.SetAttribute("SupportsIdenticalCopies", m_printSetup.SupportsIdenticalCopies ? "true" : "false");
            printSetup.SetAttribute("SupportsSerializedLabels", m_printSetup.SupportsSerializedLabels ? "true" : "false");

            XmlElement pageSetup = Add(root, "PageSetup");
            pageSetup.SetAttribute("PaperWidth", Str(m_pageSetup.PaperWidth));
            pageSetup.SetAttribute("PaperHeight", Str(m_pageSetup.PaperHeight));
            pageSetup.SetAttribute("MarginTop", Str(m_pageSetup.MarginTop));
            pageSetup.SetAttribute("MarginBottom", Str(m_pageSetup.MarginBottom));
            pageSetup.SetAttribute("MarginLeft", Str(m_pageSetup.MarginLeft));
            pageSetup.SetAttribute("MarginRight", Str(m_pageSetup.MarginRight));
            pageSetup.SetAttribute("LabelColumns", Str(m_pageSetup.LabelColumns));
            pageSetup.SetAttribute("LabelRows", Str(m_pageSetup.LabelRows));
            pageSetup.SetAttribute("LabelShape", m_pageSetup.LabelShape.ToString());
            pageSetup.SetAttribute("LabelCorners", m_pageSetup.LabelCorners.ToString());
            pageSetup.SetAttribute("StartingCorner", m_pageSetup.StartingCorner.ToString());
            pageSetup.SetAttribute("StartingPositionDirection", m_pageSetup.StartingPositionDirection.ToString());

            XmlElement subStrings = Add(root, "SubStrings");
            foreach (SubString subString in m_subStrings)
            {
                XmlElement element = Add(subStrings, "SubString");
                element.SetAttribute("Name", subString.Name);
                element.SetAttribute("Value", subString.Value ?? String.Empty);
                if (subString.SerialIncrement != 0)
                    element.SetAttribute("SerialIncrement", Str(subString.SerialIncrement));
            }

            XmlElement prompts = Add(root, "Prompts");
            foreach (Prompt prompt in m_prompts)
            {
                XmlElement element = Add(prompts, "Prompt");
                element.SetAttribute("Name", prompt.Name);
                element.SetAttribute("Value", prompt.Value ?? String.Empty);
                if (prompt.SubStringName != null)
                    element.SetAttribute("SubString", prompt.SubStringName);
            }
            if (!String.IsNullOrEmpty(m_prompts.LayoutXML))
                Add(prompts, "Layout").InnerXml = m_prompts.LayoutXML;

            XmlElement queryPrompts = Add(root, "QueryPrompts");
            foreach (QueryPrompt queryPrompt in m_databaseConnections.QueryPrompts)
            {
                XmlElement element = Add(queryPrompts, "QueryPrompt");
                element.SetAttribute("Name", queryPrompt.Name);
                element.SetAttribute("Value", queryPrompt.Value ?? String.Empty);
                element.SetAttribute("DefaultReply", queryPrompt.DefaultReply ?? String.Empty);
            }
            if (!String.IsNullOrEmpty(m_databaseConnections.QueryPrompts.ValidationXML))
                Add(queryPrompts, "Validation").InnerXml = m_databaseConnections.QueryPrompts.ValidationXML;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(LocalPath(fileName), settings))
                document.Save(writer);

            m_fileName = fileName;
            m_printSetup.SavedPrinterName = m_printSetup.PrinterName;
            m_loaded = true;
            IsModified = false;
        }

        #region XML helpers
        private static XmlElement Add(XmlElement parent, string name)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            return element;
        }

        private static string Text(XmlElement element, string name, string defaultValue)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;
        }

        private static int Int(XmlElement element, string name, int defaultValue)
        {
            int value;
            return Int32.TryParse(Text(element, name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static float Float(XmlElement element, string name, float defaultValue)
        {
            float value;
            return Single.TryParse(Text(element, name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static T Enum<T>(XmlElement element, string name, T defaultValue) where T : struct
        {
            T value;
            return System.Enum.TryParse(Text(element, name, null), true, out value) ? value : defaultValue;
        }

        private static string Str(IFormattable value)
        {
            return value.ToString(null, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
