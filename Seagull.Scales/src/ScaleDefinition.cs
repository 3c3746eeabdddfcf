using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Seagull.Scales
{
	/// <summary>
	/// One scale as ScaleCommunicator.StartConnection takes it: the port, the unit that replies
	/// without a unit are read in, and the protocol settings.
	/// </summary>
	[Serializable]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true)]
	public class ScaleDefinition
	{
		private PortSettings m_portSettings;
		private Weight.WeightUnits m_weightUnits = Weight.WeightUnits.FromScale;
		private ProtocolSettings m_protocolSettings = new ProtocolSettings();

		[XmlElement("SerialPortSettings", typeof(SerialPortSettings))]
		[XmlElement("TcpPortSettings", typeof(TcpPortSettings))]
		public PortSettings PortSettings
		{
			get { return m_portSettings; }
			set { m_portSettings = value; }
		}

		[XmlElement("WeightUnits")]
		public Weight.WeightUnits WeightUnits
		{
			get { return m_weightUnits; }
			set { m_weightUnits = value; }
		}

		[XmlElement("ProtocolSettings")]
		public ProtocolSettings ProtocolSettings
		{
			get { return m_protocolSettings; }
			set { m_protocolSettings = value; }
		}
	}
}
