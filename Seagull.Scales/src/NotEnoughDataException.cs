/*
 * Signals that too few readings exist to measure a spread; the message comes from the resource
 * strings.
 */
using System;

using Seagull.Scales.Properties;

namespace Seagull.Scales
{
    public class NotEnoughDataException : ApplicationException
    {
        public NotEnoughDataException()
            : base(Seagull.Scales.Properties.Resources.IdsNotEnoughDataException)
        {
        }
    }
}
