// The plug-in's images, embedded in the assembly (Properties/*.png), in the form the resource designer gives them.
using System.Drawing;

namespace Seagull.DataViewer.BarTender.Properties
{
    internal class Resources
    {
        private static Bitmap s_print;

        internal static Bitmap Print
        {
            get
            {
                if (s_print == null)
                    s_print = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Seagull.DataViewer.BarTender.Properties.Print.png"));
                return s_print;
            }
        }
    }
}
