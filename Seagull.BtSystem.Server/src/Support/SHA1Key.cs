using System;
using System.Security.Cryptography;
using System.Text;

namespace Seagull.BtSystem.Support
{
    /// <summary>
    /// A SHA-1 hash used as a dictionary key (equal when the hash bytes are equal).
    /// </summary>
    [Serializable]
    public class SHA1Key
    {
        private readonly byte[] m_key;

        public SHA1Key(byte[] key)
        {
            m_key = key ?? new byte[0];
        }

        public byte[] Key { get { return m_key; } }

        /// <summary>The SHA-1 hash of a string's UTF-16 bytes.</summary>
        public static byte[] GenerateKey(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return sha.ComputeHash(Encoding.Unicode.GetBytes(text ?? string.Empty));
            }
        }

        public override bool Equals(object obj)
        {
            SHA1Key other = obj as SHA1Key;
            if (other == null || other.m_key.Length != m_key.Length)
                return false;
            for (int i = 0; i < m_key.Length; i++)
            {
                if (m_key[i] != other.m_key[i])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (byte b in m_key)
                hash = hash * 31 + b;
            return hash;
        }
    }
}
