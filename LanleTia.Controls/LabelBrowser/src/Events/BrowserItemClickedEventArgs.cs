using System;

namespace LanleTia.Controls.LabelBrowser.Events
{
    public class BrowserItemClickedEventArgs : EventArgs
    {
        public BrowserItemClickedEventArgs(IBrowserItem clickedItem)
        {
            ClickedItem = clickedItem;
        }

        /// <summary>
        /// LabelBrowser never raises its event with a null item.
        /// </summary>
        public IBrowserItem ClickedItem { get; private set; }
    }
}
