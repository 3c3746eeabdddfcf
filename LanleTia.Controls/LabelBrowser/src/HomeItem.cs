namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// A library on the home page.
    /// </summary>
    public class HomeItem : BrowserItemBase
    {
        /// <summary>
        /// Both flags start off. Each setter raises on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        private bool m_showInfo;
        private bool m_showComment;

        public bool ShowInfo
        {
            get { return m_showInfo; }
            set { m_showInfo = value; OnPropertyChanged("ShowInfo"); }
        }

        public bool ShowComment
        {
            get { return m_showComment; }
            set { m_showComment = value; OnPropertyChanged("ShowComment"); }
        }
    }
}
