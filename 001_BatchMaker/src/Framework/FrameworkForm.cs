using System;
using System.Windows.Forms;

namespace Seagull.Framework.Controls
{
    /// <summary>
    /// The base of the program's main windows: a form whose text follows the program's culture.
    /// </summary>
    public class FrameworkForm : Form
    {
        public FrameworkForm()
        {
        }
    }
}
