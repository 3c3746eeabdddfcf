using System;
using Microsoft.Win32;

namespace Utility.ModifyRegistry
{
    /// <summary>
    /// Reads values under a sub key of HKEY_LOCAL_MACHINE (the licence information).
    /// </summary>
    public class ModifyRegistry
    {
        private string m_subKey = "SOFTWARE\\";

        public string SubKey
        {
            get { return m_subKey; }
            set { m_subKey = value; }
        }

        /// <summary>The binary value, or null when the key or the value is missing.</summary>
        public byte[] ReadBinary(string keyName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(m_subKey))
            {
                if (key == null)
                    return null;
                return key.GetValue(keyName) as byte[];
            }
        }
    }
}
