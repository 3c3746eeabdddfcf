/*
 * Represents one PmPrinterEvents row across 18 columns: ids for application, category string,
 * computer, event, instance, message, printer, printer state, print job, print job state and
 * severity string. It also holds two Guids, a long date-time with daylight-savings bit and time
 * zone, and a long UTC value. The constructor registers every field in m_dbFields. The lookup and
 * save methods store the key returned by the inherited calls in m_id.
 */
using System;
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class PmPrinterEventsEntity : BaseDataEntity 
	{
		/// <summary>
		/// Only the key is built with int.MinValue and a trailing 1; the other 17 fields pass their
		/// name and 0.
		/// </summary>
		private DbField<int> m_id = new DbField<int>("Id", int.MinValue, 1);
		private DbField<int> m_applicationId = new DbField<int>("ApplicationId", 0);
		private DbField<int> m_categoryStringID = new DbField<int>("CategoryStringID", 0);
		private DbField<int> m_computerId = new DbField<int>("ComputerId", 0);
		/// <summary>
		/// DateTime, DateTimeDaylightSavings, TimeZone and UTC are separate columns that setters
		/// write independently of one another.
		/// </summary>
		private DbField<long> m_dateTime = new DbField<long>("DateTime", 0);
		private DbBit m_dateTimeDaylightSavings = new DbBit("DateTimeDaylightSavings", 0);
		private DbField<int> m_eventId = new DbField<int>("EventId", 0);
		/// <summary>
		/// Spelled System.Guid because the simple name Guid inside this class also names the Guid
		/// property.
		/// </summary>
		private DbField<System.Guid> m_guid = new DbField<System.Guid>("Guid", 0);
		private DbField<System.Guid> m_instanceGuid = new DbField<System.Guid>("InstanceGuid", 0);
		private DbField<int> m_instanceId = new DbField<int>("InstanceId", 0);
		private DbField<int> m_messageId = new DbField<int>("MessageId", 0);
		private DbField<int> m_printerId = new DbField<int>("PrinterId", 0);
		private DbField<int> m_printerStateId = new DbField<int>("PrinterStateId", 0);
		private DbField<int> m_printJobId = new DbField<int>("PrintJobId", 0);
		private DbField<int> m_printJobStateId = new DbField<int>("PrintJobStateId", 0);
		private DbField<int> m_severityStringID = new DbField<int>("SeverityStringID", 0);
		private DbField<int> m_timeZone = new DbField<int>("TimeZone", 0);
		private DbField<long> m_uTC = new DbField<long>("UTC", 0);

		public PmPrinterEventsEntity() : base("PmPrinterEvents")
		{
			// Runs after base("PmPrinterEvents"); every field appears once, in declaration order,
			// key first.
			m_dbFields = 				new IDbField[]{
m_id,
m_applicationId,
m_categoryStringID,
m_computerId,
m_dateTime,
m_dateTimeDaylightSavings,
m_eventId,
m_guid,
m_instanceGuid,
m_instanceId,
m_messageId,
m_printerId,
m_printerStateId,
m_printJobId,
m_printJobStateId,
m_severityStringID,
m_timeZone,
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
		/// Typed long, so inside this class the simple name DateTime refers to this property rather
		/// than System.DateTime wherever an expression is expected.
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

		public int MessageId 
		{
			get { return m_messageId.Val; }
			set { m_messageId.Val = value; }
		}

		public int PrinterId 
		{
			get { return m_printerId.Val; }
			set { m_printerId.Val = value; }
		}

		public int PrinterStateId 
		{
			get { return m_printerStateId.Val; }
			set { m_printerStateId.Val = value; }
		}

		public int PrintJobId 
		{
			get { return m_printJobId.Val; }
			set { m_printJobId.Val = value; }
		}

		public int PrintJobStateId 
		{
			get { return m_printJobStateId.Val; }
			set { m_printJobStateId.Val = value; }
		}

		public int SeverityStringID 
		{
			get { return m_severityStringID.Val; }
			set { m_severityStringID.Val = value; }
		}

		/// <summary>
		/// This int property also takes precedence over System.TimeZone for the simple name
		/// TimeZone inside this class.
		/// </summary>
		public int TimeZone 
		{
			get { return m_timeZone.Val; }
			set { m_timeZone.Val = value; }
		}

		public long UTC 
		{
			get { return m_uTC.Val; }
			set { m_uTC.Val = value; }
		}



		public int LookupKey(bool bTransactional, bool bUseLock)
		{
			// Replaces Id with FindKey's result, passing false as the third argument.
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
			// Equivalent to SaveEntityUnique with keyFlag 3, also returning the key.
			m_id.Val = InsertIfNotFound(true, 3, out bExisted);
			return m_id.Val;
		}

		// -------------required by base class---------------
		public override void SaveEntity()
		{
			// Performs the same insert as Save; the key is left in Id instead of being returned.
			m_id.Val = Insert(true);
		}

		public override void SaveEntityUnique(int keyFlag, out bool bExisted)
		{
			m_id.Val = InsertIfNotFound(true, keyFlag, out bExisted);
		}
	}
}
