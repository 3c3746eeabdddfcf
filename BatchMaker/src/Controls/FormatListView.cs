using System;
using System.Windows.Forms;

namespace Seagull.Framework.Controls
{
    /// <summary>A list view that also tells its single selected item and its selection's range.</summary>
    public class FormatListView : ListView
    {
        public FormatListView()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
        }

        /// <summary>The selected item when exactly one is selected, else null.</summary>
        public ListViewItem SelectedItem
        {
            get { return SelectedItems.Count == 1 ? SelectedItems[0] : null; }
        }

        /// <summary>The lowest and highest selected index; -1 for both when nothing is selected.</summary>
        public void GetMinAndMaxSelectedIndices(out int minIndex, out int maxIndex)
        {
            minIndex = -1;
            maxIndex = -1;
            foreach (int index in SelectedIndices)
            {
                if (minIndex < 0 || index < minIndex)
                    minIndex = index;
                if (index > maxIndex)
                    maxIndex = index;
            }
        }
    }
}
