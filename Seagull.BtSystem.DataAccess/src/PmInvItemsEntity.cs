/*
 * Represents one PmInvItems row: a Guid, a total quantity, and integer ids for category,
 * description, notes, part number and type, keyed by Id. The constructor registers the eight
 * fields in m_dbFields. The properties forward to each wrapper's Val. The lookup and save methods
 * put the key returned by the inherited FindKey, Insert or InsertIfNotFound into m_id, so Id
 * follows the latest of those calls.
 */
using System;
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class PmInvItemsEntity : BaseDataEntity 
	{
		/// <summary>
		/// The key is the only field built with int.MinValue and a trailing 1.
		/// </summary>
		private DbField<int> m_id = new DbField<int>("Id", int.MinValue, 1);
		private DbField<int> m_categoryId = new DbField<int>("CategoryId", 0);
		private DbField<int> m_descriptionId = new DbField<int>("DescriptionId", 0);
		/// <summary>
		/// Written as System.Guid; inside this class the simple name Guid also names the Guid
		/// property.
		/// </summary>
		private DbField<System.Guid> m_guid = new DbField<System.Guid>("Guid", 0);
		private DbField<int> m_notesId = new DbField<int>("NotesId", 0);
		private DbField<int> m_partNumberId = new DbField<int>("PartNumberId", 0);
		private DbField<int> m_totalQuantity = new DbField<int>("TotalQuantity", 0);
		private DbField<int> m_typeId = new DbField<int>("TypeId", 0);

		public PmInvItemsEntity() : base("PmInvItems")
		{
			// Runs after base("PmInvItems") and lists all eight fields in declaration order, key
			// first.
			m_dbFields = 				new IDbField[]{
m_id,
m_categoryId,
m_descriptionId,
m_guid,
m_notesId,
m_partNumberId,
m_totalQuantity,
m_typeId};
		}

		public int Id 
		{
			get { return m_id.Val; }
			set { m_id.Val = value; }
		}

		public int CategoryId 
		{
			get { return m_categoryId.Val; }
			set { m_categoryId.Val = value; }
		}

		public int DescriptionId 
		{
			get { return m_descriptionId.Val; }
			set { m_descriptionId.Val = value; }
		}

		public System.Guid Guid 
		{
			get { return m_guid.Val; }
			set { m_guid.Val = value; }
		}

		public int NotesId 
		{
			get { return m_notesId.Val; }
			set { m_notesId.Val = value; }
		}

		public int PartNumberId 
		{
			get { return m_partNumberId.Val; }
			set { m_partNumberId.Val = value; }
		}

		/// <summary>
		/// PmInvEventsEntity carries a TotalQuantity column of the same int type, next to its
		/// QuantityDelta.
		/// </summary>
		public int TotalQuantity 
		{
			get { return m_totalQuantity.Val; }
			set { m_totalQuantity.Val = value; }
		}

		public int TypeId 
		{
			get { return m_typeId.Val; }
			set { m_typeId.Val = value; }
		}



		public int LookupKey(bool bTransactional, bool bUseLock)
		{
			// Replaces Id with FindKey's result even if Id was set beforehand.
			m_id.Val = FindKey(bTransactional, bUseLock, false);
			return m_id.Val;
		}

		public int Save()
		{
			m_id.Val = Insert(true);
			return m_id.Val;
		}

		public int SaveUnique(out bool bExisted)
		{
			// Same as SaveEntityUnique with keyFlag 3, returning the key as well.
			m_id.Val = InsertIfNotFound(true, 3, out bExisted);
			return m_id.Val;
		}

		// -------------required by base class---------------
		public override void SaveEntity()
		{
			m_id.Val = Insert(true);
		}

		public override void SaveEntityUnique(int keyFlag, out bool bExisted)
		{
			m_id.Val = InsertIfNotFound(true, keyFlag, out bExisted);
		}
	}
}
