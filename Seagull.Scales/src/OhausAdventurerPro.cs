using System;

namespace Seagull.Scales
{
    /// <summary>
    /// Ohaus Adventurer Pro protocol
    /// </summary>
    public class OhausAdventurerPro : Generic
    {
        #region Private Constants
        /// <summary>
        /// Ohaus Adventurer Pro Series patterns
        /// </summary>
        private const string unitsPattern = @"(?<kg>kg)|(?<lb>lb)|(?<g>g)|(?<oz>oz)|(?<ct>ct)|(?<dwt>dwt)" +
"|(?<ozt>ozt)|(?<Grain>GN)|(?<Newton>N)|(?<TaelHK>HKt)|(?<TaelSG>SGt)|(?<TaelTW>TWt)|(?<Momme>mom)" +
"|(?<Tical>tcl)|(?<Baht>bht)|(?<Mesghal>msg)|(?<Tola>tla)";

		/// <summary>
		/// Minus, leading spaces or an optional plus may precede the weight. A trailing "?" fills
		/// Stable and marks the reading as unstable. Where one unit is a prefix of another, such as
		/// oz and ozt, backtracking reaches the longer one.
		/// </summary>
		private const string pattern = @"(?:" +
            @"(?:" +
            @"(?<Sign>-)" +
            @"|" +
            @"\x20*|\+?" +
            @")" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            @"\x20+" +
            @"(?<Units>" + unitsPattern + @")" +
			@"\x20?" +	// Had to add this for the REPLY to work.
			@"(?<Stable>\x3F)?" +
            @")" +
            @"(?:\x0D\x0A)";

		/// <summary>
		/// This pattern has no slot for "?", so an unstable reply does not match it.
		/// </summary>
		private const string stablePattern = @"(?:" +
			@"(?:" +
			@"(?<Sign>-)" +
			@"|" +
			@"\x20*|\+?" +
			@")" +
			@"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
			@"\x20+" +
			@"(?<Units>" + unitsPattern + @")" +
			@"\x20?" +
			@")" +
			@"(?:\x0D\x0A)";

		/// <summary>
		/// The unit is optional here, and the reply must end in a T flag before CR LF.
		/// </summary>
		private const string getTareWeightResponsePattern = @"(?:" +
			@"(?:" +
			@"(?<Sign>-)" +
			@"|" +
			@"\x20*|\+?" +
			@")" +
			@"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
			@"\x20+" +
			@"(?<Units>" + unitsPattern + @")" +
			@"?" +
			@")" +
			@"(?:\x20+T)" +
			@"(?:\x20+)?" +
			@"(?:\x0D\x0A)";

	#endregion Private Constants

	#region Constructors

		public OhausAdventurerPro()
            : base("Ohaus Adventurer Pro Series")
        {
            ImmediateWeightCommand = new byte[] { 0x49, 0x50, 0x0D, 0x0A };
            ImmediateWeightResponsePattern = pattern;

			StableWeightCommand = new byte[] { 0x53, 0x50, 0x0D, 0x0A };
			StableWeightResponsePattern = stablePattern;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// A reply parsed by the stable pattern can never fill Stable, so it reads as stable.
		/// </summary>
		public override bool IsLastParsedWeightStable()
		{
			// The Stable field captures the "?" marker, which means the weight is not stable.
			// Each time the scale was turned off impromptu the Stable field was left over from
			// the line before and caused a failure to acquire weight.
			return !IsGroupSuccessful(StableFieldName);
		}

		#endregion

		#region ICloneable Members

		public override object Clone()
        {
            OhausAdventurerPro dst = null;
            return GenericClone<OhausAdventurerPro>(ref dst);
        }

        #endregion

        [System.Diagnostics.Conditional("DEBUG")]
        protected void TestProtocol()
        {
        }
    }
}
