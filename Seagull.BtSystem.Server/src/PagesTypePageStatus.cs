namespace Seagull.BtSystem.Server {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum PagesTypePageStatus {
        
        /// <remarks/>
        Spooled,
        
        /// <remarks/>
        Printed,
        
        /// <remarks/>
        Failed,
        
        /// <remarks/>
        Unknown,
    }
}
