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
    [XmlType(AnonymousType=true)]
    [GeneratedCode("xsd", "2.0.50727.42")]
    public class PagesTypePageTemplate {
        [XmlElement("Object")]
        public PagesTypePageLabelObject[] Items { get; set; }
        [XmlAttribute]
        public bool Back { get; set; }
        [XmlIgnore]
        public bool BackSpecified { get; set; }
    }
}
