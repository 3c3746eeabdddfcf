/*
 * Represents one PmStrings row: a text value with a binary SecondaryKey held in a DbBlob, keyed by
 * Id. The constructor registers the three fields. The lookup and save methods store the key
 * returned by the inherited FindKey, Insert or InsertIfNotFound in m_id.
 */
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class PmStringsEntity : BaseDataEntity 
	{
		private DbField<int> m_id = new DbField<int>("Id", int.MinValue, 1);
		private DbBlob m_secondaryKey = new DbBlob("SecondaryKey", 0);
		private DbField<string> m_text = new DbField<string>("Text", 0);

		public PmStringsEntity() : base("PmStrings")
		{
			m_dbFields = 				new IDbField[]{
m_id,
m_secondaryKey,
m_text};
		}

		public int Id 
		{
			get { return m_id.Val; }
			set { m_id.Val = value; }
		}

		/// <summary>
		/// The getter returns the array held by the DbBlob wrapper, and the setter stores the
		/// reference it is given.
		/// </summary>
		public byte[] SecondaryKey 
		{
			get { return m_secondaryKey.Val; }
			set { m_secondaryKey.Val = value; }
		}

		public string Text 
		{
			get { return m_text.Val; }
			set { m_text.Val = value; }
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
			// keyFlag is fixed at 3 here; SaveEntityUnique receives it from its caller instead.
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
