using Seagull.BtSystem.DataAccess;
using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Text to id cache over the MessageStringID rows of MessageStrings (found by the text's hash, added when missing).
    /// </summary>
    internal class MessageStringCache : StringIdCache {
        static readonly MessageStringCache m_Instance = new MessageStringCache(ECacheLoadMethod.LoadLazy);
        public static MessageStringCache Instance {
            get { return m_Instance; }
        }

        private MessageStringCache(ECacheLoadMethod loadMethod)
            : base(loadMethod) {
            // Keeps at most 500 message texts in the cache.
            m_capacity = 500;
        }
        protected override StringKeyInfo CopyItem(IDataEntity iEntity) {
            MessageStringsEntity entity = (iEntity as MessageStringsEntity);
            if (entity == null) {
                return null;
            }
            return new StringKeyInfo(entity.MessageStringID, entity.String);
        }

        /// <summary>
        /// With empty text the entity is filled to be found by id; otherwise by the item's key,
        /// flagged as the lookup sub-key, with the text to insert when missing.
        /// </summary>
        protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity) {
            MessageStringsEntity entity = (iEntity as MessageStringsEntity);
            if (entity == null) {
                return;
            }
            if (String.IsNullOrEmpty(sText)) {
                entity.MessageStringID = item.ID;
                return;
            }
            entity.SecondaryKey = item.Key;
            entity.FlagSelectedForSubKey(true);
            entity.String = sText;
        }
    }
}
