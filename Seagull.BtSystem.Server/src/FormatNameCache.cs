using Seagull.BtSystem.DataAccess;
using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Cache for the format name to ID reference table
    /// </summary>
    internal class FormatNameCache : StringIdCache {
        /// <summary>
        /// Static instance
        /// </summary>
        static readonly FormatNameCache m_Instance;
        /// <summary>
        /// Interface to the name to ID cache
        /// </summary>
        public static FormatNameCache Instance {
            get { return m_Instance; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        static FormatNameCache() {
            // Created once per AppDomain by the static constructor, loading all entries when it is
            // initialised.
            m_Instance = new FormatNameCache(ECacheLoadMethod.LoadAllOnInit);
        }
        /// <summary>
        /// Instance constructor
        /// </summary>
        /// <param name="loadMethod"></param>
        private FormatNameCache(ECacheLoadMethod loadMethod)
            : base(loadMethod) {
            // 200 is the capacity set on this cache.
            m_capacity = 200;
        }
        /// <summary>
        /// Creates the cached object for the given entity
        /// </summary>
        /// <param name="iEntity"></param>
        /// <returns></returns>
        protected override StringKeyInfo CopyItem(IDataEntity iEntity) {
            // Null is returned both for a null entity and for an entity of any other type.
            if (iEntity == null) {
                return null;
            }
            BtFormatFileNamesEntity entity = (iEntity as BtFormatFileNamesEntity);
            if (entity == null) {
                return null;
            }
            StringKeyInfo cached = new StringKeyInfo(entity.FileNameID, entity.Name);
            return cached;
        }

        /// <summary>
        /// Convert from cache item to entity
        /// </summary>
        /// <param name="item"></param>
        /// <param name="sText"></param>
        /// <param name="iEntity"></param>
        protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity) {
            BtFormatFileNamesEntity entity = (iEntity as BtFormatFileNamesEntity);
            if (entity == null) {
                return;
            }
            // With no text the lookup is by ID only; otherwise the name is set as the sub-key for
            // the lookup.
            if (String.IsNullOrEmpty(sText)) {
                entity.FileNameID = item.ID;
                return;
            }
            entity.SecondaryKey = item.Key;
            entity.FlagSelectedForSubKey(true);
            entity.Name = sText;
        }
        /// <summary>
        /// Finds the id of the entity based on the name
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public int FindId(string sName, EntityConnection connection) {
            StringKeyInfo src = new StringKeyInfo(sName);
            BtFormatFileNamesEntity entity = EntityFactory.CreateEntity<BtFormatFileNamesEntity>(connection);
            // use the max read depth setting because we just need the id, which was retrieved by the query
            StringKeyInfo retVal = base.Find<BtFormatFileNamesEntity>(src.MatchKey, entity, ObjectReadDepth.Maximum, true, ETableLockType.None);
            if (retVal != null) {
                return retVal.ID;
            }
            // int.MinValue means the name was not found; DbGetDuplexStateCommand treats this value
            // as "no job".
            return int.MinValue;
        }
    }
}
