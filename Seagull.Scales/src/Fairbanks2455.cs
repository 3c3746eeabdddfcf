/*
 * Sets up the Generic text parser for a scale that is polled with a single carriage return. The
 * scale answers with a weight, a space, kg or lb, a space, GR or gr, then two spaces, CR, LF and a
 * 0x04 byte.
 */
using System;
using System.Diagnostics;

namespace Seagull.Scales
{
    #region Fairbanks2455 Class

    /// <summary>
    /// Fairbanks 2455 Protocol.
    /// </summary>
    public class Fairbanks2455 : Generic
    {
        #region Private Variables

        private string _scaleStringData = string.Empty;

		#endregion Private Variables

		#region Private Constants

        /// <summary>
        /// Standard Fairbank reply field strings
        /// </summary>
        private const string pattern = @"(?:" +
            @"(?<Weight>\.?\d+(?:\x2E\d+)?)" +
            @"\x20" +
            @"(?<Units>" +
            @"(?<kg>kg)" +   // Kilogram
            @"|(?<lb>lb)" +   // Pound
            @")" +
            @"\x20" +
            @"(?<Status>" +
            @"(?<Stable>GR)" +
            @"|(?:gr)" +
            @")" +
            @")" +
            @"(?:\x20\x20\x0D\x0A\x04)" // I don't know what \x04 is 
            ;





#endregion Private Constants
        #region Constructors

        public Fairbanks2455()
            : base("Fairbanks UPS Output")
        {
            ImmediateWeightCommand = new byte[] { 0x0D };

            // Only uppercase GR fills the Stable group; lowercase gr still matches the reply but
            // leaves Stable empty.
            ImmediateWeightResponsePattern = pattern;
        }
        #endregion Constructors
        #region ICloneable Members
        public override object Clone()
        {
            Fairbanks2455 dst = null;
            return GenericClone<Fairbanks2455>(ref dst);
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds where DEBUG is not
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        protected void TestProtocol()
        {
        }
        #endregion
    }
	#endregion
}
