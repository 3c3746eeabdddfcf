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
    public class PagesTypePageLabelObjectSubString {
        [XmlElement("Value", typeof(PagesTypePageLabelObjectSubStringValue))]
        public PagesTypePageLabelObjectSubStringValue Value { get; set; }
        [XmlAttribute]
        public int Position { get; set; }
        [XmlAttribute]
        public string Sharename { get; set; }
        [XmlAttribute]
        public PagesTypePageLabelObjectSubStringType Type { get; set; }
    }
}
