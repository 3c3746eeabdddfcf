/*
 * Represents one PmInvItemAttributes row: an item id paired with a string name and a string value,
 * keyed by Id. The constructor registers the four fields in m_dbFields. The lookup and save
 * methods write the key returned by the inherited FindKey, Insert or InsertIfNotFound into m_id.
 */
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class PmInvItemAttributesEntity : BaseDataEntity 
	{
		/// <summary>
		/// Only the key field is given int.MinValue and a trailing 1; the rest pass their column
		/// name and 0.
		/// </summary>
		private DbField<int> m_id = new DbField<int>("Id", int.MinValue, 1);
		private DbField<int> m_itemId = new DbField<int>("ItemId", 0);
		private DbField<string> m_name = new DbField<string>("Name", 0);
		private DbField<string> m_value = new DbField<string>("Value", 0);

		public PmInvItemAttributesEntity() : base("PmInvItemAttributes")
		{
			m_dbFields = 				new IDbField[]{
m_id,
m_itemId,
m_name,
m_value};
		}

		public int Id 
		{
			get { return m_id.Val; }
			set { m_id.Val = value; }
		}

		public int ItemId 
		{
			get { return m_itemId.Val; }
			set { m_itemId.Val = value; }
		}

		public string Name 
		{
			get { return m_name.Val; }
			set { m_name.Val = value; }
		}

		public string Value 
		{
			get { return m_value.Val; }
			set { m_value.Val = value; }
		}



		public int LookupKey(bool bTransactional, bool bUseLock)
		{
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
			// Same as SaveEntityUnique with keyFlag fixed at 3, plus the key as the return value.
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
