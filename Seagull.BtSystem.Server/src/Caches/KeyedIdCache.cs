using System.Collections.Generic;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The ids found for a lookup key (several columns joined), kept until Clear.
    /// </summary>
    internal class KeyedIdCache
    {
        private readonly Dictionary<string, int> m_ids = new Dictionary<string, int>();

        public bool TryGet(string key, out int id)
        {
            lock (m_ids) { return m_ids.TryGetValue(key, out id); }
        }

        public void Add(string key, int id)
        {
            if (id <= 0)
                return;
            lock (m_ids) { m_ids[key] = id; }
        }

        public void Clear()
        {
            lock (m_ids) { m_ids.Clear(); }
        }

        public static string MakeKey(params object[] parts)
        {
            return string.Join("\u0001", parts);
        }
    }
}
