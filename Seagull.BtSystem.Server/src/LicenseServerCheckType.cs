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
    public class LicenseServerCheckType {
        public string Address { get; set; }
        public int Port { get; set; }
        public bool CheckResult { get; set; }
        public bool CheckResultSpecified { get; set; }
        public int Timeout { get; set; }
        public int Retries { get; set; }
        public bool AsyncCheck { get; set; }
        public bool AsyncCheckSpecified { get; set; }
        public int CheckReason { get; set; }
    }
}
