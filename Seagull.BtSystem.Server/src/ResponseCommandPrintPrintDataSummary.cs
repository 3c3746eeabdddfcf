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
    public class ResponseCommandPrintPrintDataSummary {
        public ResponseCommandPrintPrintDataSummary() {
            this.CommandLine = string.Empty;
            this.FormatName = string.Empty;
            this.Printer = string.Empty;
            this.PrinterModel = string.Empty;
            this.PrinterPort = string.Empty;
            this.PrinterHost = string.Empty;
            this.PrinterComment = string.Empty;
            this.FormatChecksum = new FormatChecksumType();
        }

        public string CommandLine { get; set; }
        public string FormatName { get; set; }
        public int FormatRevision { get; set; }
        public Guid FormatGUID { get; set; }
        public string FormatLastModified { get; set; }
        public bool SendFormat { get; set; }
        [XmlIgnore]
        public bool SendFormatSpecified { get; set; }
        public int NumberSerializedLabels { get; set; }
        public int NumberIdenticalCopies { get; set; }
        public string Printer { get; set; }
        public string PrinterModel { get; set; }
        public string PrinterHost { get; set; }
        public string PrinterPort { get; set; }
        public string PrinterComment { get; set; }
        public DateTime Date { get; set; }
        public int LabelWidth { get; set; }
        public int LabelHeight { get; set; }
        public short PageRows { get; set; }
        public short PageColumns { get; set; }
        public int TotalLabels { get; set; }
        public int TotalPages { get; set; }
        public FormatChecksumType FormatChecksum { get; set; }
        public PerformanceType Performance { get; set; }
        public PrintSetupOptionsType PrintSetupOptions { get; set; }
        public ObjectPrintMethodType ObjectPrintMethod { get; set; }
        public MediaHandlingType MediaHandling { get; set; }
        public LicenseServerCheckType LicenseServerCheck { get; set; }
    }
}
