using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace LanleTia.Controls.LabelBrowser.Core
{
    /// <summary>
    /// A shared, frozen image read once from this assembly's embedded resources; one instance
    /// per resource name. It stands wherever a BitmapSource is wanted.
    /// </summary>
    public class DefaultImage
    {
        private static Dictionary<string, DefaultImage> m_instances = new Dictionary<string, DefaultImage>();

        private BitmapSource m_image;

        private DefaultImage(BitmapSource image)
        {
            m_image = image;
        }

        /// <summary>
        /// The image (null when the resource holds none).
        /// </summary>
        public BitmapSource Image
        {
            get { return m_image; }
        }

        /// <summary>
        /// The image held under the manifest resource name.
        /// </summary>
        public static DefaultImage GetInstance(string manifestResourceName)
        {
            lock (m_instances)
            {
                DefaultImage instance;
                if (m_instances.TryGetValue(manifestResourceName, out instance))
                {
                    return instance;
                }

                BitmapImage bitmap = null;
                using (Stream stream = typeof(DefaultImage).Assembly.GetManifestResourceStream(manifestResourceName))
                {
                    if (stream != null)
                    {
                        bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = stream;
                        bitmap.EndInit();
                        bitmap.Freeze();
                    }
                }
                instance = new DefaultImage(bitmap);
                m_instances[manifestResourceName] = instance;
                return instance;
            }
        }

        public static implicit operator BitmapSource(DefaultImage defaultImage)
        {
            return (defaultImage == null) ? null : defaultImage.m_image;
        }
    }
}
