using System;
using System.IO;
using System.Text;

namespace Seagull.Framework.Utility
{
    /// <summary>Resolves a shortcut file (.lnk) to the file it points at.</summary>
    public static class SystemShortCut
    {
        /// <summary>
        /// The target of a shell link: the local path that the link's link-info block holds. A file
        /// that is no shell link, or holds no local path, is returned as it is.
        /// </summary>
        public static string GetRealFilePath(string shortcut)
        {
            try
            {
                byte[] data = File.ReadAllBytes(shortcut);
                // header: size 0x4C, then the flags at 0x14
                if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C)
                    return shortcut;
                int flags = BitConverter.ToInt32(data, 0x14);
                int offset = 0x4C;
                if ((flags & 0x1) != 0)
                    offset += 2 + BitConverter.ToUInt16(data, offset); // the item id list
                if ((flags & 0x2) == 0)
                    return shortcut; // no link info
                int localBasePathOffset = BitConverter.ToInt32(data, offset + 0x10);
                int end = offset + localBasePathOffset;
                while (end < data.Length && data[end] != 0)
                    end++;
                string target = Encoding.Default.GetString(data, offset + localBasePathOffset, end - offset - localBasePathOffset);
                return String.IsNullOrEmpty(target) ? shortcut : target;
            }
            catch (Exception)
            {
                return shortcut;
            }
        }
    }
}
