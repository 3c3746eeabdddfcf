using Seagull.BtSystem.DataAccess;
using System;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Text to id cache over the ObjectNameID rows of BtObjectNames (found by the text's hash, added when missing).
    /// </summary>
    internal class LabelObjectNameCache : StringIdCache {
        // Name ids of the values that every object can carry besides its named properties; they
        // stand below the table's ids, so no row name can take them.
        public const int cnObjectStringNameID = -1;
        public const int cnHumanReadableValueNameID = -2;
        public const int cnHexEncodedValueNameID = -3;

        static readonly LabelObjectNameCache m_Instance = new LabelObjectNameCache(ECacheLoadMethod.LoadLazy);
        public static LabelObjectNameCache Instance {
            get { return m_Instance; }
        }

        private LabelObjectNameCache(ECacheLoadMethod loadMethod)
            : base(loadMethod) {
            m_capacity = 1000;
        }
        protected override StringKeyInfo CopyItem(IDataEntity iEntity) {
            BtObjectNamesEntity entity = (iEntity as BtObjectNamesEntity);
            if (entity == null) {
                return null;
            }
            return new StringKeyInfo(entity.ObjectNameID, entity.Name);
        }

        protected override void ItemToEntity(StringKeyInfo item, string sText, IDataEntity iEntity) {
            BtObjectNamesEntity entity = (iEntity as BtObjectNamesEntity);
            if (entity == null) {
                return;
            }
            if (String.IsNullOrEmpty(sText)) {
                entity.ObjectNameID = item.ID;
                return;
            }
            entity.SecondaryKey = item.Key;
            entity.FlagSelectedForSubKey(true);
            entity.Name = sText;
        }
    }
}
