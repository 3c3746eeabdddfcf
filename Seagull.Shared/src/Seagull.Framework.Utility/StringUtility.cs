// String comparisons and hashes that do not depend on the current culture.
using System;

namespace Seagull.Framework.Utility
{
    public static class StringUtility
    {
        public static bool EqualInvariantCultureIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A hash of the text that is the same in every process and on every machine (unlike
        /// string.GetHashCode); 0 for null.
        /// </summary>
        public static int CalcHashCode(string text)
        {
            if (text == null)
            {
                return 0;
            }
            unchecked
            {
                int hash = 17;
                foreach (char c in text)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }
    }
}
