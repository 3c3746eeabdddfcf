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
    public class ResponseCommandPrintJobStatus {
        public DateTime TimeJobStart { get; set; }
        public DateTime TimeJobQueued { get; set; }
        public DateTime TimeJobComplete { get; set; }
        public string Text { get; set; }
        [XmlAttribute]
        public bool Completed { get; set; }
        [XmlIgnore]
        public bool CompletedSpecified { get; set; }
    }
}
