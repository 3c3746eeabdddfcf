/*
 * Profiles the SQL Server databases reachable through one connection string and stores the results
 * in a DatabaseFacets object. ClassifyAll opens one connection and runs four query steps in a
 * fixed order on one shared command: server role checks, listing user databases with table counts,
 * per-database rights, and version lookup; it then lets the facets derive the user options.
 * ReadDbSizeInfo separately runs a stored procedure and copies its two result sets into a
 * DatabaseSizeInfo. Recoverable problems are reported through OnError with a numeric code, and
 * unexpected database errors are reported and then rethrown as DataException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Globalization;
using System.Security.Principal;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    /// <summary>
    /// This class implements the procedures for reading potential database
    /// targets and profile each one.
    /// </summary>
    public class SqlClassifier
    {
        #region RightsColumn enum

        /// <summary>
        /// Each value is the column ordinal of one HAS_PERMS_BY_NAME result in TestUserRightsSql.
        /// Reordering either this enum or that query without the other would read the wrong
        /// permission into each flag.
        /// </summary>
        private enum RightsColumn
        {
            Delete = 0,
            Execute = 1,
            Insert = 2,
            Select = 3,
            Update = 4
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The connection string is stored without checks; ClassifyAll returns false when it is
        /// null or empty.
        /// </summary>
        public SqlClassifier(string connectionString)
        {
            Facets = new DatabaseFacets();
            _connectionString = connectionString;
        }
        #endregion

        #region Object and class properties and methods

        /// <summary>
        /// Resolved once per instance. If it is null, ClassifyAll returns false before connecting,
        /// and GetBtVersions uses it to build the output parameters.
        /// </summary>
        private readonly DbProviderFactory _factory = DbProviderProperties.GetFactory("System.Data.SqlClient");

        /// <summary>
        /// Returns an unopened connection, so the caller must open and dispose it. Replace is
        /// case-sensitive and changes every occurrence, e.g. "Data Source=localhost" becomes "Data
        /// Source=(local)". A null string throws from Replace.
        /// </summary>
        public static DbConnection CreateConnection(string connectionString)
        {
            // change localhost to (local) since Microsoft thinks they're the same!
            connectionString = connectionString.Replace("localhost", "(local)");

            DbProviderFactory factory = DbProviderProperties.GetFactory("System.Data.SqlClient");
            if (factory == null)
                throw new NullReferenceException("Failed to get SQL Client");

            DbConnection conn = factory.CreateConnection();
            if (conn == null)
                throw new NullReferenceException("Failed to create connection");

            conn.ConnectionString = connectionString;
            return conn;
        }

        /// <summary>
        /// A public property to the internal collection into which the results of the
        /// connection classification are stored.
        /// </summary>
        public DatabaseFacets Facets { get; private set; }

        private const string CreateRightsSql = "SELECT IS_SRVROLEMEMBER('dbCreator')";
        private const string SysAdminSql = "SELECT IS_SRVROLEMEMBER('sysadmin')";
        private const string ListUserDatabasesSql = "SELECT [Name] FROM sys.sysdatabases WHERE [dbid] > 4";
        /// <summary>
        /// The text "dbName" is a placeholder that is replaced textually. Here and in
        /// TestUserRolesSql it sits inside square brackets, so the name goes through
        /// EscapeIdentifier; in TestUserRightsSql it sits inside quotes, so it goes through
        /// EscapeLiteral.
        /// </summary>
        private const string CountTablesSql = "SELECT COUNT(*) FROM [dbName].INFORMATION_SCHEMA.TABLES";
        private const string TestUserRolesSql = "use [dbName] SELECT IS_ROLEMEMBER('db_owner') as IsOwner";

        /* seek: 1, scan: 2, check: 4, destroy: 8, read: 16, execute: 32, write: 64 */
        private const string TestUserRightsSql = @"SELECT HAS_PERMS_BY_NAME('dbName', 'DATABASE', 'DELETE')  as HasDelete,
                                                         HAS_PERMS_BY_NAME('dbName', 'DATABASE', 'EXECUTE') as HasExecute,
                                                         HAS_PERMS_BY_NAME('dbName', 'DATABASE', 'INSERT')  as HasInsert,
                                                         HAS_PERMS_BY_NAME('dbName', 'DATABASE', 'SELECT')  as HasSelect,   
                                                         HAS_PERMS_BY_NAME('dbName', 'DATABASE', 'UPDATE')  as HasUpdate";

        /// <summary>
        /// The unchecked cast turns the hex value, which is above int.MaxValue, into the negative
        /// int that DbException.ErrorCode reports.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        /// <summary>
        /// The only SqlException number that GetUserDatabaseRights tolerates; any other number is
        /// rethrown.
        /// </summary>
        private const int E_ACCESS = 916;
        /// <summary>
        /// A SqlException whose Class is above 16 aborts the table count. Class 16 or lower only
        /// drops the affected database.
        /// </summary>
        private const int MAX_RECOVERABLE_CLASS = 16;

        // error numbers propagated through OnError
        private const int ErrProcedureNotFound = 1052;
        private const int ErrProviderNotFound = 1053;
        private const int ErrDbException = 1054;
        private const int ErrBadConnectionString = 1055;
        private const int ErrBadDbReader = 1056;
        private const int ErrDatabaseNotFound = 1147;
        #endregion

        #region Events
        /// <summary>
        /// Events and event raising/queuing methods
        /// </summary>
        public event ErrorMessageDelegate OnError;
        #endregion

        #region Public methods
        /// <summary>
        /// This is the method that initiates the database investigation
        /// source.
        /// </summary>
        /// <param name="databaseName">If specified, this will cause the Classifier to only check this particular database</param>
        /// <returns></returns>
        public bool ClassifyAll(string databaseName)
        {
            // Read by ListDatabasesCountTables: null or empty keeps every user database, otherwise
            // only the database whose name matches.
            _databaseToTest = databaseName;
        	// Cleared before the guard checks, so a call that returns false early still leaves the
        	// facets empty.
        	Facets.Clear();

            if (_factory == null)
                return false;
            if (string.IsNullOrEmpty(_connectionString))
                return false;

            bool result = false;

            // 1. populate the initial collection with a list of all non-Microsoft databases 
            try
            {
                // The step order matters. GetUserPrivileges sets UserIsSysAdmin, which the rights
                // step reads. The list step fills Characteristics, which every later step
                // iterates. GetBtVersions skips databases with no tables or no connect right.
                // GetBtVersions also adds parameters to the shared command, so it has to run after
                // every plain text query.
                using (DbConnection conn = CreateConnection(_connectionString))
                {
                    using (DbCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        GetUserPrivileges(command);
                        ListDatabasesCountTables(command);
                        GetUserDatabaseRights(command);
                        GetBtVersions(command);
                        Facets.DetermineUserOptions();
                        result = true;
                    }
                }
            }
            catch (ArgumentException aex)
            {
                // The ArgumentException, InvalidOperationException and IndexOutOfRangeException
                // handlers report through OnError and leave result false, so the caller gets false
                // instead of an exception.
                PropagateError(ErrProviderNotFound, aex.Message);
            }
            catch (DbException dbex)
            {
                // A DbException carrying E_FAIL counts as success even though the remaining steps
                // were skipped. Any other DbException is reported, then rethrown as a
                // DataException that keeps only the message.
                if (dbex.ErrorCode == E_FAIL)
                {
                    // expected - keep going
                    result = true;
                }
                else
                {
                    // unexpected - just return
                    PropagateError(ErrDbException, dbex.Message);
                    throw new DataException(dbex.Message);
                }
            }
            catch (InvalidOperationException ioex)
            {
                PropagateError(ErrBadConnectionString, ioex.Message);
            }
            catch (IndexOutOfRangeException rex)
            {
                PropagateError(ErrBadDbReader, rex.Message);
            }

            return result;
        }

        /// <summary>
        /// Read the space usage of the database into the supplied size info.
        /// </summary>
        /// <returns></returns>
        public bool ReadDbSizeInfo(DatabaseSizeInfo sizeInfo)
        {
            bool success = false;
            // Reset comes first, so a category missing from the procedure's output reads as zero.
            // It runs outside the try block, so a null sizeInfo throws instead of being reported.
            sizeInfo.Reset();
            try
            {
                using (DbConnection conn = CreateConnection(_connectionString))
                {
                    using (DbCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandType = CommandType.StoredProcedure;
                        // The procedure must return two result sets: Category, UsedBytes and
                        // ReservedBytes, then FileType and SizeBytes.
                        command.CommandText = "SpSeagullSpaceUsed";
                        using (DbDataReader rdr = command.ExecuteReader())
                        {
                            // With no rows, this returns false and sizeInfo keeps only its reset
                            // zeros.
                            if (!rdr.HasRows)
                                return false;

                            int colCat = 0;
                            int colUsed = 0;
                            int colRes = 0;
                            // When a column name is not found, the code falls back to positions 0,
                            // 1 and 2 in the order the names are listed.
                            try
                            {
                                colCat = rdr.GetOrdinal("Category");
                                colUsed = rdr.GetOrdinal("UsedBytes");
                                colRes = rdr.GetOrdinal("ReservedBytes");
                            }
                            catch
                            {
                                // might happen on first query after creation
                                colCat = 0;
                                colUsed = 1;
                                colRes = 2;
                            }

                            long usedByteCount = 0;
                            long reservedByteCount = 0;
                            string category;
                            while (rdr.Read())
                            {
                                category = rdr.GetString(colCat);
                                // GetInt64 requires a 64-bit column. A category that
                                // SetTableValues does not recognise is skipped, because its false
                                // return is ignored.
                                usedByteCount = rdr.GetInt64(colUsed);
                                reservedByteCount = rdr.GetInt64(colRes);
                                sizeInfo.SetTableValues(category, usedByteCount, reservedByteCount);
                            }

                            // Advances to the file-size set. If that set is empty, the method
                            // returns false even though the category values were already written
                            // to sizeInfo.
                            rdr.NextResult();
                            if (!rdr.HasRows)
                                return false;

                            int colFileType = 0;
                            colUsed = 0;
                            try
                            {
                                // Same name lookup as above, with fallback to positions 0 and 1.
                                colFileType = rdr.GetOrdinal("FileType");
                                colUsed = rdr.GetOrdinal("SizeBytes");
                            }
                            catch
                            {
                                // might happen on first query after creation
                                colFileType = 0;
                                colUsed = 1;
                            }
                            Type dataType = rdr.GetFieldType(colUsed);

                            string fileType;
                            while (rdr.Read())
                            {
                                fileType = rdr.GetString(colFileType);
                                usedByteCount = rdr.GetInt64(colUsed);
                                // Only "Database" and "LogFile" are matched, without regard to
                                // case; other file types are ignored.
                                sizeInfo.SetDatabaseSize(fileType, usedByteCount);
                            }
                            success = true;
                        }
                    }
                }
            }
            catch (ArgumentException aex)
            {
                PropagateError(ErrProviderNotFound, aex.Message);
            }
            catch (DbException dbex)
            {
                // These handlers match those in ClassifyAll: E_FAIL yields true, other
                // DbExceptions are reported and rethrown, and the remaining listed exceptions are
                // reported and yield false.
                if (dbex.ErrorCode == E_FAIL)
                {
                    // expected - keep going
                    success = true;
                }
                else
                {
                    // unexpected - just return
                    PropagateError(ErrDbException, dbex.Message);
                    throw new DataException(dbex.Message);
                }
            }
            catch (InvalidOperationException ioex)
            {
                PropagateError(ErrBadConnectionString, ioex.Message);
            }
            catch (IndexOutOfRangeException rex)
            {
                PropagateError(ErrBadDbReader, rex.Message);
            }

            return success;
        }
        #endregion

        #region Database queries and helper methods

        /// <summary>
        /// Find out if the login is a sysadmin.
        /// </summary>
        /// <param name="command"></param>
        private void GetUserPrivileges(DbCommand command)
        {
            // UserCanCreate is reset here. UserIsSysAdmin is only ever set to true, never cleared,
            // in this method.
            Facets.UserCanCreate = false;
            command.CommandType = CommandType.Text;
            command.CommandText = SysAdminSql;
            object oResult = command.ExecuteScalar();
            // IS_SRVROLEMEMBER may return null, DBNull, 0 or 1; only a positive value counts. A
            // sysadmin is also given create rights without the dbCreator query.
            if (oResult != null && oResult != DBNull.Value && Convert.ToInt32(oResult) > 0)
            {
                Facets.UserIsSysAdmin = true;
                Facets.UserCanCreate = true;
            }
            else
            {
                command.CommandText = CreateRightsSql;
                oResult = command.ExecuteScalar();
                if (oResult != null && oResult != DBNull.Value && Convert.ToInt32(oResult) > 0)
                {
                    Facets.UserCanCreate = true;
                }
            }
        }

        /// <summary>
        /// List the user databases (database IDs > 4, not master, msdb or tempdb)
        /// </summary>
        /// <param name="command"></param>
        private void ListDatabasesCountTables(DbCommand command)
        {
            // list the databases
            command.CommandType = CommandType.Text;
            // A dbid above 4 excludes the built-in system databases.
            command.CommandText = ListUserDatabasesSql;
            using (DbDataReader rdr = command.ExecuteReader())
            {
                if (!rdr.HasRows)
                    return;

                string name;
                DbCharacteristic dbc;
                while (rdr.Read())
                {
                    name = rdr.GetString(0);

                    // The comparison ignores case and uses the invariant culture. A filter that
                    // matches no name leaves Characteristics empty, and the later steps then do
                    // nothing.
                    if (String.IsNullOrEmpty(_databaseToTest) || (String.Compare(_databaseToTest, name, true, CultureInfo.InvariantCulture) == 0))
                    {
                        dbc = new DbCharacteristic(name);
                        Facets.Characteristics.Add(dbc);
                    }
                }
            }

            // see if they have tables
            List<DbCharacteristic> removeChars = new List<DbCharacteristic>();
            foreach (DbCharacteristic dbc in Facets.Characteristics)
            {
                // The same command is reused for each database; only CommandText changes.
                command.CommandText = CountTablesSql.Replace("dbName", EscapeIdentifier(dbc.Name));
                try
                {
                    object count = command.ExecuteScalar();
                    // With a null count, NumTables keeps its previous value; a result that does
                    // not parse as an int leaves it unchanged as well.
                    if (count == null)
                        continue;

                    int numTables = 0;
                    if (Int32.TryParse(count.ToString(), out numTables))
                    {
                        dbc.NumTables = numTables;
                    }
                }
                catch (SqlException ex)
                {
                    // Above MAX_RECOVERABLE_CLASS the exception leaves this method and ends
                    // ClassifyAll. Otherwise the database is queued for removal and reported.
                    if (ex.Class > MAX_RECOVERABLE_CLASS)
                        throw ex;

                    removeChars.Add(dbc);
                    PropagateError(ErrDatabaseNotFound, ex.Message);   // DbCharacteristic: Database is not accessible
                }
                catch (DataException ex)
                {
                    // A DataException is reported, but the database stays in the list.
                    PropagateError(ErrDatabaseNotFound, ex.Message);   // DbCharacteristic: Database is not accessible
                }
            }

            // Removal happens after the loop because removing inside the foreach would change the
            // collection being enumerated.
            foreach (var character in removeChars)
            {
                Facets.Characteristics.Remove(character);
            }
        }

        /// <summary>
        /// Find out what our rights are in each database.
        /// </summary>
        /// <param name="command"></param>
        private void GetUserDatabaseRights(DbCommand command)
        {
            if (Facets.Characteristics.Count == 0)
                return;

            command.CommandType = CommandType.Text;
            foreach (DbCharacteristic dbc in Facets.Characteristics)
            {
                // Rights starts at None and is raised only by sysadmin, db_owner or a complete set
                // of FullAccess flags.
                dbc.Rights = DbAccessRights.None;
                if (Facets.UserIsSysAdmin)
                {
                    dbc.Rights = DbAccessRights.FullControl;
                    dbc.AccessFlags = DbAccessFlags.FullControl;
                }
                else
                {
                    DbAccessFlags moreFlags = DbAccessFlags.None;

                    // first check for db_owner
                    try
                    {
                        // Each call overwrites the command text, so the same command serves the
                        // role query and the rights query for each database.
                        command.CommandText = TestUserRolesSql.Replace("dbName", EscapeIdentifier(dbc.Name));
                        using (DbDataReader rdr = command.ExecuteReader())
                        {
                            if (rdr.HasRows)
                            {
                                if (rdr.Read())
                                {
                                    // A positive IS_ROLEMEMBER value grants full control. The
                                    // continue then skips the rights query and the Connect check
                                    // for this database.
                                    int testVal = rdr.GetInt32(0);
                                    if (testVal > 0)
                                    {
                                        dbc.Rights = DbAccessRights.FullControl;
                                        dbc.AccessFlags = DbAccessFlags.FullControl;
                                        continue;
                                    }
                                }
                            }
                        }

                        // Then test for access rights
                        command.CommandText = TestUserRightsSql.Replace("dbName", EscapeLiteral(dbc.Name));
                        using (DbDataReader rdr = command.ExecuteReader())
                        {
                            // An empty or unreadable rights result moves to the next database,
                            // leaving AccessFlags unassigned and Rights at None.
                            if (!rdr.HasRows)
                                continue;
                            if (!rdr.Read())
                                continue;

                            // Each column is read by its RightsColumn ordinal, and a positive
                            // value adds one flag. For example, Select=1 and Update=1 with the
                            // rest 0 gives Select | Update.
                            int testVal = rdr.GetInt32((int)RightsColumn.Delete);
                            if (testVal > 0)
                                moreFlags |= DbAccessFlags.Delete;
                            testVal = rdr.GetInt32((int)RightsColumn.Execute);
                            if (testVal > 0)
                                moreFlags |= DbAccessFlags.Execute;
                            testVal = rdr.GetInt32((int)RightsColumn.Insert);
                            if (testVal > 0)
                                moreFlags |= DbAccessFlags.Insert;
                            testVal = rdr.GetInt32((int)RightsColumn.Select);
                            if (testVal > 0)
                                moreFlags |= DbAccessFlags.Select;
                            testVal = rdr.GetInt32((int)RightsColumn.Update);
                            if (testVal > 0)
                                moreFlags |= DbAccessFlags.Update;
                        }
                        // AccessFlags is assigned only after the rights reader has been fully
                        // read.
                        dbc.AccessFlags = moreFlags;
                    }
                    catch (SqlException ex)
                    {
                        // E_ACCESS is ignored, so the database keeps Rights None and the loop goes
                        // on. Any other SqlException stops classification.
                        if (ex.Number != E_ACCESS)
                            throw ex;
                    }

                    // full access rights give Connect
                    if ((moreFlags & DbAccessFlags.FullAccess) == DbAccessFlags.FullAccess)
                    {
                        // Connect is granted only when moreFlags contains every bit of
                        // DbAccessFlags.FullAccess; a partial set leaves Rights at None.
                        dbc.Rights = DbAccessRights.Connect;
                    }
                }
            }
        }

        /// <summary>
        /// Fill in the Bt-version and description info if the database has it.
        /// </summary>
        /// <param name="command"></param>
        private void GetBtVersions(DbCommand command)
        {
            if (_factory == null)
                return;
            if (Facets.Characteristics.Count == 0)
                return;

            // From here on the shared command runs stored procedures, and CommandText holds a
            // three-part procedure name.
            command.CommandType = CommandType.StoredProcedure;
            DbParameter prmVersion = _factory.CreateParameter();
            DbParameter prmDescript = _factory.CreateParameter();
            prmVersion.ParameterName = "@Version";
            prmVersion.DbType = System.Data.DbType.Int32;
            prmVersion.Direction = ParameterDirection.Output;
            prmDescript.ParameterName = "@DbDescription";
            prmDescript.DbType = System.Data.DbType.String;
            // An output string parameter needs a Size, or the provider cannot return the
            // description.
            prmDescript.Size = 100;
            prmDescript.Direction = ParameterDirection.Output;
            // The two parameters are added once and reused for every database and both attempts.
            // Parameters[0] is always prmVersion because it is added first.
            command.Parameters.Add(prmVersion);
            command.Parameters.Add(prmDescript);

            foreach (DbCharacteristic dbc in Facets.Characteristics)
            {
                // Databases with zero tables, or that cannot be connected to, are not queried.
                if (dbc.NumTables == 0 || !dbc.CanConnect)
                {
                    continue;
                }

                // First tries SpGetDBVersion, then sp_GetDBVersion, and stops at the first
                // positive version. If neither yields a positive value, BtVersion keeps its
                // previous value.
                for (int i = 0; i < 2; i++)
                {
                    command.CommandText = i == 0
                                              ? String.Format(GetDbVersion02Format, EscapeIdentifier(dbc.Name))
                                              : String.Format(GetDbVersion01Format, EscapeIdentifier(dbc.Name));
                    try
                    {
                        command.ExecuteNonQuery();
                        if (command.Parameters[0].Value != null && command.Parameters[0].Value != DBNull.Value)
                        {
                            // int.Parse of the output text; a null or DBNull value skips parsing
                            // and moves on to the next attempt.
                            int outvalue = int.Parse(command.Parameters[0].Value.ToString());
                            if (outvalue > 0)
                            {
                                dbc.BtVersion = outvalue;
                                break;
                            }
                        }
                    }
                    catch (DbException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                        // A DbException from either attempt is ignored silently. An
                        // InvalidOperationException is reported only on the second attempt, with
                        // the database name as the message.
                        if (i > 0) // only flag error if previous failed too
                        {
                            PropagateError(ErrProcedureNotFound, dbc.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// {0} sits inside brackets, so the database name must pass through EscapeIdentifier; for
        /// example, "Labels" gives "[Labels].[dbo].[sp_GetDBVersion]".
        /// </summary>
        private const string GetDbVersion01Format = "[{0}].[dbo].[sp_GetDBVersion]";
        private const string GetDbVersion02Format = "[{0}].[dbo].[SpGetDBVersion]";

        // escape a name for use inside a bracketed identifier
        private static string EscapeIdentifier(string name)
        {
            // Doubles each closing bracket so the name cannot end the bracketed identifier early:
            // "a]b" becomes "a]]b", which is used as "[a]]b]". Null passes through unchanged.
            return name == null ? name : name.Replace("]", "]]");
        }

        // escape a name for use inside a quoted string literal
        private static string EscapeLiteral(string name)
        {
            // Doubles each single quote so the name stays one literal: "O'Hare" becomes "O''Hare".
            // Null passes through unchanged.
            return name == null ? name : name.Replace("'", "''");
        }

        /// <summary>
        /// With no subscriber, the error number and message are dropped and the caller sees only
        /// the return value.
        /// </summary>
        private void PropagateError(int errornum, string message)
        {
            if (OnError != null)
                OnError.Invoke(errornum, message);
        }
        #endregion

        #region Object Variables

        /// <summary>
        /// Set only by the constructor; every connection this instance opens uses it.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Holds the filter from the latest ClassifyAll call until the next call.
        /// </summary>
        private string _databaseToTest;
        #endregion

    }
}
