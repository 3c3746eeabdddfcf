/*
 * Adapts the Generic text parser to a scale polled with two four-byte commands, whose replies
 * share one pattern ending in CR LF. The status characters after the units are split into Stable,
 * Unstable and Error groups. Both weight parsers return null for a reply that the error check
 * flags.
 */
using System;

namespace Seagull.Scales
{
    public class RiceLakeTP : Generic
    {
        #region Private Constants

        //http://www.ricelake.com/documents/UserManuals/MANUAL,162145-ROD.pdf
        private const string CommandEndPattern = @"(?:\x0D\x0A)";

        /// <summary>
        /// Example reply: "-", up to eight spaces, "12.34", an optional space, "LB", then "G" and
        /// "S", then CR LF. The gram unit carries its own leading space, so a gram weight can be
        /// followed by one or two spaces before the G.
        /// </summary>
        private const string pattern = 
            @"(?:" +
            @"(?:" +
            @"(?<Sign>-)" +
            @"|" +
            @"[\x20\+]" +
            @")" +
            @"\x20{0,8}" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            @"\x20?" +
            @"(?<Units>" +
            @"(?<g>\x20G)" +    // Gram
            @"|(?<ct>CT)" +      // Carat        
            @"|(?<oz>OZ)" +      // Ounce
            @"|(?<lb>LB)" +      // Pound
            @"|(?<ozt>OT)" +     // Ounce Troy
            @"|(?<dwt>DW)" +     // Pennyweight
            @"|(?<Grain>GR)"+    // Grain
            @"|(?<TaelHK>TL)"+   // Hong Kong Tael
            @"|(?<Momme>MO)"+    //Momme
            @"|(?<Tola>TO|to))"+    //Tola

            @"(?<Status>(?:[LGH\x20])(?:" +
            @"(?<Stable>S)|(?<Unstable>U)|(?<Error>E)|\x20" +
            @"))" +
            @")" +
            CommandEndPattern;

        /// <summary>
        /// Matches either A00 or E01 followed by CR LF; only E01 fills the Error group.
        /// </summary>
        private const string tareResponsePattern = @"(?:(?:A00)" + @"|" + @"(?<Error>E01))" + CommandEndPattern;



        #endregion Private Constants

        #region Constructors
        
		public RiceLakeTP()
            : base("Rice Lake TP")
        {
            ImmediateWeightCommand = new byte[] { 0x4F, 0x38, 0x0D, 0x0A };
            StableWeightCommand = new byte[] { 0x4F, 0x39, 0x0D, 0x0A };

            ImmediateWeightResponsePattern = pattern;
            StableWeightResponsePattern = pattern;
            TareResponsePattern = tareResponsePattern;
        }
        #endregion Constructors

        #region Protected Methods

        #region ParseWeight Methods

        protected override Weight ParseImmediateWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight,
		    out Weight grossWeight, out Weight tareWeight)
        {
            // Runs the Generic parse first, then drops the weight when
            // IsGroupSuccessful(ErrorFieldName) is true. The net, gross and tare outputs keep
            // whatever the base parse set.
            Weight parsedWeight = base.ParseImmediateWeight(data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
            if (IsGroupSuccessful(ErrorFieldName))
                return null;
            return parsedWeight;
        }

		protected override Weight ParseStableWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight,
		    out Weight grossWeight, out Weight tareWeight)
        {
			// Applies the same error filtering to replies to the stable weight command.
			Weight parsedWeight = base.ParseStableWeight(data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
            if (IsGroupSuccessful(ErrorFieldName))
                return null;
            return parsedWeight;

        }
        #endregion ParseWeight Methods
        #endregion Protected Methods
        #region ICloneable Members

        public override object Clone()
        {
            RiceLakeTP dst = null;
            return GenericClone<RiceLakeTP>(ref dst);
        }

		[System.Diagnostics.Conditional("DEBUG")]
		protected void TestProtocol()
		{
		}
        #endregion
    }
}
