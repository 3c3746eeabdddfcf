using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Seagull.Scales.Properties;

namespace Seagull.Scales
{
	/// <summary>
	/// A weight value in a unit. Add and Subtract change the weight in place; the operators
	/// return a new one. A weight in another unit is converted first (FromScale is not
	/// converted).
	/// </summary>
	[Serializable]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true)]
	public class Weight
	{
		public enum WeightUnits
		{
			FromScale,
			Pounds,
			Kilograms,
			Grams,
			Tons,
			Milligrams,
			Micrograms,
			Carats,
			Newtons,
			Ounces,
			TroyOunces,
			Grains,
			Pennyweights,
			Momme,
			Mesghal,
			TaelHongKong,
			TaelSingapore,
			TaelTaiwan,
			Tical,
			Tola,
			Baht
		}

		/// <summary>
		/// Grams in one unit.
		/// </summary>
		private static readonly Dictionary<WeightUnits, double> m_grams = new Dictionary<WeightUnits, double>
		{
			{ WeightUnits.Pounds, 453.59237 },
			{ WeightUnits.Kilograms, 1000.0 },
			{ WeightUnits.Grams, 1.0 },
			{ WeightUnits.Tons, 1000000.0 },
			{ WeightUnits.Milligrams, 0.001 },
			{ WeightUnits.Micrograms, 0.000001 },
			{ WeightUnits.Carats, 0.2 },
			{ WeightUnits.Newtons, 101.97162 },
			{ WeightUnits.Ounces, 28.349523125 },
			{ WeightUnits.TroyOunces, 31.1034768 },
			{ WeightUnits.Grains, 0.06479891 },
			{ WeightUnits.Pennyweights, 1.55517384 },
			{ WeightUnits.Momme, 3.75 },
			{ WeightUnits.Mesghal, 4.6083 },
			{ WeightUnits.TaelHongKong, 37.799364 },
			{ WeightUnits.TaelSingapore, 37.799 },
			{ WeightUnits.TaelTaiwan, 37.5 },
			{ WeightUnits.Tical, 15.244 },
			{ WeightUnits.Tola, 11.6638038 },
			{ WeightUnits.Baht, 15.244 }
		};

		private double m_value;
		private WeightUnits m_units;

		public Weight(double value, WeightUnits units)
		{
			m_value = value;
			m_units = units;
		}

		public Weight(Weight weight)
		{
			m_value = weight.m_value;
			m_units = weight.m_units;
		}

		public double Value
		{
			get { return m_value; }
		}

		public WeightUnits Units
		{
			get { return m_units; }
		}

		public void Add(Weight weight)
		{
			m_value += weight.ValueIn(m_units);
		}

		public void Subtract(Weight weight)
		{
			m_value -= weight.ValueIn(m_units);
		}

		public static Weight operator +(Weight left, Weight right)
		{
			Weight sum = new Weight(left);
			sum.Add(right);
			return sum;
		}

		public static Weight operator -(Weight left, Weight right)
		{
			Weight difference = new Weight(left);
			difference.Subtract(right);
			return difference;
		}

		/// <summary>
		/// The unit's short name from the resources (for example "kg"), in the current UI culture.
		/// </summary>
		public static string GetLocalizedUnitName(WeightUnits units)
		{
			string name = Resources.ResourceManager.GetString("IdsUnit" + units.ToString(), Resources.Culture);
			return name ?? units.ToString();
		}

		private double ValueIn(WeightUnits units)
		{
			if (units == m_units || units == WeightUnits.FromScale || m_units == WeightUnits.FromScale)
			{
				return m_value;
			}
			return m_value * m_grams[m_units] / m_grams[units];
		}
	}
}
