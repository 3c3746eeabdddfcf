using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO.Ports;

namespace Seagull.Scales
{
    #region SerialPortSettings Class

    /// <summary>
    /// Holds the serial line settings for one port. Defaults are 9600 baud, 8 data bits, one stop
    /// bit and XOnXOff handshake; parity is left at the enum's zero value, Parity.None. Setters
    /// raise IsModified only when the value actually changes.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThrough()]
    public sealed class SerialPortSettings : PortSettings
    {
        #region Private Fields

        // Default BaudRate
        private int _baudRate = 9600;
        // Default DataBits
        private int _dataBits = 8;
        // Default Parity
        private System.IO.Ports.Parity _parity;
        // Default StopBits
        private System.IO.Ports.StopBits _stopBits = System.IO.Ports.StopBits.One;
        // Default HandShake
        private System.IO.Ports.Handshake _handshake = System.IO.Ports.Handshake.XOnXOff;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates SerialPortSettings with "COM1"
        /// </summary>
        public SerialPortSettings()
        {
            base.PortName = "COM1";
        }

        /// <summary>
        /// Creates SerialPortSettings with specified portName
        /// </summary>
        /// <param name="portName">The name of a serial port (COM1).</param>
        public SerialPortSettings(string portName)
        {
            base.PortName = portName;
        }

        /// <summary>
        /// Creates SerialPortSettings with specified portName, baudRate, dataBits, parity, stopBits, and handshake
        /// </summary>
        /// <param name="portName">The name of a serial port (COM1).</param>
        /// <param name="baudRate">The baud rate to use.</param>
        /// <param name="dataBits">The number of data bits to use (can be 5, 6, 7, or 8).</param>
        /// <param name="parity">The Parity to use.</param>
        /// <param name="stopBits">The Stop Bits to use.</param>
        /// <param name="handshake">The Handshake setting to use.</param>
        public SerialPortSettings(string portName, int baudRate, int dataBits, System.IO.Ports.Parity parity, System.IO.Ports.StopBits stopBits, System.IO.Ports.Handshake handshake)
        {
            // Fields are written directly here, so building with explicit values does not touch
            // IsModified. Values are stored as given, without range checks.
            base.PortName = portName;
            _baudRate = baudRate;
            _dataBits = dataBits;
            _parity = parity;
            _stopBits = stopBits;
            _handshake = handshake;
        }

        #endregion

        /// <summary>
        /// Gets or sets the Baud Rate to use with the SerialPort.
        /// </summary>
        [XmlElement("BaudRate")]
        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                // Comparing first means writing back the value already held, for example while
                // XmlSerializer fills the object, leaves IsModified as it was.
                if (_baudRate != value)
                {
                    _baudRate = value;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of Data Bits to use with the SerialPort.
        /// </summary>
        [XmlElement("DataBits")]
        public int DataBits
        {
            get { return _dataBits; }
            set
            {
                if (_dataBits != value)
                {
                    _dataBits = value;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Parity to use with the SerialPort.
        /// </summary>
        [XmlElement("Parity")]
        public System.IO.Ports.Parity Parity
        {
            get { return _parity; }
            set
            {
                if (_parity != value)
                {
                    _parity = value;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of StopBits to use with the SerialPort.
        /// </summary>
        [XmlElement("StopBits")]
        public System.IO.Ports.StopBits StopBits
        {
            get { return _stopBits; }
            set
            {
                if (_stopBits != value)
                {
                    _stopBits = value;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Handshake to use with the SerialPort.
        /// </summary>
        [XmlElement("Handshake")]
        public System.IO.Ports.Handshake Handshake
        {
            get { return _handshake; }
            set
            {
                if (_handshake != value)
                {
                    _handshake = value;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Makes a deep copy of the SerialPortSettings.
        /// </summary>
        /// <returns>A SerialPortSettings that is a deep copy of the original.</returns>
        public override object Clone()
        {
            // Every field declared here is an int or an enum, so a memberwise copy duplicates them
            // fully. Inherited fields get the same field-by-field copy.
            return MemberwiseClone();
        }
    }
    #endregion
}
