using LanleTia.UI.Windows;

namespace LanleTia.HistoryItems
{
    /// <summary>
    /// The administrative setup page in the history. Leaving it asks the setup panel whether its
    /// unsaved changes may be left (save, discard or stay).
    /// </summary>
    class AdminHistoryItem : HistoryItem
    {
        public LanleTiaSetupWindow AdminWindow { get; set; }

        /// <summary>
        /// Any two admin items are the same place.
        /// </summary>
        public override bool AreEqual(Controls.HistoryNavigator.IHistoryItem toCompare)
        {
            return toCompare is AdminHistoryItem;
        }

        public override bool AllowNavigationFromHere(Controls.HistoryNavigator.IHistoryItem destinationHistoryItem)
        {
            if (AdminWindow != null && AdminWindow.IsVisible && !AdminWindow.OkToLeave())
            {
                return false;
            }
            return base.AllowNavigationFromHere(destinationHistoryItem);
        }
    }
}
