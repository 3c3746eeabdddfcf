using System;

namespace LanleTia.Controls.HistoryNavigator
{
    public delegate void HistoryEventHandler(object sender, HistoryEventArgs e);

    /// <summary>
    /// The item navigated to and the one left.
    /// </summary>
    public class HistoryEventArgs : EventArgs
    {
        public IHistoryItem CurrentNavigationItem { get; set; }

        public IHistoryItem LastViewedNavigationItem { get; set; }
    }
}
