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
    public class ObjectPropertiesType {
        [XmlElement("Property")]
        public ObjectPropertyType[] Items { get; set; }
    }
}
