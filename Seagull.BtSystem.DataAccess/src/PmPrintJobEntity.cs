/*
 * Represents one PmPrintJob row across 25 columns: client, document, data type and print processor
 * strings, and creation time. It also holds scheduling values, page and error counters, a Guid,
 * and ids for computer, printer, spooler, user, state and status. Each private field wraps one
 * column, and the constructor registers all of them in m_dbFields. The properties forward to each
 * wrapper's Val. The lookup and save methods store the key returned by the inherited FindKey,
 * Insert or InsertIfNotFound in m_id, so Id tracks the latest such call.
 */
using System;
using System.Data.Common;
namespace Seagull.BtSystem.DataAccess
{
	public class PmPrintJobEntity : BaseDataEntity 
	{
		/// <summary>
		/// The key field is the only one created with int.MinValue and a trailing 1; the others
		/// pass their name and 0.
		/// </summary>
		private DbField<int> m_id = new DbField<int>("Id", int.MinValue, 1);
		private DbField<string> m_client = new DbField<string>("Client", 0);
		private DbField<int> m_computerId = new DbField<int>("ComputerId", 0);
		/// <summary>
		/// Creation time is spread over four columns: a long local value, a daylight-savings bit,
		/// an int time zone and a long UTC value. Each setter writes only its own field, so a
		/// caller has to set all four to keep them consistent.
		/// </summary>
		private DbField<long> m_createdDateTime = new DbField<long>("CreatedDateTime", 0);
		private DbBit m_createdDaylightSavings = new DbBit("CreatedDaylightSavings", 0);
		private DbField<int> m_createdTimeZone = new DbField<int>("CreatedTimeZone", 0);
		private DbField<long> m_createdUTC = new DbField<long>("CreatedUTC", 0);
		private DbField<int> m_currentStateId = new DbField<int>("CurrentStateId", 0);
		private DbField<int> m_currentStatusId = new DbField<int>("CurrentStatusId", 0);
		private DbField<string> m_dataType = new DbField<string>("DataType", 0);
		private DbField<string> m_document = new DbField<string>("Document", 0);
		/// <summary>
		/// Spelled System.Guid because the simple name Guid inside this class also refers to the
		/// Guid property.
		/// </summary>
		private DbField<System.Guid> m_guid = new DbField<System.Guid>("Guid", 0);
		private DbField<string> m_notifyUser = new DbField<string>("NotifyUser", 0);
		/// <summary>
		/// The error, warning and page counters are plain ints; the setters store whatever value
		/// they are given.
		/// </summary>
		private DbField<int> m_numberOfErrors = new DbField<int>("NumberOfErrors", 0);
		private DbField<int> m_numberOfWarnings = new DbField<int>("NumberOfWarnings", 0);
		private DbField<int> m_printedPages = new DbField<int>("PrintedPages", 0);
		private DbField<int> m_printerId = new DbField<int>("PrinterId", 0);
		private DbField<string> m_printProcessor = new DbField<string>("PrintProcessor", 0);
		private DbField<int> m_schedulePriority = new DbField<int>("SchedulePriority", 0);
		/// <summary>
		/// The schedule start and until times are raw longs, and this class applies no ordering
		/// between them.
		/// </summary>
		private DbField<long> m_scheduleStartTime = new DbField<long>("ScheduleStartTime", 0);
		private DbField<long> m_scheduleUntilTime = new DbField<long>("ScheduleUntilTime", 0);
		private DbField<int> m_size = new DbField<int>("Size", 0);
		private DbField<int> m_spoolerId = new DbField<int>("SpoolerId", 0);
		private DbField<int> m_totalPages = new DbField<int>("TotalPages", 0);
		private DbField<int> m_userId = new DbField<int>("UserId", 0);

		public PmPrintJobEntity() : base("PmPrintJob")
		{
			// Runs after base("PmPrintJob"); all 25 fields appear once, in declaration order, with
			// m_id first.
			m_dbFields = 				new IDbField[]{
m_id,
m_client,
m_computerId,
m_createdDateTime,
m_createdDaylightSavings,
m_createdTimeZone,
m_createdUTC,
m_currentStateId,
m_currentStatusId,
m_dataType,
m_document,
m_guid,
m_notifyUser,
m_numberOfErrors,
m_numberOfWarnings,
m_printedPages,
m_printerId,
m_printProcessor,
m_schedulePriority,
m_scheduleStartTime,
m_scheduleUntilTime,
m_size,
m_spoolerId,
m_totalPages,
m_userId};
		}

		public int Id 
		{
			get { return m_id.Val; }
			set { m_id.Val = value; }
		}

		public string Client 
		{
			get { return m_client.Val; }
			set { m_client.Val = value; }
		}

		public int ComputerId 
		{
			get { return m_computerId.Val; }
			set { m_computerId.Val = value; }
		}

		/// <summary>
		/// Returns the stored long unchanged; any conversion to a date happens outside this class.
		/// </summary>
		public long CreatedDateTime 
		{
			get { return m_createdDateTime.Val; }
			set { m_createdDateTime.Val = value; }
		}

		public bool CreatedDaylightSavings 
		{
			get { return m_createdDaylightSavings.Val; }
			set { m_createdDaylightSavings.Val = value; }
		}

		public int CreatedTimeZone 
		{
			get { return m_createdTimeZone.Val; }
			set { m_createdTimeZone.Val = value; }
		}

		public long CreatedUTC 
		{
			get { return m_createdUTC.Val; }
			set { m_createdUTC.Val = value; }
		}

		public int CurrentStateId 
		{
			get { return m_currentStateId.Val; }
			set { m_currentStateId.Val = value; }
		}

		public int CurrentStatusId 
		{
			get { return m_currentStatusId.Val; }
			set { m_currentStatusId.Val = value; }
		}

		public string DataType 
		{
			get { return m_dataType.Val; }
			set { m_dataType.Val = value; }
		}

		public string Document 
		{
			get { return m_document.Val; }
			set { m_document.Val = value; }
		}

		/// <summary>
		/// Within this class the simple name Guid binds to this property in expressions, and to
		/// System.Guid where a type is expected.
		/// </summary>
		public System.Guid Guid 
		{
			get { return m_guid.Val; }
			set { m_guid.Val = value; }
		}

		public string NotifyUser 
		{
			get { return m_notifyUser.Val; }
			set { m_notifyUser.Val = value; }
		}

		public int NumberOfErrors 
		{
			get { return m_numberOfErrors.Val; }
			set { m_numberOfErrors.Val = value; }
		}

		public int NumberOfWarnings 
		{
			get { return m_numberOfWarnings.Val; }
			set { m_numberOfWarnings.Val = value; }
		}

		public int PrintedPages 
		{
			get { return m_printedPages.Val; }
			set { m_printedPages.Val = value; }
		}

		public int PrinterId 
		{
			get { return m_printerId.Val; }
			set { m_printerId.Val = value; }
		}

		public string PrintProcessor 
		{
			get { return m_printProcessor.Val; }
			set { m_printProcessor.Val = value; }
		}

		public int SchedulePriority 
		{
			get { return m_schedulePriority.Val; }
			set { m_schedulePriority.Val = value; }
		}

		public long ScheduleStartTime 
		{
			get { return m_scheduleStartTime.Val; }
			set { m_scheduleStartTime.Val = value; }
		}

		public long ScheduleUntilTime 
		{
			get { return m_scheduleUntilTime.Val; }
			set { m_scheduleUntilTime.Val = value; }
		}

		public int Size 
		{
			get { return m_size.Val; }
			set { m_size.Val = value; }
		}

		public int SpoolerId 
		{
			get { return m_spoolerId.Val; }
			set { m_spoolerId.Val = value; }
		}

		public int TotalPages 
		{
			get { return m_totalPages.Val; }
			set { m_totalPages.Val = value; }
		}

		public int UserId 
		{
			get { return m_userId.Val; }
			set { m_userId.Val = value; }
		}



		public int LookupKey(bool bTransactional, bool bUseLock)
		{
			// Id is overwritten by FindKey's result; the third argument is always false in this
			// class.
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
			// Same as SaveEntityUnique with keyFlag fixed at 3, but also returns the key.
			m_id.Val = InsertIfNotFound(true, 3, out bExisted);
			return m_id.Val;
		}

		// -------------required by base class---------------
		public override void SaveEntity()
		{
			// Performs the same insert as Save; callers read the new key through Id.
			m_id.Val = Insert(true);
		}

		public override void SaveEntityUnique(int keyFlag, out bool bExisted)
		{
			m_id.Val = InsertIfNotFound(true, keyFlag, out bExisted);
		}
	}
}
