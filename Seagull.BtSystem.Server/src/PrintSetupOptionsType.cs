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
    public class PrintSetupOptionsType {
        public bool LogPrintJob { get; set; }
        [XmlIgnore]
        public bool LogPrintJobSpecified { get; set; }
        public bool AutoPrintAgain { get; set; }
        [XmlIgnore]
        public bool AutoPrintAgainSpecified { get; set; }
        public bool EnablePrinterCodeModifier { get; set; }
        [XmlIgnore]
        public bool EnablePrinterCodeModifierSpecified { get; set; }
        public bool PrintToFile { get; set; }
        public bool PrintOnBothSides { get; set; }
        [XmlIgnore]
        public bool PrintToFileSpecified { get; set; }
        public string PrintToFileFilename { get; set; }
        public bool ShowPrinterCode { get; set; }
        [XmlIgnore]
        public bool ShowPrinterCodeSpecified { get; set; }
        public bool EnablePrompting { get; set; }
        [XmlIgnore]
        public bool EnablePromptingSpecified { get; set; }
        public bool RefreshDatabases { get; set; }
        [XmlIgnore]
        public bool RefreshDatabasesSpecified { get; set; }
    }
}
