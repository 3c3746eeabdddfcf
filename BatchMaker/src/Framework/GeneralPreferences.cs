using System;
using System.Globalization;
using System.Threading;

namespace Seagull.Framework.Setup
{
    public delegate void DelegateCulture(CultureInfo culture);

    /// <summary>
    /// The program's language: the current culture, and the events raised around a change of it.
    /// </summary>
    public static class GeneralPreferences
    {
        public static event DelegateCulture BeforeLanguageChanging;
        public static event DelegateCulture LanguageChanging;
        public static event DelegateCulture LanguageChanged;

        public static CultureInfo CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                // BeforeLanguageChanging handlers still see the old culture, while
                // LanguageChanging and LanguageChanged see the new one. Only the calling thread's
                // UI culture changes.
                if (BeforeLanguageChanging != null)
                    BeforeLanguageChanging(value);
                Thread.CurrentThread.CurrentUICulture = value;
                if (LanguageChanging != null)
                    LanguageChanging(value);
                if (LanguageChanged != null)
                    LanguageChanged(value);
            }
        }
    }
}
