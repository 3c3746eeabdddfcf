// Replacement for the DevExpress XtraGrid grid view.
using System;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : DevExpress.XtraGrid.Views.Base.ColumnView
    {
        public GridView()
        {
        }
    }
}
