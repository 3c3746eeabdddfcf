/*
 * Configures the Generic text parser for a scale that takes LF-framed, CR-terminated commands and
 * answers with LF-prefixed, CR-terminated lines. The four reply patterns share one layout and unit
 * list. They differ only in the letter NetStatus must hold, and each pattern is assigned to the
 * command whose reply it parses.
 */
using System;

namespace Seagull.Scales
{
    #region SMA_Standard Class

    /// <summary>
    /// This is the Scale Manufacturers Association (SMA) Standard Protocol.
    /// </summary>
    public class SMA_Standard : Generic
    {
        #region Private Constants

        /// <summary>
        /// Standard SMA reply field strings
        /// </summary>
        private const string RangeFieldName = "Range";
        private const string CommandEndPattern = @"\x0D";

        /// <summary>
        /// Every unit is exactly three characters wide, padded with spaces where the symbol is
        /// shorter, so the unit always ends right before the CR.
        /// </summary>
        private const string UnitsPattern = @"(?<Units>" +
            @"(?<mg>mg\x20)" +  // Milligram
            @"|(?<g>g\x20\x20)" + // Gram
            @"|(?<kg>kg\x20)" + // Kilogram
            @"|(?<MT>t\x20\x20)" + // Tonne
            @"|(?<MicroG>ug\x20)" +// MicroGram
            @"|(?<ct>ct\x20)" +         // Carat
            @"|(?<lb>lb\x20)" +         // Pound
            @"|(?<oz>oz\x20)" +             // Ounce
            @"|(?<ozt>ozt)" + //Ounce Troy
            @"|(?<Grain>gn )" + //Grain
            @"|(?<dwt>dwt)" + //Pennyweight
            @"|(?<Momme>mom)" +
            @"|(?<Mesghal>ms\x20)" +
            @"|(?<TaelHK>tlh)" +
            @"|(?<Tola>tol)" +
            @"|(?<Baht>bat))";


        /// <summary>
        /// Layout: LF, one status character, range digit 1, G/N/g/n, M or space, any single
        /// character, optional spaces, optional sign, weight, unit, CR. Example: LF, "Z1N ", one
        /// more character, "-1.25kg ", CR.
        /// </summary>
        private const string pattern = @"\x0A(?<Status>[ZOUEIT\x20])" +
            @"(?<Range>1)(?<NetStatus>[GNgn])(?<MotionStatus>[M\x20])(?:.)\x20*" +
            @"(?:" +
            @"(?<Sign>-)|" +
            @"\+)?" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            UnitsPattern +
            CommandEndPattern;

        /// <summary>
        /// Same layout, but the NetStatus character must be N.
        /// </summary>
        private const string tareResponsePattern = @"\x0A(?<Status>[ZOUEIT\x20])" +
            @"(?<Range>1)(?<NetStatus>N)(?<MotionStatus>[M\x20])(?:.)\x20*" +
            @"(?:" +
            @"(?<Sign>-)|" +
            @"\+)?" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            UnitsPattern +
            CommandEndPattern;

        /// <summary>
        /// Same layout, but the NetStatus character must be T.
        /// </summary>
        private const string getTareWeightResponsePattern = @"\x0A(?<Status>[ZOUEIT\x20])" +
            @"(?<Range>1)(?<NetStatus>T)(?<MotionStatus>[M\x20])(?:.)\x20*" +
            @"(?:" +
            @"(?<Sign>-)|" +
            @"\+)?" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            UnitsPattern +
            CommandEndPattern;

        /// <summary>
        /// Same layout, but the NetStatus character must be G.
        /// </summary>
        private const string clearTareWeightResponsePattern = @"\x0A(?<Status>[ZOUEIT\x20])" +
            @"(?<Range>1)(?<NetStatus>G)(?<MotionStatus>[M\x20])(?:.)\x20*" +
            @"(?:" +
            @"(?<Sign>-)|" +
            @"\+)?" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            UnitsPattern +
            CommandEndPattern;

        #endregion Private Constants

        #region Constructor

        public SMA_Standard() : base("Scale Manufacturers Association (SMA Standard)")
        {
            // Each command is one byte framed by LF and CR.
            ImmediateWeightCommand = new byte[] { 0x0A, 0x57, 0x0D };
            StableWeightCommand = new byte[] { 0x0A, 0x50, 0x0D };
            TareCommand = new byte[] { 0x0A, 0x54, 0x0D };
            ClearTareWeightCommand = new byte[] {0x0A, 0x43, 0x0D};
            GetTareWeightCommand = new byte[] {0x0A, 0x4D, 0x0D};
            // Immediate and stable replies share one pattern, which accepts G, N, g or n as
            // NetStatus.
            StableWeightResponsePattern = pattern;
            ImmediateWeightResponsePattern = pattern;
            TareResponsePattern = tareResponsePattern;
	        GetTareWeightResponsePattern = getTareWeightResponsePattern;
	        ClearTareWeightResponsePattern = clearTareWeightResponsePattern;
		}
#endregion
        #region ICloneable Members

        public override object Clone()
        {
            SMA_Standard dst = null;
            // The type argument of GenericClone is inferred as SMA_Standard from the type of dst.
            return GenericClone(ref dst);
        }

        #endregion

		[System.Diagnostics.Conditional("DEBUG")]
		protected void TestProtocol()
		{
		}
    }

    #endregion
}
