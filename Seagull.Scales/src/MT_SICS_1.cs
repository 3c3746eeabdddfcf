using System.Xml.Serialization;

namespace Seagull.Scales
{
	/// <summary>
	/// Defines Mettler Toledo MT-SICS level 1 protocol.
	/// </summary>
	public class MT_SICS_1 : MT_SICS_0
	{
		#region Private Const Fields

		/// <summary>
		/// Tare replies must carry status S; unlike the weigh pattern there is no Sign group, so a
		/// negative tare value does not match.
		/// </summary>
		private const string tareResponsePattern = @"(?:T\x20(?<Status>S)\x20+" + "(?<Weight>" + NumberPattern + ")" + @"\x20" + UnitsPattern + @")" + CommandEndPattern;

		/// <summary>
		/// The tare query reply uses status A and also has no sign group.
		/// </summary>
		private const string getTareWeightResponsePattern = @"(?:TA\x20(?<Status>A)\x20+" + "(?<Weight>" + NumberPattern + ")" + @"\x20" + UnitsPattern + @")" + CommandEndPattern;

		/// <summary>
		/// Clear tare only acknowledges with status A and CR LF, with no weight.
		/// </summary>
		private const string clearTareWeightResponsePattern = @"(?:TAC\x20(?<Status>A))"+CommandEndPattern;

		#endregion Private Const Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MT_SICS_1"/> class.
		/// </summary>
		public MT_SICS_1()
			: base("Mettler Toledo (MT-SICS Level 1)")
		{
			// The level 1 tare commands end in CR LF like the level 0 weigh commands they extend.
			TareCommand = new byte[] { 0x54, 0x0D, 0x0A };
			ClearTareWeightCommand = new byte[] { 0x54, 0x41, 0x43, 0x0D, 0x0A };
			GetTareWeightCommand = new byte[] { 0x54, 0x41, 0x0D, 0x0A };
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Gets the <see cref="MT_SICS_1"/> level 1 response pattern used to tare the scale.
		/// </summary>
		/// <value>
		/// The Mettler Toledo MT-SICS level 1 response pattern used to tare scale.
		/// </value>
		[XmlIgnore]
		public override string TareResponsePattern
		{
			// Returning the constant makes the pattern fixed per class; XmlIgnore keeps it out of
			// serialized settings.
			get { return tareResponsePattern; }
		}

		/// <summary>
		/// Gets the Mettler Toledo MT-SICS level 1 response pattern used to acquire the actual tare weight.
		/// </summary>
		/// <value>
		/// The Mettler Toledo MT-SICS level 1 response pattern used to acquire the actual tare weight.
		/// </value>
		[XmlIgnore]
		public override string GetTareWeightResponsePattern
		{
			get { return getTareWeightResponsePattern; }
		}

		/// <summary>
		///	Gets the response pattern used to clear the tare and zero readouts.
		/// </summary>
		/// <value>
		/// The Mettler Toledo MT-SICS level 1 response pattern to clear the tare and zero readouts.
		/// </value>
		[XmlIgnore]
		public override string ClearTareWeightResponsePattern
		{
			get { return clearTareWeightResponsePattern; }
		}

		/// <summary>
		///	Returns a cloned instance of the current <see cref="MT_SICS_1"/> level 1 protocol object.
		/// </summary>
		/// <returns>
		/// Returns a cloned instance of the current Mettler Toledo MT-SICS level 1 protocol object.
		/// </returns>
		public override object Clone()
		{
			// The typed null local selects MT_SICS_1 as the clone type in GenericClone.
			MT_SICS_1 clonedObject = null;
			return GenericClone(ref clonedObject);
		}

		#endregion Public Properties
	} // End Of Class MT_SICS_1
} // End Of Namespace
