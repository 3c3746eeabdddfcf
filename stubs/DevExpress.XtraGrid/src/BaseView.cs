// Replacement for the DevExpress XtraGrid base view: a view of a grid control's data, drawn by a
// WinForms DataGridView.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : System.ComponentModel.Component
    {
        private readonly DataGridView m_grid = new DataGridView();

        protected BaseView()
        {
        }

        /// <summary>The grid control that shows this view.</summary>
        public GridControl GridControl { get; set; }

        public string Name { get; set; }

        /// <summary>The WinForms grid that draws the view.</summary>
        internal DataGridView Grid
        {
            get { return m_grid; }
        }

        internal abstract void SetDataSource(object dataSource);
    }
}
