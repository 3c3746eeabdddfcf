using System.Xml.Serialization;
using System.Diagnostics;

namespace Seagull.Scales
{
	/// <summary>
	/// Defines Mettler Toledo MT-SICS level 0 protocol.
	/// </summary>
	public class MT_SICS_0 : Generic
	{
		#region Protected Const Fields

		/// <summary>
		/// Defines the conmmand ending pattern for Mettler Toledo MT-SICS level 0 protocol.
		/// </summary>
		protected const string CommandEndPattern = @"(?:\x0D\x0A)";

		/// <summary>
		///	Defines the unit pattern for Mettler Toledo MT-SICS level 0 protocol. 
		/// </summary>
		protected const string UnitsPattern = @"(?<Units>" +
			"(?<mg>mg)" + "|" +
			"(?<g>g)" + "|" +
			"(?<kg>kg)" + "|" +
			"(?<MT>t)" + "|" +
			"(?<MicroG>microgram)" + "|" +
			"(?<ct>carat)" + "|" +
			"(?<Newton>Newton)" + "|" +
			"(?<lb>pounds)" + "|" +
			"(?<oz>ounces)" + "|" +
			"(?<ozt>troy ounces)" + "|" +
			"(?<Grain>grain)" + "|" +
			"(?<dwt>penny weight)" + "|" +
			"(?<Momme>Momme)" + "|" +
			"(?<Mesghal>Mesghal)" + "|" +
			"(?<TaelHK>Tael Hong Kong)" + "|" +
			"(?<Tical>Tical)" + "|" +
			"(?<Tola>tola)" + "|" +
			"(?<Baht>baht)" +
			@")";
		#endregion Protected Const Fields

		#region Private Const Fields

		/// <summary>
		/// Matches "S S" (stable) or "S D" (dynamic), one or more spaces, an optional minus, the
		/// number, one space and a unit, then CR LF. Only the S status sets the Stable group.
		/// </summary>
		private const string pattern = @"(?:S\x20(?<Status>(?<Stable>S)|D)\x20+" + "(?<Sign>-)?(?<Weight>" + NumberPattern + ")" + @"\x20" + UnitsPattern + @")" + CommandEndPattern;

		#endregion Private Const Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MT_SICS_0"/> class.
		/// </summary>
		public MT_SICS_0()
			: this("Mettler Toledo (MT-SICS Level 0)")
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="MT_SICS_0"/> class.
		/// </summary>
		/// <param name="name">
		/// The name.
		/// </param>
		protected MT_SICS_0(string name)
			: base(name)
		{
			// Both commands end in CR LF because every response pattern requires
			// CommandEndPattern; the two commands differ only in the extra command byte.
			ImmediateWeightCommand = new byte[] { 0x53, 0x49, 0x0D, 0x0A };
			StableWeightCommand = new byte[] { 0x53, 0x0D, 0x0A };
			// Immediate and stable reads share one pattern, so stability comes only from the
			// Status group, not from which command was sent.
			ImmediateWeightResponsePattern = pattern;
			StableWeightResponsePattern = pattern;
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		///	Returns a cloned instance of the current Mettler Toledo MT-SICS level 0 protocol object.
		/// </summary>
		/// <returns>
		///	A cloned instance of the current Mettler Toledo MT-SICS level 0 protocol object.
		/// </returns>
		public override object Clone()
		{
			// The typed null local tells GenericClone which type to create; without it the clone
			// would not be an MT_SICS_0.
			MT_SICS_0 clonedObject=null;
			return GenericClone(ref clonedObject);
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Tests the current protocol.
		/// </summary>
		[Conditional("DEBUG")]
		protected virtual void TestProtocol()
		{
		}

		#endregion Protected Methods
	} // End Of Class MT_SICS_0
} // End Of Namespace Seagull.Scales
