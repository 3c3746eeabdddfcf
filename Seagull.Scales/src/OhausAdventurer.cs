using System.Diagnostics;

using Seagull.Scales.Properties;

namespace Seagull.Scales
{
    /// <summary>
    /// Protocol for this scale family; the same reply pattern is used for both the stable and the
    /// immediate weight command. The pattern accepts a signed decimal weight followed directly by a
    /// unit token, or the ES error token, and requires a trailing CR LF.
    /// </summary>
    public class OhausAdventurer : Generic
    {
        // Tolerant and limited support
        //   1. Single unit without immediate      : SN <CR><LF>
        //                 Reply immediately       : [\w\h]{17}xN g <CR><LF>(16S-1)
        //         continuous transmission format  : [\w\h]{16}N g <CR><LF>(16S-1)
        //         on continuous transmission mode : A N g <CR><LF>
        //   2. Multi-unit without immediate       : SU <CR><LF>
        //                 Reply immediately       : [\w\h]{15}U g <CR><LF>(16S-1)
        //         continuous transmission format  : [\w\h]{15}U g <CR><LF>(16S-1)
        //         on continuous transmission mode : [\w\h]{16}N g <CR><LF>(16S-1)
        //
        //  It can not change the display unit.
        //
        private const string pattern = @"(?:(?:(?<Weight>-?\d+(?:\x2E\d+)?)(?<Units>(?<mg>mg)|(?<g>g)|(?<kg>kg)|(?<ct>ct)|(?<lb>lb)|(?<Newton>N)|(?<oz>oz)|(?<ozt>oz t)|(?<Grain>GN)|(?<dwt>dwt)|(?<TaelHK>tael)|(?<Momme>mo))|(?<Error>ES)))(?:\x0D\x0A)";

        public OhausAdventurer()
            : this("Ohaus Adventurer")
        {
        }

        /// <summary>
        /// Protected so that derived models with the same command set can pass their own display
        /// name.
        /// </summary>
        protected OhausAdventurer(string name)
            : base(name)
        {
            ImmediateWeightCommand = new byte[] { 0x4F, 0x53, 0x0D, 0x0A };                    // OS <CR><LF>
            StableWeightCommand = new byte[] { 0x31, 0x53, 0x0D, 0x0A };                       // 1S <CR><LF>
            StableWeightResponsePattern = pattern;
            ImmediateWeightResponsePattern = pattern;
        }

        /// <summary>
        /// GenericClone is given the derived type so the copy keeps this model's concrete type.
        /// </summary>
        public override object Clone()
        {
            OhausAdventurer clonedProtocol = null;
            return GenericClone<OhausAdventurer>(ref clonedProtocol);
        }

        // Test
        [Conditional("DEBUG")]
        protected void TestProtocol()
        {
            // Tare
            //   can not display

            // Unit
            //   can not display
        }
    }
}
