using System;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Ids of the string resources by category and text (a number stands for its own text); a
    /// string not yet in the table is added.
    /// </summary>
    internal class StringResourceCache
    {
        static readonly StringResourceCache m_Instance = new StringResourceCache();
        private readonly KeyedIdCache m_ids = new KeyedIdCache();

        public static StringResourceCache Instance {
            get { return m_Instance; }
        }

        /// <summary>Drops what is cached, so that strings added to the table since are read again.</summary>
        public void UpdateWithNewValues() {
            m_ids.Clear();
        }

        public void Clear() {
            m_ids.Clear();
        }

        public int FindId(EResourceCategories category, int value, EntityConnection connection) {
            return FindId(category, value.ToString(System.Globalization.CultureInfo.InvariantCulture), connection);
        }

        public int FindId(EResourceCategories category, string text, EntityConnection connection) {
            if (text == null) {
                return int.MinValue;
            }
            string key = KeyedIdCache.MakeKey((int)category, text);
            int id;
            if (m_ids.TryGet(key, out id)) {
                return id;
            }
            StringResourcesEntity entity = EntityFactory.CreateEntity<StringResourcesEntity>(connection);
            entity.Category = (int)category;
            entity.Name = text;
            bool bExisted;
            id = entity.SaveUnique(out bExisted);
            m_ids.Add(key, id);
            return id;
        }
    }
}
