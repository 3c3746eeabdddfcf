// Replacement for the DevExpress XtraGrid column: a field of the data source shown by a view.
using System;
using DevExpress.Data;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private readonly OptionsColumn m_options = new OptionsColumn();
        private ColumnSortOrder m_sortOrder = ColumnSortOrder.None;
        private string m_caption;
        private bool m_visible = true;
        private int m_width = 100;
        private int m_groupIndex = -1;

        public GridColumn()
        {
        }

        internal DevExpress.XtraGrid.Views.Base.ColumnView View { get; set; }

        public string FieldName { get; set; }

        public string Name { get; set; }

        public string Caption
        {
            get { return m_caption ?? FieldName; }
            set { m_caption = value; Changed(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; Changed(); }
        }

        /// <summary>The column's level in the grouping; -1 when the rows are not grouped by it.</summary>
        public int GroupIndex
        {
            get { return m_groupIndex; }
            set { m_groupIndex = value; }
        }

        public int Width
        {
            get { return m_width; }
            set { m_width = value; Changed(); }
        }

        public ColumnSortMode SortMode { get; set; }

        public ColumnSortOrder SortOrder
        {
            get { return m_sortOrder; }
            set
            {
                m_sortOrder = value;
                if (View != null)
                    View.RefreshData();
            }
        }

        public OptionsColumn OptionsColumn
        {
            get { return m_options; }
        }

        private void Changed()
        {
            if (View != null)
                View.RefreshColumns();
        }
    }

    /// <summary>What the user may do with a column.</summary>
    public class OptionsColumn
    {
        public OptionsColumn()
        {
            AllowEdit = true;
        }

        public bool AllowEdit { get; set; }
    }
}
