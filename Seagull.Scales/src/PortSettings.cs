/*
 * Serializable base port settings holding a port name and a modified flag. Clone makes a
 * memberwise copy and resets the flag on the copy, so the clone starts unmodified.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Seagull.Scales
{
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class PortSettings : ICloneable
    {
        private string _portName;
        private bool _isModified;

        [XmlElement("PortName")]
        public string PortName
        {
            get { return _portName; }
            set { _portName = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the flag out of serialized settings, so it only tracks changes made in
        /// memory.
        /// </summary>
        [XmlIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { _isModified = value; }
        }

        // User should override this method to return a deep copy of the object.
        public virtual object Clone()
        {
            // MemberwiseClone copies field references, so any reference-type fields are shared
            // with the original.
            PortSettings clone = (PortSettings)MemberwiseClone();
            clone.IsModified = false;
            return clone;
        }
    }
}
