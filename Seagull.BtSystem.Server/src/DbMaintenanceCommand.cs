/*
 * Runs one of four database maintenance stored procedures: a backup, a deletion of older records,
 * a combined backup and delete, or a purge. The constructor picks the procedure name once, and
 * Execute dispatches on the same type. Each execute path adds parameters in a fixed order (backup,
 * then delete, then the shared lock and result parameters) and runs the procedure. ReadResult then
 * reads the output result, but only when it sits at the expected position. Result, IsLockFailure
 * and LockHost report the last outcome, and RowsDeleted is set only by the delete and purge path.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
	/// <summary>
	/// Class representing an object that allows database maintenance commands.
	/// </summary>
	internal class DbMaintenanceCommand : BaseDbCommand
	{
		#region Local Definitions Area

		/// <summary>
		/// The constructor assigns one of these stored procedure names to Name, based on the
		/// command type.
		/// </summary>
		private static readonly string BackupDatabase = "[dbo].[SpBackupDatabase]";
		private static readonly string DeleteOlderRecords = "[dbo].[SpDeleteOlderRecords]";
		private static readonly string PurgeDatabase = "[dbo].[SpPurgeDatabase]";
		private static readonly string BackupDeleteOlderRecords = "[dbo].[SpBackupDeleteOlderRecords]";

        // parameter names
        private static readonly string DbNameParam = "@databaseName";
        private static readonly string DeviceNameParam = "@deviceName";
        private static readonly string UseTapeParam = "@bUseTape";
        private static readonly string DifferentialParam = "@bDifferential";
        private static readonly string CountInPastParam = "@countInPast";
        private static readonly string UnitsInPastParam = "@pastUnits";
        private static readonly string CategoriesParam = "@categories";
        private static readonly string UseLockParam = "@useLock";
        private static readonly string LockHostParam = "@lockHost";
        private static readonly string ResultParam = "@result";

		// parameter position for maintenance procedure 1.50
		private const int BackupResultPos = 6;
		private const int SimpleBackupResultPos = 4;
		/// <summary>
		/// Delete has 3 delete and 3 shared parameters, so the last index is 5. Purge has only the
		/// 3 shared parameters, so it is 2. Backup-delete has 4 + 3 + 3 = 10 parameters, so it is
		/// 9.
		/// </summary>
		private const int DeleteResultPos = 5;
		private const int PurgeResultPos = 2;
		private const int BackupDeleteResultPos = 9;

        // database version notes
        private const int LockingMaintenanceVersion = 150;

        // procedure result values
        private const int ResultError = -1;
        private const int ResultLocked = -9;

		#endregion

		#region Internal properties

        /// <summary>
        /// Set only by AssignConnectionString. The backup paths pass it to DbStoredProcedure.
        /// </summary>
        public string ConnectionString { get; private set; }
        public string DatabaseName { get; set; }
        public string DeviceName { get; set; }
        public bool IsTape { get; set; }
        public bool IsDifferential { get; set; }
        /// <summary>
        /// When true, PrepareBackupFile inserts a timestamp between the device file's base name and
        /// its extension.
        /// </summary>
        public bool FileSerialized { get; set; }

        /// <summary>
        /// Set from the data source in AssignConnectionString. It decides whether the backup
        /// timestamp comes from the local clock or from the owner's server time.
        /// </summary>
        private bool IsLocalDbServer { get; set; }

        /// <summary>
        /// Together with OlderThanUnits, this gives the age past which records are deleted. The
        /// delete path refuses to run unless it is above zero.
        /// </summary>
        public int OlderThan { get; set; }
        public EMaintenancePeriods OlderThanUnits { get; set; }
        public string Categories { get; set; }
        /// <summary>
        /// Holds the return value of the procedure's Execute call in the delete and purge path.
        /// </summary>
        public int RowsDeleted { get; private set; }

        public bool Lock { get; set; }
	    public string LockHost { get { return _lockHost; } }

        public int Result { get { return _result; } }
        public bool IsLockFailure { get { return _result == ResultLocked; } }

		#endregion

		#region class internal variables

		/// <summary>
		/// Starts at ResultError, so Result reports an error and IsLockFailure is false until
		/// ReadResult reads a value.
		/// </summary>
		private int _result = ResultError;
		private DbMaintenanceCommandType _procType;
		private string _lockHost = Utils.SimpleHostName;

		#endregion

		#region Constructors...

        /// <summary>
        /// Always sets Lock to true. A command type not listed in the switch leaves Name as the
        /// empty string passed to the base, and Execute then returns false.
        /// </summary>
        public DbMaintenanceCommand(DbMaintenanceCommandType commandType)
            : base(string.Empty)
		{
		    Lock = true;

		    _procType = commandType;
			switch (_procType)
			{
				case DbMaintenanceCommandType.Backup:
					Name = BackupDatabase;
					break;

				case DbMaintenanceCommandType.Delete:
				    // Delete commands default to removing records older than 15 hours.
				    const int defaultDeleteTimeDelta = 15;
				    OlderThanUnits = EMaintenancePeriods.Hours;
				    OlderThan = defaultDeleteTimeDelta;
					Name = DeleteOlderRecords;
					break;

				case DbMaintenanceCommandType.BackupDelete:
					Name = BackupDeleteOlderRecords;
					break;

				case DbMaintenanceCommandType.Purge:
					Name = PurgeDatabase;
					break;
			}
		}

		#endregion

		#region Execution methods...

		/// <summary>
		/// Method called to execute a command.
		/// </summary>
		public override bool Execute()
		{
			// Delete and Purge share one path, which tells them apart through _procType.
			switch (_procType)
			{
				case DbMaintenanceCommandType.Backup:
					return ExecuteBackup();
				case DbMaintenanceCommandType.BackupDelete:
					return ExecuteBackupDelete();
				case DbMaintenanceCommandType.Delete:
				case DbMaintenanceCommandType.Purge:
					return ExecuteDeleteOrPurge();
			}

			// Reached only for an unrecognised command type, without touching the database.
			return false;
		}

        /// <summary>
        /// An empty or null argument falls back to EntityFactory.ConnectionString. DatabaseName is
        /// overwritten from the catalog key whenever that key is present. Parse errors are
        /// swallowed, and the method returns true only if the catalog key was found before any
        /// error occurred.
        /// </summary>
        public bool AssignConnectionString(string sConnection)
        {
            ConnectionString = sConnection;
            if (string.IsNullOrEmpty(sConnection))
                ConnectionString = EntityFactory.ConnectionString;

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            bool hasDatabase = false;
            try
            {
                builder.ConnectionString = ConnectionString;
                if (builder.ContainsKey(DbMaintenanceManager.CatalogTitle))
                {
                    this.DatabaseName = builder[DbMaintenanceManager.CatalogTitle] as string;
                    hasDatabase = true;
                }

                if (builder.ContainsKey(DbMaintenanceManager.DataSourceTitle))
                {
                    string sourceName = builder[DbMaintenanceManager.DataSourceTitle] as string;
                    // If there is no data source key, IsLocalDbServer keeps its previous value.
                    this.IsLocalDbServer = MsSqlSearcher.IsLocalServer(sourceName);
                }
            }
            catch
            { }

            return hasDatabase;
        }

		private bool ExecuteBackup()
		{
			// Without a database name and a device name, the method returns false before opening
			// any connection.
			string storedBackupName = PrepareBackupFile();
			if (string.IsNullOrEmpty(storedBackupName))
				return false;
            // If the version check throws, version stays 0, which is below
            // LockingMaintenanceVersion, so the old parameter layout is used.
            int version = 0;
            try
            {
                using (EntityConnection connection = EntityFactory.CreateConnection(ConnectionString, false))
                {
                    connection.Open();
                    version = VersionHelper.TryCheckVersion(connection.Connection);
                    connection.Close();
                }
            }
            catch
            { }

            // Older databases take only the backup parameters plus @result, with size 4. Newer
            // ones also take the lock parameters, which moves @result to index 6.
            bool versionOld = (version < LockingMaintenanceVersion);
			// If ReadResult finds @result at a different index, foundResult stays true and _result
			// is left unchanged.
			bool foundResult = true;
            using (DbStoredProcedure backupProc = new DbStoredProcedure(ConnectionString, false, false))
            {
                InitializeProcedure(backupProc);

                PrepareBackupParams(backupProc, storedBackupName);
                if (versionOld)
                    CreateAddParam(backupProc, ResultParam, ParameterDirection.Output, _result, DbType.Int32, 4);
                else
                    PrepareSharedParams(backupProc);

                backupProc.Execute();

                if (ReadResult(backupProc, versionOld ? SimpleBackupResultPos : BackupResultPos))
                    foundResult = (_result > ResultError);
            }

			return foundResult;
		}

		/// <summary>
		/// A delete needs OlderThan above zero and a non-empty Categories; a purge skips both
		/// checks. Success requires _result above zero, so if the result position does not match,
		/// the earlier _result (initially -1) makes this return false.
		/// </summary>
		private bool ExecuteDeleteOrPurge()
		{
			if (_procType != DbMaintenanceCommandType.Purge)
			{
				if (OlderThan <= 0)
					return false;

				if (string.IsNullOrEmpty(Categories))
					return false;
			}

            using (DbStoredProcedure deleteProc = new DbStoredProcedure((EntityConnection)null, false))
            {
                InitializeProcedure(deleteProc);
                if (_procType != DbMaintenanceCommandType.Purge)
                    PrepareDeleteParams(deleteProc);
                PrepareSharedParams(deleteProc);

                RowsDeleted = deleteProc.Execute();

                if (_procType == DbMaintenanceCommandType.Purge)
                    ReadResult(deleteProc, PurgeResultPos);
                else
                    ReadResult(deleteProc, DeleteResultPos);
            }

            return (_result > 0);
        }

		private bool ExecuteBackupDelete()
		{
			string storedBackupName = PrepareBackupFile();
			if (string.IsNullOrEmpty(storedBackupName))
				return false;

			bool success = false;
            using (DbStoredProcedure backupDeleteProc = new DbStoredProcedure(ConnectionString, false, false))
            {
                InitializeProcedure(backupDeleteProc);
                PrepareBackupParams(backupDeleteProc, storedBackupName);
                PrepareDeleteParams(backupDeleteProc);
                PrepareSharedParams(backupDeleteProc);

                success = (backupDeleteProc.Execute() > 0);
                ReadResult(backupDeleteProc, BackupDeleteResultPos);
            }

			return success;
		}
		#endregion

		#region Command specific parameter methods

		/// <summary>
		/// Fills an empty DatabaseName from the provider settings. PrepareBackupFile ignores the
		/// returned flag and checks DatabaseName again.
		/// </summary>
		private bool InitDefaultDatabaseName()
		{
			if (string.IsNullOrEmpty(DatabaseName))
				DatabaseName = DbProviderProperties.Instance.DatabaseName;

			return (!string.IsNullOrEmpty(DatabaseName));
		}

        /// <summary>
        /// The order in which these four parameters are added fixes the result positions counted in
        /// the ResultPos constants.
        /// </summary>
        private void PrepareBackupParams(DbStoredProcedure proc, string backupFile)
		{
            CreateAddParam(proc, DbNameParam, ParameterDirection.Input, DatabaseName);
            CreateAddParam(proc, DeviceNameParam, ParameterDirection.Input, backupFile);
            CreateAddParam(proc, UseTapeParam, ParameterDirection.Input, (IsTape ? 1 : 0));
            CreateAddParam(proc, DifferentialParam, ParameterDirection.Input, (IsDifferential ? 1 : 0));
		}

        private void PrepareDeleteParams(DbStoredProcedure proc)
        {
            CreateAddParam(proc, CountInPastParam, ParameterDirection.Input, OlderThan);
            CreateAddParam(proc, UnitsInPastParam, ParameterDirection.Input, (int)OlderThanUnits);
            CreateAddParam(proc, CategoriesParam, ParameterDirection.Input, Categories);
        }

        private void PrepareSharedParams(DbStoredProcedure proc)
        {
            CreateAddParam(proc, UseLockParam, ParameterDirection.Input, (Lock ? 1 : 0));
            CreateAddParam(proc, LockHostParam, ParameterDirection.InputOutput, _lockHost, DbType.String, 1024);
            CreateAddParam(proc, ResultParam, ParameterDirection.Output, _result, DbType.Int32);
        }

		/// <summary>
		/// Returns false and leaves _result untouched when the last parameter is not at the
		/// expected index. If it is there, an unparsable value becomes ResultError and the method
		/// still returns true.
		/// </summary>
		private bool ReadResult(DbStoredProcedure proc, int expectedPosition)
		{
			int resultPosition = proc.Parameters.Count - 1;
			if (resultPosition != expectedPosition)
				return false;

			if (!ParseIntParam(proc.Parameters[resultPosition], out _result))
				_result = ResultError;

			if (_result == ResultLocked)
				_lockHost = ParseStringParam(proc.Parameters[resultPosition - 1]);

			return true;
		}

		/// <summary>
		/// Returns an empty string when the database or device name is missing. Otherwise it
		/// returns DeviceName, or, when FileSerialized is set, DeviceName with a timestamp
		/// inserted. For example, a device name of C:\Backups\Main.bak becomes C:\Backups\Main
		/// followed by the timestamp and then .bak.
		/// </summary>
		private string PrepareBackupFile()
		{
			InitDefaultDatabaseName();

			if (string.IsNullOrEmpty(DatabaseName))
				return string.Empty;
			if (string.IsNullOrEmpty(DeviceName))
				return string.Empty;

			string storedBackupName = DeviceName;
			if (FileSerialized)
			{
				string directory = Path.GetDirectoryName(DeviceName);
				string scope = Path.GetFileNameWithoutExtension(DeviceName);
				string extension = Path.GetExtension(DeviceName);

				int attempts = 0;
				if (IsLocalDbServer)
				{
					// bracket the attempts to make sure we pick a valid time and are unique
					do
					{
						// The first pass runs at once, and later passes wait one second so that a
						// seconds-resolution timestamp can change. After 7 attempts the last
						// candidate is used even if that file exists.
						if (attempts++ > 0)
							Thread.Sleep(1000);

						storedBackupName = MakeTimeStampedFileName(directory, scope, extension, DateTime.Now, false);
						if (!File.Exists(storedBackupName))
							break;
					} while (attempts < 7);
				}
				else
				{
					// use the time zone info to try and guess the remote time, due to 1 sec resolution
					// we also add in the milliseconds to try and ensure uniqueness
					DbMaintenanceOwner owner = DbMaintenanceOwner.Instance;
					// A remote server's time is used with hundredths of a second, and no file
					// existence check is made.
					storedBackupName = MakeTimeStampedFileName(directory, scope, extension, owner.ServerTime, true);
				}
			}
			return storedBackupName;
		}

		private string MakeTimeStampedFileName(string directory, string baseName, string extension, DateTime timeToUse, bool useHundredths)
		{
			// InvariantInfo keeps the separators and digits the same whatever the thread culture.
			// Without ff, names made within the same second would be identical.
			string sFormat = useHundredths ? "yyyy.MM.dd.HH.mm.ss.ff" : "yyyy.MM.dd.HH.mm.ss";
			return directory + "\\" + baseName + timeToUse.ToString(sFormat, DateTimeFormatInfo.InvariantInfo) + extension;
		}
		#endregion
	}
}
