namespace LanleTia.Controls.HistoryNavigator
{
    /// <summary>
    /// One stop in the navigation history; the owner of the control implements it.
    /// </summary>
    public interface IHistoryItem
    {
        /// <summary>
        /// True when both items stand for the same place, so adding it again adds no new stop.
        /// </summary>
        bool AreEqual(IHistoryItem toCompare);

        /// <summary>
        /// False skips this item when moving to it from the origin.
        /// </summary>
        bool AllowToNavigateToHere(IHistoryItem originHistoryItem);

        /// <summary>
        /// False keeps the user on this item (e.g. unsaved changes).
        /// </summary>
        bool AllowNavigationFromHere(IHistoryItem destinationHistoryItem);

        /// <summary>
        /// False removes the item from the history when it is met.
        /// </summary>
        bool Validate();
    }
}
