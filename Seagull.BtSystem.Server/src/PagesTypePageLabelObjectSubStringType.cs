namespace Seagull.BtSystem.Server {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum PagesTypePageLabelObjectSubStringType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Screen Data")]
        ScreenData,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Database Field")]
        DatabaseField,
        
        /// <remarks/>
        Date,
        
        /// <remarks/>
        Time,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Label Object String")]
        LabelObjectString,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Printer Code Template Field")]
        PrinterCodeTemplateField,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Visual Basic Script")]
        VisualBasicScript,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Prompt At Print")]
        PromptAtPrint,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Disk Wizard")]
        DiskWizard,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Print Job Field")]
        PrintJobField,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Global Data Field")]
        GlobalData,
    }
}
