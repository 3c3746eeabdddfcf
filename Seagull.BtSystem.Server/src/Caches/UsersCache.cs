using Seagull.BtSystem.DataAccess;
using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Text to id cache over the UserID rows of Users (found by the text's hash, added when missing).
    /// </summary>
    internal class UsersCache : StringIdCache {
        static readonly UsersCache m_Instance = new UsersCache(ECacheLoadMethod.LoadLazy);
        public static UsersCache Instance {
            get { return m_Instance; }
        }

        private UsersCache(ECacheLoadMethod loadMethod)
            : base(loadMethod) {
            // Keeps at most 500 user names in the cache.
            m_capacity = 500;
        }
        protected override StringKeyInfo CopyItem(IDataEntity iEntity) {
            UsersEntity entity = (iEntity as UsersEntity);
            if (entity == null) {
                return null;
            }
            return new StringKeyInfo(entity.UserID, entity.Name);
        }

        /// <summary>
        /// With empty text the entity is filled to be found by id; otherwise by the item's key,
        /// flagged as the lookup sub-key, with the name to insert when missing.
        /// </summary>
        protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity) {
            UsersEntity entity = (iEntity as UsersEntity);
            if (entity == null) {
                return;
            }
            if (String.IsNullOrEmpty(sText)) {
                entity.UserID = item.ID;
                return;
            }
            entity.SecondaryKey = item.Key;
            entity.FlagSelectedForSubKey(true);
            entity.Name = sText;
        }
        /// <summary>
        /// A null user name gets the same id as an empty one; the lookup or insert uses the
        /// caller's connection.
        /// </summary>
        public int FindId(string sName, EntityConnection connection) {
            UsersEntity entity = EntityFactory.CreateEntity<UsersEntity>(connection);
            return FindId(sName ?? string.Empty, entity);
        }
    }
}
