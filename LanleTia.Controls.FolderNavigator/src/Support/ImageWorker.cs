/*
 * Loads an embedded image from this assembly's manifest resources into a BitmapImage, returning
 * null when no resource has the given name.
 */
using System.Windows.Media.Imaging;
using LanleTia.Library.Helpers;
using System.Reflection;
using System.IO;

namespace LanleTia.Controls.FolderNavigator.Support
{
  public class ImageWorker
  {
    public ImageWorker()
    {

    }

    /// <summary>
    /// The argument must be the full manifest resource name. GetManifestResourceStream returns null
    /// for an unknown name, which falls through to the final return.
    /// </summary>
    public static System.Windows.Media.Imaging.BitmapSource GetImage(string imageResourceReference)
    {
      Assembly assembly = typeof(ImageWorker).Assembly;

      using (Stream stream = assembly.GetManifestResourceStream(imageResourceReference))
      {
        if (stream != null)
        {
          BitmapImage bitmap = new BitmapImage();
          bitmap.BeginInit();
          // OnLoad reads the whole stream now, before this using block disposes it.
          bitmap.CacheOption = BitmapCacheOption.OnLoad;
          bitmap.StreamSource = stream;
          bitmap.EndInit();
          return bitmap;
        } 
      }
      return null;
    }
  }
}
