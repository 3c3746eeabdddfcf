// Temporary files with names nobody else uses.
using System.IO;

namespace Seagull.Framework.Utility
{
    public static class TempFile
    {
        /// <summary>A new, not yet existing file name in the temp folder.</summary>
        public static string GetRandomTempFileName()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }
    }
}
