using System.Windows.Controls;

namespace LanleTia.UI.Controls
{
    /// <summary>
    /// Shows the picture and name of the document a wizard page works on.
    /// </summary>
    public partial class LabelFormatPreviewPanel : UserControl
    {
        public LabelFormatPreviewPanel()
        {
            InitializeComponent();
        }
    }
}
