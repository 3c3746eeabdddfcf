using Seagull.BtSystem.DataAccess;
using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Text to id cache over the FileNameID rows of BtOutputFileNames (found by the text's hash, added when missing).
    /// </summary>
    internal class PrintToFileNameCache : StringIdCache {
        static readonly PrintToFileNameCache m_Instance = new PrintToFileNameCache(ECacheLoadMethod.LoadLazy);
        public static PrintToFileNameCache Instance {
            get { return m_Instance; }
        }

        private PrintToFileNameCache(ECacheLoadMethod loadMethod)
            : base(loadMethod) {
            // Keeps at most 200 output file names in the cache.
            m_capacity = 200;
        }
        protected override StringKeyInfo CopyItem(IDataEntity iEntity) {
            BtOutputFileNamesEntity entity = (iEntity as BtOutputFileNamesEntity);
            if (entity == null) {
                return null;
            }
            return new StringKeyInfo(entity.FileNameID, entity.Name);
        }

        /// <summary>
        /// With empty text the entity is filled to be found by id; otherwise by the item's key,
        /// flagged as the lookup sub-key, with the name to insert when missing.
        /// </summary>
        protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity) {
            BtOutputFileNamesEntity entity = (iEntity as BtOutputFileNamesEntity);
            if (entity == null) {
                return;
            }
            if (String.IsNullOrEmpty(sText)) {
                entity.FileNameID = item.ID;
                return;
            }
            entity.SecondaryKey = item.Key;
            entity.FlagSelectedForSubKey(true);
            entity.Name = sText;
        }
    }
}
