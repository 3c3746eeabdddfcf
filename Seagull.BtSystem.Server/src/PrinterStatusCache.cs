using System;
using System.Data.SqlClient;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Cache of printer status texts and their ids.
    /// </summary>
    internal class PrinterStatusCache : StringIdCache
    {
        /// <summary>
        /// Built once at type load with incremental loading, so entries are read from the database
        /// as they are requested.
        /// </summary>
        private static readonly PrinterStatusCache m_Instance = new PrinterStatusCache(ECacheLoadMethod.Incremental);

        /// <summary>
        /// Sole instance of this class.
        /// </summary>
        public static PrinterStatusCache Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private PrinterStatusCache(ECacheLoadMethod loadMethod)
            : base(loadMethod)
        {
            // Sets the cache size limit to 50 entries.
            m_capacity = 50;
		}

		/// <summary>
        /// Create item object from PrinterStatusEntity;
		/// </summary>
        /// <param name="iEntity">PrinterStatusEntity object.</param>
        /// <returns>New StringKeyInfo object with its text set from the Status field of provided data entity; null on error.</returns>
        protected override StringKeyInfo CopyItem(IDataEntity iEntity)
		{
			if (iEntity == null)
				return null;

            // Any entity of another type yields null, the same as a null entity, so callers cannot
            // tell the two apart.
            PrinterStatusEntity entity = iEntity as PrinterStatusEntity;
            if (entity == null)
				return null;

            StringKeyInfo item = new StringKeyInfo(entity.PrinterStatusID, entity.Status);

			return item;
		}

		/// <summary>
        /// Transfer fields from StringKeyInfo item to PrinterStatusEntity.
		/// </summary>
        /// <param name="item">StringKeyInfo item to transfer fields from.</param>
        /// <param name="sText">Text to store in this item.</param>
        /// <param name="iEntity">PrinterStatusEntity to transfer item fields into.</param>
        protected override void ItemToEntity(StringKeyInfo item, String sText, IDataEntity iEntity)
		{
            PrinterStatusEntity entity = iEntity as PrinterStatusEntity;
            if (entity == null)
				return;

            entity.SecondaryKey = item.Key;
            // Marks the secondary key as selected so the entity is looked up by status text
            // instead of by its primary id.
            entity.FlagSelectedForSubKey(true);
            entity.Status = sText;
		}

		/// <summary>
		/// Find id number by name.
		/// </summary>
		/// <param name="sName">Name to search for.</param>
		/// <returns>Id number or int.MinValue if not found or error.</returns>
		public int FindId(string sName, EntityConnection connection)
		{
			// Create local item with search criteria.
            StringKeyInfo itemPrimarySearchKey = new StringKeyInfo(sName);

            // Construct data entity with search criteria.
            PrinterStatusEntity entitySearch = EntityFactory.CreateEntity<PrinterStatusEntity>(connection);
			// Fills the search entity with the name as both key and status text, so the lookup
			// below matches on the status name.
			ItemToEntity(itemPrimarySearchKey, sName, entitySearch);

			// Pass matching object to the find routine.
            StringKeyInfo itemFound = Find<PrinterStatusEntity>(itemPrimarySearchKey.MatchKey, entitySearch, 2, true, ETableLockType.None);

			if (itemFound != null)
				return itemFound.ID;

			// int.MinValue marks "not found"; callers must test for it, since any real id could be
			// zero or negative.
			return int.MinValue;
		}
    }
}
