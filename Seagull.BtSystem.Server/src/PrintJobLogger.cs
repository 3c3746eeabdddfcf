/*
 * Records a label print job in the database in two phases, using the XML response, submission and
 * summary held by BaseLogger. InitializeStorageForDAL writes an early job row with its printer,
 * format and initial state. StoreOperation later fills in the misc IDs, command line, full job
 * row, license check, messages, options and every printed page, label and label object. The ID
 * fields are shared between steps, so StoreMiscJobInfo must run before StorePrinterInfo, and the
 * job row must be saved before any child row that needs m_printJobID. Storage flags and the last
 * stored message and page indexes persist across calls, so a retried StoreOperation resumes where
 * the previous one stopped.
 */
using System;
using System.Runtime.InteropServices;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.DataAccess;
using System.Collections.Generic;

namespace Seagull.BtSystem.Server
{
	/// <summary>
	/// Both data-access members below are excluded from serialization, so after deserialization
	/// they are null until DataServices is set again and CreateEntities rebuilds the job entity.
	/// </summary>
	[Serializable]
	internal class PrintJobLogger : BaseLogger
	{
		/// <summary>
		/// Maps lower-case option names to integer codes. InitializeSecondaryStringTables fills it,
		/// and it stays empty until StoreOptions first runs.
		/// </summary>
		private Dictionary<string, int> m_mediaHandlingOptions =
			new Dictionary<string, int>();
		private Dictionary<string, int> m_objectPrintMethod =
			new Dictionary<string, int>();
		/// <summary>
		/// Every ID field uses int.MinValue to mean "no ID"; IsReprint tests m_parentPrintJobID
		/// against this sentinel.
		/// </summary>
		private int m_applicationID = int.MinValue;
		private int m_serverID = int.MinValue;
		private int m_printerID = int.MinValue;
		private int m_commandLineID = int.MinValue;
		private int m_parentPrintJobID = int.MinValue;
		private int m_spoolerId = int.MinValue;
		private int m_userID = int.MinValue;
		private int m_printJobNameID = int.MinValue;
		/// <summary>
		/// Index of the last message in m_xmlSubmission.Messages already committed; -1 means none,
		/// so StoreMessages starts at index 0.
		/// </summary>
		private int m_lastMessageStored = -1;
		/// <summary>
		/// Index of the last page in the submission's Pages.Items already committed; -1 means none,
		/// so StoreLabels starts at page 0.
		/// </summary>
		private int m_lastPageStored = -1;
		private Guid m_printJobGUID = Guid.Empty;
		/// <summary>
		/// Used for job status times when the submission carries no JobStatusElement.
		/// </summary>
		private DateTime m_changedDate = DateTime.Now;
		/// <summary>
		/// One bit per StoreOperation step: 0 command line, 1 main job, 2 license check, 3
		/// messages, 4 options, 5 labels. A set bit makes a retried StoreOperation skip that step,
		/// and Reset clears them.
		/// </summary>
		private BitFlags m_storageFlags = new BitFlags();
		/// <summary>
		/// Code returned for unknown or empty option names, and the value "none" maps to in both
		/// tables.
		/// </summary>
		private const int cnNoneEnum = 0;
		/// <summary>
		/// Set by StoreMainJob when a job row with the submission GUID already exists. It selects
		/// Update over Save and keeps the stored totals and state.
		/// </summary>
		private bool m_bPreExistent;
		[NonSerialized]
		private XmlRequestCommandDataServices m_dataServices = null;
		[NonSerialized]
		private BtPrintJobsEntity m_pjEntity = null;


		public Guid PrintJobGUID
		{
			get
			{
				return this.m_printJobGUID;
			}
			set
			{
				this.m_printJobGUID = value;
			}
		}

		public int SpoolerId
		{
			get { return this.m_spoolerId; }
			set { this.m_spoolerId = value; }
		}

		public DateTime ChangedDate
		{
			get
			{
				return this.m_changedDate;
			}
			set
			{
				this.m_changedDate = value;
			}
		}

		/// <summary>
		/// True only after PopulateEntitiesForInitialStore has copied a parent job ID from
		/// DataServices.ReprintInfo.
		/// </summary>
		public bool IsReprint
		{
			get
			{
				return this.m_parentPrintJobID != int.MinValue;
			}
		}

		public XmlRequestCommandDataServices DataServices
		{
			get { return this.m_dataServices; }
			set { m_dataServices = value; }
		}

		/// <summary>
		/// First phase: fills the job entity, then runs InitialStoreOperation through
		/// SafeOperation. Returns false if the connection or entity could not be created or the
		/// store failed.
		/// </summary>
		public bool InitializeStorageForDAL()
		{
			if (!this.PopulateEntitiesForInitialStore())
			{
				return false;
			}
			return this.SafeOperation(
				new EntityOperation(this.InitialStoreOperation), null);
		}

		public override bool CreateEntities()
		{
			// A connection whose Command is null is disposed and replaced rather than reused.
			if (this.m_connection != null && m_connection.Command == null)
			{
				this.m_connection.Dispose();
				this.m_connection = null;
			}

			if (this.m_connection == null)
			{
				// Entities are created from a connection, so the job entity is dropped whenever a
				// new connection is opened and is recreated below.
				this.m_pjEntity = null;
				this.m_mainEntity = null;

				this.m_connection = EntityFactory.CreateConnection(true);
			}
			if (this.m_connection == null)
			{
				return false;
			}

			if (this.m_pjEntity == null)
			{
				this.m_pjEntity =
					EntityFactory.CreateEntity<BtPrintJobsEntity>(this.m_connection);
			}
			// Keeps BaseLogger's m_mainEntity pointing at the job entity, including when that
			// entity already existed.
			this.m_mainEntity = this.m_pjEntity;

			return this.m_pjEntity != null;
		}

		/// <summary>
		/// Adds the eight int ID fields (8 × 4 = 32 bytes) plus the marshaled sizes of the GUID and
		/// the changed date to the base size.
		/// </summary>
		public override int DataSize()
		{
			int dataSize = base.DataSize();

			dataSize += 4 * sizeof(int);     // printer, application, server & command
			dataSize += 4 * sizeof(int);     // parent, name, user & spooler
			dataSize += Marshal.SizeOf(this.m_printJobGUID);
			dataSize += Marshal.SizeOf(this.m_changedDate);

			return dataSize;
		}

		public override void Reset()
		{
			base.Reset();

			// IDs go back to the int.MinValue sentinel, the resume indexes go back to -1 and the
			// storage flags are cleared. The next StoreOperation then starts from the first step,
			// the first message and the first page.
			this.m_applicationID = int.MinValue;
			this.m_serverID = int.MinValue;
			this.m_printerID = int.MinValue;
			this.m_commandLineID = int.MinValue;
			this.m_parentPrintJobID = int.MinValue;
			this.m_printJobNameID = int.MinValue;
			this.m_userID = int.MinValue;
			this.m_printJobGUID = Guid.Empty;
			this.m_changedDate = DateTime.Now;
			this.m_pjEntity = null;
			// Clears retry mode, which makes StoreMessages and StoreLicenseCheck look for rows
			// left by an earlier attempt.
			this.m_bRetry = false;
			this.m_lastMessageStored = -1; // Initialized to initial message
			this.m_lastPageStored = -1; // Initialized to initial page
			this.m_bPreExistent = false;
			this.m_storageFlags.Clear();
		}

		/// <summary>
		/// Finds the job row by the fields PopulateEntitiesForLookup selected, which is the
		/// submission GUID. A count of zero or less means not found, and a found row only counts if
		/// its PrintJobID is valid.
		/// </summary>
		protected override bool LookupOperation(object clientData)
		{
			if (this.m_pjEntity.Find(true, true) <= 0)
			{
				return false;
			}

			this.m_printJobID = this.m_pjEntity.PrintJobID;

			return Utils.IsValidID(this.m_printJobID);
		}

		protected bool StoreMiscJobInfo()
		{
			// Cleared first so a missing response never leaves IDs from an earlier job.
			this.m_applicationID = int.MinValue;
			this.m_serverID = int.MinValue;

			if (this.m_xmlResponse == null)
			{
				this.m_opException = null;
				return false;
			}

			// StorePrinterInfo needs the server ID later, so this method must run first.
			this.m_serverID = ServerInfo.GetId(true, this.m_connection);
			ApplicationCache ac = ApplicationCache.Instance;
			// Application, user and job name IDs are resolved through singleton caches using this
			// logger's connection.
			this.m_applicationID = ac.FindId(this.m_xmlResponse.AppName,
				this.m_xmlResponse.AppVersion, this.m_xmlResponse.AppVersionId,
				this.m_xmlResponse.AppVersionMajor,
				this.m_xmlResponse.AppVersionMinor,
				this.m_xmlResponse.AppVersionBuild, this.m_connection);

			UsersCache uc = UsersCache.Instance;
			this.m_userID = uc.FindId(this.m_xmlResponse.User, this.m_connection);

			if (this.m_xmlSubmission != null)
			{
				PrintJobNamesCache jc = PrintJobNamesCache.Instance;
				this.m_printJobNameID = jc.FindId(
					this.m_xmlSubmission.JobName, this.m_connection);
			}

			return true;
		}

		protected bool StorePrinterInfo()
		{
			// Reset first so a missing summary leaves no stale printer ID.
			this.m_printerID = int.MinValue;

			if (this.m_xmlSummary == null)
			{
				return false;
			}

			PrinterCache pc = PrinterCache.Instance;
			// The printer lookup includes m_serverID, which StoreMiscJobInfo or
			// InitialStoreOperation sets beforehand.
			this.m_printerID = pc.FindId(this.m_xmlSummary.Printer,
				this.m_xmlSummary.PrinterModel, this.m_xmlSummary.PrinterHost,
				this.m_xmlSummary.PrinterPort, this.m_xmlSummary.PrinterComment,
				this.m_serverID, this.m_connection);
			// The entity may not exist yet. The ID is kept in m_printerID either way and is copied
			// to the entity by PopulateEntitiesForInitialStore.
			if (this.m_pjEntity != null)
			{
				this.m_pjEntity.PrinterID = this.m_printerID;
			}

			return true;
		}

		/// <summary>
		/// Writes the full job row inside one transaction: it looks up an existing row, fills the
		/// entity, chooses the format, saves or updates the row, records job states and object
		/// checksums, then commits. Every failure rolls back and clears FormatNameCache, so entries
		/// cached during the rolled-back work are not reused. Returns true when the commit leaves a
		/// valid m_printJobID.
		/// </summary>
		protected bool StoreMainJob()
		{
			FormatLogger fl = null;
			FormatNameCache fnc = FormatNameCache.Instance;

			this.m_connection.BeginTransaction();

			// Lookup must run before PopulateEntitiesForStore, which reads m_bPreExistent to
			// decide whether totals and state are reset.
			this.m_bPreExistent = this.Lookup(false);
			fl = new FormatLogger(this);

			if (!this.PopulateEntitiesForStore())
			{
				this.m_connection.RollbackTransaction();
				return false;
			}

			// Format choice has three cases. A reprint with a valid FormatID reuses that format
			// and its file name IDs. A new job stores its format through FormatLogger. An existing
			// job keeps its FormatID and only updates the format, filling any missing file name
			// IDs from the summary's format name.
			if (IsReprint && m_dataServices != null &&
				m_dataServices.ReprintInfo != null &&
				Utils.IsValidID(m_dataServices.ReprintInfo.FormatID))
			{
				this.m_pjEntity.FormatID = m_dataServices.ReprintInfo.FormatID;
				this.m_pjEntity.FormatBlobUsed =
					m_dataServices.ReprintInfo.DatabaseFormatUsed;

				BtFormatsEntity fe =
					EntityFactory.CreateEntity<BtFormatsEntity>(this.m_connection);
				fe.FormatID = m_dataServices.ReprintInfo.FormatID;
				// Find loads the base and full file name IDs of the reprinted format.
				fe.Find(true, false);

				this.m_pjEntity.BaseFormatFileNameID = fe.BaseFileNameID;
				this.m_pjEntity.FormatFileNameID = fe.FileNameID;
			}
			else if (!this.m_bPreExistent)
			{
				if (!fl.Store(false))
				{
					this.m_connection.RollbackTransaction();
					fnc.Clear();
					return false;
				}

				this.m_pjEntity.FormatID = fl.FormatID;
				this.m_pjEntity.FormatFileNameID = fl.FormatFileNameID;
				this.m_pjEntity.BaseFormatFileNameID = fl.BaseFormatFileNameID;
			}
			else
			{
				if (this.m_pjEntity.FormatFileNameID == int.MinValue)
				{
					BtFormatFileNamesEntity fle = EntityFactory.CreateEntity
						<BtFormatFileNamesEntity>(this.m_connection);

					// The full path and the bare file name are cached separately. For example, a
					// FormatName of C:\Labels\a.btw gives one ID for that path and another for
					// a.btw.
					this.m_pjEntity.FormatFileNameID = fnc.FindId(
						this.m_xmlSummary.FormatName, fle);
					this.m_pjEntity.BaseFormatFileNameID = fnc.FindId(
						System.IO.Path.GetFileName(this.m_xmlSummary.FormatName), fle);
				}
				fl.FormatID = this.m_pjEntity.FormatID;
				if (!fl.Update(false))
				{
					this.m_connection.RollbackTransaction();
					fnc.Clear();
					return false;
				}
			}

			// Re-applied after the format branch; IsReprint reads the same field.
			this.m_pjEntity.PrintJobParentID = this.m_parentPrintJobID;

			if (m_xmlSubmission != null && m_xmlSubmission.Messages != null)
			{
				// Any message whose Severity is exactly "Error" marks the job, using a
				// case-sensitive comparison; the loop stops at the first match.
				foreach (ResponseMessageType rt in m_xmlSubmission.Messages)
				{
					if (rt.Severity == "Error")
					{
						this.m_pjEntity.ErrorOccurred = true;
						break;
					}
				}
			}

			if (!this.m_bPreExistent)
			{
				// A new row gets its ID from Save, while an existing row already got m_printJobID
				// from Lookup.
				this.m_printJobID = this.m_pjEntity.Save();
				if (!Utils.IsValidID(this.m_printJobID))
				{
					this.m_connection.RollbackTransaction();
					fnc.Clear();
					return false;
				}
			}
			else
			{
				if (this.m_pjEntity.TotalPages == 0)
				{
					// HACK: For an unknown reason TotalPages could be 0 with a valid
					// xmlSummary.TotalPages value. We update m_pjEntity.TotalPages
					// with the valid xmlSummary.TotalPages
					this.m_pjEntity.TotalPages = this.m_xmlSummary.TotalPages;
				}
				if (this.m_pjEntity.Update() <= 0)
				{
					this.m_connection.RollbackTransaction();
					fnc.Clear();
					return false;
				}
			}

			// Job states are written after the job row so they can reference m_printJobID. A
			// reprint skips object checksums.
			this.StoreJobStateInfo();
			if (!IsReprint && fl != null && !fl.SaveObjectChecksums())
			{
				this.m_connection.RollbackTransaction();
				fnc.Clear();
				return false;
			}

			this.m_connection.CommitTransaction();
			// Lookup sets this flag again from the database on the next run of this method.
			this.m_bPreExistent = false; // for Retries case

			return Utils.IsValidID(this.m_printJobID);
		}

		/// <summary>
		/// Writes one job status row for the given state code. Selection flags are cleared so only
		/// the fields set here are used. The time is the submission's TimeJobQueued when present,
		/// otherwise m_changedDate, stored as both local and UTC ticks. The row is saved only if
		/// the code resolves to a valid job state ID.
		/// </summary>
		private void AddJobStatus(BtJobStatusEntity jse, JobStatesEntity jobStates,
			string state)
		{
			jse.ToggleAllSelected(false);
			if (this.m_xmlSubmission == null || m_xmlSubmission.JobStatusElement == null)
			{
				jse.ChangeDateTime = this.m_changedDate.Ticks;
				jse.UTC = this.m_changedDate.ToUniversalTime().Ticks;
			}
			else
			{
				jse.ChangeDateTime = 
					this.m_xmlSubmission.JobStatusElement.TimeJobQueued.Ticks;
				jse.UTC = 
					this.m_xmlSubmission.JobStatusElement.TimeJobQueued.ToUniversalTime().Ticks;
			}

			jobStates.ToggleAllSelected(false);
			jobStates.Code = state;
			jse.JobStateID = jobStates.LookupKey(true, false);
			jse.PrintJobID = this.m_printJobID;

			if (Utils.IsValidID(jse.JobStateID))
			{
				jse.Save();
			}
		}

		/// <summary>
		/// Appends status rows for the job and points the job row at the latest one. A new job gets
		/// CREA. For an unfinished job, a last status of "Cancelled" adds CANC; a null status or
		/// any other value except "Unknown" adds ERRO and marks the error; "Unknown" adds nothing.
		/// A finished job adds SENT only when printed to file. For example, JobCompleted false with
		/// JobLastStatus "Timeout" gives ERRO.
		/// </summary>
		protected void StoreJobStateInfo()
		{
			JobStatesEntity jobStates =
				EntityFactory.CreateEntity<JobStatesEntity>(this.m_connection);
			BtJobStatusEntity jse = EntityFactory.CreateEntity<BtJobStatusEntity>
				(this.m_connection);
			bool errorOccurred = false;

			if (!this.m_bPreExistent)
			{
				AddJobStatus(jse, jobStates, "CREA");
			}

			if (this.m_xmlSubmission != null)
			{
				if (!this.m_xmlSubmission.JobCompletedSpecified ||
					!this.m_xmlSubmission.JobCompleted)
				{
					if (this.m_xmlSubmission.JobLastStatus != null &&
						this.m_xmlSubmission.JobLastStatus == "Cancelled")
					{
						AddJobStatus(jse, jobStates, "CANC");
					}
					else if ((this.m_xmlSubmission.JobLastStatus != null &&
						this.m_xmlSubmission.JobLastStatus != "Unknown") ||
						this.m_xmlSubmission.JobLastStatus == null)
					{
						AddJobStatus(jse, jobStates, "ERRO");
						errorOccurred = true;
					}
				}
				else
				{
					if (this.m_xmlSubmission.PrintData != null &&
						this.m_xmlSubmission.PrintData.Summary != null &&
						this.m_xmlSubmission.PrintData.Summary.PrintSetupOptions != null &&
						this.m_xmlSubmission.PrintData.Summary.PrintSetupOptions.PrintToFile)
					{
						AddJobStatus(jse, jobStates, "SENT");
					}
				}
			}

			// The same status entity is reused for every AddJobStatus call, so its JobStatusID
			// reflects the last state written. If that ID is not valid, the job row is left
			// unchanged.
			if (Utils.IsValidID(jse.JobStatusID))
			{
				this.m_pjEntity.CurrentJobStatusID = jse.JobStatusID;
				this.m_pjEntity.CurrentJobStateID = jse.JobStateID;
				if (errorOccurred)
				{
					this.m_pjEntity.ErrorOccurred = true;
				}
				this.m_pjEntity.Update();
			}
		}

		/// <summary>
		/// Records the summary's license server check, if there is one. The server address and
		/// port, and the check result, are each saved as unique rows to get their IDs, and a link
		/// row then ties them to the job. On a retry, an existing link row for this job and server
		/// means the earlier attempt finished, so the method commits without inserting again.
		/// </summary>
		protected bool StoreLicenseCheck(object clientData)
		{
			LicenseServerCheckType lsc = m_xmlSummary.LicenseServerCheck;

			if (lsc == null)
			{
				return true; // May not always be there
			}

			LsLicenseServersEntity lse =
				EntityFactory.CreateEntity<LsLicenseServersEntity>
				(this.m_connection);
			LsCheckResultsEntity lcre =
				EntityFactory.CreateEntity<LsCheckResultsEntity>(this.m_connection);
			BtLicenseServerCheckEntity be =
				EntityFactory.CreateEntity<BtLicenseServerCheckEntity>
				(this.m_connection);
			StringResourceCache rc = StringResourceCache.Instance;

			bool bPreExistent = false;

			lse.Address = lsc.Address;
			lse.Port = lsc.Port.ToString();
			lcre.Result = lsc.CheckResult;

			this.m_connection.BeginTransaction();

			int lseID = lse.SaveUnique(out bPreExistent);
			int lcreID = lcre.SaveUnique(out bPreExistent);

			if (!Utils.IsValidID(lseID) || !Utils.IsValidID(lcreID))
			{
				this.m_connection.RollbackTransaction();
				return false;
			}

			be.PrintJobID = this.m_printJobID;
			be.LicenseServerID = lseID;

			if (this.m_bRetry && Utils.IsValidID(be.FindKey(true, false)))
			{
				this.m_connection.CommitTransaction();
				return true;
			}

			be.PrintJobID = this.m_printJobID;
			be.LicenseServerID = lseID;
			be.CheckResultID = lcreID;
			be.AsyncCheck = lsc.AsyncCheck;
			be.Retries = lsc.Retries;
			be.Timout = lsc.Timeout;
			be.CheckTypeReasonStringID = rc.FindId(
				EResourceCategories.CheckTypeReason, lsc.CheckReason, this.m_connection);

			// All fields are selected so InsertNoKey writes every column set above.
			be.ToggleAllSelected(true);
			be.InsertNoKey();
			this.m_connection.CommitTransaction();

			return true;
		}

		/// <summary>
		/// Stores the command line, deduplicated by its SHA-1 derived key. An empty command line
		/// returns false; StoreOperation treats that as not done but not fatal, and m_commandLineID
		/// keeps its previous value.
		/// </summary>
		protected bool StoreCommandLine(object clientData)
		{
			if (String.IsNullOrEmpty(this.m_xmlSummary.CommandLine))
			{
				return false;
			}

			BtPrintJobCommandLinesEntity cle = EntityFactory.CreateEntity
				<BtPrintJobCommandLinesEntity>(this.m_connection);
			bool bPreexistent = false;

			cle.SecondaryKey = SHA1Key.GenerateKey(this.m_xmlSummary.CommandLine);
			cle.FlagSelectedForSubKey();
			cle.CommandLine = this.m_xmlSummary.CommandLine;

			cle.SaveEntityUnique(2, out bPreexistent);

			this.m_commandLineID = cle.CommandLineID;
			return Utils.IsValidID(this.m_commandLineID);
		}

		/// <summary>
		/// Links each submission message to the job, resuming after m_lastMessageStored. Each
		/// message log row is found by GUID or else created with application, server and resolved
		/// string IDs, and a job-message link row is then saved. Everything runs in one transaction
		/// and the resume index moves only after commit, so a failure repeats the whole batch on
		/// retry.
		/// </summary>
		protected bool StoreMessages(object clientData)
		{
			if (this.m_xmlSubmission.Messages == null)
			{
				return true;
			}

			MessageLogEntity mle = EntityFactory.CreateEntity
				<MessageLogEntity>(this.m_connection);
			MessageStringsEntity mse = EntityFactory.CreateEntity
				<MessageStringsEntity>(this.m_connection);
			BtPrintJobMessagesEntity be = EntityFactory.CreateEntity
				<BtPrintJobMessagesEntity>(this.m_connection);
			MessageStringCache msc = MessageStringCache.Instance;
			bool bFirstInsert = true;
			// Counts every index processed, including null and skipped messages. For example,
			// starting from -1 with three messages it ends at 2, and the next call starts past the
			// end.
			int lastStored = this.m_lastMessageStored;

			this.m_connection.BeginTransaction();

			for (int ll = this.m_lastMessageStored + 1;
				ll < this.m_xmlSubmission.Messages.Length; ll++)
			{
				ResponseMessageType rmt = this.m_xmlSubmission.Messages[ll];

				// A null entry is stepped over and also turns off the retry check below for later
				// entries.
				if (rmt == null)
				{
					bFirstInsert = false;
					lastStored++;
					continue;
				}
				mle.GUID = rmt.Guid;
				int mleID = mle.LookupKey(true, false);
				if (!Utils.IsValidID(mleID))
				{
					StringResourceCache rsc = StringResourceCache.Instance;

					mle.ApplicationID = this.m_applicationID;
					mle.EventDateTime = DateTime.Now.Ticks;
					mle.InstanceId = this.m_xmlResponse.AppInstancePid;
					mle.InstanceGUID = this.m_xmlResponse.AppInstanceGuid;
					mle.Number = rmt.Id;
					mle.ServerID = this.m_serverID;

					mle.MessageStringID = msc.FindId(rmt.Text, mse);
					mle.UTC = DateTime.UtcNow.Ticks;

					mle.SeverityStringID = rsc.FindId(
						EResourceCategories.Severity, rmt.Severity, m_connection);
					mle.CategoryStringID = rsc.FindId(
						EResourceCategories.Category, rmt.Category, m_connection);
					mle.ResponseStringID = rsc.FindId(
						EResourceCategories.MessageResponse, rmt.MessageResponse, m_connection);
					mle.GUID = rmt.Guid;

					mleID = mle.Save();
				}

				be.MessageEventID = mleID;
				be.PrintJobID = this.m_printJobID;

				if (this.m_bRetry)
				{              // Attempt to fix partial db inserts
					// On retry only the first message processed is checked for an existing link
					// row; if one is found that message is skipped and the rest are inserted.
					if (bFirstInsert)
					{
						bFirstInsert = false;

						if (Utils.IsValidID(be.FindKey(true, false)))
						{
							lastStored++; // Skip over this one
							continue;
						}
					}
				}

				be.MessageEventID = mleID;
				be.PrintJobID = this.m_printJobID;
				be.Save();

				lastStored++;
			}

			this.m_connection.CommitTransaction();
			this.m_lastMessageStored = lastStored;

			return true;
		}

		/// <summary>
		/// Maps a media handling name to its code case-insensitively; for example "BtMhCut" becomes
		/// "btmhcut" and gives 7. Empty input, an empty table or an unknown name all give
		/// cnNoneEnum. The unknown case comes from catching the indexer's KeyNotFoundException.
		/// </summary>
		private int LookupMediaHandlingOption(string sOption)
		{
			if (String.IsNullOrEmpty(sOption) ||
				this.m_mediaHandlingOptions.Count == 0)
			{
				return cnNoneEnum;
			}

			string sName = sOption.ToLowerInvariant();

			try
			{
				return this.m_mediaHandlingOptions[sName];
			}
			catch
			{
				return cnNoneEnum;
			}
		}

		/// <summary>
		/// Same mapping for object print methods; for example "RasterGraphics" gives 2.
		/// </summary>
		private int LookupObjectPrintMethodOption(string sOption)
		{
			if (String.IsNullOrEmpty(sOption) ||
				this.m_objectPrintMethod.Count == 0)
			{
				return cnNoneEnum;
			}

			string sName = sOption.ToLowerInvariant();

			try
			{
				return this.m_objectPrintMethod[sName];
			}
			catch
			{
				return cnNoneEnum;
			}
		}

		private void InitializeSecondaryStringTables()
		{
			// Guards against refilling, since Dictionary.Add throws on a duplicate key. Only the
			// media table is checked, because both tables are filled together.
			if (this.m_mediaHandlingOptions.Count != 0)
			{
				return; // Already initializeded
			}

			m_mediaHandlingOptions.Add("none", cnNoneEnum);
			m_mediaHandlingOptions.Add("btmhafterdatachange", 1);
			m_mediaHandlingOptions.Add("btmhaftereverypage", 2);
			m_mediaHandlingOptions.Add("btmhaftereveryrecord", 3);
			m_mediaHandlingOptions.Add("btmhafteridenticalcopies", 4);
			m_mediaHandlingOptions.Add("btmhafternumberoflabels", 5);
			m_mediaHandlingOptions.Add("btmhatendofprintjob", 6);
			m_mediaHandlingOptions.Add("btmhcut", 7);
			m_mediaHandlingOptions.Add("btmhcutandpause", 8);
			m_mediaHandlingOptions.Add("btmdatabasefield", 9);
			m_mediaHandlingOptions.Add("btmhnamedobject", 10);
			m_mediaHandlingOptions.Add("btmhnamedsubstring", 11);
			m_mediaHandlingOptions.Add("btmhpagebreak", 12);
			m_mediaHandlingOptions.Add("btmhpause", 13);
			m_mediaHandlingOptions.Add("btmhdriversettings", 14);
			m_mediaHandlingOptions.Add("btmhwaitforlabeltakensensor", 15);

			m_objectPrintMethod.Add("none", cnNoneEnum);
			m_objectPrintMethod.Add("auto", 1);
			m_objectPrintMethod.Add("rastergraphics", 2);
			m_objectPrintMethod.Add("deviceellipse", 3);
			m_objectPrintMethod.Add("devicelines", 4);
			m_objectPrintMethod.Add("devicebox", 5);
			m_objectPrintMethod.Add("textoutput", 6);
		}

		/// <summary>
		/// Builds at most one options row from the summary's Performance, MediaHandling,
		/// PrintSetupOptions and ObjectPrintMethod sections, creating the entity when the first
		/// present section needs it. Option names become codes and then string resource IDs.
		/// Nothing is saved when every section is null; otherwise the row is saved in its own
		/// transaction. Always returns true.
		/// </summary>
		protected bool StoreOptions(object clientData)
		{
			ResponseCommandPrintPrintDataSummary summary = this.m_xmlSummary;
			BtPrintJobOptionsEntity be = null;
			StringResourceCache rc = StringResourceCache.Instance;

			if (summary.Performance != null)
			{
				be = EntityFactory.CreateEntity<BtPrintJobOptionsEntity>
					(this.m_connection);

				be.PrintJobID = this.m_printJobID;
				be.AllowFormatCaching = summary.Performance.AllowFormatCaching;
				be.AllowGraphicCaching = summary.Performance.AllowGraphicsCaching;
				be.AllowSerialization = summary.Performance.AllowSerialization;
				be.AllowStaticGraphics = summary.Performance.AllowStaticGraphics;
				be.AllowStaticObjects = summary.Performance.AllowStaticObjects;
				be.AllowVariableDataOptimization =
					summary.Performance.AllowVariableDataOptimization;
				be.WarnWhenUsingTrueTypeFonts =
					summary.Performance.WarnWhenUsingTrueTypeFonts;
			}

			// The lookups below return cnNoneEnum until these tables are filled.
			this.InitializeSecondaryStringTables();
			if (summary.MediaHandling != null)
			{
				int numberLabels = 0;

				// A non-numeric NumberLabels is ignored and stored as 0.
				if (!String.IsNullOrEmpty(summary.MediaHandling.NumberLabels))
				{
					try
					{
						numberLabels = Int32.Parse(summary.MediaHandling.NumberLabels);
					}
					catch
					{
					}
				}

				if (be == null)
				{
					be = EntityFactory.CreateEntity<BtPrintJobOptionsEntity>
						(this.m_connection);
				}

				be.PrintJobID = this.m_printJobID;
				be.ActionID = rc.FindId(EResourceCategories.MediaHandlingOption,
					this.LookupMediaHandlingOption(summary.MediaHandling.Action),
					this.m_connection);
				be.DataItemName = String.IsNullOrEmpty(summary.MediaHandling.DataItemName) ?
					String.Empty : summary.MediaHandling.DataItemName;
				be.DataItemTypeID = rc.FindId(EResourceCategories.MediaHandlingOption,
					this.LookupMediaHandlingOption(summary.MediaHandling.DataItemType),
					this.m_connection);
				be.IgnoreCase = summary.MediaHandling.IgnoreCase;
				be.NumberLabels = numberLabels;
				be.OccurrenceID = rc.FindId(EResourceCategories.MediaHandlingOption,
					this.LookupMediaHandlingOption(summary.MediaHandling.Occurrence),
					this.m_connection);
			}

			if (summary.PrintSetupOptions != null)
			{
				if (be == null)
				{
					be = EntityFactory.CreateEntity<BtPrintJobOptionsEntity>
						(this.m_connection);
				}

				be.PrintJobID = this.m_printJobID;
				be.AutoPrintAgain = summary.PrintSetupOptions.AutoPrintAgain;
				be.EnablePrinterCodeModifier =
					summary.PrintSetupOptions.EnablePrinterCodeModifier;
				be.EnablePrompting = summary.PrintSetupOptions.EnablePrompting;
				be.LogPrintJob = summary.PrintSetupOptions.LogPrintJob;
				be.PrintToFile = summary.PrintSetupOptions.PrintToFile;
				be.PrintOnBothSides = summary.PrintSetupOptions.PrintOnBothSides;
				be.RefreshDatabases = summary.PrintSetupOptions.RefreshDatabases;
				be.ShowPrinterCode = summary.PrintSetupOptions.ShowPrinterCode;

				BtOutputFileNamesEntity fe =
					EntityFactory.CreateEntity<BtOutputFileNamesEntity>
					(this.m_connection);

				PrintToFileNameCache ptfnc = PrintToFileNameCache.Instance;
				// The output file name is resolved through its own cache, even when PrintToFile is
				// false.
				be.PrintToFilenameID = ptfnc.FindId(
					summary.PrintSetupOptions.PrintToFileFilename, fe);
			}

			if (summary.ObjectPrintMethod != null)
			{
				if (be == null)
				{
					be = EntityFactory.CreateEntity<BtPrintJobOptionsEntity>
						(this.m_connection);
				}

				be.PrintJobID = this.m_printJobID;
				be.BoxesID = rc.FindId(EResourceCategories.ObjectPrintMethod,
					this.LookupObjectPrintMethodOption(summary.ObjectPrintMethod.Boxes),
					this.m_connection);
				be.EllipsesID = rc.FindId(EResourceCategories.ObjectPrintMethod,
					this.LookupObjectPrintMethodOption(summary.ObjectPrintMethod.Ellipses),
					this.m_connection);
				be.LinesID = rc.FindId(EResourceCategories.ObjectPrintMethod,
					this.LookupObjectPrintMethodOption(summary.ObjectPrintMethod.Lines),
					this.m_connection);
				be.TrueTypeTextID = rc.FindId(EResourceCategories.ObjectPrintMethod,
					this.LookupObjectPrintMethodOption(summary.ObjectPrintMethod.TrueTypeText),
					this.m_connection);
				be.Unsupported1DBarCodesID = rc.FindId(EResourceCategories.ObjectPrintMethod,
					this.LookupObjectPrintMethodOption(summary.ObjectPrintMethod.Unsupported1DBarCodes),
					this.m_connection);
				be.Unsupported2DBarCodesID = rc.FindId(EResourceCategories.ObjectPrintMethod,
					this.LookupObjectPrintMethodOption(summary.ObjectPrintMethod.Unsupported2DBarCodes),
					this.m_connection);
			}

			if (be != null)
			{
				this.m_connection.BeginTransaction();
				be.Save();
				this.m_connection.CommitTransaction();
			}

			return true;
		}

		/// <summary>
		/// Stores every printed page after m_lastPageStored: one printed-label row per label, its
		/// objects, and any page template objects. Each page is its own transaction and
		/// m_lastPageStored advances only after commit, so a retry restarts at the first
		/// uncommitted page.
		/// </summary>
		protected bool StoreLabels(object clientData)
		{
			if (this.m_xmlSubmission.PrintData == null ||
				this.m_xmlSubmission.PrintData.Pages == null ||
				this.m_xmlSubmission.PrintData.Pages.Items == null)
			{
				return true;
			}

			// One set of caches and entities is shared by every object written in this call and
			// passed along in args.
			StoreObjectArgs args = new StoreObjectArgs();

			args.StringResCache = StringResourceCache.Instance;
			args.ObjectNameCache = LabelObjectNameCache.Instance;
			args.LOSCache = LabelObjectStringCache.Instance;
			args.ObjectsEntity =
				EntityFactory.CreateEntity<BtObjectsEntity>(this.m_connection);
			args.ObjectNamesEntity =
				EntityFactory.CreateEntity<BtObjectNamesEntity>(this.m_connection);
			args.ObjectPropertiesEntity =
				EntityFactory.CreateEntity<BtObjectPropertiesEntity>(this.m_connection);
			args.PropertyValsEntity =
				EntityFactory.CreateEntity<BtObjectPropertyValuesEntity>(this.m_connection);
			args.SubStringsEntity =
				EntityFactory.CreateEntity<BtSubStringsEntity>(this.m_connection);
			args.SubStringValsEntity =
				EntityFactory.CreateEntity<BtSubStringValuesEntity>(this.m_connection);

			BtPrintedLabelsEntity be =
				EntityFactory.CreateEntity<BtPrintedLabelsEntity>(this.m_connection);
			BtPageTemplatesEntity bte =
				EntityFactory.CreateEntity<BtPageTemplatesEntity>(this.m_connection);
			// Applies to every command the page loop below runs on this connection.
			this.m_connection.Command.CommandTimeout = 240;

			PagesTypePage[] pages = this.m_xmlSubmission.PrintData.Pages.Items;
			// The template name ID is reused while consecutive labels share a name, so SaveUnique
			// runs only when the name changes.
			int lastTemplateNameID = int.MinValue;
			string lastTemplateName = string.Empty;

			// Objects of the last non-identical front and back labels, reused for identical
			// copies. They start null in each call, so an identical copy seen before any such
			// label gets no objects.
			PagesTypePageLabelObject[] frontObjects = null;
			PagesTypePageLabelObject[] backObjects = null;

			for (int ii = this.m_lastPageStored + 1; ii < pages.Length; ii++)
			{
				PagesTypePage page = pages[ii];

				if (page.Items == null || page.Items.Length <= 0)
				{     // Blank page
					// A blank page still gets one row, with label numbers 0, so the page is
					// recorded.
					this.m_connection.BeginTransaction();
					be.PrintJobID = this.m_printJobID;
					be.PrintedPageNumber = page.PrintedPageNumber;
					be.LabelNumber = 0;
					be.JobLabelNumber = 0;
					be.MediaHandlingAction =
						page.MediaHandlingActionSpecified ?
						(int)page.MediaHandlingAction :
						-1;

					be.Save();
					this.m_connection.CommitTransaction();
					this.m_lastPageStored++;
					continue;
				}

				this.m_connection.BeginTransaction();

				for (int jj = 0; jj < page.Items.GetLength(0); jj++)
				{
					PagesTypePageLabel pageLabel = page.Items[jj];

					if (!String.IsNullOrEmpty(pageLabel.TemplateName))
					{
						if (lastTemplateName != pageLabel.TemplateName ||
							lastTemplateNameID == int.MinValue)
						{
							lastTemplateName = pageLabel.TemplateName;

							BtLabelTemplateNamesEntity tnEntity =
								EntityFactory.CreateEntity<BtLabelTemplateNamesEntity>(
								this.m_connection);
							tnEntity.Name = pageLabel.TemplateName;
							bool tnPreExists;

							lastTemplateNameID = tnEntity.SaveUnique(out tnPreExists);
						}
					}
					else
					{
						lastTemplateName = string.Empty;
						lastTemplateNameID = int.MinValue;
					}

					be.PrintJobID = this.m_printJobID;
					be.PrintedPageNumber = page.PrintedPageNumber;
					be.LabelNumber = pageLabel.Position;
					be.JobLabelNumber = pageLabel.JobPosition;
					be.TemplateNameID = lastTemplateNameID;
					be.IsBack = pageLabel.Back;
					// IsBlank is set for every label because the entity is shared across labels.
					if (pageLabel.Items == null && !pageLabel.IdenticalCopy)
					{
						be.IsBlank = true;
					}
					else
					{
						be.IsBlank = false;
					}

					// The media handling action goes only on the page's last label; the other
					// labels get -1.
					bool bLastLabelOnPage = (jj == (page.Items.Length - 1));
					be.MediaHandlingAction =
						(bLastLabelOnPage && page.MediaHandlingActionSpecified) ?
						(int)page.MediaHandlingAction :
						-1;

					// Save returns the ID that StoreLabelObjects writes as PrintedLabelID on each
					// object row.
					args.LabelId = be.Save();

					if (Utils.IsValidID(args.LabelId) &&
						(pageLabel.Items != null || pageLabel.IdenticalCopy))
					{
						args.LabelObjects = null;
						// Identical copies carry no objects of their own and take the objects of
						// the last full label on the same side.
						if (pageLabel.IdenticalCopy)
						{
							if (pageLabel.Back)
							{
								if (backObjects != null)
								{
									args.LabelObjects = backObjects;
								}
							}
							else
							{
								if (frontObjects != null)
								{
									args.LabelObjects = frontObjects;
								}
							}
						}
						else
						{
							args.LabelObjects = pageLabel.Items;
							if (pageLabel.Back)
							{
								backObjects = pageLabel.Items;
							}
							else
							{
								frontObjects = pageLabel.Items;
							}
						}

						if (args.LabelObjects != null)
						{
							args.IsForTemplate = false;
							this.StoreLabelObjects(args);
						}
					}
				}

				// Page template rows are written in the same transaction, and their objects are
				// stored as template objects.
				if (page.TemplateItems != null)
				{
					foreach (PagesTypePageTemplate pt in page.TemplateItems)
					{
						bte.PrintJobID = this.m_printJobID;
						bte.PrintedPageNumber = page.PrintedPageNumber;
						bte.IsBack = pt.Back;

						args.LabelId = bte.Save();
						if (Utils.IsValidID(args.LabelId))
						{
							if (pt.Items != null)
							{
								args.LabelObjects = pt.Items;
								args.IsForTemplate = true;
								this.StoreLabelObjects(args);
							}
						}
					}
				}
				this.m_connection.CommitTransaction();
				this.m_lastPageStored++;
			}

			return true;
		}

		// args.LabelId represents the Entity Id (ex: PrintedLabelID for BtObjectsEntity)
		protected void StoreLabelObjects(StoreObjectArgs args)
		{
			// For each object, the object row is filled and saved, then its fixed and custom
			// properties and its substrings are stored. The save must come first because
			// properties and substrings use ObjectsEntity.ObjectID.
			foreach (PagesTypePageLabelObject pplo in args.LabelObjects)
			{
				// The parent type is always label, including for template objects.
				args.ObjectsEntity.ObjectParentTypeStringID =
					args.StringResCache.FindId(EResourceCategories.LabelObjectParentType,
					(int)TLabelObjectParentType.loptLabel, this.m_connection);

				args.ObjectsEntity.ObjectTypeStringID =
					args.StringResCache.FindId(EResourceCategories.LabelObjectType, pplo.Type,
					this.m_connection);

				if (!args.IsForTemplate)
				{
					args.ObjectsEntity.PrintedLabelID = args.LabelId;
				}
				else
				{
					args.ObjectsEntity.PageTemplateID = args.LabelId;
				}
				if (pplo.Type == "Picture" &&
					pplo.HashKey != null)
				{
					// Picture objects carry a Base64 hash that is stored decoded as bytes; a
					// malformed string makes Convert.FromBase64String throw FormatException out of
					// this method.
					args.ObjectsEntity.ImageKey = Convert.FromBase64String(pplo.HashKey);
				}

				args.ObjectsEntity.ObjectNameID =
						args.ObjectNameCache.FindId(pplo.Name,
						args.ObjectNamesEntity);
				args.ObjectsEntity.Save();

				// The datasource, human-readable and hex-encoded values use the special name IDs
				// from LabelObjectNameCache; null values are skipped.
				this.StoreObjectProperty(args,
					LabelObjectNameCache.cnObjectStringNameID, pplo.DatasourceValue);
				this.StoreObjectProperty(args,
					LabelObjectNameCache.cnHumanReadableValueNameID,
					pplo.HumanReadableValue);
				this.StoreObjectProperty(args,
					LabelObjectNameCache.cnHexEncodedValueNameID, pplo.HexEncodedValue);

				if (pplo.Properties != null && pplo.Properties.Items != null)
				{
					foreach (ObjectPropertyType ppt in pplo.Properties.Items)
					{
						int objectNameId = args.ObjectNameCache.FindId(ppt.Name,
							args.ObjectNamesEntity);
						this.StoreObjectProperty(args, objectNameId, ppt.Value);
					}
				}

				if (pplo.Items != null && pplo.Items.Length > 0)
				{
					foreach (PagesTypePageLabelObjectSubString plos in pplo.Items)
					{
						args.SubStringsEntity.TypeStringID =
							args.StringResCache.FindId(EResourceCategories.SubStringType,
							(int)plos.Type, this.m_connection);
						args.SubStringsEntity.ObjectID = args.ObjectsEntity.ObjectID;
						args.SubStringsEntity.StringNumber = plos.Position;
						args.SubStringsEntity.ShareNameID = args.ObjectNameCache.FindId(
							plos.Sharename, args.ObjectNamesEntity);
						// Substring text is resolved to a shared value ID through
						// LabelObjectStringCache.
						args.SubStringsEntity.SubStringValueID = args.LOSCache.FindId(
							((string)plos.Value.Text), args.SubStringValsEntity);
						args.SubStringsEntity.Save();
					}
				}
			}
		}

		// objectNameID should be a valid ObjectNameID that was cached for BtObjectNamesEntity
		// If objectNameID corresponds to a special field such as HumanReadableValue or
		// HexEncodedValue, it should be one of the LabelObjectNameCache special name ids.
		protected void StoreObjectProperty(StoreObjectArgs args, int objectNameID,
			string text)
		{
			// Only null is skipped; an empty string is still stored as a property value.
			if (text != null)
			{
				LabelObjectPropertyCache lopc = LabelObjectPropertyCache.Instance;

				args.ObjectPropertiesEntity.ObjectID = args.ObjectsEntity.ObjectID;
				args.ObjectPropertiesEntity.ObjectNameID = objectNameID;
				args.ObjectPropertiesEntity.ObjectPropertyValueID = lopc.FindId(text,
					args.PropertyValsEntity);
				args.ObjectPropertiesEntity.Save();
			}
		}

		/// <summary>
		/// Phase-one store, run by InitializeStorageForDAL. It resolves the server and printer,
		/// stores or reuses the format, saves the new job row and its initial states, then commits.
		/// The using block disposes the connection on every exit, and on success the field is
		/// nulled so the next CreateEntities opens a new one.
		/// </summary>
		protected bool InitialStoreOperation(object clientData)
		{
			if (this.m_xmlSummary == null)
			{
				return false;
			}

			using (this.m_connection)
			{
				this.m_serverID = ServerInfo.GetId(true, this.m_connection);
				if (!this.StorePrinterInfo())
				{
					return false;
				}

				this.m_connection.BeginTransaction();

				// A reprint reuses the given format. In both branches FormatBlobUsed is false for
				// this early row.
				if (IsReprint && m_dataServices != null &&
					m_dataServices.ReprintInfo != null &&
					Utils.IsValidID(m_dataServices.ReprintInfo.FormatID))
				{
					this.m_pjEntity.FormatID = m_dataServices.ReprintInfo.FormatID;
					this.m_pjEntity.FormatBlobUsed = false;
				}
				else
				{
					FormatLogger fl = new FormatLogger(this);
					if (!fl.Store(false))
					{
						return false;
					}

					this.m_pjEntity.FormatID = fl.FormatID;
					this.m_pjEntity.FormatBlobUsed = false;
				}

				this.m_printJobID = this.m_pjEntity.Save();
				if (!Utils.IsValidID(this.m_printJobID))
				{
					return false;
				}

				this.StoreJobStateInfo();
				this.m_connection.CommitTransaction();
			}

			this.m_connection = null;
			return true;
		}

		/// <summary>
		/// Second phase: runs each storage step in order and marks finished steps in m_storageFlags
		/// so a retry skips them. A failing step ends the call only when the connection is broken,
		/// except the main job row, whose failure always returns false. Returns true only when
		/// labels were stored, in this call or an earlier one.
		/// </summary>
		protected override bool StoreOperation(object clientData)
		{
			if (this.m_xmlResponse == null || this.m_xmlSubmission == null)
			{
				return false;
			}

			bool bStored = false;

			using (this.m_connection)
			{
				// Misc and printer IDs are refreshed on every call, since the steps below and the
				// job row use them.
				if (!this.StoreMiscJobInfo() && this.IsDbConnectionBroken())
				{
					return false;
				}

				if (!this.StorePrinterInfo() && this.IsDbConnectionBroken())
				{
					return false;
				}

				// Flag 0 stays unset when the command line is empty or fails, so a retry tries it
				// again.
				if (!this.m_storageFlags.Test(0))
				{
					if (this.SafeOperation(
						new EntityOperation(this.StoreCommandLine), null))
					{
						this.m_storageFlags.Toggle(0, true);
					}
					else if (this.IsDbConnectionBroken())
					{
						return false;
					}
				}

				if (!this.m_storageFlags.Test(1))
				{
					if (!this.StoreMainJob())
					{
						return false;
					}
					this.m_storageFlags.Toggle(1, true);
				}

				if (!this.m_storageFlags.Test(2))
				{
					if (this.SafeOperation(
						new EntityOperation(this.StoreLicenseCheck), null))
					{
						this.m_storageFlags.Toggle(2, true);
					}
					else
					{
						if (this.IsDbConnectionBroken())
						{
							return false;
						}
						// A duplicate insert means an earlier attempt already wrote the license
						// row, so the step counts as done.
						if (this.IsDuplicateInsertAttempt())
						{
							this.m_storageFlags.Toggle(2, true);
						}
					}
				}

				if (!this.m_storageFlags.Test(3))
				{
					if (this.SafeOperation(
						new EntityOperation(this.StoreMessages), null))
					{
						this.m_storageFlags.Toggle(3, true);
					}
					else if (this.IsDbConnectionBroken())
					{
						return false;
					}
				}

				if (!this.m_storageFlags.Test(4))
				{
					if (this.SafeOperation(
						new EntityOperation(this.StoreOptions), null))
					{
						this.m_storageFlags.Toggle(4, true);
					}
					else if (this.IsDbConnectionBroken())
					{
						return false;
					}
				}

				if (!this.m_storageFlags.Test(5))
				{
					if (this.SafeOperation(
						new EntityOperation(this.StoreLabels), null))
					{
						bStored = true;
					}
					else
					{
						// After a label failure, the label object caches are cleared so entries
						// cached during the rolled-back page are not reused.
						LabelObjectNameCache lonc = LabelObjectNameCache.Instance;
						lonc.Clear();
						LabelObjectPropertyCache lopc = LabelObjectPropertyCache.Instance;
						lopc.Clear();
						LabelObjectStringCache losc = LabelObjectStringCache.Instance;
						losc.Clear();
					}

					if (bStored)
					{
						this.m_storageFlags.Toggle(5, true);
					}
				}
				else
				{
					bStored = true;
				}
			}

			// The using block has disposed the connection; nulling it makes CreateEntities open a
			// new one.
			this.m_connection = null;
			return bStored;
		}

		/// <summary>
		/// Prepares the job entity for LookupOperation with only the submission GUID selected. A
		/// missing submission, no entity or an empty GUID returns false.
		/// </summary>
		protected override bool PopulateEntitiesForLookup()
		{
			if (this.m_xmlSubmission == null)
			{
				return false;
			}

			if (!this.CreateEntities())
			{
				return false;
			}

			this.m_pjEntity.ToggleAllSelected(false);
			if (this.m_xmlSubmission.GUID != Guid.Empty)
			{
				this.m_pjEntity.GUID = this.m_xmlSubmission.GUID;
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Copies the cached IDs and summary values into the job entity. For an existing row
		/// (m_bPreExistent), the state IDs, total pages, pages printed and FormatBlobUsed keep
		/// their stored values; for a new row they are reset. Also derives m_parentPrintJobID from
		/// DataServices.ReprintInfo, which is what makes IsReprint true.
		/// </summary>
		protected bool PopulateEntitiesForInitialStore()
		{
			if (!this.CreateEntities())
			{
				return false;
			}

			this.m_pjEntity.ApplicationID = this.m_applicationID;
			this.m_pjEntity.ServerID = this.m_serverID;
			this.m_pjEntity.PrinterID = this.m_printerID;
			this.m_pjEntity.CommandLineID = this.m_commandLineID;
			this.m_pjEntity.NameID = this.m_printJobNameID;
			this.m_pjEntity.UserID = this.m_userID;

			// GUID precedence: the PrintJobGUID property first, then the submission's GUID, then
			// Guid.Empty.
			if (this.m_printJobGUID == Guid.Empty)
			{
				this.m_pjEntity.GUID = (this.m_xmlSubmission != null) ?
					this.m_xmlSubmission.GUID : Guid.Empty;
			}
			else
			{
				this.m_pjEntity.GUID = this.m_printJobGUID;
			}

			if (!this.m_bPreExistent)
			{
				this.m_pjEntity.CurrentJobStateID = int.MinValue;
				this.m_pjEntity.CurrentJobStatusID = int.MinValue;
			}

			this.m_parentPrintJobID =
				(m_dataServices != null && m_dataServices.ReprintInfo != null) ?
				m_dataServices.ReprintInfo.PrintJobID : int.MinValue;
			this.m_pjEntity.PrintJobParentID = this.m_parentPrintJobID;

			// SpoolerID is written only when a spooler ID was given.
			if (this.m_spoolerId != int.MinValue)
			{
				this.m_pjEntity.SpoolerID = this.m_spoolerId;
			}

			if (this.m_xmlSummary != null)
			{
				this.m_pjEntity.IdenticalCopies = this.m_xmlSummary.NumberIdenticalCopies;
				this.m_pjEntity.SerializedCopies = this.m_xmlSummary.NumberSerializedLabels;
				this.m_pjEntity.TotalLabels = this.m_xmlSummary.TotalLabels;

				// Copy counts from DataServices override the summary when marked Specified; for
				// example, a summary with 1 identical copy and DataServices with 5 gives 5.
				if (m_dataServices != null)
				{
					if (m_dataServices.NumberIdenticalCopiesSpecified)
					{
						this.m_pjEntity.IdenticalCopies =
							m_dataServices.NumberIdenticalCopies;
					}
					if (m_dataServices.NumberSerializedLabelsSpecified)
					{
						this.m_pjEntity.SerializedCopies =
							m_dataServices.NumberSerializedLabels;
					}
				}

				// Total pages of an existing row are kept, so StoreMainJob may correct a zero
				// value later.
				if (!this.m_bPreExistent)
				{
					this.m_pjEntity.TotalPages = this.m_xmlSummary.TotalPages;
				}
				this.m_pjEntity.TotalPages = this.m_pjEntity.TotalPages;
				this.m_pjEntity.LabelWidth = this.m_xmlSummary.LabelWidth;
				this.m_pjEntity.LabelHeight = this.m_xmlSummary.LabelHeight;
				this.m_pjEntity.LabelRows = this.m_xmlSummary.PageRows;
				this.m_pjEntity.LabelColumns = this.m_xmlSummary.PageColumns;
			}
			else if (!this.m_bPreExistent)
			{
				this.m_pjEntity.IdenticalCopies = 0;
				this.m_pjEntity.SerializedCopies = 0;
				this.m_pjEntity.TotalLabels = 0;
				this.m_pjEntity.TotalPages = 0;
				this.m_pjEntity.LabelWidth = 0;
				this.m_pjEntity.LabelHeight = 0;
				this.m_pjEntity.LabelRows = 0;
				this.m_pjEntity.LabelColumns = 0;
			}

			if (!this.m_bPreExistent)
			{
				this.m_pjEntity.TotalPagesPrinted = 0;
				this.m_pjEntity.FormatBlobUsed = false;
			}

			this.m_pjEntity.CommandGuid = Guid.Empty;

			return true;
		}

		/// <summary>
		/// Adds the creation time to the initial fields: the summary Date when set, otherwise the
		/// current time, each stored as local and UTC ticks.
		/// </summary>
		protected override bool PopulateEntitiesForStore()
		{
			if (!this.PopulateEntitiesForInitialStore())
			{
				return false;
			}

			if (this.m_xmlSummary != null &&
				this.m_xmlSummary.Date != DateTime.MinValue)
			{
				this.m_pjEntity.CreatedDateTime = this.m_xmlSummary.Date.Ticks;
				this.m_pjEntity.CreatedUTC =
					this.m_xmlSummary.Date.ToUniversalTime().Ticks;
			}
			else
			{
				DateTime now = DateTime.Now;
				this.m_pjEntity.CreatedDateTime = now.Ticks;
				this.m_pjEntity.CreatedUTC = now.ToUniversalTime().Ticks;
			}

			return true;
		}
	}
}
