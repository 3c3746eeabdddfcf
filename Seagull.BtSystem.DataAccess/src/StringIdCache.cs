using System.Collections.Generic;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// A cache of text-to-id rows (names, strings) over a table with a SecondaryKey hash column.
    /// A text not in the cache is looked up by its hash and added to the table when missing.
    /// LoadAllOnInit reads the whole table on first use; the cache stops growing at m_capacity.
    /// </summary>
    public abstract class StringIdCache
    {
        protected int m_capacity = 100;
        private readonly ECacheLoadMethod m_loadMethod;
        private readonly Dictionary<string, StringKeyInfo> m_items = new Dictionary<string, StringKeyInfo>();
        private bool m_bLoaded;

        protected StringIdCache(ECacheLoadMethod loadMethod)
        {
            m_loadMethod = loadMethod;
        }

        /// <summary>
        /// The cached item for an entity just read or saved; null for another entity type.
        /// </summary>
        protected abstract StringKeyInfo CopyItem(IDataEntity iEntity);

        /// <summary>
        /// Prepares the entity to find (and save) the text: sets its hash and text fields.
        /// </summary>
        protected abstract void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity);

        /// <summary>
        /// The id of the text, or int.MinValue.
        /// </summary>
        public int FindId(string sText, IDataEntity entity)
        {
            StringKeyInfo item = Find((BaseDataEntity)entity, sText, ObjectReadDepth.Maximum);
            return item == null ? int.MinValue : item.ID;
        }

        protected StringKeyInfo Find<T>(string matchKey, T entity, int depth, bool bTransactional, ETableLockType lockType)
            where T : BaseDataEntity
        {
            return Find((BaseDataEntity)entity, matchKey, depth);
        }

        public void Clear()
        {
            lock (m_items)
            {
                m_items.Clear();
                m_bLoaded = false;
            }
        }

        private StringKeyInfo Find(BaseDataEntity entity, string sText, int depth)
        {
            string matchKey = sText ?? string.Empty;
            lock (m_items)
            {
                if (m_loadMethod == ECacheLoadMethod.LoadAllOnInit && !m_bLoaded && depth >= ObjectReadDepth.Database)
                    LoadAll(entity);
                StringKeyInfo item;
                if (m_items.TryGetValue(matchKey, out item))
                    return item;
                if (depth < ObjectReadDepth.Database)
                    return null;

                ItemToEntity(new StringKeyInfo(matchKey), matchKey, entity);
                bool bExisted;
                entity.SaveEntityUnique(DbFlags.SubKey, out bExisted);
                item = CopyItem(entity);
                if (item != null && item.ID > 0)
                    Add(item);
                return item;
            }
        }

        private void LoadAll(BaseDataEntity entity)
        {
            m_bLoaded = true;
            entity.ToggleAllSelected(false);
            foreach (IDataEntity row in entity.LoadRows(entity.GetType(), true, ETableLockType.None))
            {
                StringKeyInfo item = CopyItem(row);
                if (item != null)
                    Add(item);
            }
        }

        private void Add(StringKeyInfo item)
        {
            if (m_items.Count < m_capacity || m_items.ContainsKey(item.MatchKey))
                m_items[item.MatchKey] = item;
        }
    }
}
