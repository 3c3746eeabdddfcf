using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Seagull.Scales
{
	/// <summary>
	/// Text protocol whose replies are described by the *ResponsePattern regular expressions.
	/// The named groups tell what is read: Weight (the number), Sign ("-" negates), Units with one
	/// named group per unit (kg, lb, g ...; without one the current or default unit is used),
	/// NetStatus (N/n net, G/g gross, T tare), Stable, Unstable or MotionStatus ("M" = moving) for
	/// stability, and Error for a refused tare. The newest match in the buffer is used; the
	/// displayed weight is returned, and net, gross or tare are filled as NetStatus says.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	[DesignerCategory("code")]
	public class Generic : TextProtocol
	{
		protected const string NumberPattern = @"\.?\d+(?:\x2E\d+)?";
		protected const string CommandEndPattern = @"(?:\x0D\x0A)";
		protected const string StatusFieldName = "Status";
		protected const string StableFieldName = "Stable";
		protected const string ErrorFieldName = "Error";
		private const string WeightFieldName = "Weight";
		private const string SignFieldName = "Sign";
		private const string NetStatusFieldName = "NetStatus";
		private const string UnstableFieldName = "Unstable";
		private const string MotionStatusFieldName = "MotionStatus";

		/// <summary>
		/// Unit group names of the patterns and the units they stand for.
		/// </summary>
		private static readonly KeyValuePair<string, Weight.WeightUnits>[] m_unitGroups = new KeyValuePair<string, Weight.WeightUnits>[]
		{
			new KeyValuePair<string, Weight.WeightUnits>("mg", Weight.WeightUnits.Milligrams),
			new KeyValuePair<string, Weight.WeightUnits>("g", Weight.WeightUnits.Grams),
			new KeyValuePair<string, Weight.WeightUnits>("kg", Weight.WeightUnits.Kilograms),
			new KeyValuePair<string, Weight.WeightUnits>("MT", Weight.WeightUnits.Tons),
			new KeyValuePair<string, Weight.WeightUnits>("MicroG", Weight.WeightUnits.Micrograms),
			new KeyValuePair<string, Weight.WeightUnits>("ct", Weight.WeightUnits.Carats),
			new KeyValuePair<string, Weight.WeightUnits>("Newton", Weight.WeightUnits.Newtons),
			new KeyValuePair<string, Weight.WeightUnits>("lb", Weight.WeightUnits.Pounds),
			new KeyValuePair<string, Weight.WeightUnits>("oz", Weight.WeightUnits.Ounces),
			new KeyValuePair<string, Weight.WeightUnits>("ozt", Weight.WeightUnits.TroyOunces),
			new KeyValuePair<string, Weight.WeightUnits>("Grain", Weight.WeightUnits.Grains),
			new KeyValuePair<string, Weight.WeightUnits>("dwt", Weight.WeightUnits.Pennyweights),
			new KeyValuePair<string, Weight.WeightUnits>("Momme", Weight.WeightUnits.Momme),
			new KeyValuePair<string, Weight.WeightUnits>("Mesghal", Weight.WeightUnits.Mesghal),
			new KeyValuePair<string, Weight.WeightUnits>("TaelHK", Weight.WeightUnits.TaelHongKong),
			new KeyValuePair<string, Weight.WeightUnits>("TaelSG", Weight.WeightUnits.TaelSingapore),
			new KeyValuePair<string, Weight.WeightUnits>("TaelTW", Weight.WeightUnits.TaelTaiwan),
			new KeyValuePair<string, Weight.WeightUnits>("Tical", Weight.WeightUnits.Tical),
			new KeyValuePair<string, Weight.WeightUnits>("Tola", Weight.WeightUnits.Tola),
			new KeyValuePair<string, Weight.WeightUnits>("Baht", Weight.WeightUnits.Baht)
		};

		/// <summary>
		/// Groups that derived classes register; after each parse they hold the last match's
		/// groups, or null when nothing matched.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, Group> m_groupsToMatch = new Dictionary<string, Group>();
		[NonSerialized]
		private Regex m_lastRegex;
		[NonSerialized]
		private Match m_lastMatch;

		public Generic(string name)
			: base(name)
		{
		}

		protected Dictionary<string, Group> GroupsToMatch
		{
			get { return m_groupsToMatch; }
		}

		/// <summary>
		/// Whether the named group took part in the last match; false when the last parse found
		/// nothing.
		/// </summary>
		protected bool IsGroupSuccessful(string groupName)
		{
			return m_lastMatch != null && m_lastMatch.Groups[groupName].Success;
		}

		protected override Weight ParseImmediateWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			return ParseWeight(ImmediateWeightResponsePattern, data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
		}

		protected override Weight ParseStableWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			return ParseWeight(StableWeightResponsePattern, data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
		}

		protected override Weight ParseTareWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			return ParseWeight(GetTareWeightResponsePattern, data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
		}

		/// <summary>
		/// True when the tare reply matches, false when its Error group is set, null while it has
		/// not arrived.
		/// </summary>
		protected override bool? ParseTareAcknowledgment(string data, ref int foundIndex, ref int foundLength)
		{
			if (!FindMatch(TareResponsePattern, data, ref foundIndex, ref foundLength))
			{
				return null;
			}
			return !IsGroupSuccessful(ErrorFieldName);
		}

		public override bool IsLastParsedWeightStable()
		{
			if (m_lastMatch == null)
			{
				return false;
			}
			if (HasGroup(StableFieldName))
			{
				return IsGroupSuccessful(StableFieldName);
			}
			if (HasGroup(UnstableFieldName))
			{
				return !IsGroupSuccessful(UnstableFieldName);
			}
			if (HasGroup(MotionStatusFieldName))
			{
				return m_lastMatch.Groups[MotionStatusFieldName].Value != "M";
			}
			return false;
		}

		public override bool IsLastParsedNetWeightStable()
		{
			return IsLastParsedWeightStable();
		}

		public override bool IsLastParsedGrossWeightStable()
		{
			return IsLastParsedWeightStable();
		}

		public override bool IsLastParsedTareWeightStable()
		{
			return IsLastParsedWeightStable();
		}

		/// <summary>
		/// The scale's tare is used when the protocol has a tare command and a reply to wait for.
		/// </summary>
		public override bool CanUseScaleTare()
		{
			return HasTareCommand && !string.IsNullOrEmpty(TareResponsePattern);
		}

		private Weight ParseWeight(string pattern, string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			netWeight = null;
			grossWeight = null;
			tareWeight = null;
			if (!FindMatch(pattern, data, ref foundIndex, ref foundLength))
			{
				return null;
			}

			Group weightGroup = m_lastMatch.Groups[WeightFieldName];
			double value;
			if (!weightGroup.Success || !double.TryParse(weightGroup.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return null;
			}
			if (IsGroupSuccessful(SignFieldName) && m_lastMatch.Groups[SignFieldName].Value == "-")
			{
				value = -value;
			}

			Weight.WeightUnits units = CurrentUnit != Weight.WeightUnits.FromScale ? CurrentUnit : DefaultUnit;
			foreach (KeyValuePair<string, Weight.WeightUnits> unitGroup in m_unitGroups)
			{
				if (IsGroupSuccessful(unitGroup.Key))
				{
					units = unitGroup.Value;
					break;
				}
			}

			switch (m_lastMatch.Groups[NetStatusFieldName].Value)
			{
				case "N":
				case "n":
					netWeight = new Weight(value, units);
					break;
				case "G":
				case "g":
					grossWeight = new Weight(value, units);
					break;
				case "T":
					tareWeight = new Weight(value, units);
					break;
			}
			return new Weight(value, units);
		}

		/// <summary>
		/// Finds the newest match of the pattern, marks it as found, and fills GroupsToMatch.
		/// </summary>
		private bool FindMatch(string pattern, string data, ref int foundIndex, ref int foundLength)
		{
			m_lastMatch = null;
			m_lastRegex = null;
			if (!string.IsNullOrEmpty(pattern))
			{
				m_lastRegex = new Regex(pattern);
				foreach (Match match in m_lastRegex.Matches(data))
				{
					m_lastMatch = match;
				}
			}

			foreach (string key in new List<string>(m_groupsToMatch.Keys))
			{
				m_groupsToMatch[key] = m_lastMatch != null ? m_lastMatch.Groups[key] : null;
			}

			if (m_lastMatch == null)
			{
				return false;
			}
			foundIndex = m_lastMatch.Index;
			foundLength = m_lastMatch.Length;
			return true;
		}

		private bool HasGroup(string groupName)
		{
			return m_lastRegex != null && m_lastRegex.GroupNumberFromName(groupName) >= 0;
		}
	}
}
