/*
 * Describes the NCI scale protocol on top of Generic. The constructor sets the bytes of the
 * immediate-weight request and the regular expression that an immediate reply must match. Clone
 * passes a typed null reference to GenericClone.
 */
using System.Diagnostics;

using Seagull.Scales.Properties;

namespace Seagull.Scales
{
    public class NCI : Generic
    {
        /// <summary>
        /// These names match named groups in the pattern below.
        /// </summary>
        private const string ZeroingErrorFieldName = "ZeroingError";
        private const string OverCapacityFieldName = "OverCapacity";
        private const string UnderCapacityFieldName = "UnderCapacity";

        /// <summary>
        /// A reply is LF, then either a number with one of the listed unit suffixes or a run of
        /// dashes, carets or underscores, then CR. After that comes LF, a status text up to CR, and
        /// a closing ETX byte. The number may start with a dot, so ".5 g" matches. The g and N
        /// suffixes include a leading space.
        /// </summary>
        private const string pattern = @"(?:\x0A(?:(?:(?<Weight>\.?\d+(?:\x2E\d+)?)(?<Units>(?<mg>mg)|(?<g> g)|(?<kg>kg)|(?<dwt>dwt)|(?<ct>ct)|(?<oz>oz)|(?<ozt>ozt)|(?<Grain>gr)|(?<TaelHK>TL)|(?<Momme>mo)|(?<lb>lb)|(?<Newton> N)|(?<Tical>tical)|(?<Tola>tola)))|(?<ZeroingError>-+)|(?<OverCapacity>\x5E+)|(?<UnderCapacity>_+))\x0D)(?:\x0A(?<Status>[^\x0A\x0D\x03]+)\r)(?:\x03)";

        public NCI()
            : base("NCI")
        {
            ImmediateWeightCommand = new byte[] { 0x57, 0x0D };                     // "W <CR>"
            ImmediateWeightResponsePattern = pattern;
        }

        public override object Clone()
        {
            NCI clonedProtocol = null;
            return GenericClone<NCI>(ref clonedProtocol);
        }

        // Test
        [Conditional("DEBUG")]
        protected void TestProtocol()
        {
            // Tare:
            //   can not display

            // Status:
            //   can not display.
        }
    }
}
