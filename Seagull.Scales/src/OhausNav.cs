using System;

namespace Seagull.Scales
{
    /// <summary>
    /// This is the Ohaus NVT (NAVIGATOR) Protocol.
    /// </summary>
    public class OhausNav : Generic
    {
        #region Private Constants


		// Modified to be more flexible on the syntax, based on 2 testing scales.
		// Navigator N76031 v1.3, firmware 1.42
		// Scout SPJ202, firmware 1.9
		// Both scales were giving a net weight of "  0.0g NS?" when I hadn't added the N and made it more flexible 
		// without the MS suffix.
		// I couldn't find an updated guide for the firmware versions I could test on and didn't want to mess with
		// an entire new protocol pattern, so I've changed this one.
		// *** UPDATE *** I found a newer guide for the Scout SP and changed this file to use the updated pattern.
		// Scout SP 010417 Revision 4 pg 27
		private const string pattern = @"(?:" +
            @"(?:" +
            @"(?<Sign>-)" +
            @"|" +
            @"\x20" +
            @")" +
            @"\x20" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            @"\x20" +
            @"(?<Units>" +
            @"(?<mg>mg)" +  // Milligram
            @"|(?<g>g)" +  // Gram
            @"|(?<kg>kg)" +    // Kilogram
            @"|(?<dwt>dwt)" + // Pennyweight
            @"|(?<ct>ct)" +   // Carat
            @"|(?<oz>oz)" +   // Ounce
            @"|(?<ozt>oz t)" + // Ounce Troy
            @"|(?<Grain>GN)" + // Grain
            @"|(?<TaelHK>tael HK)" + // Hong Kong Tael
            @"|(?<Momme>momme)" +   // Momme (Japanese)
            @"|(?<lb>lb)" +   // Pound
            @"|(?<Newton>N)" + // Newton
            @"|(?<Tical>tical)" + // Tical
            @"|(?<Tola>tola)" + // Tola
            @")?" +
            @"(?<NetStatus>[NG])" +
            @"(?:(?<Stable>\x20)|\x3F)" +
            @")" +
            @"(?:\x0D\x0A)";

        #endregion Private Constants
        #region Constructors
        public OhausNav() : this("Ohaus Nav")
        {
        }

		/// <summary>
		/// This lets derived protocols reuse the command and pattern under another name. Only the
		/// immediate weight request is configured.
		/// </summary>
		protected OhausNav(string name)
            : base(name)
        {
            ImmediateWeightCommand = new byte[] { 0x50, 0x0D, 0x0A };
            // The reply is a minus sign or space, a space, the weight, a space, an optional unit,
            // then N or G, and a space when stable or "?" when not, ending CR LF. Because the unit
            // is optional, a reply without one still matches and fills no unit group.
            ImmediateWeightResponsePattern = pattern;
        }
		#endregion Constructors
		#region ICloneable Members

        public override object Clone()
        {
            OhausNav dst = null;
            return GenericClone<OhausNav>(ref dst);
        }

		[System.Diagnostics.Conditional("DEBUG")]
		protected void TestProtocol()
		{
		}
        #endregion
    }
}
