/*
 * Signals that no tracked reading falls inside a requested time window; the message comes from the
 * resource strings.
 */
using System;

using Seagull.Scales.Properties;

namespace Seagull.Scales
{
    public class NoDataInTimeWindowException : ApplicationException
    {
        public NoDataInTimeWindowException()
            : base(Seagull.Scales.Properties.Resources.IdsNoDataInTimeWindowException)
        {
        }
    }
}
