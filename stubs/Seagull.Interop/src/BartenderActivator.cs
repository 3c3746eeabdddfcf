// Stand-in for the maker's interop helper that starts the label engine through its licensed
// activation. The stand-in holds no activation, so it always refuses; callers then create the
// application the standard way.
using System;

namespace Seagull.Interop
{
    public static class BartenderActivator
    {
        public static BarTender.Application Activate(string dataMember1, string dataMember2)
        {
            throw new UnauthorizedAccessException("The label engine cannot be activated on this machine.");
        }
    }
}
