// The program's About box (part of the maker's framework, used by this program only): title,
// subtitle, version and the system's .NET and OS versions.
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace Seagull.Framework.About
{
    public class AboutDialog : Form
    {
        private Label m_titleLabel = new Label();
        private Label m_subTitleLabel = new Label();
        private Label m_dataLabel = new Label();

        public AboutDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(420, 200);

            m_titleLabel.Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
            m_titleLabel.SetBounds(16, 16, 388, 30);
            m_subTitleLabel.SetBounds(16, 50, 388, 20);
            m_dataLabel.SetBounds(16, 80, 388, 70);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(324, 160, 80, 26);
            AcceptButton = okButton;
            CancelButton = okButton;

            Controls.Add(m_titleLabel);
            Controls.Add(m_subTitleLabel);
            Controls.Add(m_dataLabel);
            Controls.Add(okButton);
        }

        public string Title
        {
            get { return m_titleLabel.Text; }
            set
            {
                m_titleLabel.Text = value;
                Text = value;
            }
        }

        public string SubTitle
        {
            get { return m_subTitleLabel.Text; }
            set { m_subTitleLabel.Text = value; }
        }

        public CultureInfo Culture { get; set; }

        /// <summary>
        /// Gathers what the box shows: the program's version and the system it runs on.
        /// </summary>
        public void CollectData()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            CultureInfo culture = Culture ?? CultureInfo.CurrentCulture;
            m_dataLabel.Text = String.Format(culture, "Version {0}\r\n.NET {1}\r\n{2}",
                program.GetName().Version, Environment.Version, Environment.OSVersion);
        }

        /// <summary>
        /// Places the box in the middle of the owner's bounds (screen coordinates).
        /// </summary>
        public void CenterOnOwner(int left, int top, int width, int height)
        {
            Location = new Point(left + (width - Width) / 2, top + (height - Height) / 2);
        }
    }
}
