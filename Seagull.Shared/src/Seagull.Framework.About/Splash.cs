// The programs' start-up splash window: the program's title, a subtitle and its version, shown
// while the main window loads.
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace Seagull.Framework.About
{
    /// <summary>
    /// One window per process, reached through Instance and created on first use. Set Title and
    /// SubTitle and call CollectData before Show, since Show reads them only once when it builds
    /// the labels.
    /// </summary>
    public class Splash
    {
        private static Splash m_instance;
        private Form m_form;
        private Label m_titleLabel;
        private Label m_subTitleLabel;
        private Label m_versionLabel;
        private Label m_progressLabel;
        private string m_version = String.Empty;

        private Splash()
        {
        }

        public static Splash Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new Splash();
                return m_instance;
            }
        }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public CultureInfo Culture { get; set; }

        /// <summary>The text telling what the program is doing while it loads.</summary>
        public string LoadingProgressText
        {
            // Before Show and after Close there is no label: reads give an empty string and writes
            // are dropped.
            get { return m_progressLabel != null ? m_progressLabel.Text : String.Empty; }
            set
            {
                if (m_progressLabel != null)
                {
                    m_progressLabel.Text = value;
                    // Refresh repaints at once, so the text shows while the calling thread keeps
                    // working rather than at its next message loop.
                    m_progressLabel.Refresh();
                }
            }
        }

        /// <summary>Gathers what the window shows: the version of the program.</summary>
        public void CollectData()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            m_version = "Version " + program.GetName().Version.ToString();
        }

        public void Show()
        {
            // A second Show while the window is open does nothing; after Close a new window is
            // built.
            if (m_form != null)
                return;
            m_form = new Form();
            m_form.FormBorderStyle = FormBorderStyle.FixedSingle;
            m_form.ControlBox = false;
            m_form.ShowInTaskbar = false;
            m_form.StartPosition = FormStartPosition.CenterScreen;
            m_form.ClientSize = new Size(400, 160);
            m_form.BackColor = Color.White;
            m_titleLabel = AddLabel(Title, new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold), 20);
            m_subTitleLabel = AddLabel(SubTitle, new Font(FontFamily.GenericSansSerif, 10), 60);
            m_versionLabel = AddLabel(m_version, new Font(FontFamily.GenericSansSerif, 8), 95);
            m_progressLabel = AddLabel(String.Empty, new Font(FontFamily.GenericSansSerif, 8), 125);
            m_form.Show();
            m_form.Refresh();
        }

        public void Close()
        {
            if (m_form != null)
            {
                m_form.Close();
                m_form.Dispose();
                m_form = null;
            }
        }

        private Label AddLabel(string text, Font font, int top)
        {
            Label label = new Label();
            label.Text = text ?? String.Empty;
            label.Font = font;
            label.AutoSize = false;
            // Each label spans the client width less 10 pixels on each side (400 - 20 = 380) and
            // is 8 pixels taller than its font.
            label.SetBounds(10, top, m_form.ClientSize.Width - 20, font.Height + 8);
            m_form.Controls.Add(label);
            return label;
        }
    }
}
