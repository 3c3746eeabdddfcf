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
    public class PagesTypePageLabelObjectSubStringValue {
        [XmlAttribute]
        public string Type { get; set; }
        [XmlText()]
        public string Text { get; set; }
    }
}
