using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BatchMaker
{
    /// <summary>
    /// A batch script: the engine's XML script (root element XMLScript) holding one or more commands.
    /// </summary>
    [XmlRoot(ElementName = "XMLScript", Namespace = "", IsNullable = false)]
    public class XmlScript
    {
        private static readonly XmlSerializer m_serializer = new XmlSerializer(typeof(XmlScript));

        private XmlScriptCommand[] m_commands;
        private string m_version = "2.0";
        private bool m_hasUnsupportedElements;

        [XmlElement("Command")]
        public XmlScriptCommand[] Commands
        {
            get { return m_commands; }
            set { m_commands = value; }
        }

        [XmlAttribute()]
        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// Whether the file held elements or attributes that this model does not know; they are
        /// dropped when the script is saved again.
        /// </summary>
        [XmlIgnore()]
        public bool HasUnsupportedElements
        {
            get { return m_hasUnsupportedElements; }
        }

        public static string Serialize(XmlScript script)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Serialize(script, stream);
                return new UTF8Encoding(false).GetString(stream.ToArray());
            }
        }

        public static void Serialize(XmlScript script, Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(String.Empty, String.Empty);
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                m_serializer.Serialize(writer, script, namespaces);
            }
        }

        public static XmlScript Deserialize(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return Read(XmlReader.Create(reader), false);
            }
        }

        /// <summary>
        /// Reads a script; with detectUnsupportedElements, elements and attributes the model does not
        /// know are noted in HasUnsupportedElements.
        /// </summary>
        public static XmlScript Deserialize(Stream stream, bool detectUnsupportedElements)
        {
            return Read(XmlReader.Create(stream), detectUnsupportedElements);
        }

        private static XmlScript Read(XmlReader reader, bool detectUnsupportedElements)
        {
            bool unsupported = false;
            XmlDeserializationEvents events = new XmlDeserializationEvents();
            events.OnUnknownElement = delegate { unsupported = true; };
            events.OnUnknownAttribute = delegate(object sender, XmlAttributeEventArgs e)
            {
                // namespace declarations and schema hints are not content
                if (e.Attr.Prefix != "xmlns" && e.Attr.Name != "xmlns" && e.Attr.NamespaceURI != XmlSchemaInstance)
                    unsupported = true;
            };
            using (reader)
            {
                XmlScript script = (XmlScript)m_serializer.Deserialize(reader, events);
                script.m_hasUnsupportedElements = detectUnsupportedElements && unsupported;
                return script;
            }
        }

        private const string XmlSchemaInstance = "http://www.w3.org/2001/XMLSchema-instance";
    }

    /// <summary>
    /// One command of a batch script: the print commands, run RepeatCount times.
    /// </summary>
    public class XmlScriptCommand
    {
        private int m_repeatCount = 1;

        /// <summary>Settings of the engine's formats; kept only as read.</summary>
        [XmlAnyElement("FormatSetup")]
        public XmlElement FormatSetup { get; set; }

        [XmlAnyElement("ExportLabelToImage")]
        public XmlElement[] ExportLabelToImage { get; set; }

        [XmlAnyElement("BtSystem")]
        public XmlElement DataServices { get; set; }

        [XmlAnyElement("ExportPageToImage")]
        public XmlElement[] ExportPageToImage { get; set; }

        [XmlAnyElement("ExportPrintPreviewToImage")]
        public XmlElement[] ExportPrintPreviewToImage { get; set; }

        [XmlElement("Print")]
        public XmlScriptCommandPrint[] Prints { get; set; }

        [XmlAnyElement("Reprint")]
        public XmlElement[] Reprints { get; set; }

        [XmlAttribute()]
        public string Name { get; set; }

        [XmlAttribute()]
        public int RepeatCount
        {
            get { return m_repeatCount; }
            set { m_repeatCount = (value < 1 ? 1 : value); }
        }

        [XmlIgnore()]
        public bool RepeatCountSpecified
        {
            get { return m_repeatCount > 1; }
            set { }
        }
    }
}
