namespace Seagull.Scales
{
    /// <summary>
    /// Reuses the commands and reply pattern set up by OhausAdventurer, changing only the display
    /// name.
    /// </summary>
    public class OhausCHBx11 : OhausAdventurer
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
        public OhausCHBx11()
            : base("Ohaus CHBx11")
        {
        }

        /// <summary>
        /// Overridden so that a clone is an OhausCHBx11 and not the base OhausAdventurer type.
        /// </summary>
        public override object Clone()
        {
            OhausCHBx11 clonedProtocol = null;
            return GenericClone<OhausCHBx11>(ref clonedProtocol);
        }
    }
}
