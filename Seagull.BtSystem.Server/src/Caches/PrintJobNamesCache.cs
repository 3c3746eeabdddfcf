using Seagull.BtSystem.DataAccess;
using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Text to id cache over the NameID rows of BtPrintJobNames (found by the text's hash, added when missing).
    /// </summary>
    internal class PrintJobNamesCache : StringIdCache {
        static readonly PrintJobNamesCache m_Instance = new PrintJobNamesCache(ECacheLoadMethod.LoadLazy);
        public static PrintJobNamesCache Instance {
            get { return m_Instance; }
        }

        private PrintJobNamesCache(ECacheLoadMethod loadMethod)
            : base(loadMethod) {
            // Keeps at most 500 job names in the cache.
            m_capacity = 500;
        }
        protected override StringKeyInfo CopyItem(IDataEntity iEntity) {
            BtPrintJobNamesEntity entity = (iEntity as BtPrintJobNamesEntity);
            if (entity == null) {
                return null;
            }
            return new StringKeyInfo(entity.NameID, entity.Name);
        }

        /// <summary>
        /// With empty text the entity is filled to be found by id; otherwise by the item's key,
        /// flagged as the lookup sub-key, with the name to insert when missing.
        /// </summary>
        protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity) {
            BtPrintJobNamesEntity entity = (iEntity as BtPrintJobNamesEntity);
            if (entity == null) {
                return;
            }
            if (String.IsNullOrEmpty(sText)) {
                entity.NameID = item.ID;
                return;
            }
            entity.SecondaryKey = item.Key;
            entity.FlagSelectedForSubKey(true);
            entity.Name = sText;
        }
        /// <summary>
        /// A null name gets the same id as an empty one. The entity is bound to the caller's
        /// connection, so the lookup or insert runs there.
        /// </summary>
        public int FindId(string sName, EntityConnection connection) {
            BtPrintJobNamesEntity entity = EntityFactory.CreateEntity<BtPrintJobNamesEntity>(connection);
            return FindId(sName ?? string.Empty, entity);
        }
    }
}
