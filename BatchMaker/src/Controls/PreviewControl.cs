using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Seagull.BarTender.Print;

namespace BtSystem.UI.ObjectPanel
{
    /// <summary>
    /// Shows a label format's preview image, or a text while it is made or when there is none.
    /// </summary>
    public class PreviewControl : UserControl
    {
        private readonly PictureBox m_pictureBox = new PictureBox();
        private readonly Label m_statusLabel = new Label();

        public PreviewControl()
        {
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = SystemColors.Window;

            m_pictureBox.Dock = DockStyle.Fill;
            m_pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            m_pictureBox.BackColor = SystemColors.ControlDark;
            m_statusLabel.Dock = DockStyle.Fill;
            m_statusLabel.TextAlign = ContentAlignment.MiddleCenter;

            Controls.Add(m_pictureBox);
            Controls.Add(m_statusLabel);
            Clear();
        }

        /// <summary>The image shown, or null.</summary>
        public Image Image
        {
            get { return m_pictureBox.Image; }
        }

        /// <summary>The text shown instead of an image.</summary>
        public string StatusText
        {
            get { return m_statusLabel.Visible ? m_statusLabel.Text : String.Empty; }
        }

        public void SetGeneratingPreview()
        {
            ShowText("Generating preview...");
        }

        public void SetImage(Image image)
        {
            m_pictureBox.Image = image;
            m_pictureBox.Visible = true;
            m_statusLabel.Visible = false;
        }

        /// <summary>Shows that there is no preview, with the messages that tell why.</summary>
        public void SetImageUnavailable(Messages messages)
        {
            StringBuilder text = new StringBuilder("Preview unavailable");
            if (messages != null)
            {
                foreach (Seagull.BarTender.Print.Message message in messages)
                    text.Append(Environment.NewLine).Append(message.Text);
            }
            ShowText(text.ToString());
        }

        public void Clear()
        {
            ShowText(String.Empty);
        }

        private void ShowText(string text)
        {
            m_pictureBox.Image = null;
            m_pictureBox.Visible = false;
            m_statusLabel.Text = text;
            m_statusLabel.Visible = true;
        }
    }
}
