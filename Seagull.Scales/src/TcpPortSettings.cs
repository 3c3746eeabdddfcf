/*
 * Port settings for TCP. The port name is fixed to the TCP/IP constant, the host defaults to this
 * machine's DNS host name in upper case, and the port defaults to 7979. Each setter sets
 * IsModified only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Net;

namespace Seagull.Scales
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public sealed class TcpPortSettings : PortSettings
    {
        public const string TcpPortName = "TCP/IP";
        public const int DefaultTcpPort = 7979;

        public TcpPortSettings()
        {
            PortName = TcpPortName;
        }

        [XmlElement("HostNameOrIpAddress")]
        public string HostNameOrIpAddress
        {
            get
            {
                return _hostNameOrIpAddress;
            }
            set
            {
                if (_hostNameOrIpAddress != value)
                {
                    _hostNameOrIpAddress = value;
                    IsModified = true;
                }
            }
        }

        [XmlElement("PortNumber")]
        public int PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                if (_portNumber != value)
                {
                    _portNumber = value;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Unlike the base Clone, this copy keeps the original's IsModified value.
        /// </summary>
        public override object Clone()
        {
            TcpPortSettings clone = (TcpPortSettings)MemberwiseClone();

            return clone;
        }

        /// <summary>
        /// A field initializer, so every construction, including one by XmlSerializer through the
        /// parameterless constructor, calls Dns.GetHostName.
        /// </summary>
        private string _hostNameOrIpAddress = Dns.GetHostName().ToUpperInvariant();
        private int _portNumber = DefaultTcpPort;
    }
}
