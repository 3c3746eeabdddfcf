using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Seagull.BtSystem.Server
{
    [Serializable()]
    [DesignerCategory("code")]
    [DebuggerStepThrough()]
    [GeneratedCode("xsd", "2.0.50727.42")]
    public class FormatChecksumType {
        public FormatChecksumType() {
            this.All = "0";
            this.PageSetup = "0";
            this.RegionalSettings = "0";
            this.ObjectPrintMethod = "0";
            this.PCMActions = "0";
            this.PCMScript = "0";
        }

        [XmlElement("Object")]
        public FormatChecksumTypeObject[] Items { get; set; }
        [XmlAttribute]
        public int BarTenderVersion { get; set; }
        [XmlAttribute]
        public string All { get; set; }
        [XmlAttribute]
        public string PageSetup { get; set; }
        [XmlAttribute]
        public string RegionalSettings { get; set; }
        [XmlAttribute]
        public string ObjectPrintMethod { get; set; }
        [XmlAttribute]
        public string PCMActions { get; set; }
        [XmlAttribute]
        public string PCMScript { get; set; }
    }
}
