using System.Windows.Forms;

namespace Seagull.Framework.Controls
{
    /// <summary>
    /// A number box whose typed text is read as is (Text), so the page can check it itself
    /// before the value is taken.
    /// </summary>
    public class NumericUpDownEx : NumericUpDown
    {
    }
}
