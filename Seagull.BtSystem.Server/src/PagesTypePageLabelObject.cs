using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Seagull.BtSystem.Server
{
    [Serializable()]
    [DesignerCategory("code")]
    [DebuggerStepThrough()]
    [XmlType(AnonymousType=true)]
    [GeneratedCode("xsd", "2.0.50727.42")]
    public class PagesTypePageLabelObject {
        [XmlElement("Object.Properties")]
        public ObjectPropertiesType Properties { get; set; }
        [XmlElement("SubString")]
        public PagesTypePageLabelObjectSubString[] Items { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Type { get; set; }
        [XmlAttribute]
        public string Subtype { get; set; }
        [XmlAttribute]
        public string DatasourceValue { get; set; }
        [XmlAttribute]
        public string HexEncodedValue { get; set; }
        [XmlAttribute]
        public string HumanReadableValue { get; set; }
        [XmlAttribute]
        public string HashKey { get; set; }
        [XmlAttribute]
        public string MergedValue { get; set; }
        public PagesTypePageLabelObjectFile File { get; set; }
    }
}
