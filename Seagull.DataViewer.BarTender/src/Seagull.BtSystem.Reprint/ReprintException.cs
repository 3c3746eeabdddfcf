// A reprint that cannot be made from the print history (its job or a label is gone).
using System;

namespace Seagull.BtSystem.Reprint
{
    public class ReprintException : Exception
    {
        public ReprintException(string message)
            : base(message)
        {
        }
    }
}
