namespace Seagull.BtSystem.Server
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    [Serializable()]
    public class RequestCommandPrint {

        /// <remarks/>
        public FormatType Format { get; set; }

        /// <remarks/>
        public MediaHandlingType MediaHandling { get; set; }

        /// <remarks/>
        public LicenseServerType LicenseServer { get; set; }

        /// <remarks/>
        public RecordSetType RecordSet { get; set; }

        /// <remarks/>
        public QueryPromptType QueryPrompt { get; set; }

        /// <remarks/>
        public NamedSubStringType NamedSubString { get; set; }

        /// <remarks/>
        public PrintSetupFullType PrintSetup { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool WaitForJobToComplete { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool WaitForJobToCompleteSpecified { get; set; }
        /// <remarks/>
        
        [XmlAttributeAttribute(DataType="positiveInteger")]
        public string Timeout { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string JobName { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool ReturnPrintData { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool ReturnPrintDataSpecified { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool ReturnChecksum { get; set; }

        public RequestCommandPrint()
        {
            this.ReturnChecksum = false;
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class FormatType {

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool CloseAtEndOfJob { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool CloseAtEndOfJobSpecified { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool SaveAtEndOfJob { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool SaveAtEndOfJobSpecified { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class PrintSetupBasicType {

        /// <remarks/>
        public string Printer { get; set; }

        /// <remarks/>
        public string PaperTray { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class FormatForReprintType {

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool CloseAtEndOfJob { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool CloseAtEndOfJobSpecified { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool SaveAtEndOfJob { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool SaveAtEndOfJobSpecified { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool DeleteAtEndOfJob { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool DeleteAtEndOfJobSpecified { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class PerformanceType {

        /// <remarks/>
        public bool AllowFormatCaching { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AllowFormatCachingSpecified { get; set; }

        /// <remarks/>
        public bool AllowGraphicsCaching { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AllowGraphicsCachingSpecified { get; set; }

        /// <remarks/>
        public bool AllowSerialization { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AllowSerializationSpecified { get; set; }

        /// <remarks/>
        public bool AllowStaticGraphics { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AllowStaticGraphicsSpecified { get; set; }

        /// <remarks/>
        public bool AllowStaticObjects { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AllowStaticObjectsSpecified { get; set; }

        /// <remarks/>
        public bool AllowVariableDataOptimization { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AllowVariableDataOptimizationSpecified { get; set; }

        /// <remarks/>
        public bool WarnWhenUsingTrueTypeFonts { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool WarnWhenUsingTrueTypeFontsSpecified { get; set; }
    }


    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class PrintSetupFullType {
        /// <remarks/>
        [XmlElement(DataType = "positiveInteger")]
        public string NumberSerializedLabels { get; set; }

        /// <remarks/>
        [XmlElement(DataType = "positiveInteger")]
        public string IdenticalCopiesOfLabel { get; set; }

        /// <remarks/>
        public string Printer { get; set; }

        /// <remarks/>
        public bool AutoPrintAgain { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AutoPrintAgainSpecified { get; set; }

        /// <remarks/>
        public bool EnablePrompting { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool EnablePromptingSpecified { get; set; }

        /// <remarks/>
        public bool UseDatabase { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool UseDatabaseSpecified { get; set; }

        /// <remarks/>
        public string PaperTray { get; set; }

        /// <remarks/>
        public string RecordRange { get; set; }

        /// <remarks/>
        public PerformanceType Performance { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class NamedSubStringType {

        /// <remarks/>
        public string Value { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class QueryPromptType {

        /// <remarks/>
        public string DefaultReply { get; set; }

        /// <remarks/>
        public string UserPrompt { get; set; }

        /// <remarks/>
        public string Value { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class RecordSetType {
        /// <remarks/>
        public string UserId { get; set; }

        /// <remarks/>
        public string Password { get; set; }

        /// <remarks/>
        public string SQLStatement { get; set; }

        /// <remarks/>
        public string FileName { get; set; }

        /// <remarks/>
        public string Delimitation { get; set; }

        /// <remarks/>
        public string FieldDelimiter { get; set; }

        /// <remarks/>
        [XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NumberOfFields { get; set; }

        /// <remarks/>
        public bool UseFieldNamesFromFirstRecord { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool UseFieldNamesFromFirstRecordSpecified { get; set; }

        /// <remarks/>
        public string TextData { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Type { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool AddIfNone { get; set; }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool AddIfNoneSpecified { get; set; }
    }
}
