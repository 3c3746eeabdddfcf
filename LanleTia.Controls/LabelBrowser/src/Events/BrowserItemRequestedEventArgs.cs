using System;

namespace LanleTia.Controls.LabelBrowser.Events
{
    /// <summary>
    /// An item is about to be shown; its owner may now load its image and comment.
    /// </summary>
    public class BrowserItemRequestedEventArgs : EventArgs
    {
        public BrowserItemRequestedEventArgs(IBrowserItem requestedItem)
        {
            RequestedItem = requestedItem;
        }

        public IBrowserItem RequestedItem { get; private set; }
    }
}
