using System;
using System.Collections;
using System.IO;

namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// The browser's sort orders.
    /// </summary>
    public static class DocumentBrowserSorter
    {
        /// <summary>
        /// Documents before folders, documents grouped by extension, then by name.
        /// </summary>
        public class CompareByType : IComparer
        {
            public int Compare(object x, object y)
            {
                // Objects that are not IBrowserItem become null and sort as nameless documents.
                IBrowserItem first = x as IBrowserItem;
                IBrowserItem second = y as IBrowserItem;
                // false sorts before true, so documents come first and folders after. Items other
                // than DocumentBrowserItem count as documents.
                int result = IsFolder(first).CompareTo(IsFolder(second));
                if (result == 0)
                {
                    // Folders and nameless items have an empty extension, which sorts before any
                    // other: "a" comes before "b.lbl".
                    result = string.Compare(Extension(first), Extension(second), StringComparison.CurrentCultureIgnoreCase);
                }
                if (result == 0)
                {
                    // Within one extension the order is by name, with case ignored: "b.lbl" comes
                    // before "C.lbl".
                    result = CompareByName.CompareNames(first, second);
                }
                return result;
            }

            private static bool IsFolder(IBrowserItem item)
            {
                DocumentBrowserItem document = item as DocumentBrowserItem;
                return document != null && document.IsFolder;
            }

            private static string Extension(IBrowserItem item)
            {
                if (item == null || string.IsNullOrEmpty(item.Name) || IsFolder(item))
                {
                    return string.Empty;
                }
                return Path.GetExtension(item.Name);
            }
        }

        /// <summary>
        /// By name, ignoring case.
        /// </summary>
        public class CompareByName : IComparer
        {
            public int Compare(object x, object y)
            {
                return CompareNames(x as IBrowserItem, y as IBrowserItem);
            }

            internal static int CompareNames(IBrowserItem first, IBrowserItem second)
            {
                // A null item counts as a null name, which sorts before any name. Two nulls
                // compare equal.
                return string.Compare(first == null ? null : first.Name, second == null ? null : second.Name, StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }
}
