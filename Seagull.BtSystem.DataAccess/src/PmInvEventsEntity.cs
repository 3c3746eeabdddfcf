/*
 * Holds one row of the PmInvEvents table, whose columns are mostly integer ids plus two Guids,
 * three long time values and a daylight-savings bit. Each private field wraps one column, the
 * constructor registers all 23 of them in m_dbFields, and each property simply forwards to its
 * wrapper's Val. LookupKey, Save, SaveUnique and the two base-class overrides call the inherited
 * FindKey, Insert or InsertIfNotFound. They store the returned key in m_id, so Id reflects the
 * most recent of those calls.
 */
using System;
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class PmInvEventsEntity : BaseDataEntity 
	{
		/// <summary>
		/// The key is the only field created with int.MinValue and a trailing 1; every other field
		/// passes only its column name and 0.
		/// </summary>
		private DbField<int> m_id = new DbField<int>("Id", int.MinValue, 1);
		private DbField<int> m_applicationId = new DbField<int>("ApplicationId", 0);
		private DbField<int> m_categoryId = new DbField<int>("CategoryId", 0);
		private DbField<int> m_categoryStringID = new DbField<int>("CategoryStringID", 0);
		private DbField<int> m_computerId = new DbField<int>("ComputerId", 0);
		/// <summary>
		/// DateTime and UTC are held as long, not System.DateTime, and the getters return the raw
		/// stored number with no conversion.
		/// </summary>
		private DbField<long> m_dateTime = new DbField<long>("DateTime", 0);
		private DbBit m_dateTimeDaylightSavings = new DbBit("DateTimeDaylightSavings", 0);
		private DbField<int> m_descriptionId = new DbField<int>("DescriptionId", 0);
		private DbField<int> m_eventId = new DbField<int>("EventId", 0);
		/// <summary>
		/// Spelled System.Guid, since inside this class the simple name Guid also refers to the
		/// Guid property below.
		/// </summary>
		private DbField<System.Guid> m_guid = new DbField<System.Guid>("Guid", 0);
		private DbField<System.Guid> m_instanceGuid = new DbField<System.Guid>("InstanceGuid", 0);
		private DbField<int> m_instanceId = new DbField<int>("InstanceId", 0);
		private DbField<int> m_itemId = new DbField<int>("ItemId", 0);
		private DbField<int> m_messageStringId = new DbField<int>("MessageStringId", 0);
		private DbField<int> m_notesId = new DbField<int>("NotesId", 0);
		private DbField<int> m_partNumberId = new DbField<int>("PartNumberId", 0);
		private DbField<int> m_quantityDelta = new DbField<int>("QuantityDelta", 0);
		private DbField<int> m_severityStringID = new DbField<int>("SeverityStringID", 0);
		private DbField<int> m_timeZone = new DbField<int>("TimeZone", 0);
		private DbField<int> m_totalQuantity = new DbField<int>("TotalQuantity", 0);
		private DbField<int> m_typeId = new DbField<int>("TypeId", 0);
		private DbField<int> m_userId = new DbField<int>("UserId", 0);
		private DbField<long> m_uTC = new DbField<long>("UTC", 0);

		public PmInvEventsEntity() : base("PmInvEvents")
		{
			// Runs after base("PmInvEvents"); every field declared above appears here once, in
			// declaration order, with m_id first.
			m_dbFields = 				new IDbField[]{
m_id,
m_applicationId,
m_categoryId,
m_categoryStringID,
m_computerId,
m_dateTime,
m_dateTimeDaylightSavings,
m_descriptionId,
m_eventId,
m_guid,
m_instanceGuid,
m_instanceId,
m_itemId,
m_messageStringId,
m_notesId,
m_partNumberId,
m_quantityDelta,
m_severityStringID,
m_timeZone,
m_totalQuantity,
m_typeId,
m_userId,
m_uTC};
		}

		public int Id 
		{
			get { return m_id.Val; }
			set { m_id.Val = value; }
		}

		public int ApplicationId 
		{
			get { return m_applicationId.Val; }
			set { m_applicationId.Val = value; }
		}

		public int CategoryId 
		{
			get { return m_categoryId.Val; }
			set { m_categoryId.Val = value; }
		}

		public int CategoryStringID 
		{
			get { return m_categoryStringID.Val; }
			set { m_categoryStringID.Val = value; }
		}

		public int ComputerId 
		{
			get { return m_computerId.Val; }
			set { m_computerId.Val = value; }
		}

		/// <summary>
		/// Because this property is named DateTime and typed long, the simple name DateTime inside
		/// this class means this property, not System.DateTime, wherever an expression is expected.
		/// </summary>
		public long DateTime 
		{
			get { return m_dateTime.Val; }
			set { m_dateTime.Val = value; }
		}

		public bool DateTimeDaylightSavings 
		{
			get { return m_dateTimeDaylightSavings.Val; }
			set { m_dateTimeDaylightSavings.Val = value; }
		}

		public int DescriptionId 
		{
			get { return m_descriptionId.Val; }
			set { m_descriptionId.Val = value; }
		}

		public int EventId 
		{
			get { return m_eventId.Val; }
			set { m_eventId.Val = value; }
		}

		public System.Guid Guid 
		{
			get { return m_guid.Val; }
			set { m_guid.Val = value; }
		}

		public System.Guid InstanceGuid 
		{
			get { return m_instanceGuid.Val; }
			set { m_instanceGuid.Val = value; }
		}

		public int InstanceId 
		{
			get { return m_instanceId.Val; }
			set { m_instanceId.Val = value; }
		}

		public int ItemId 
		{
			get { return m_itemId.Val; }
			set { m_itemId.Val = value; }
		}

		public int MessageStringId 
		{
			get { return m_messageStringId.Val; }
			set { m_messageStringId.Val = value; }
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

		public int QuantityDelta 
		{
			get { return m_quantityDelta.Val; }
			set { m_quantityDelta.Val = value; }
		}

		public int SeverityStringID 
		{
			get { return m_severityStringID.Val; }
			set { m_severityStringID.Val = value; }
		}

		/// <summary>
		/// Like DateTime, this int property named TimeZone takes precedence over System.TimeZone
		/// for the simple name inside this class.
		/// </summary>
		public int TimeZone 
		{
			get { return m_timeZone.Val; }
			set { m_timeZone.Val = value; }
		}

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

		public int UserId 
		{
			get { return m_userId.Val; }
			set { m_userId.Val = value; }
		}

		public long UTC 
		{
			get { return m_uTC.Val; }
			set { m_uTC.Val = value; }
		}



		public int LookupKey(bool bTransactional, bool bUseLock)
		{
			// Id is replaced by FindKey's result whatever that result is; the third argument is
			// always false here.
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
			// Equivalent to SaveEntityUnique with keyFlag fixed at 3, but also returns the key.
			m_id.Val = InsertIfNotFound(true, 3, out bExisted);
			return m_id.Val;
		}

		// -------------required by base class---------------
		public override void SaveEntity()
		{
			// Performs the same insert as Save; the new key is available only through Id
			// afterwards.
			m_id.Val = Insert(true);
		}

		public override void SaveEntityUnique(int keyFlag, out bool bExisted)
		{
			m_id.Val = InsertIfNotFound(true, keyFlag, out bExisted);
		}
	}
}
