using System.Security.Cryptography;
using System.Text;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// A cached text and its row id; Key is the SHA-1 of the text that the SecondaryKey column
    /// holds, MatchKey the text that the cache is searched by.
    /// </summary>
    public class StringKeyInfo
    {
        public StringKeyInfo(int id, string text)
        {
            ID = id;
            MatchKey = text ?? string.Empty;
            using (SHA1 sha = SHA1.Create())
            {
                Key = sha.ComputeHash(Encoding.Unicode.GetBytes(MatchKey));
            }
        }

        public StringKeyInfo(string text)
            : this(int.MinValue, text)
        {
        }

        public int ID { get; set; }

        public byte[] Key { get; private set; }

        public string MatchKey { get; private set; }
    }
}
