using System;
using System.Windows;
using System.Windows.Controls;

namespace LanleTia.Controls.BreadCrumbControl
{
    /// <summary>
    /// Shows the root (RootName for RootPath) followed by one button per folder of the path below
    /// it; a click reports that folder's full path.
    /// </summary>
    public partial class BreadCrumbControl : UserControl
    {
        private static readonly char[] m_separators = new char[] { '\\', '/' };

        public event EventHandler<BreadCrumbEventArgs> Clicked;

        public BreadCrumbControl()
        {
            InitializeComponent();
        }

        public string RootName { get; set; }

        public string RootPath { get; set; }

        /// <summary>
        /// Rebuilds the crumbs for a path under RootPath; a path outside it shows the root only.
        /// </summary>
        public void SetPath(string path)
        {
            _crumbPanel.Children.Clear();

            string rootPath = RootPath ?? string.Empty;
            AddCrumb(string.IsNullOrEmpty(RootName) ? rootPath : RootName, rootPath);

            if (string.IsNullOrEmpty(path) || !path.StartsWith(rootPath, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            string remainder = path.Substring(rootPath.Length);
            string current = rootPath.TrimEnd(m_separators);
            foreach (string folder in remainder.Split(m_separators, StringSplitOptions.RemoveEmptyEntries))
            {
                char separator = (path.IndexOf('\\') >= 0) ? '\\' : '/';
                current = current + separator + folder;
                AddCrumb(folder, current);
            }
        }

        private void AddCrumb(string name, string path)
        {
            if (_crumbPanel.Children.Count > 0)
            {
                _crumbPanel.Children.Add(new TextBlock { Text = "\u25B8", Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center });
            }

            Button crumb = new Button { Content = name, Tag = path, Padding = new Thickness(4, 0, 4, 0) };
            crumb.Click += Crumb_Click;
            _crumbPanel.Children.Add(crumb);
        }

        private void Crumb_Click(object sender, RoutedEventArgs e)
        {
            Button crumb = sender as Button;
            if (crumb != null && Clicked != null)
            {
                Clicked(this, new BreadCrumbEventArgs(crumb.Tag as string));
            }
        }
    }
}
