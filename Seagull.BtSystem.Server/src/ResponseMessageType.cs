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
    public class ResponseMessageType {
        public ResponseMessageType() {
            this.Text = string.Empty;
            this.Severity = "Information";
            this.Category = "Miscellaneous";
            this.MessageResponse = "Ignore";
        }

        [XmlAttribute]
        public string Severity { get; set; }
        [XmlAttribute]
        public string Category { get; set; }
        [XmlAttribute("Response")]
        public string MessageResponse { get; set; }
        public string Text { get; set; }
        [XmlAttribute]
        public int Id { get; set; }
        [XmlAttribute]
        public Guid Guid { get; set; }
    }
}
