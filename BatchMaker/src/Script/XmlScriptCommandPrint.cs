using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BatchMaker
{
    /// <summary>
    /// A print command of a batch script: one label format with its print overrides.
    /// </summary>
    public class XmlScriptCommandPrint
    {
        public FormatType Format { get; set; }

        public PrintSetupFullType PrintSetup { get; set; }

        public MediaHandlingType MediaHandling { get; set; }

        /// <summary>
        /// Each entry is a NamedSubString element directly inside the print, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement("NamedSubString")]
        public List<NamedSubStringType> NamedSubStrings { get; set; }

        /// <summary>
        /// Each entry is a QueryPrompt element directly inside the print, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement("QueryPrompt")]
        public List<QueryPromptType> QueryPrompts { get; set; }
    }

    /// <summary>The label format file of a print command (the element's text).</summary>
    public class FormatType
    {
        [XmlAttribute()]
        public bool CloseAtEndOfJob { get; set; }

        /// <summary>
        /// XmlSerializer writes CloseAtEndOfJob only while this is true, and sets it when the
        /// attribute is read; unset, the attribute is left out.
        /// </summary>
        [XmlIgnore()]
        public bool CloseAtEndOfJobSpecified { get; set; }

        [XmlAttribute()]
        public bool SaveAtEndOfJob { get; set; }

        [XmlIgnore()]
        public bool SaveAtEndOfJobSpecified { get; set; }

        /// <summary>
        /// The file name is the element's text, with the two flags as attributes.
        /// </summary>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>The print setup overrides; a null or unspecified value keeps the format's own.</summary>
    public class PrintSetupFullType
    {
        /// <summary>
        /// XmlSerializer maps positiveInteger to a string, such as "3"; a null value leaves the
        /// element out.
        /// </summary>
        [XmlElement(DataType = "positiveInteger")]
        public string NumberSerializedLabels { get; set; }

        [XmlElement(DataType = "positiveInteger")]
        public string IdenticalCopiesOfLabel { get; set; }

        public string Printer { get; set; }

        public bool EnablePrompting { get; set; }

        [XmlIgnore()]
        public bool EnablePromptingSpecified { get; set; }

        public bool UseDatabase { get; set; }

        [XmlIgnore()]
        public bool UseDatabaseSpecified { get; set; }

        public string PaperTray { get; set; }

        public string RecordRange { get; set; }
    }

    /// <summary>A named substring's value override, with the format's value it replaces.</summary>
    public class NamedSubStringType
    {
        /// <summary>
        /// XmlSerializer needs the parameterless constructor to read scripts.
        /// </summary>
        public NamedSubStringType()
        {
        }

        public NamedSubStringType(string name, string value, string defaultValue)
        {
            Name = name;
            Value = value;
            DefaultValue = defaultValue;
        }

        public string Value { get; set; }

        [XmlAttribute()]
        public string Name { get; set; }

        [XmlAttribute()]
        public string DefaultValue { get; set; }
    }

    /// <summary>A query prompt's reply override, with the format's default reply.</summary>
    public class QueryPromptType
    {
        public QueryPromptType()
        {
        }

        public QueryPromptType(string name, string value, string defaultReply)
        {
            Name = name;
            Value = value;
            DefaultReply = defaultReply;
        }

        public string DefaultReply { get; set; }

        public string Value { get; set; }

        [XmlAttribute()]
        public string Name { get; set; }
    }

    /// <summary>What the printer does with the media between labels, and when.</summary>
    public class MediaHandlingType
    {
        public MediaHandlingAction Action { get; set; }

        [XmlIgnore()]
        public bool ActionSpecified { get; set; }

        public MediaHandlingOccurrence Occurrence { get; set; }

        [XmlIgnore()]
        public bool OccurrenceSpecified { get; set; }

        public MediaHandlingDataItemType DataItemType { get; set; }

        [XmlIgnore()]
        public bool DataItemTypeSpecified { get; set; }

        public string DataItemName { get; set; }

        public int NumberLabels { get; set; }

        /// <summary>
        /// Unset, NumberLabels is left out of the script even when it holds a value.
        /// </summary>
        [XmlIgnore()]
        public bool NumberLabelsSpecified { get; set; }

        public bool IgnoreCase { get; set; }

        [XmlIgnore()]
        public bool IgnoreCaseSpecified { get; set; }
    }

    public enum MediaHandlingAction
    {
        /// <summary>
        /// XmlEnum sets the name written in the script: btMHPageBreak is written as PageBreak.
        /// </summary>
        [XmlEnum("DriverSettings")] btMHDriverSettings,
        [XmlEnum("PageBreak")] btMHPageBreak,
        [XmlEnum("Pause")] btMHPause,
        [XmlEnum("WaitForLabelTakenSensor")] btMHWaitForLabelTakenSensor,
        [XmlEnum("Cut")] btMHCut,
        [XmlEnum("CutAndPause")] btMHCutAndPause
    }

    public enum MediaHandlingOccurrence
    {
        [XmlEnum("AtEndOfPrintJob")] btMHAtEndOfPrintJob,
        [XmlEnum("AfterEveryPage")] btMHAfterEveryPage,
        [XmlEnum("AfterEveryRecord")] btMHAfterEveryRecord,
        [XmlEnum("AfterIdenticalCopies")] btMHAfterIdenticalCopies,
        [XmlEnum("AfterDataChange")] btMHAfterDataChange,
        [XmlEnum("AfterNumberOfLabels")] btMHAfterNumberOfLabels
    }

    public enum MediaHandlingDataItemType
    {
        [XmlEnum("DatabaseField")] btMHDatabaseField,
        [XmlEnum("NamedSubString")] btMHNamedSubString,
        [XmlEnum("NamedObject")] btMHNamedObject
    }
}
