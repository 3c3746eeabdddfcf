// Replacement for the DevExpress XtraGrid context-menu event: the menu to fill and the row it is for.
using System;
using DevExpress.XtraGrid.Menu;

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        private readonly GridViewMenu m_menu;
        private readonly GridHitInfo m_hitInfo;

        public PopupMenuShowingEventArgs(GridViewMenu menu, GridHitInfo hitInfo)
        {
            m_menu = menu;
            m_hitInfo = hitInfo;
        }

        public GridViewMenu Menu
        {
            get { return m_menu; }
        }

        public GridHitInfo HitInfo
        {
            get { return m_hitInfo; }
        }
    }

    /// <summary>Where in the view the mouse was: the row's handle.</summary>
    public class GridHitInfo
    {
        private readonly int m_rowHandle;

        public GridHitInfo(int rowHandle)
        {
            m_rowHandle = rowHandle;
        }

        public int RowHandle
        {
            get { return m_rowHandle; }
        }
    }
}
