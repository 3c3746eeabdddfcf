// Compares strings the way people read them: runs of digits by their value, so "Printer 2"
// sorts before "Printer 10"; other characters without regard to case.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Seagull.Framework.Utility
{
    public class NaturalStringComparer : IComparer<string>
    {
        public NaturalStringComparer()
        {
        }

        public int Compare(string x, string y)
        {
            // null sorts before any string, and two nulls are equal.
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (Char.IsDigit(x[i]) && Char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && Char.IsDigit(x[i])) i++;
                    while (j < y.Length && Char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped, so "a007" and "a7" compare equal. Digit runs are
                    // compared as text, so no run length can overflow.
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    // A longer run is the larger number: "10" against "2" gives 2 - 1 = 1.
                    if (numberX.Length != numberY.Length)
                        return numberX.Length - numberY.Length;
                    int result = String.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                        return result;
                }
                else
                {
                    int result = String.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }
            // What remains decides: "ab" against "abc" gives 0 - 1 = -1.
            return (x.Length - i) - (y.Length - j);
        }
    }
}
