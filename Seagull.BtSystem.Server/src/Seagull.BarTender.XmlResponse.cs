#pragma warning disable 1591

namespace Seagull.BtSystem.Server
{
    using System.Xml;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("Response", Namespace="", IsNullable=false)]
    public class XmlResponse {
        
        private ResponseCommand[] commandsField;
        
        private ResponseMessageType[] messagesField;
        
        private string userField;
        
        private string serverField;
        
        private string versionField;
        
        private string nameField;
        
        private int appInstancePidField;
        
        private System.Guid appInstanceGuidField;
        
        private string appNameField;
        
        private string appVersionField;
        
        private int appVersionIdField;
        
        private int appVersionMajorField;
        
        private int appVersionMinorField;
        
        private int appVersionBuildField;
        
        [System.Xml.Serialization.XmlElementAttribute("Command", typeof(ResponseCommand))]
        public ResponseCommand[] Commands {
            get {
                return this.commandsField;
            }
            set {
                this.commandsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Message", typeof(ResponseMessageType))]
        public ResponseMessageType[] Messages {
            get {
                return this.messagesField;
            }
            set {
                this.messagesField = value;
            }
        }
        
        /// <remarks/>
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        public string Server {
            get {
                return this.serverField;
            }
            set {
                this.serverField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AppInstancePid {
            get {
                return this.appInstancePidField;
            }
            set {
                this.appInstancePidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.Guid AppInstanceGuid {
            get {
                return this.appInstanceGuidField;
            }
            set {
                this.appInstanceGuidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AppName {
            get {
                return this.appNameField;
            }
            set {
                this.appNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AppVersion {
            get {
                return this.appVersionField;
            }
            set {
                this.appVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AppVersionId {
            get {
                return this.appVersionIdField;
            }
            set {
                this.appVersionIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AppVersionMajor {
            get {
                return this.appVersionMajorField;
            }
            set {
                this.appVersionMajorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AppVersionMinor {
            get {
                return this.appVersionMinorField;
            }
            set {
                this.appVersionMinorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AppVersionBuild {
            get {
                return this.appVersionBuildField;
            }
            set {
                this.appVersionBuildField = value;
            }
        }

        public static XmlResponse Deserialize(string xml)
        {
            System.Xml.Serialization.XmlSerializer serializer = new 
                System.Xml.Serialization.XmlSerializer(typeof(XmlResponse));
            XmlResponse response = null;
            using (System.IO.TextReader reader =
                new System.IO.StringReader(xml))
            {
                response = (XmlResponse)serializer.Deserialize(reader);
            }

            return response;
        }

        // Deserialize
        public static XmlResponse Deserialize(byte[] xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof(XmlResponse));
            XmlParserContext context = new XmlParserContext(null, null, null, 
                 XmlSpace.None, System.Text.Encoding.UTF8);

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(xml, 0, xml.Length))
            using (XmlTextReader rdr =
                new XmlTextReader(ms, XmlNodeType.Document, context))
            {
                rdr.XmlResolver = null;
                return (XmlResponse)ser.Deserialize(rdr);
            }
        }

        public const string SeverityIdInformation = "Information";
        public const string SeverityIdError = "Error";
        public const string SeverityIdWarning = "Warning";
        public const string SeverityIdVerbose = "Verbose";
    } // class XmlResponse

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ResponseCommand {
        
        private XmlRequestCommandDataServices dataServicesField;
        
        private ResponseCommandExportPreview[] exportPrintPreviewToImageField;
        
        private ResponseCommandExportPreview[] exportPageToImageField;
        
        private ResponseCommandExportPreview[] exportLabelToImageField;
        
        private ResponseCommandPrint[] reprintsField;
        
        private ResponseCommandPrint[] printsField;

        private ResponseCommandReturnChecksum[] checksumsField;
        
        private string nameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BtSystem", typeof(XmlRequestCommandDataServices))]
        public XmlRequestCommandDataServices DataServices {
            get {
                return this.dataServicesField;
            }
            set {
                this.dataServicesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExportPrintPreviewToImage", typeof(ResponseCommandExportPreview))]
        public ResponseCommandExportPreview[] ExportPrintPreviewToImage {
            get {
                return this.exportPrintPreviewToImageField;
            }
            set {
                this.exportPrintPreviewToImageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExportPageToImage", typeof(ResponseCommandExportPreview))]
        public ResponseCommandExportPreview[] ExportPageToImage {
            get {
                return this.exportPageToImageField;
            }
            set {
                this.exportPageToImageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExportLabelToImage", typeof(ResponseCommandExportPreview))]
        public ResponseCommandExportPreview[] ExportLabelToImage {
            get {
                return this.exportLabelToImageField;
            }
            set {
                this.exportLabelToImageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Reprint", typeof(ResponseCommandPrint))]
        public ResponseCommandPrint[] Reprints {
            get {
                return this.reprintsField;
            }
            set {
                this.reprintsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Print", typeof(ResponseCommandPrint))]
        public ResponseCommandPrint[] Prints {
            get {
                return this.printsField;
            }
            set {
                this.printsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ReturnChecksum", typeof(ResponseCommandReturnChecksum))]
        public ResponseCommandReturnChecksum[] Checksums
        {
            get
            {
                return this.checksumsField;
            }
            set
            {
                this.checksumsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    } // class ResponseCommand

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ResponseCommandExportPreview {
        
        private ImageDataType[] itemsField;
        
        private ResponseMessageType[] messagesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ImageData")]
        public ImageDataType[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Message", typeof(ResponseMessageType))]
        public ResponseMessageType[] Messages {
            get {
                return this.messagesField;
            }
            set {
                this.messagesField = value;
            }
        }
    } // class ResponseCommandExportPreview

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ImageDataType {
        
        private int pageField;
        
        private int labelField;
        
        private string imageFormatTypeField;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Page {
            get {
                return this.pageField;
            }
            set {
                this.pageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageFormatType {
            get {
                return this.imageFormatTypeField;
            }
            set {
                this.imageFormatTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PagesType {
        
        private PagesTypePage[] itemsField;
        
        private int totalLabelsField;
        
        private int totalPagesField;

        private bool mediaHandlingField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Page")]
        public PagesTypePage[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TotalLabels {
            get {
                return this.totalLabelsField;
            }
            set {
                this.totalLabelsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TotalPages {
            get {
                return this.totalPagesField;
            }
            set {
                this.totalPagesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool MediaHandling {
            get {
                return this.mediaHandlingField;
            }
            set {
                this.mediaHandlingField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PagesTypePage {
        
        private PagesTypePageLabel[] itemsField;
        
        private PagesTypePageTemplate[] templateItemsField;
        
        private int printedPageNumberField;
        
        private int labelFormatPageNumberField;
        
        private PagesTypePageStatus statusField;
        
        private PagesTypePageMediaHandlingAction mediaHandlingActionField;
        
        private bool mediaHandlingActionFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Label")]
        public PagesTypePageLabel[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PageTemplate")]
        public PagesTypePageTemplate[] TemplateItems
        {
            get
            {
                return this.templateItemsField;
            }
            set
            {
                this.templateItemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PrintedPageNumber {
            get {
                return this.printedPageNumberField;
            }
            set {
                this.printedPageNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LabelFormatPageNumber {
            get {
                return this.labelFormatPageNumberField;
            }
            set {
                this.labelFormatPageNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PagesTypePageStatus Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PagesTypePageMediaHandlingAction MediaHandlingAction {
            get {
                return this.mediaHandlingActionField;
            }
            set {
                this.mediaHandlingActionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MediaHandlingActionSpecified {
            get {
                return this.mediaHandlingActionFieldSpecified;
            }
            set {
                this.mediaHandlingActionFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PagesTypePageLabel {
        
        private PagesTypePageLabelObject[] itemsField;
        
        private int positionField;
        
        private int jobPositionField;
        
        private string templateNameField;
        
        private bool backField;
        
        private bool identicalCopyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Object")]
        public PagesTypePageLabelObject[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Position {
            get {
                return this.positionField;
            }
            set {
                this.positionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int JobPosition {
            get {
                return this.jobPositionField;
            }
            set {
                this.jobPositionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TemplateName {
            get {
                return this.templateNameField;
            }
            set {
                this.templateNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Back {
            get {
                return this.backField;
            }
            set {
                this.backField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IdenticalCopy {
            get {
                return this.identicalCopyField;
            }
            set {
                this.identicalCopyField = value;
            }
        }
    }
}

#pragma warning restore 1591
