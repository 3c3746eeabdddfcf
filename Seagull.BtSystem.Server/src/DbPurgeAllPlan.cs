using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Seagull.BtSystem;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
	#region System Purge Plan

	/*******************************************************************************
	 * 
	 * Class:		DbPurgeAllPlan
	 *              
	 * Description:	This class manages the scheduling of the maintenance task for
	 *              removing all jobs and log events after a default retention period.
	 ******************************************************************************/	
	class DbPurgeAllPlan : DbMaintenancePlan
	{
		/// <summary>
		/// Stays at MaxValue until the plan has been loaded from the database; Initialize then sets
		/// it to the load time.
		/// </summary>
		DateTime m_lastNotifyTime = DateTime.MaxValue;

		public DbPurgeAllPlan(int dbTimeout)
		{
			Initialize(dbTimeout);
		}

		public void Initialize(int dbTimeout)
		{
			m_categories.Toggle(EMaintCategories.System, true);
			this.PlanType = EMaintenanceTypes.SysPurgeLog;

			// Always schedule this task to run weekly on Sunday.
			this.WeekDay = DayOfWeek.Sunday;
			this.IsOneShot = false;

			// Initialize the date on the last attempt time.
			DateTime dtMax = DateTime.MaxValue;
			// Rebuilds MaxValue with whole seconds only, so the sub-second ticks are dropped
			// before the value is compared or stored.
			this.LastAttemptTime = new DateTime(dtMax.Year, dtMax.Month, dtMax.Day, dtMax.Hour, dtMax.Minute, dtMax.Second);

			// Loading can overwrite the values set above with the stored plan, which is why
			// PlanType is assigned again afterwards.
			m_bDbLoaded = LoadFromDb(dbTimeout);

			// Always write these values.
			this.PlanType = EMaintenanceTypes.SysPurgeLog;

			// Set the notify time when the plan was loaded from the database.
			if (m_bDbLoaded)
			{
				m_lastNotifyTime = DateTime.Now;
			}

			// Update these values.
			UpdateToDb(dbTimeout);
		}
	}

	#endregion

	#region DbUpdateHelper Class

	/// <summary>
	/// Applies pending schema update scripts to the shared database, keeping separate retry budgets
	/// for reading the installed-update table and for applying the updates.
	/// </summary>
	internal class DbUpdateHelper
	{
		private const int DefaultReloadLimit = 10;
		private const int DefaultRetryLimit = 5;
		private const int DatabaseVersionUpgradeLimit = 10;

		public int RetryLimit { get; set; }
		public bool RetriesExpired
		{
			// Goes true only once the count passes the limit, so the default of 5 allows six
			// attempts.
			get { return (_numUpdateRetries > RetryLimit); }
		}

		public int ReloadLimit { get; set; }
		public bool ReloadsExpired
		{
			get { return (_numLoadRetries > ReloadLimit); }
		}

		public bool ReloadComplete { get; private set; }

		public bool UpdatesComplete { get; private set; }

		public bool HasBadConnection { get; private set; }

		IDbUpdateScripts _updateScripts;
		List<int> _installedSchemaUpdates = new List<int>();
		int _numLoadRetries;
		int _numUpdateRetries;
		int _currentSchemaVersion;

		public DbUpdateHelper()
		{
			_updateScripts = EntityFactory.UpdateScripts;
			ReloadLimit = DefaultReloadLimit;
			RetryLimit = DefaultRetryLimit;
		}

		/// <summary>
		/// Returns true once every needed update has run. After RetryLimit is exceeded it returns
		/// false without opening a connection, until Reset is called.
		/// </summary>
		public bool Execute()
		{
			if (UpdatesComplete)
				return true;

			if (RetriesExpired)
				return false;

			HasBadConnection = false;

            EntityConnection conn = null;
            try
            {
                conn = EntityFactory.CreateConnection(true);
                // The connection must not run its own schema check on open, because that check can
                // lead back into this update path.
                conn.TestSchemaVersion = false; // avoid recursive call
                conn.Open();

                if (conn != null)
                {
                    if (!TestSchemaVersion(conn.Connection))
                    {
                        // Skip to the end - too many versions out of date.
                        _numLoadRetries = ReloadLimit + 1;
                        return false;
                    }
                }

                // All update statements and version markers share this transaction. It is
                // committed only when every needed update succeeded, and otherwise it is dropped
                // when the connection is disposed.
                conn.BeginTransaction();

                if (!ReloadComplete)
                    LoadInstalledUpdateTable(conn);

                // Don't attempt updates on a connection that does not contain our database.
                if (!ReloadComplete)
                    return false;

                UpdatesComplete = ApplyUpdates(conn);
            }
            catch (Exception ex)
            {
                // A broken connection clears all progress and both retry counters, so the next
                // call starts over on a fresh connection. Any other exception leaves the counters
                // where they were.
                if (EntityException.IsConnectionBroken(ex))
                {
                    Reset();
                    HasBadConnection = true;
                }
            }
            finally
            {
                if (conn != null)
                {
                    try
                    {
                        if (UpdatesComplete)
                        {
                            UpdatesComplete = false;
                            conn.CommitTransaction();
                            UpdatesComplete = true;
                        }
                    }
                    finally
                    {
                        conn.Dispose();
                    }
                }
            }

            return UpdatesComplete;
		}

		public void Reset()
		{
			_installedSchemaUpdates.Clear();
			_numLoadRetries = 0;
			ReloadComplete = false;

			_numUpdateRetries = 0;
			UpdatesComplete = false;
		}

		/// <summary>
		/// Every call counts as one update attempt. Returns true when all needed statements ran. A
		/// version is marked installed only if none of its statements failed, and a failed marker
		/// insert is ignored.
		/// </summary>
		bool ApplyUpdates(EntityConnection connection)
		{
			this._numUpdateRetries++;

			// install each pending version
			DbCommand cmd = connection.Command;
			cmd.CommandType = CommandType.Text;

			int numUpdatesNeeded = 0;
			int numUpdatesComplete = 0;

			foreach (int version in _updateScripts.SchemaVersions)
			{
				List<DbUpdateSql> updates;
				if (!_updateScripts.TryGetUpdates(version, out updates))
					continue;

				bool anyFailed = false;

				foreach (DbUpdateSql update in updates)
				{
					// An update is applied when one of these is true:
					//   - The update has ApplyForward == true
					//   - The update's schema version is still needed by the db

					bool applyMe = UpdateNeeded(version) ||
						update.ApplyForward;

					if (applyMe)
					{
						numUpdatesNeeded++;

						try
						{
							cmd.CommandText = update.Sql;
							cmd.ExecuteNonQuery();

							numUpdatesComplete++;
						}
						catch
						{
							anyFailed = true;
						}
					}
				}

				if (!anyFailed)
				{
					try
					{
						// Mark this version as successfully updated in the db
						cmd.CommandText = String.Format(
							_updateScripts.UpdateTableInsertScript, version);

						cmd.ExecuteNonQuery();
					}
					catch
					{ }
				}
			}

			// Comparing counts means that, when nothing was needed (0 <= 0), the attempt still
			// counts as complete.
			return (numUpdatesNeeded <= numUpdatesComplete);
		}

		/// <summary>
		/// A non-null result from the creation script is taken to mean the table was just created,
		/// so there are no installed versions to read.
		/// </summary>
		void LoadInstalledUpdateTable(EntityConnection connection)
		{
			try
			{
				DbCommand cmd = connection.Command;
				cmd.CommandText = _updateScripts.UpdateTableCreationScript;
				cmd.CommandType = CommandType.Text;

				object val = cmd.ExecuteScalar();
				if (val != null)
				{
					ReloadComplete = true;
					return;
				}

				// -------- initialize variables --------
				cmd.CommandText = _updateScripts.UpdateTableReadScript;

				// -------- read data from DB --------
				using (DbDataReader reader = cmd.ExecuteReader())
				{
					// -------- process query results --------
					if (!reader.HasRows)
					{
						// An empty table counts as a failed load. The load is only treated as
						// complete once the reload limit is passed, and then updates proceed
						// against an empty list.
						_numLoadRetries++;
						ReloadComplete = ReloadsExpired;
						return;
					}

					while (reader.Read())
					{
						if (!reader.IsDBNull(0))
						{
							int versionNumber = reader.GetInt32(0);
							_installedSchemaUpdates.Add(versionNumber);
						}
					}
				}

				ReloadComplete = true;
			}
			catch
			{
				// Any failure while reading is handled like an empty table: the load only
				// completes once the reloads have expired.
				_numLoadRetries++;
				ReloadComplete = ReloadsExpired;
			}
		}

		/// <summary>
		/// Returns false if the version cannot be read, or if the database is more than 10 versions
		/// behind the oldest script. For example, a minimum of 40 against a current version of 29
		/// gives a delta of 11, which is rejected.
		/// </summary>
		bool TestSchemaVersion(IDbConnection connection)
		{
			if (connection == null)
				return false;

			string errMsg = String.Empty;
			if (DbSchemaVersion.GetVersion(connection, out _currentSchemaVersion, out errMsg))
			{
				// verify that the schema version hasn't jumped too far ahead
				int deltaSchemaVersion = _updateScripts.MinSchemaVersion - _currentSchemaVersion;

				if (deltaSchemaVersion > DatabaseVersionUpgradeLimit)
				{
					// too out of date to continue
					return false;
				}
			}
			else
			{
				// can't verify db version
				return false;
			}

			return true;
		}

		/// <summary>
		/// Versions more than 10 ahead of the current schema are never applied. Otherwise a version
		/// is needed unless some installed version is equal to it or higher.
		/// </summary>
		bool UpdateNeeded(int schemaVersion)
		{
			// verify that the version isn't too far ahead of the db
			int deltaSchemaVersion = schemaVersion - _currentSchemaVersion;
			if (deltaSchemaVersion > DatabaseVersionUpgradeLimit)
			{
				return false;
			}

			// if our list of installed updates is empty, assume 
			//  the update hasn't been installed yet
			if (_installedSchemaUpdates.Count < 1)
				return true;

			// if this schema version is not currently installed
			//  in the db, this schema version is needed
			foreach (int installedVersion in _installedSchemaUpdates)
			{
				if (installedVersion >= schemaVersion)
				{
					//  we don't need to update this version
					return false;
				}
			}

			return true;
		}
	}

	#endregion
}
