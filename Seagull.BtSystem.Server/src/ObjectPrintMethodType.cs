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
    public class ObjectPrintMethodType {
        public string TrueTypeText { get; set; }
        public string Unsupported1DBarCodes { get; set; }
        public string Unsupported2DBarCodes { get; set; }
        public string Lines { get; set; }
        public string Boxes { get; set; }
        public string Ellipses { get; set; }
    }
}
