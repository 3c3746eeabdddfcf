// Replacement for the DevExpress XtraGrid: the columns of a view.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> m_columns = new List<GridColumn>();
        private readonly DevExpress.XtraGrid.Views.Base.ColumnView m_view;

        internal GridColumnCollection(DevExpress.XtraGrid.Views.Base.ColumnView view)
        {
            m_view = view;
        }

        public int Count
        {
            get { return m_columns.Count; }
        }

        public GridColumn this[int index]
        {
            get { return m_columns[index]; }
        }

        public GridColumn this[string fieldName]
        {
            get { return m_columns.Find(c => String.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Add(GridColumn column)
        {
            column.View = m_view;
            m_columns.Add(column);
            m_view.RefreshColumns();
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn column in columns)
                Add(column);
        }

        public IEnumerator<GridColumn> GetEnumerator()
        {
            return m_columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
