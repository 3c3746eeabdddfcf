using System;
using System.Globalization;

namespace Seagull.Framework.Interfaces
{
    /// <summary>A window whose texts can be shown again in another language.</summary>
    public interface ILocalizable
    {
        void Localize(CultureInfo culture);
    }
}
