namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// A document or folder of a library.
    /// </summary>
    public class DocumentBrowserItem : BrowserItemBase
    {
        private bool m_showInfoInToolTip;
        private bool m_showCommentInToolTip;
        private bool m_isFolder;
        /// <summary>
        /// Starts on, so names show in full until the browser sets it.
        /// </summary>
        private bool m_showExtension = true;

        public DocumentBrowserItem(string name)
        {
            Name = name;
        }

        public bool ShowInfoInToolTip
        {
            get { return m_showInfoInToolTip; }
            set { m_showInfoInToolTip = value; OnPropertyChanged("ShowInfoInToolTip"); }
        }

        public bool ShowCommentInToolTip
        {
            get { return m_showCommentInToolTip; }
            set { m_showCommentInToolTip = value; OnPropertyChanged("ShowCommentInToolTip"); }
        }

        public bool IsFolder
        {
            get { return m_isFolder; }
            // DisplayName is raised too, since folders always show their full name.
            set { m_isFolder = value; OnPropertyChanged("IsFolder"); OnPropertyChanged("DisplayName"); }
        }

        /// <summary>
        /// Set by the browser from its ShowExtension.
        /// </summary>
        public bool ShowExtension
        {
            get { return m_showExtension; }
            set { m_showExtension = value; OnPropertyChanged("ShowExtension"); OnPropertyChanged("DisplayName"); }
        }

        /// <summary>
        /// The name, without its extension for documents while extensions are hidden.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Folder names are returned whole, dots included: "Labels.v2" stays "Labels.v2".
                // Null or empty names are returned unchanged.
                if (m_showExtension || m_isFolder || string.IsNullOrEmpty(Name))
                {
                    return Name;
                }
                // Only the last extension is dropped: "Box.label.lbl" shows as "Box.label".
                return System.IO.Path.GetFileNameWithoutExtension(Name);
            }
        }
    }
}
