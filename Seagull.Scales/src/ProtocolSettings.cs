using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Seagull.Scales
{
	/// <summary>
	/// How a scale is polled and judged: polling interval and stability window in milliseconds,
	/// the largest spread in percent that still counts as stable, and the stability and tare
	/// methods.
	/// </summary>
	[Serializable]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true)]
	public class ProtocolSettings : ICloneable
	{
		private int m_pollingInterval = 200;
		private int m_stableWeightPeriod = 1000;
		private double m_maximumPercentChange = 0.5;
		private StableWeightMethod m_stableWeightMethod = StableWeightMethod.UseScale;
		private TareMethod m_tareMethod = TareMethod.Default;

		[XmlElement("PollingInterval")]
		public int PollingInterval
		{
			get { return m_pollingInterval; }
			set { m_pollingInterval = value; }
		}

		[XmlElement("StableWeightPeriod")]
		public int StableWeightPeriod
		{
			get { return m_stableWeightPeriod; }
			set { m_stableWeightPeriod = value; }
		}

		[XmlElement("MaximumPercentChange")]
		public double MaximumPercentChange
		{
			get { return m_maximumPercentChange; }
			set { m_maximumPercentChange = value; }
		}

		[XmlElement("StableWeightMethod")]
		public StableWeightMethod StableWeightMethod
		{
			get { return m_stableWeightMethod; }
			set { m_stableWeightMethod = value; }
		}

		[XmlElement("TareMethod")]
		public TareMethod TareMethod
		{
			get { return m_tareMethod; }
			set { m_tareMethod = value; }
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
