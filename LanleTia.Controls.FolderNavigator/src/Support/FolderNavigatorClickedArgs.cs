/*
 * Event data that hands one settable folder node to event handlers.
 */
using System;

namespace LanleTia.Controls.FolderNavigator.Support
{
    public class FolderNavigatorClickedArgs : EventArgs
    {
        public IFolderNode SelectedNode { get; set; }
    }
}
