using System;
using System.Xml.Serialization;

namespace LanleTia.Support
{
    /// <summary>
    /// A user or group allowed to see a restricted library, by security identifier.
    /// </summary>
    [Serializable]
    public class UserAccountInfo
    {
        public UserAccountInfo()
        {
        }

        public UserAccountInfo(string name, string sid)
        {
            Name = name;
            SID = sid;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string SID { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? SID : Name;
        }
    }
}
