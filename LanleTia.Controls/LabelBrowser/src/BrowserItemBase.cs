using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LanleTia.Controls.LabelBrowser
{
    /// <summary>
    /// What the browser's item templates and tool tips bind to; every change is reported so
    /// images and comments loaded later show up.
    /// </summary>
    public abstract class BrowserItemBase : IBrowserItem, INotifyPropertyChanged
    {
        private object m_data;
        private string m_name;
        private BitmapSource m_image;
        private string m_comment;
        private bool m_showToolTip;
        private ResourceDictionary m_customToolTipResourceDictionary;
        private object m_siteData;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Data
        {
            get { return m_data; }
            set { m_data = value; OnPropertyChanged("Data"); }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; OnPropertyChanged("Name"); OnPropertyChanged("DisplayName"); }
        }

        public virtual string DisplayName
        {
            get { return m_name; }
        }

        public BitmapSource Image
        {
            get { return m_image; }
            set { m_image = value; OnPropertyChanged("Image"); }
        }

        public string Comment
        {
            get { return m_comment; }
            set { m_comment = value; OnPropertyChanged("Comment"); }
        }

        public bool ShowToolTip
        {
            get { return m_showToolTip; }
            set { m_showToolTip = value; OnPropertyChanged("ShowToolTip"); }
        }

        /// <summary>
        /// Holds the tool tip template under the key LabelBrowser.ToolTipTemplateKey.
        /// </summary>
        public ResourceDictionary CustomToolTipResourceDictionary
        {
            get { return m_customToolTipResourceDictionary; }
            set { m_customToolTipResourceDictionary = value; OnPropertyChanged("CustomToolTipResourceDictionary"); }
        }

        /// <summary>
        /// The contents of the folder or library the item stands for, once loaded (for counts in
        /// the tool tip).
        /// </summary>
        public object SiteData
        {
            get { return m_siteData; }
            set { m_siteData = value; OnPropertyChanged("SiteData"); }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
