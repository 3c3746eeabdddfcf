using System.Linq;
using LanleTia.Support;
using LanleTia.DocumentLibrary.FileTypes;

namespace LanleTia.HistoryItems
{
    /// <summary>
    /// Represents a generic history item used by the HistoryControl to track navigation history of a control.
    /// </summary>
    class HistoryItem : Controls.HistoryNavigator.IHistoryItem
    {
        #region properties
        public bool ShowRootFolder { get; set; }
        #endregion

        #region interface methods

        /// <summary>
        /// Compares two IHistoryItems to see if they should be considered the same.
        /// </summary>
        public virtual bool AreEqual(Controls.HistoryNavigator.IHistoryItem toCompare)
        {
            HistoryItem candidate = toCompare as HistoryItem;

            if (candidate == null)
                return false;

            // Plain items are equal only when both show the root folder; any other pair is
            // unequal.
            if (this.ShowRootFolder == true && candidate.ShowRootFolder == true)
                return true;

            return false;
        }

        /// <summary>
        /// Tells the HistoryControl if you can navigate to this HistotyItem. This allows you to skip and 
        /// possibly remove a HistoryItem from the history lists if it's not usable anymore.
        /// </summary>
        public virtual bool AllowToNavigateToHere(Controls.HistoryNavigator.IHistoryItem originHistoryItem)
        {
            // A null origin blocks navigation, so the first navigation must supply an origin item.
            if (originHistoryItem == null)
                return false;

            return true;
        }

        /// <summary>
        /// Tells the HistoryControl if you can navigate away from this HistotyItem. This allows you to run
        /// possible shutdown code for this ISite implementation, or known to refresh the parent control
        /// with other information.
        /// </summary>
        public virtual bool AllowNavigationFromHere(Controls.HistoryNavigator.IHistoryItem destinationHistoryItem)
        {
            return true;
        }

        /// <summary>
        /// Verifies that the underlying data being pointed to by the HistoryItem is valid. If it's not
        /// the HistoryControl removes the item from the active history lists. This method should NOT
        /// take any action on the parent control.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }
        #endregion
    }
    #region site items
    /// <summary>
    /// Implementation of HistoryItem for LanleTia database navigation.
    /// </summary>
    class SiteHistoryItem : HistoryItem
    {
        #region properties
        public string Folder { get; set; }
        public DocumentLibrary.ISite Site { get; set; }
        public double VerticalScrollBarOffset { get; set; }
        #endregion

        #region interface methods
        /// <summary>
        /// Compares two IHistoryItems to see if they should be considered the same.
        /// </summary>
        public override bool AreEqual(Controls.HistoryNavigator.IHistoryItem toCompare)
        {
            SiteHistoryItem candidate = toCompare as SiteHistoryItem;

            if (candidate == null)
                return false;

            // Equality depends only on the folder string. Two items with the same folder on
            // different sites count as equal.
            if (this.Folder == candidate.Folder)
                return true;

            return false;
        }

        /// <summary>
        /// Tells the HistoryControl if you can navigate to this HistotyItem. This allows you to skip and 
        /// possibly remove a HistoryItem from the history lists if it's not usable anymore.
        /// </summary>
        public override bool AllowToNavigateToHere(Controls.HistoryNavigator.IHistoryItem originHistoryItem)
        {
            // Navigation to an item whose site has gone is refused, so it can be skipped or
            // removed from the history.
            if (this.Validate() == false)
                return false;

            return base.AllowToNavigateToHere(originHistoryItem);
        }

        /// <summary>
        /// Tells the HistoryControl if you can navigate away from this HistotyItem. This allows you to run
        /// possible shutdown code for this ISite implementation, or known to refresh the parent control
        /// with other information.
        /// </summary>
        public override bool AllowNavigationFromHere(Controls.HistoryNavigator.IHistoryItem destinationHistoryItem)
        {
            return base.AllowNavigationFromHere(destinationHistoryItem);
        }

        /// <summary>
        /// Verifies that the underlying data being pointed to by the HistoryItem is valid. If it's not
        /// the HistoryControl removes the item from the active history lists. This method should NOT
        /// take any action on the parent control.
        /// </summary>
        public override bool Validate()
        {
            if (this.Site == null)
                return false;

            // Only the concrete Site type can be checked for disposal; any other ISite
            // implementation is treated as invalid.
            DocumentLibrary.Site site = this.Site as DocumentLibrary.Site;

            if (site == null)
                return false;

            if (site.IsDisposed == true)
                return false;

            if (base.Validate() == false)
                return false;

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Special version of the SiteHistoryItem for the home item.
    /// </summary>
    class HomeHistoryItem : SiteHistoryItem
    {
        public override bool Validate()
        {
            // If the site is null, then this is the home location, treat it that way.
            if (this.Site != null)
                return false;

            return true;
        }

        /// <summary>
        /// Home is always equal to itself.
        /// </summary>
        public override bool AreEqual(Controls.HistoryNavigator.IHistoryItem toCompare)
        {
            // Any two home items are equal, whatever their folder or scroll offset.
            HomeHistoryItem candidate = toCompare as HomeHistoryItem;

            if (candidate == null)
                return false;

            return true;
        }
    }
    #endregion
}
