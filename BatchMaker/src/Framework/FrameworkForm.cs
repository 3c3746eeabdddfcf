using System;
using System.Windows.Forms;

namespace Seagull.Framework.Controls
{
    /// <summary>
    /// The base of the program's main windows.
    /// </summary>
    public class FrameworkForm : Form
    {
        public FrameworkForm()
        {
        }
    }
}
