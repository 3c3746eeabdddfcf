// Replacement for the DevExpress XtraGrid grid control: a panel that shows its main view.
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl
    {
        private BaseView m_mainView;
        private object m_dataSource;

        public GridControl()
        {
        }

        /// <summary>The view that shows the data; the designer sets it.</summary>
        public BaseView MainView
        {
            get { return m_mainView; }
            set
            {
                if (m_mainView != null)
                    Controls.Remove(m_mainView.Grid);
                m_mainView = value;
                if (m_mainView != null)
                {
                    m_mainView.GridControl = this;
                    m_mainView.Grid.Dock = DockStyle.Fill;
                    Controls.Add(m_mainView.Grid);
                    m_mainView.SetDataSource(m_dataSource);
                }
            }
        }

        /// <summary>The data shown: a DataView, a DataTable or another IList.</summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                if (m_mainView != null)
                    m_mainView.SetDataSource(value);
            }
        }
    }
}
