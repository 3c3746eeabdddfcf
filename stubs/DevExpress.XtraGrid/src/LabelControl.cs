// Replacement for the DevExpress XtraEditors label control: a WinForms label.
namespace DevExpress.XtraEditors
{
    public class LabelControl : System.Windows.Forms.Label
    {
    }
}
