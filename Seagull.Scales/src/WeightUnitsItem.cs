/*
 * Holds a weight unit paired with a name, both set once at construction and only read afterwards.
 */
namespace Seagull.Scales
{
	public class WeightUnitsItem
	{
		Weight.WeightUnits _units;
		string _name;

		public WeightUnitsItem(Weight.WeightUnits units, string name)
		{
			_units = units;
			_name = name;
		}

		public Weight.WeightUnits Units
		{
			get { return _units; }
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Returns the stored name, which is null if the constructor got null.
		/// </summary>
		public override string ToString()
		{
			return _name;
		}
	}
}
