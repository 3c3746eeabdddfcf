// Replacement for the DevExpress XtraGrid column view: rows of the data source in columns, sorted
// by the columns' sort orders, edited in place; the grid layout is kept in the registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using Microsoft.Win32;

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnView : BaseView
    {
        private readonly GridColumnCollection m_columns;
        private DataView m_dataView;
        private IList m_list;
        private bool m_refreshing;
        private bool m_writing;

        public ColumnView()
        {
            m_columns = new GridColumnCollection(this);
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.RowHeadersVisible = false;
            Grid.AutoGenerateColumns = false;
            Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            Grid.CellValueChanged += Grid_CellValueChanged;
            Grid.CurrentCellDirtyStateChanged += Grid_CurrentCellDirtyStateChanged;
            Grid.ColumnWidthChanged += Grid_ColumnWidthChanged;
        }

        public GridColumnCollection Columns
        {
            get { return m_columns; }
        }

        /// <summary>Compares two values of a column whose SortMode is Custom.</summary>
        public event CustomColumnSortEventHandler CustomColumnSort;

        /// <summary>Ends the in-place edit, keeping the edited value.</summary>
        public void CloseEditor()
        {
            Grid.EndEdit();
        }

        /// <summary>Writes the focused row's edited values to the data source.</summary>
        public void UpdateCurrentRow()
        {
            Grid.EndEdit();
            if (Grid.CurrentRow != null)
                WriteRow(Grid.CurrentRow);
        }

        public void SaveLayoutToRegistry(string path)
        {
            // Only each column's width and sort order are saved, keyed by field name. A DevExpress
            // layout keeps much more of the view, such as column order and visibility.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
            {
                foreach (GridColumn column in m_columns)
                {
                    key.SetValue(column.FieldName + ".Width", column.Width);
                    key.SetValue(column.FieldName + ".SortOrder", (int)column.SortOrder);
                }
            }
        }

        public void RestoreLayoutFromRegistry(string path)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key == null)
                    return;
                foreach (GridColumn column in m_columns)
                {
                    object width = key.GetValue(column.FieldName + ".Width");
                    if (width is int)
                        column.Width = (int)width;
                    object sortOrder = key.GetValue(column.FieldName + ".SortOrder");
                    if (sortOrder is int)
                        column.SortOrder = (ColumnSortOrder)(int)sortOrder;
                }
            }
        }

        internal override void SetDataSource(object dataSource)
        {
            if (m_dataView != null)
                m_dataView.ListChanged -= DataView_ListChanged;
            m_dataView = dataSource as DataView;
            if (m_dataView == null && dataSource is DataTable)
                m_dataView = ((DataTable)dataSource).DefaultView;
            m_list = m_dataView != null ? m_dataView : dataSource as IList;
            if (m_list == null && dataSource is IListSource)
                m_list = ((IListSource)dataSource).GetList();
            if (m_dataView != null)
            {
                m_dataView.ListChanged += DataView_ListChanged;
                // like the grid it replaces, a view without columns shows every field of the source
                if (m_columns.Count == 0)
                {
                    foreach (DataColumn dataColumn in m_dataView.Table.Columns)
                    {
                        GridColumn column = new GridColumn();
                        column.FieldName = dataColumn.ColumnName;
                        m_columns.Add(column);
                    }
                }
            }
            RefreshColumns();
        }

        internal void RefreshColumns()
        {
            if (m_refreshing)
                return;
            m_refreshing = true;
            try
            {
                Grid.Rows.Clear();
                Grid.Columns.Clear();
                foreach (GridColumn column in m_columns)
                {
                    DataGridViewColumn gridColumn;
                    if (FieldType(column) == typeof(bool))
                        gridColumn = new DataGridViewCheckBoxColumn();
                    else
                        gridColumn = new DataGridViewTextBoxColumn();
                    gridColumn.Name = column.FieldName;
                    gridColumn.HeaderText = column.Caption;
                    gridColumn.Visible = column.Visible;
                    gridColumn.Width = column.Width;
                    gridColumn.ReadOnly = !column.OptionsColumn.AllowEdit;
                    gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                    gridColumn.Tag = column;
                    Grid.Columns.Add(gridColumn);
                }
            }
            finally
            {
                m_refreshing = false;
            }
            RefreshData();
        }

        /// <summary>Fills the grid's rows from the data source, in sort order.</summary>
        internal void RefreshData()
        {
            if (m_refreshing || m_list == null || Grid.Columns.Count != m_columns.Count)
                return;
            m_refreshing = true;
            try
            {
                Grid.Rows.Clear();
                List<object> rows = new List<object>();
                foreach (object row in m_list)
                    rows.Add(row);
                rows.Sort(CompareRows);
                foreach (object row in rows)
                {
                    object[] values = new object[m_columns.Count];
                    for (int i = 0; i < m_columns.Count; i++)
                        values[i] = GetValue(row, m_columns[i].FieldName);
                    int index = Grid.Rows.Add(values);
                    Grid.Rows[index].Tag = row;
                }
                foreach (DataGridViewColumn gridColumn in Grid.Columns)
                {
                    ColumnSortOrder order = ((GridColumn)gridColumn.Tag).SortOrder;
                    gridColumn.HeaderCell.SortGlyphDirection = order == ColumnSortOrder.Ascending ? SortOrder.Ascending
                        : order == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                }
            }
            finally
            {
                m_refreshing = false;
            }
        }

        private int CompareRows(object row1, object row2)
        {
            // Sorted columns take precedence in collection order here, whereas DevExpress goes by
            // each column's SortIndex.
            foreach (GridColumn column in m_columns)
            {
                if (column.SortOrder == ColumnSortOrder.None)
                    continue;
                object value1 = GetValue(row1, column.FieldName);
                object value2 = GetValue(row2, column.FieldName);
                int result;
                CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(column, value1, value2);
                if (column.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
                    CustomColumnSort(this, e);
                if (e.Handled)
                    result = e.Result;
                else if (value1 == null)
                    result = value2 == null ? 0 : -1;
                else if (value2 == null)
                    result = 1;
                else if (value1 is IComparable && value1.GetType() == value2.GetType())
                    result = ((IComparable)value1).CompareTo(value2);
                else
                    result = String.Compare(value1.ToString(), value2.ToString(), StringComparison.CurrentCulture);
                if (result != 0)
                    return column.SortOrder == ColumnSortOrder.Descending ? -result : result;
            }
            return 0;
        }

        private static object GetValue(object row, string fieldName)
        {
            DataRowView rowView = row as DataRowView;
            object value = null;
            if (rowView != null)
                value = rowView.Row.RowState == DataRowState.Deleted ? null : rowView[fieldName];
            else if (row != null)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(row)[fieldName];
                value = property != null ? property.GetValue(row) : null;
            }
            return value is DBNull ? null : value;
        }

        private Type FieldType(GridColumn column)
        {
            if (m_dataView != null && m_dataView.Table.Columns.Contains(column.FieldName))
                return m_dataView.Table.Columns[column.FieldName].DataType;
            return typeof(string);
        }

        private void WriteRow(DataGridViewRow gridRow)
        {
            DataRowView rowView = gridRow.Tag as DataRowView;
            if (rowView == null)
                return;
            m_writing = true;
            try
            {
                foreach (DataGridViewCell cell in gridRow.Cells)
                {
                    GridColumn column = (GridColumn)Grid.Columns[cell.ColumnIndex].Tag;
                    object value = cell.Value ?? DBNull.Value;
                    if (!Equals(rowView.Row[column.FieldName], value))
                        rowView.Row[column.FieldName] = value;
                }
            }
            finally
            {
                m_writing = false;
            }
            // what the row's handlers changed while it was written shows in the grid
            m_refreshing = true;
            try
            {
                foreach (DataGridViewCell cell in gridRow.Cells)
                {
                    object value = GetValue(rowView, ((GridColumn)Grid.Columns[cell.ColumnIndex].Tag).FieldName);
                    if (!Equals(cell.Value, value))
                        cell.Value = value;
                }
            }
            finally
            {
                m_refreshing = false;
            }
        }

        private void DataView_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (!m_writing)
                RefreshData();
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!m_refreshing && e.RowIndex >= 0)
                WriteRow(Grid.Rows[e.RowIndex]);
        }

        private void Grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // a check box's new value is written at once, not when the cell is left
            if (Grid.IsCurrentCellDirty && Grid.CurrentCell is DataGridViewCheckBoxCell)
                Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            GridColumn clicked = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
            // Any header click sorts by the clicked column alone, toggling between ascending and
            // descending. DevExpress adds a column to a sort of several columns on Shift+click and
            // clears the sort on Ctrl+click.
            ColumnSortOrder order = clicked.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            m_refreshing = true;
            foreach (GridColumn column in m_columns)
                column.SortOrder = ColumnSortOrder.None;
            clicked.SortOrder = order;
            m_refreshing = false;
            RefreshData();
        }

        private void Grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!m_refreshing && e.Column.Tag is GridColumn)
            {
                m_refreshing = true;
                ((GridColumn)e.Column.Tag).Width = e.Column.Width;
                m_refreshing = false;
            }
        }
    }
}
