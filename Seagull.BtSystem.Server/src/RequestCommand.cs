using System;
using Seagull.BarTender.Print;
using Seagull.BarTender.Print.Database;
namespace Seagull.BtSystem.Server {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class RequestCommand {
        
        private XmlRequestCommandDataServices dataServicesField;
        
        private RequestCommandExportPreview[] previewsField;
        
        private RequestCommandExportPreviewLabel[] labelPreviewsField;
        
        private RequestCommandExportPreviewPage[] pagePreviewsField;
        
        private RequestCommandPrint[] printsField;
        
        private RequestCommandReprint[] reprintsField;
        
        private RequestCommandReturnChecksum[] checksumField;
        
        private int repeatCountField = 1;
        
        private bool repeatCountFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("BtSystem", typeof(XmlRequestCommandDataServices))]
        public XmlRequestCommandDataServices DataServices {
            get {
                return this.dataServicesField;
            }
            set {
                this.dataServicesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ExportPrintPreviewToImage", typeof(RequestCommandExportPreview))]
        public RequestCommandExportPreview[] ExportPrintPreviewToImage {
            get {
                return this.previewsField;
            }
            set {
                this.previewsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ExportLabelToImage", typeof(RequestCommandExportPreviewLabel))]
        public RequestCommandExportPreviewLabel[] ExportLabelToImage {
            get {
                return this.labelPreviewsField;
            }
            set {
                this.labelPreviewsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ExportPageToImage", typeof(RequestCommandExportPreviewPage))]
        public RequestCommandExportPreviewPage[] ExportPageToImage {
            get {
                return this.pagePreviewsField;
            }
            set {
                this.pagePreviewsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Print", typeof(RequestCommandPrint))]
        public RequestCommandPrint[] Prints {
            get {
                return this.printsField;
            }
            set {
                this.printsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Reprint", typeof(RequestCommandReprint))]
        public RequestCommandReprint[] Reprints {
            get {
                return this.reprintsField;
            }
            set {
                this.reprintsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ReturnChecksum", typeof(RequestCommandReturnChecksum))]
        public RequestCommandReturnChecksum[] Checksums {
            get {
                return this.checksumField;
            }
            set {
                this.checksumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int RepeatCount {
            get {
                return this.repeatCountField;
            }
            set {
                this.repeatCountField = (value < 1 ? 1 : value);
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RepeatCountSpecified {
            get {
                return (this.repeatCountFieldSpecified && (this.repeatCountField > 1));
            }
            set {
                this.repeatCountFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get;
            set;
        }
    }
}
