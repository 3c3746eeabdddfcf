namespace Seagull.BtSystem.Server {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum PagesTypePageMediaHandlingAction {
        
        /// <remarks/>
        Pause,
        
        /// <remarks/>
        WaitForLabelTakenSensor,
        
        /// <remarks/>
        Cut,
        
        /// <remarks/>
        CutAndPause,
    }
}
