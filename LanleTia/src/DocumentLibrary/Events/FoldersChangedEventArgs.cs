/*
 * Carries a library folder change to event handlers: the action taken plus either the folder's
 * location data, that data with the folder's previous name, or only a folder name.
 */
using System;
using LanleTia.Support;

namespace LanleTia.DocumentLibrary.Events
{
    /// <summary>
    /// Used for changes to the template data.
    /// </summary>
    public class FoldersChangedEventArgs : EventArgs
    {
        public FoldersChangedEventArgs(LibraryChangeAction actionType, LocationData locationData)
        {
            this.ActionType = actionType;
            this.FolderData = locationData;
        }

        /// <summary>
        /// OldFolderName is set only by this constructor; the other two forms leave it null.
        /// </summary>
        public FoldersChangedEventArgs(LibraryChangeAction actionType, LocationData locationData, string oldFolderName)
        {
            this.ActionType = actionType;
            this.FolderData = locationData;
            this.OldFolderName = oldFolderName;
        }

        /// <summary>
        /// This form leaves FolderData and OldFolderName null, so handlers must check which fields
        /// were filled for the given action.
        /// </summary>
        public FoldersChangedEventArgs(LibraryChangeAction actionType, string folderName)
        {
            this.ActionType = actionType;
            this.FolderName = folderName;
        }

        #region properties
        public LibraryChangeAction ActionType { get; private set; }
        public LocationData FolderData { get; private set; }
        public string FolderName { get; private set; }
        public string OldFolderName { get; private set; }
        #endregion
    }
}
