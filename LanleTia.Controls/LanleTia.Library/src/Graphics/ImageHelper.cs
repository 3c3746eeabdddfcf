using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace LanleTia.Library.Graphics
{
    /// <summary>
    /// Converts GDI+ images into WPF images.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Encodes the bitmap in the given format and decodes it into a BitmapImage that no longer
        /// depends on the bitmap or the stream. The decode size stays open (not frozen) so callers
        /// can set DecodePixelWidth/Height.
        /// </summary>
        public static BitmapImage GetBitmapImage(Bitmap bitmap, ImageFormat format)
        {
            if (bitmap == null)
            {
                return null;
            }

            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, format ?? ImageFormat.Png);
            stream.Position = 0;

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }
    }
}
