using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace LanleTia.Controls.LabelBrowser.Core
{
    /// <summary>
    /// Shared, frozen images read once from this assembly's embedded resources.
    /// </summary>
    public static class DefaultImage
    {
        private static Dictionary<string, BitmapSource> m_images = new Dictionary<string, BitmapSource>();

        /// <summary>
        /// The image held under the manifest resource name, or null when there is none.
        /// </summary>
        public static BitmapSource GetInstance(string manifestResourceName)
        {
            lock (m_images)
            {
                BitmapSource image;
                if (m_images.TryGetValue(manifestResourceName, out image))
                {
                    return image;
                }

                using (Stream stream = typeof(DefaultImage).Assembly.GetManifestResourceStream(manifestResourceName))
                {
                    if (stream != null)
                    {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = stream;
                        bitmap.EndInit();
                        bitmap.Freeze();
                        image = bitmap;
                    }
                }
                m_images[manifestResourceName] = image;
                return image;
            }
        }
    }
}
