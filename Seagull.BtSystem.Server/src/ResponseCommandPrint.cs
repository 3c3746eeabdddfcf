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
    public class ResponseCommandPrint {
        [XmlElement("Message", typeof(ResponseMessageType))]
        public ResponseMessageType[] Messages { get; set; }
        [XmlElement("JobStatus", typeof(ResponseCommandPrintJobStatus))]
        public ResponseCommandPrintJobStatus JobStatusElement { get; set; }
        public ResponseCommandPrintPrintData PrintData { get; set; }
        public ResponseCommandPrintPrinterStatus PrinterStatus { get; set; }
        [XmlAttribute]
        public string JobName { get; set; }
        [XmlAttribute]
        public int ID { get; set; }
        [XmlAttribute]
        public string JobLastStatus { get; set; }
        [XmlAttribute]
        public bool JobCompleted { get; set; }
        [XmlIgnore]
        public bool JobCompletedSpecified { get; set; }
        [XmlAttribute]
        public Guid GUID { get; set; }
    }
}
