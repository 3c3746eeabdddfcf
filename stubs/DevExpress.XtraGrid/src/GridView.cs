// Replacement for the DevExpress XtraGrid grid view.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : DevExpress.XtraGrid.Views.Base.ColumnView
    {
        public GridView()
        {
            Grid.MultiSelect = true;
            Grid.CellMouseDown += Grid_CellMouseDown;
        }

        /// <summary>Raised before a row's context menu opens; handlers add its items.</summary>
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        /// <summary>The number of rows shown (data rows; this grid does not draw group rows).</summary>
        public int RowCount
        {
            get { return Grid.Rows.Count; }
        }

        /// <summary>The data object of a row, or null for a handle that names no row.</summary>
        public object GetRow(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= Grid.Rows.Count)
                return null;
            return Grid.Rows[rowHandle].Tag;
        }

        /// <summary>A data row's level is the number of grouping columns.</summary>
        public int GetRowLevel(int rowHandle)
        {
            int level = 0;
            foreach (GridColumn column in Columns)
            {
                if (column.GroupIndex >= 0)
                    level++;
            }
            return level;
        }

        public int[] GetSelectedRows()
        {
            List<int> rows = new List<int>();
            foreach (DataGridViewRow row in Grid.SelectedRows)
                rows.Add(row.Index);
            rows.Sort();
            return rows.ToArray();
        }

        public void SelectRow(int rowHandle)
        {
            if (rowHandle >= 0 && rowHandle < Grid.Rows.Count)
                Grid.Rows[rowHandle].Selected = true;
        }

        /// <summary>
        /// Builds the context menu of a row, lets the handlers fill it, and returns it.
        /// </summary>
        public GridViewMenu CreateRowMenu(int rowHandle)
        {
            GridViewMenu menu = new GridViewMenu(this);
            if (PopupMenuShowing != null)
                PopupMenuShowing(this, new PopupMenuShowingEventArgs(menu, new GridHitInfo(rowHandle)));
            return menu;
        }

        private void Grid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex < 0)
                return;
            if (!Grid.Rows[e.RowIndex].Selected)
            {
                Grid.ClearSelection();
                Grid.Rows[e.RowIndex].Selected = true;
            }
            GridViewMenu menu = CreateRowMenu(e.RowIndex);
            if (menu.Items.Count > 0)
                menu.ToContextMenuStrip().Show(Grid, Grid.PointToClient(Control.MousePosition));
        }
    }
}
