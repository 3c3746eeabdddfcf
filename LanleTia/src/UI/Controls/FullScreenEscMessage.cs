using System.Windows.Controls;

namespace LanleTia.UI.Controls
{
    /// <summary>
    /// Interaction logic for FullScreenEscMessage.xaml
    /// </summary>
    public partial class FullScreenEscMessage : UserControl
    {
        /// <summary>
        /// This control only shows the fixed full screen exit hint; it has no logic of its own.
        /// </summary>
        public FullScreenEscMessage()
        {
            InitializeComponent();
        }
    }
}
