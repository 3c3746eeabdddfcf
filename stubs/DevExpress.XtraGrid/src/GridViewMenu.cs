// Replacement for the DevExpress XtraGrid view menu: the context menu of a grid view.
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Menu
{
    public class GridViewMenu : DXPopupMenu
    {
        private readonly GridView m_view;

        public GridViewMenu(GridView view)
        {
            m_view = view;
        }

        public GridView View
        {
            get { return m_view; }
        }
    }
}
