using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using BtStrings = Seagull.BtSystem.BtStringResources.BtStrings;

using Seagull.BtSystem;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.Server
{
    internal class DbBtGlobalDataCommand : BaseDbCommand
    {
        // Max length of a string used as an identifier in BarTender.
        public const int DefaultNameSize = 150;
        private const char DefaultDelimiter = '/';
        // Lengths used for stored procedure parameters.
        private const int MaxPathLength = 4000;
        /// <summary>
        /// This is the size limit for a single folder name, as opposed to MaxPathLength for a full
        /// path.
        /// </summary>
        private const int MaxFolderLength = 262;
        private const int GuidLength = 16;

        private const int MinNumLockParams = 4;
        /// <summary>
        /// This is the data source type value written for every created or updated field.
        /// </summary>
        private const int GlobalDataDsType = 10;

        #region Referenced objects

        private static readonly string SpGetGlobalDataInfo = "[dbo].[SpGDFListInfo]";
        private static readonly string SpListFolders = "[dbo].[SpGDFPathListAllPaths]";

        private static readonly string NameField = "Name";
        private static readonly string IdField = "DataGuid";
        private static readonly string FolderField = "Folder";
        private static readonly string BlobField = "Blob";
        private static readonly string VersionField = "FormatVersion";
        private static readonly string DsTypeField = "DataSourceType";
        private static readonly string WriteTimeField = "WriteTimeUTC";

        private static readonly string GdfTable = "[dbo].[BtGlobalData]";
        private static readonly string GdfFields = NameField + ", " + IdField + ", " + VersionField + ", " + DsTypeField + ", " + WriteTimeField; 
        /// <summary>
        /// The function rebuilds a field's folder path from its leaf folder id, using '/' as the
        /// delimiter.
        /// </summary>
        private static readonly string GdfPath = "[dbo].[udfGDFGetPathFromLeaf](ParentFolderId, N'/') AS Folder";

        /// <summary>
        /// {0} is filled with a comma-separated list of names quoted by MakeVarcharConstant, for
        /// example N'A',N'B', depending on the SQL assistant. The name list is therefore placed
        /// directly into the SQL text rather than passed as a parameter.
        /// </summary>
        private static readonly string LoadBlobsSql = "SELECT " + GdfFields + ", " + BlobField + " FROM " + GdfTable + " WHERE Name IN ({0})";
        private static readonly string LoadAllSql = "SELECT " + GdfFields + ", " + GdfPath + ", " + BlobField + " FROM " + GdfTable;

        private static readonly string SpCreateGlobalData = "[dbo].[SpGDFCreate]";
        private static readonly string SpCreateOrUpdateGlobalData = "[dbo].[SpGDFCreateOrUpdate]";
        private static readonly string SpDeleteGlobalData = "[dbo].[SpGDFDelete]";
        private static readonly string SpDeleteFolderAndContents = "[dbo].[SpGDFDeleteSetAndPath]";
        private static readonly string SpRenameGlobalData = "[dbo].[SpGDFRename]";
        private static readonly string SpUpdateGlobalData = "[dbo].[SpGDFUpdate]";
        private static readonly string SpMoveGlobalDataPath = "[dbo].[SpGDFMoveToFolder]";
        private static readonly string SpLockGlobalData = "[dbo].[SpGDFLock]";
        private static readonly string SpUnlockGlobalData = "[dbo].[SpGDFUnlock]";
        private static readonly string SpLockGlobalDataSet = "[dbo].[SpGDFLockSet]";
        private static readonly string SpUnlockGlobalDataSet = "[dbo].[SpGDFUnlockSet]";
        private static readonly string SpUnlockTimedOutGlobalData = "[dbo].[SpGDFUnlockTimedOut]";

        private static readonly string SpCreatePath = "[dbo].[SpGDFPathCreatePath]";
        private static readonly string SpDeleteSubtree = "[dbo].[SpGDFPathDeleteSubtree]";
        private static readonly string SpMoveFolder = "[dbo].[SpGDFPathMoveFolder]";
        private static readonly string SpRenameFolder = "[dbo].[SpGDFPathRenameFolder]";

        // Parameter names

        private static readonly string DoTranactionParam = "@doTransaction";
        private static readonly string ForceParam = "@force";
        private static readonly string IdParam = "@id";
        private static readonly string IdsAreGuidsParam = "@idsAreGuids";
        private static readonly string HostNameParam = "@host";
        private static readonly string HostPIDParam = "@hostPID";
        private static readonly string ListOfPIDsParam = "@listOfPIDs";
        private static readonly string NameParam = "@name";
        private static readonly string NewBlobParam = "@newBlob";
        private static readonly string NewDsTypeParam = "@newDataSourceType";
        private static readonly string NewNameParam = "@newName";
        private static readonly string NewPathParam = "@newPath";
        private static readonly string NewVersionParam = "@newVersion";
        private static readonly string NumIdsParam = "@numIds";
        private static readonly string NumRetriesParam = "@numRetries";
        private static readonly string OldNameParam = "@oldName";
        private static readonly string SetOfIdsParam = "@setOfIds";
        private static readonly string SleepBetweenParam = "@sleepBetweenMsecs";
        private static readonly string SuccessParam = "@success";
        private static readonly string TimeoutSecsParam = "@timeoutSecs";
        private static readonly string UseLockParam = "@useLock";

        private static readonly string FolderIdParam = "@leafFolderId";
        private static readonly string FolderParam = "@folder";
        private static readonly string FullPathToFolderParam = "@fullPathToFolder";
        private static readonly string OldPathParam = "@oldPath";
        private static readonly string PathDelimParam = "@pathDelimiter";
        private static readonly string PathParam = "@path";

        /// <summary>
        /// These positions are not used; ParseResults counts back from the end of the collection
        /// instead.
        /// </summary>
        private enum ParamPos
        {
            LockHostPos = 3,
            LockHostPIDPos = 4,
        }

        #endregion

        #region Class members
        /// <summary>
        /// The operation set by SetOperation decides both the procedure name and the parameters
        /// built in InitializeProcedure.
        /// </summary>
        private GlobalDataOpType _operation;

        private GlobalDataInfo _fieldInfo;
        private int _fieldUseLock;
        private int _fieldDoTransaction;
        private string _fieldNewName;

        private string _fieldIdString;
        private int _fieldIdsAreGuids;

        private int _numItems;
        private int _numRetries;
        private int _msecsBetween;
        private int _timeoutSecs;

        private string _oldPath;
        private string _newPath;
        private string _folder;

        private int _locked;
        private string _lockerHost;
        private int _lockerPID;
        private DateTime _lockTimeUTC;

        private bool _forceOperation;

        private EBtGlobalDataResult _result;
        #endregion

        #region Methods related to list commands
        /// <summary>
        /// Reads the list of global data fields and their corresponding unique identifiers.
        /// </summary>
        /// <param name="ids">A list of <see cref="GlobalDataInfo"/> objects.</param>
        public void ListFields(List<GlobalDataInfo> ids)
        {
            if (null == ids)
            {
                return;
            }
            ids.Clear();

            try
            {
                using (EntityConnection conn = EntityFactory.CreateConnection(true))
                {
                    if (null == conn)
                    {
                        return;
                    }

                    conn.Command.CommandType = CommandType.StoredProcedure;
                    conn.Command.CommandText = SpGetGlobalDataInfo;

                    conn.Open();
                    using (DbDataReader reader = conn.Command.ExecuteReader())
                    {
                        // With no rows the list stays empty, because it was cleared above.
                        if (!reader.HasRows)
                        {
                            return;
                        }

                        int nameCol;
                        int idCol;
                        int folderCol;
                        int versionCol;
                        int timeCol;
                        try
                        {
                            nameCol = reader.GetOrdinal(NameField);
                            idCol = reader.GetOrdinal(IdField);
                            folderCol = reader.GetOrdinal(FolderField);
                            versionCol = reader.GetOrdinal(VersionField);
                            timeCol = reader.GetOrdinal(WriteTimeField);
                        }
                        catch
                        {
                            // If any expected column is missing, nothing is returned at all.
                            return;
                        }

                        while (reader.Read())
                        {
                            GlobalDataInfo field = new GlobalDataInfo();
                            try
                            {
                                field.Name = reader.GetString(nameCol);
                                field.Id = reader.GetGuid(idCol);
                                if (!reader.IsDBNull(folderCol))
                                {
                                    field.Path = reader.GetString(folderCol);
                                }
                                field.Version = reader.GetInt32(versionCol);
                                field.LastWriteTimeUTC = reader.GetDateTime(timeCol);
                            }
                            catch
                            {
                                // Bad field: skip it.
                                field = null;
                                continue;
                            }

                            // Rows with a null name, id, version or time are skipped, while a null
                            // folder is allowed and leaves the path unset.
                            ids.Add(field);
                        }
                    }
                }
            }
            catch { }
            return;
        }

        /// <summary>
        /// Retrieves those global data fields that are named in the list of
        /// <see cref="GlobalDataInfo"/> items. If a field cannot be located, it is
        /// not returned, and no exception is thrown.
        /// </summary>
        /// <param name="fields">A list of <see cref="GlobalDataInfo"/> objects.</param>
        /// <returns>The number of global data fields read from the database.</returns>
        public int LoadFields(List<GlobalDataInfo> fields)
        {
            if (null == fields || fields.Count < 1)
            {
                return 0;
            }

            ISqlAssistant asst = EntityFactory.SqlAssistant;
            if (null == asst)
            {
                return 0;
            }

            List<string> names = new List<string>();
            foreach (GlobalDataInfo field in fields)
            {
                // A null name in the list is passed straight to MakeVarcharConstant. How it is
                // handled there decides whether the SQL is valid.
                names.Add(asst.MakeVarcharConstant(field.Name));
            }
            string fieldList = string.Join(",", names.ToArray());
            string sql = string.Format(LoadBlobsSql, fieldList);

            int fieldsRead = 0;
            try
            {
                using (EntityConnection conn = EntityFactory.CreateConnection(true))
                {
                    if (null == conn)
                    {
                        return 0;
                    }

                    DbDataAdapter da = EntityFactory.DbFactory.CreateDataAdapter();
                    DataTable list = new DataTable();

                    conn.Command.CommandText = sql;
                    da.SelectCommand = conn.Command;

                    // Rows are matched back to the caller's objects by name, so fields that are
                    // not found are left untouched and are not counted.
                    if (da.Fill(list) > 0)
                    {
                        foreach (DataRow row in list.Rows)
                        {
                            object nameCol = row[NameField];
                            if (nameCol == null || nameCol == DBNull.Value)
                            {
                                continue;
                            }

                            GlobalDataInfo field = FindField(fields, nameCol.ToString());
                            if (null == field || !ReadBasicFieldInfo(field, row))
                            {
                                continue;
                            }
                            // The blob is copied into a new array, so the returned field does not
                            // share the DataTable's buffer.
                            ReadBlob(row, field);
                            ++fieldsRead;
                        }
                    }
                }
            }
            catch
            { }
            return fieldsRead;
        }

        /// <summary>
        /// Reads all global data fields that may exist in the database.
        /// </summary>
        /// <param name="fields">A list of <see cref="GlobalDataInfo"/> objects.</param>
        /// <returns>The number of global data fields read from the database.</returns>
        public int LoadAllFieldData(List<GlobalDataInfo> fields)
        {
            if (fields == null)
            {
                return 0;
            }
            fields.Clear();

            try
            {
                using (EntityConnection conn = EntityFactory.CreateConnection(true))
                {
                    if (null == conn)
                    {
                        return 0;
                    }

                    DbDataAdapter da = EntityFactory.DbFactory.CreateDataAdapter();
                    DataTable list = new DataTable();

                    conn.Command.CommandText = LoadAllSql;
                    da.SelectCommand = conn.Command;

                    if (da.Fill(list) > 0)
                    {
                        foreach (DataRow row in list.Rows)
                        {
                            object nameCol = row[NameField];
                            if (nameCol == null || nameCol == DBNull.Value)
                            {
                                continue;
                            }

                            GlobalDataInfo field = new GlobalDataInfo();
                            if (!ReadBasicFieldInfo(field, row))
                            {
                                continue;
                            }
                            object folderCol = row[FolderField];
                            if (folderCol != null && folderCol != DBNull.Value)
                            {
                                field.Path = folderCol.ToString();
                            }

                            ReadBlob(row, field);
                            fields.Add(field);
                        }
                    }
                }
            }
            catch { }
            return fields.Count;
        }

        /// <summary>
        /// Finds which of the field names in the list exist in the database.
        /// </summary>
        /// <param name="connection">The connection to use for communicating with the database.</param>
        /// <param name="fieldNames">The list of field names to search for.</param>
        /// <param name="fieldsFound">The list of field names that were found in the database.</param>
        /// <param name="fieldsNotFound">The list of field names that were NOT found in the database.</param>
        /// <returns>The number of field names in the list that were found in the database.</returns>
        public int FindExistingFieldsByName(EntityConnection connection, List<string> fieldNames, List<string> fieldsFound, List<string> fieldsNotFound)
        {
            // This builds _fieldIdString as an unquoted, comma-terminated list that is passed
            // below as a single string parameter.
            PrepareNameSet(fieldNames, false);

            const string nameListParam = "@nameList";
            connection.Command.CommandType = CommandType.Text;
            // Each stored name is wrapped as ",name," and searched for inside "," + list, where
            // the list already ends with a comma. For example, with the list "A,B," the search
            // text is ",A,B,", so A and B match but "AB" does not. A name that itself contains a
            // comma cannot be matched this way.
            connection.Command.CommandText = "SELECT " + NameField + " FROM " + GdfTable + " WHERE CHARINDEX(N',' + " + NameField + " + N',', N',' + " + nameListParam + ", 0) > 0";
            DbParameter nameList = connection.Command.CreateParameter();
            nameList.ParameterName = nameListParam;
            nameList.DbType = DbType.String;
            nameList.Value = _fieldIdString;
            connection.Command.Parameters.Add(nameList);

            try
            {
                using (DbDataReader reader = connection.Command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                string name = reader.GetString(0);
                                if (!string.IsNullOrEmpty(name))
                                {
                                    fieldsFound.Add(name);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            finally
            {
                // The parameter is removed so the shared connection's command can be reused later
                // without a leftover @nameList.
                connection.Command.Parameters.Remove(nameList);
            }

            // Matching is by exact string equality with the names the database returns, so any
            // difference in case or trailing spaces puts a name in fieldsNotFound.
            foreach (string field in fieldNames)
            {
                if (!fieldsFound.Contains(field))
                {
                    fieldsNotFound.Add(field);
                }
            }
            return fieldsFound.Count;
        }

        /// <summary>
        /// Replaces existing global data fields and creates new ones based on the contents passed in.
        /// </summary>
        /// <param name="fields">The list of fields to be either replaced or created.</param>
        /// <param name="callerPID">The caller's process ID.</param>
        /// <returns>The result of attempting the operation.</returns>
        public EBtGlobalDataResult ReplaceFields(List<GlobalDataInfo> fields, int callerPID)
        {
            if (null == fields || fields.Count == 0)
            {
                return EBtGlobalDataResult.ParameterError;
            }

            EBtGlobalDataResult result;
            try
            {
                List<string> allFieldNames = new List<string>();
                List<string> existingFields = new List<string>();
                using (EntityConnection conn = EntityFactory.CreateConnection(true))
                {
                    if (null == conn)
                    {
                        // This returns 0 cast to the result enum, not ParameterError or
                        // ConnectionError.
                        return 0;
                    }

                    // Build a list of all fields in the database.
                    conn.Command.CommandType = CommandType.Text;
                    conn.Command.CommandText = "SELECT " + NameField + " FROM " + GdfTable;
                    conn.Open();
                    // Everything from here to the commit runs in one transaction on one open
                    // connection. LockSet, CreateOrUpdate and UnlockSet are therefore called with
                    // shareConnection set and with their own transaction handling off.
                    conn.BeginTransaction();
                    using (DbDataReader reader = conn.Command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    string name = reader.GetString(0);
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        allFieldNames.Add(name);
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                    // Build a list of fields that will be replaced because those names
                    // already exist.
                    if (allFieldNames.Count > 0)
                    {
                        foreach (GlobalDataInfo field in fields)
                        {
                            if (allFieldNames.Contains(field.Name))
                            {
                                existingFields.Add(field.Name);
                            }
                        }
                    }

                    // Lock any existing fields to be replaced.
                    result = EBtGlobalDataResult.Success;
                    if (existingFields.Count > 0)
                    {
                        // Existing fields are locked all or nothing before any write happens. Zero
                        // retries and a zero delay mean LockSet makes a single attempt. If the
                        // lock fails, nothing has been written yet, so rolling back only releases
                        // the reads.
                        result = LockSet(existingFields, callerPID, 0, 0, conn, true, false);
                    }
                    if (result != EBtGlobalDataResult.Success)
                    {
                        conn.RollbackTransaction();
                        return result;
                    }

                    // Replace or add the fields.
                    foreach (GlobalDataInfo field in fields)
                    {
                        result = CreateOrUpdate(conn, true, false, field);
                        if (result != EBtGlobalDataResult.Success)
                        {
                            conn.RollbackTransaction();
                            return result;
                        }

                        // Newly created fields are added to the unlock list, so the unlock pass
                        // below also covers fields the create-or-update step may have left locked.
                        if (!existingFields.Contains(field.Name))
                        {
                            // Add the name of any newly created fields, since we need to unlock it.
                            existingFields.Add(field.Name);
                        }
                    }

                    // Unlock those fields that were locked originally...
                    if (existingFields.Count > 0)
                    {
                        // The result of UnlockSet is ignored, so a failed unlock does not stop the
                        // commit.
                        UnlockSet(existingFields, conn, true, false);
                    }

                    // And we're done.
                    conn.CommitTransaction();
                }
            }
            catch
            {
                return EBtGlobalDataResult.UnknownError;
            }
            return EBtGlobalDataResult.Success;
        }

        /// <summary>
        /// Lists all the folder paths in the database.
        /// </summary>
        /// <param name="folders">Receives the folder paths.</param>
        /// <returns>The number of folder paths read.</returns>
        public int ListFolders(List<string> folders)
        {
            if (folders == null)
            {
                return 0;
            }
            folders.Clear();

            try
            {
                using (EntityConnection conn = EntityFactory.CreateConnection(true))
                {
                    if (null == conn)
                    {
                        return 0;
                    }

                    conn.Command.CommandType = CommandType.StoredProcedure;
                    conn.Command.CommandText = SpListFolders;

                    conn.Open();
                    using (DbDataReader reader = conn.Command.ExecuteReader())
                    {
                        if (!reader.HasRows)
                        {
                            return 0;
                        }

                        while (reader.Read())
                        {
                            try
                            {
                                string folder = reader.GetString(0);
                                if (!string.IsNullOrEmpty(folder))
                                {
                                    folders.Add(folder);
                                }
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            catch { }
            return folders.Count;
        }

        #region Private helper methods

        /// <summary>
        /// Reads the basic field info from a DataRow object and returns true if the row was
        /// valid.
        /// </summary>
        private bool ReadBasicFieldInfo(GlobalDataInfo info, DataRow row)
        {
            info.Clear();

            object nameCol = row[NameField];
            object idCol = row[IdField];
            object formatVersionCol = row[VersionField];
            object dsTypeCol = row[DsTypeField];
            object writeTimeCol = row[WriteTimeField];
            if (nameCol == null || nameCol == DBNull.Value)
            {
                return false;
            }

            // These next fields really cannot be unset unless there is a call
            // to the store procedure that creates a new field or updates an existing one.
            if (idCol == null || idCol == DBNull.Value)
            {
                return false;
            }
            if (formatVersionCol == null || formatVersionCol == DBNull.Value)
            {
                return false;
            }
            if (dsTypeCol == null || dsTypeCol == DBNull.Value)
            {
                return false;
            }
            if (writeTimeCol == null || writeTimeCol == DBNull.Value)
            {
                return false;
            }

            int formatVersion = 0;
            if (!int.TryParse(formatVersionCol.ToString(), out formatVersion))
            {
                return false;
            }
            int dsType = 0;
            if (!int.TryParse(dsTypeCol.ToString(), out dsType))
            {
                return false;
            }

            DateTime writeTime = DateTime.MinValue;
            // The write time is converted to a string and parsed back, which depends on the
            // current culture's date format. A value that fails to parse makes the whole row
            // invalid.
            if (!DateTime.TryParse(writeTimeCol.ToString(), out writeTime))
            {
                return false;
            }

            info.Name = nameCol.ToString();
            // This assumes the provider returns the id column as a Guid. Any other type throws,
            // which ends the load early through the caller's catch.
            info.Id = (Guid)idCol;
            info.Version = formatVersion;
            info.LastWriteTimeUTC = writeTime;
            return true;
        }

        private void ReadBlob(DataRow row, GlobalDataInfo fieldInfo)
        {
            object blobCol = row[BlobField];
            if (blobCol != null && blobCol != DBNull.Value)
            {
                byte[] blob = blobCol as byte[];
                if (blob != null)
                {
                    fieldInfo.Blob = new byte[blob.Length];
                    blob.CopyTo(fieldInfo.Blob, 0);
                }
            }
        }

        private GlobalDataInfo FindField(List<GlobalDataInfo> fields, string name)
        {
            foreach (GlobalDataInfo field in fields)
            {
                if (field.Name == name)
                {
                    return field;
                }
            }
            return null;
        }


        #endregion Private helper methods

        #endregion List commands
        #region Accessors

            /// <summary>
        /// Gets the host that currently has the lock. If the field is not locked, this
        /// will be an empty string.
        /// </summary>
        public string LockHost
        {
            get { return _lockerHost; }
        }

        /// <summary>
        /// Gets a value indicating whether the state of the lock (as read from the database).
        /// </summary>
        public bool Locked
        {
            get { return _locked > 0; }
        }

        /// <summary>
        /// Gets a value that specifies the last time the value was locked. If the field is
        /// not currently locked, this will be <see cref="DateTime.MinValue"/>.
        /// </summary>
        public DateTime LockTimeUTC
        {
            get { return _lockTimeUTC; }
        }

        /// <summary>
        /// Gets the result of the last operation.
        /// </summary>
        public EBtGlobalDataResult Result
        {
            get { return _result; }
        }


        #endregion Accessors

        public DbBtGlobalDataCommand() : base(string.Empty)
        {
            _fieldInfo = new GlobalDataInfo();
            ClearAllMembers();
        }

        /// <summary>
        /// Creates a new field in the database. The "Name", "Version", and "DataSourceType"
        /// fields in the fieldInfo parameter should be set to valid values and not the minimum
        /// values. However, this code cannot be certain what the defined set of what the
        /// "DataSourceType" values are or should be and so cannot check this end of the call.
        /// </summary>
        /// <param name="fieldInfo">The field information to be used when creating the field.</param>
        /// <returns>The result of attempting to create the field in the database.</returns>
        public EBtGlobalDataResult Create(GlobalDataInfo fieldInfo)
        {
            // Either an id or a name is enough to pass this check. A null fieldInfo throws here
            // rather than returning ParameterError.
            if (fieldInfo.Id == Guid.Empty && string.IsNullOrEmpty(fieldInfo.Name))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.CopyMembers(fieldInfo);
            SetOperation(GlobalDataOpType.Create);

            Execute();
            return Result;
        }


        /// <summary>
        /// Deletes a field from the database.
        /// </summary>
        /// <param name="id">The identifier of the field to be deleted.</param>
        /// <param name="fieldName">The name of the field to be deleted.</param>
        public EBtGlobalDataResult Delete(Guid id, string fieldName)
        {
            if (id == Guid.Empty && string.IsNullOrEmpty(fieldName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.Id = id;
            _fieldInfo.Name = fieldName;
            SetOperation(GlobalDataOpType.Delete);

            Execute();
            return Result;
        }

        /// <summary>
        /// Delete a series of fields associated with a folder.
        /// </summary>
        public EBtGlobalDataResult DeleteFolderAndContents(string folderName)
        {
            if (string.IsNullOrEmpty(folderName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.Path = folderName;
            SetOperation(GlobalDataOpType.DeleteFolderAndContents);

            Execute();
            return Result;
        }

        /// <summary>
        /// Reads the information for a global data field.
        /// </summary>
        /// <param name="fieldName">The name of the field to read.</param>
        /// <param name="id">The identifier of the field.</param>
        /// <param name="version">The format version of the field.</param>
        /// <param name="dataSourceType">The field data source type.</param>
        /// <param name="writeTimeUTC">The last time the field was written.</param>
        /// <param name="blob">The field data.</param>
        public EBtGlobalDataResult Read(string fieldName, Guid id, out int version, out int dataSourceType, out DateTime writeTimeUTC, out byte[] blob)
        {
            version = 0;
            dataSourceType = 0;
            writeTimeUTC = DateTime.MinValue;
            blob = null;

            if (id == Guid.Empty && string.IsNullOrEmpty(fieldName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            try
            {
                // Read bypasses the stored-procedure path and finds the field through an entity,
                // by id when one is given and otherwise by name. The 400 is passed to
                // CreateConnection as an extra argument.
                using (EntityConnection conn = EntityFactory.CreateConnection(true, 400))
                {
                    BtGlobalDataEntity entity = EntityFactory.CreateEntity<BtGlobalDataEntity>(conn);
                    if (id != Guid.Empty)
                    {
                        entity.DataGuid = id;
                    }
                    else
                    {
                        entity.Name = fieldName;
                    }

                    // The find is done with NoLock, so the read does not wait on, or respect, a
                    // field locked by another host.
                    if (entity.Find(false, true, ETableLockType.NoLock) > 0)
                    {
                        version = entity.FormatVersion;
                        dataSourceType = entity.DataSourceType;
                        writeTimeUTC = entity.WriteTimeUTC;
                        blob = entity.Blob;
                        _result = EBtGlobalDataResult.Success;
                    }
                    else
                    {
                        // Couldn't find it.
                        _result = EBtGlobalDataResult.FieldDoesNotExist;
                    }
                }
            }
            catch (Exception e)
            {
                DataServiceTrace.TraceError(MsgNum.IDE_DB_ERROR, DataServiceTrace.CategoryBtSystemService, BtStrings.IDS_GLOBAL_DATA_FIELD_ERROR + ": ", e);
                _result = EBtGlobalDataResult.DatabaseError;
            }
            return Result;
        }

        /// <summary>
        /// Rename an existing global data field.
        /// </summary>
        public EBtGlobalDataResult Rename(string oldName, string newName, byte[] newBlob)
        {
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.Name = oldName;
            _fieldNewName = newName;
            _fieldInfo.Blob = newBlob;
            SetOperation(GlobalDataOpType.Rename);

            Execute();
            return Result;

        }

        /// <summary>
        /// Update an existing global data field. This is a conditional overwrite based on the
        /// version number in the provided blob.
        /// </summary>
        /// <param name="fieldInfo">The information about the field to be updated.</param>
        /// <param name="useLock">Whether or not to use locking when updating the field.</param>
        /// <param name="callerPID">The caller's process ID, if locking.</param>
        /// <param name="numRetries">The number of times to retry acquiring a lock.</param>
        /// <param name="msecsBetween">The approximate number of milliseconds between 
        /// successive retries if the lock fails.</param>
        /// <returns>An enumerated value indicating success or error.</returns>
        /// <remarks>
        /// When the client starts an update operation, it calls Read, and the field name,
        /// blob, and version are all returned to the client. As part of this call, the
        /// format version is returned. When the client calls Update, it then sends the
        /// field name, the newFormatVersion (which can be any value above the current
        /// value), and the newBlob. The stored procedure will update the version only
        /// if the "newFormatVersion + 1" equals the version in the database.
        /// </remarks>
        public EBtGlobalDataResult Update(GlobalDataInfo fieldInfo, bool useLock, int callerPID, int numRetries, int msecsBetween)
        {
            if (fieldInfo.Id == Guid.Empty && string.IsNullOrEmpty(fieldInfo.Name))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.CopyMembers(fieldInfo);
            _fieldUseLock = useLock ? 1 : 0;
            _lockerHost = Utils.SimpleHostName;
            _lockerPID = callerPID;
            _numRetries = numRetries;
            _msecsBetween = msecsBetween;
            SetOperation(GlobalDataOpType.Update);

            Execute();
            return Result;
        }

        /// <summary>
        /// Moves the location of a field from its current folder/path into the one provided in the
        /// path parameter. If the path parameter is null or an empty string, the field will
        /// be moved to the top level folder (denoted by a delimiter) and out of the current
        /// folder.
        /// </summary>
        /// <param name="fieldName">The name of the field to be moved to the folder.</param>
        /// <param name="id">The identifier of the field to be moved.</param>
        /// <param name="path">The full path to the folder.</param>
        /// <returns>An enumerated value indicating success or error.</returns>
        public EBtGlobalDataResult MoveToFolder(string fieldName, Guid id, string path)
        {
            if (id == Guid.Empty && string.IsNullOrEmpty(fieldName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.Name = fieldName;
            _fieldInfo.Id = id;
            _fieldInfo.Path = path;
            SetOperation(GlobalDataOpType.MoveToFolder);

            Execute();
            return Result;
        }

        /// <summary>
        /// Set a lock onto an existing field. This calls out to a stored
        /// procedure, which will attempt to lock the field on the host/PID
        /// passed in.
        /// </summary>
        /// <param name="fieldName">The name of the field to be locked.</param>
        /// <param name="id">The identifier of the field to be locked.</param>
        /// <param name="callerPID">The process ID of the caller.</param>
        /// <param name="onOff">True to lock the field, false to unlock it.</param>
        /// <param name="force">True to lock or unlock the field even if it is currently locked by
        /// a different host/PID. False to test the lock and set it only if the host and PID match
        /// What's in the field during an unlock operation.</param>
        public EBtGlobalDataResult Lock(string fieldName, Guid id, int callerPID, bool onOff, bool force)
        {
            if (id == Guid.Empty && string.IsNullOrEmpty(fieldName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _lockerHost = Utils.SimpleHostName;
            _lockerPID = callerPID;
            _fieldInfo.Id = id;
            _fieldInfo.Name = fieldName;
            SetOperation(onOff ? GlobalDataOpType.Lock : GlobalDataOpType.Unlock);
            if (onOff)
            {
                // Force is recorded only for locking. The Lock case of InitializeProcedure adds
                // @force and the host and PID parameters, while the Unlock case adds only the id,
                // name and @success.
                _forceOperation = force;
            }

            Execute();
            return Result;
        }

        /// <summary>
        /// Sets the lock onto a set of existing fields. If the lock is successfully
        /// acquired, the list of existing versus not existing fields (as provided by
        /// the caller) is stored in the output parameters.
        /// </summary>
        /// <param name="fieldNames">The list of field names to be locked.</param>
        /// <param name="callerPID">The caller's process ID.</param>
        /// <param name="numRetries">The total number of attempts to acquire the lock.</param>
        /// <param name="msecsBetween">The approximate number of milliseconds to sleep between
        /// attempts to acquire the lock.</param>
        /// <param name="fieldsFound">The set of field names in the list of name that currently
        /// exist in the database.</param>
        /// <param name="fieldsNotFound">The set of field names in the list of name that currently
        /// do not exist in the database.</param>
        /// <returns>An enumerated value indicating success or failure.</returns>
        public EBtGlobalDataResult LockFieldSetByName(List<string> fieldNames, int callerPID, int numRetries, int msecsBetween, List<string> fieldsFound, List<string> fieldsNotFound)
        {
            EBtGlobalDataResult result = EBtGlobalDataResult.Success;
            try
            {
                using (EntityConnection conn = EntityFactory.CreateConnection(true))
                {
                    if (null == conn)
                    {
                        return EBtGlobalDataResult.ConnectionError;
                    }

                    conn.Open();
                    int fieldsToLock = FindExistingFieldsByName(conn, fieldNames, fieldsFound, fieldsNotFound);
                    if (0 == fieldsToLock)
                    {
                        return EBtGlobalDataResult.FieldDoesNotExist;
                    }

                    // The lock is applied only to the names that exist. Passing true for the
                    // transactional argument sets @doTransaction so the procedure manages its own
                    // transaction.
                    result = LockSet(fieldsFound, callerPID, numRetries, msecsBetween, conn, true, true);
                }
            }
            catch
            {
                return EBtGlobalDataResult.UnknownError;
            }

            // Even when the lock succeeded, any requested name that does not exist turns the
            // result into FieldDoesNotExist, while the existing names stay locked.
            if (result == EBtGlobalDataResult.Success && fieldsNotFound.Count > 0)
            {
                result = EBtGlobalDataResult.FieldDoesNotExist;
            }

            return result;
        }

        /// <summary>
        /// Processes a request to lock a set of fields in a single call. If any 
        /// fields do not exist, the call will fail. Locks will only be acquired 
        /// for all named fields at once or not at all.
        /// </summary>
        /// <param name="ids">A list of either <see cref="Guid"/> or <see cref="String"/>
        /// values.</param>
        /// <param name="shareConnection">If true, the caller has already opened the 
        /// connection; if false, the connection will be opened and closed.</param>
        /// <param name="transactional">If true, the method makes one or more calls that
        /// set up, commit, or roll back the current transaction.</param>
        public EBtGlobalDataResult LockSet<T>(List<T> ids, int callerPID, int numRetries, int msecsBetween, EntityConnection connection, bool shareConnection, bool transactional)
        {
            if (ids == null || ids.Count == 0)
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();

            _lockerHost = Utils.SimpleHostName;
            _lockerPID = callerPID;
            _numRetries = numRetries;
            _msecsBetween = msecsBetween;
            _fieldDoTransaction = transactional ? 1 : 0;

            // Only List<Guid> and List<string> are accepted. The element type decides
            // @idsAreGuids: 1 for GUIDs, 0 for names.
            if (ids is List<Guid>)
            {
                _fieldIdsAreGuids = 1;
                PrepareIdSet(ids as List<Guid>);
            }
            else if (ids is List<string>)
            {
                _fieldIdsAreGuids = 0;
                PrepareNameSet(ids as List<string>, false);
            }
            else
            {
                return EBtGlobalDataResult.ParameterError;
            }

            SetOperation(GlobalDataOpType.LockSet);
            // The transactional flag reaches the procedure only through @doTransaction, and the
            // DbStoredProcedure wrapper is always created without a transaction. UnlockSet, by
            // contrast, passes the flag both ways.
            Execute(connection, shareConnection, false);
            return Result;
        }

        /// <summary>
        /// Processes a request to unlock a set of global data fields as a single operation. If any fields in the
        /// list do not exist in the database, an error is generated and the operation fails.
        /// </summary>
        public EBtGlobalDataResult UnlockSet<T>(List<T> ids, EntityConnection connection, bool shareConnection, bool transactional)
        {
            if (ids == null || ids.Count == 0)
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();

            _fieldDoTransaction = transactional ? 1 : 0;

            if (ids is List<Guid>)
            {
                _fieldIdsAreGuids = 1;
                PrepareIdSet(ids as List<Guid>);
            }
            else if (ids is List<string>)
            {
                _fieldIdsAreGuids = 0;
                PrepareNameSet(ids as List<string>, false);
            }
            else
            {
                return EBtGlobalDataResult.ParameterError;
            }

            SetOperation(GlobalDataOpType.UnlockSet);
            Execute(connection, shareConnection, transactional);
            return Result;
        }

        /// <summary>
        /// Unlocks any global data field information that has timed out for the supplied
        /// timeout and which has locks held by the host passed in.
        /// </summary>
        /// <param name="timeoutSecs">The number of seconds before any given lock is
        /// considered timed out.</param>
        /// <param name="listOfPIDs">A string containing a list of process IDs that
        /// can be unlocked or 0 for all of them.</param>
        /// <returns>Always true.</returns>
        internal bool UnlockTimedOutGDFs(int timeoutSecs, string listOfPIDs)
        {
            ClearAllMembers();
            _timeoutSecs = timeoutSecs;
            _lockerHost = Utils.SimpleHostName;
            // The PID list reuses the id-string field, which becomes @listOfPIDs.
            _fieldIdString = listOfPIDs;
            SetOperation(GlobalDataOpType.UnlockTimedOut);

            Execute();
            // Always returns true; the outcome of the procedure is not inspected.
            return true;
        }

        /// <summary>
        /// Creates or updates a global data field in the database. If the field already
        /// exists, it simply overwrites that field; if it does not, it creates a new one.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="shareConnection">If false, the connection will be opened and
        /// closed as part of executing the call. If true, the caller has opened the
        /// connection and will close it.</param>
        /// <param name="transactional">True to run the call as part of a transaction.</param>
        internal EBtGlobalDataResult CreateOrUpdate(EntityConnection connection, bool shareConnection, bool transactional, GlobalDataInfo fieldInfo)
        {
            if (fieldInfo.Id == Guid.Empty && string.IsNullOrEmpty(fieldInfo.Name))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.CopyMembers(fieldInfo);
            SetOperation(GlobalDataOpType.CreateOrUpdate);

            Execute(connection, shareConnection, transactional);
            return Result;
        }

        /// <summary>
        /// Creates a new folder path.
        /// </summary>
        public EBtGlobalDataResult CreatePath(string pathName)
        {
            if (string.IsNullOrEmpty(pathName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _fieldInfo.Path = pathName;
            SetOperation(GlobalDataOpType.CreatePath);

            Execute();
            return Result;
        }

        public EBtGlobalDataResult DeleteSubtree(string fullPathToFolder)
        {
            if (string.IsNullOrEmpty(fullPathToFolder))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _oldPath = fullPathToFolder;
            SetOperation(GlobalDataOpType.DeletePath);

            Execute();
            return Result;
        }

        /// <summary>
        /// Moves the current folder from one path to a new one.
        /// </summary>
        public EBtGlobalDataResult MoveFolder(string oldPath, string newPath, string folderName)
        {
            // oldPath or newPath may be empty on its own, presumably meaning the top level, but
            // not both at once.
            if (string.IsNullOrEmpty(folderName) || (string.IsNullOrEmpty(oldPath) && string.IsNullOrEmpty(newPath)))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _oldPath = oldPath;
            _newPath = newPath;
            _folder = folderName;
            SetOperation(GlobalDataOpType.MoveFolder);

            Execute();
            return Result;
        }

        public EBtGlobalDataResult RenameFolder(string fullPathToFolder, string newFolderName)
        {
            if (string.IsNullOrEmpty(fullPathToFolder) || string.IsNullOrEmpty(newFolderName))
            {
                return EBtGlobalDataResult.ParameterError;
            }

            ClearAllMembers();
            _oldPath = fullPathToFolder;
            // A trailing delimiter is removed so that "a/b/" and "a/b" refer to the same folder.
            // TrimEnd removes every trailing '/', so "a//" becomes "a".
            if (_oldPath.EndsWith(DefaultDelimiter.ToString()))
            {
                _oldPath = _oldPath.TrimEnd(new char[] { DefaultDelimiter });
            }
            _folder = newFolderName;
            SetOperation(GlobalDataOpType.RenameFolder);

            Execute();
            return Result;
        }

        #region DbCommand implementation
        public override bool Execute()
        {
            return Execute(null, false, false);
        }

        /// <summary>
        /// Every exception, whether from building parameters, running the procedure or parsing the
        /// outputs, is swallowed and gives false. In that case Result keeps whatever value was set
        /// before the failure, which is NoOp if it failed before parsing.
        /// </summary>
        public override bool Execute(EntityConnection connection, bool shareConnection, bool transactional)
        {
            bool success = false;
            // If connection is null, DbStoredProcedure is expected to supply its own connection.
            // shareConnection tells it whether the caller owns an already open one.
            using (DbStoredProcedure proc = new DbStoredProcedure(connection, transactional))
            {
                try
                {
                    proc.ShareConnection = shareConnection;

                    InitializeProcedure(proc);
                    proc.Execute();
                    ParseResults(proc.Parameters);
                    success = true;
                }
                catch (Exception)
                {
                }
            }
            return success;
        }

        protected override void InitializeProcedure(DbStoredProcedure proc)
        {
            base.InitializeProcedure(proc);
            switch (_operation)
            {
                case GlobalDataOpType.Create:
                case GlobalDataOpType.CreateOrUpdate:
                case GlobalDataOpType.Delete:
                case GlobalDataOpType.Lock:
                case GlobalDataOpType.MoveToFolder:
                case GlobalDataOpType.Unlock:
                case GlobalDataOpType.Update:
                    // The id is sent only when it is set, but the name is always sent, as NULL when
                    // there is none.
                    if (_fieldInfo.Id != Guid.Empty)
                    {
                        base.CreateAddParam(proc, IdParam, ParameterDirection.Input, _fieldInfo.Id, DbType.Guid, GuidLength);
                    }
                    base.CreateAddParam(proc, NameParam, ParameterDirection.Input, (object)_fieldInfo.Name ?? DBNull.Value, DbType.String, _fieldInfo.Name == null ? 0 : _fieldInfo.Name.Length);
                    break;
                default:
                    break;
            }

            switch (_operation)
            {
                case GlobalDataOpType.Create:
                case GlobalDataOpType.CreateOrUpdate:
                    // Version 0 is treated as not set, so the parameter is left out and the
                    // procedure's default applies.
                    if (_fieldInfo.Version != 0)
                    {
                        base.CreateAddParam(proc, NewVersionParam, ParameterDirection.Input, _fieldInfo.Version, DbType.Int32, 4);
                    }
                    // The data source type always comes from the GlobalDataDsType constant, never
                    // from the caller's field info.
                    base.CreateAddParam(proc, NewDsTypeParam, ParameterDirection.Input, GlobalDataDsType, DbType.Int32, 4);
                    if (!string.IsNullOrEmpty(_fieldInfo.Path))
                    {
                        base.CreateAddParam(proc, NewPathParam, ParameterDirection.Input, _fieldInfo.Path, DbType.String, MaxPathLength);
                    }
                    if (_fieldInfo.Blob != null)
                    {
                        base.CreateAddParam(proc, NewBlobParam, ParameterDirection.Input, _fieldInfo.Blob, DbCommandHelper.VariableByteArray, _fieldInfo.Blob.Length);
                    }
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.Lock:
                    base.CreateAddParam(proc, ForceParam, ParameterDirection.Input, _forceOperation ? 1 : 0, DbType.Int32, 4);
                    base.CreateAddParam(proc, HostNameParam, ParameterDirection.InputOutput, _lockerHost, DbType.String, DefaultNameSize);
                    base.CreateAddParam(proc, HostPIDParam, ParameterDirection.InputOutput, _lockerPID, DbType.Int32, 4);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.LockSet:
                    base.CreateAddParam(proc, SetOfIdsParam, ParameterDirection.Input, _fieldIdString, DbType.String, _fieldIdString.Length);
                    base.CreateAddParam(proc, NumIdsParam, ParameterDirection.Input, _numItems, DbType.Int32, 4);
                    base.CreateAddParam(proc, IdsAreGuidsParam, ParameterDirection.Input, _fieldIdsAreGuids, DbType.Int32, 4);
                    // Retry and sleep parameters are added only when they go beyond a single
                    // attempt with no delay. Otherwise the procedure's defaults are used.
                    if (_numRetries > 1)
                    {
                        base.CreateAddParam(proc, NumRetriesParam, ParameterDirection.Input, _numRetries, DbType.Int32, 4);
                    }
                    if (_msecsBetween > 0)
                    {
                        base.CreateAddParam(proc, SleepBetweenParam, ParameterDirection.Input, _msecsBetween, DbType.Int32, 4);
                    }
                    // Here @host is input only, sized to the actual host name length, unlike the
                    // Lock and Update cases, which use a 150-character InputOutput parameter so a
                    // longer holder name can come back.
                    base.CreateAddParam(proc, HostNameParam, ParameterDirection.Input, _lockerHost, DbType.String, _lockerHost.Length);
                    base.CreateAddParam(proc, HostPIDParam, ParameterDirection.Input, _lockerPID, DbType.Int32, 4);
                    base.CreateAddParam(proc, DoTranactionParam, ParameterDirection.Input, _fieldDoTransaction, DbType.Int32, 4);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.UnlockSet:
                    base.CreateAddParam(proc, SetOfIdsParam, ParameterDirection.Input, _fieldIdString, DbType.String, _fieldIdString.Length);
                    base.CreateAddParam(proc, NumIdsParam, ParameterDirection.Input, _numItems, DbType.Int32, 4);
                    base.CreateAddParam(proc, IdsAreGuidsParam, ParameterDirection.Input, _fieldIdsAreGuids, DbType.Int32, 4);
                    base.CreateAddParam(proc, DoTranactionParam, ParameterDirection.Input, _fieldDoTransaction, DbType.Int32, 4);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.Rename:
                    base.CreateAddParam(proc, OldNameParam, ParameterDirection.Input, _fieldInfo.Name, DbType.String, _fieldInfo.Name.Length);
                    base.CreateAddParam(proc, NewNameParam, ParameterDirection.Input, _fieldNewName, DbType.String, _fieldNewName.Length);
                    if (_fieldInfo.Blob != null)
                    {
                        base.CreateAddParam(proc, NewBlobParam, ParameterDirection.Input, _fieldInfo.Blob, DbCommandHelper.VariableByteArray, _fieldInfo.Blob.Length);
                    }
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.UnlockTimedOut:
                    base.CreateAddParam(proc, TimeoutSecsParam, ParameterDirection.Input, _timeoutSecs, DbType.Int32, 4);
                    base.CreateAddParam(proc, HostNameParam, ParameterDirection.Input, _lockerHost, DbType.String, _lockerHost.Length);
                    // With no PID list, @listOfPIDs is left out and the procedure's default
                    // applies. Per the method comment, that means all PIDs for this host.
                    if (!string.IsNullOrEmpty(_fieldIdString))
                    {
                        base.CreateAddParam(proc, ListOfPIDsParam, ParameterDirection.Input, _fieldIdString, DbType.String, _fieldIdString.Length);
                    }
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.DeleteFolderAndContents:
                    base.CreateAddParam(proc, FullPathToFolderParam, ParameterDirection.Input, _fieldInfo.Path, DbType.String, MaxPathLength);
                    base.CreateAddParam(proc, PathDelimParam, ParameterDirection.Input, DefaultDelimiter.ToString(), DbType.String, DefaultDelimiter.ToString().Length);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.Update:
                    base.CreateAddParam(proc, UseLockParam, ParameterDirection.Input, _fieldUseLock, DbType.Int32, 4);
                    if (_numRetries > 1)
                    {
                        base.CreateAddParam(proc, NumRetriesParam, ParameterDirection.Input, _numRetries, DbType.Int32, 4);
                    }
                    if (_msecsBetween > 0)
                    {
                        base.CreateAddParam(proc, SleepBetweenParam, ParameterDirection.Input, _msecsBetween, DbType.Int32, 4);
                    }
                    if (_fieldInfo.Version != 0)
                    {
                        base.CreateAddParam(proc, NewVersionParam, ParameterDirection.Input, _fieldInfo.Version, DbType.Int32, 4);
                    }
                    base.CreateAddParam(proc, NewDsTypeParam, ParameterDirection.Input, GlobalDataDsType, DbType.Int32, 4);
                    if (_fieldInfo.Blob != null)
                    {
                        base.CreateAddParam(proc, NewBlobParam, ParameterDirection.Input, _fieldInfo.Blob, DbCommandHelper.VariableByteArray, _fieldInfo.Blob.Length);
                    }
                    base.CreateAddParam(proc, HostNameParam, ParameterDirection.InputOutput, _lockerHost, DbType.String, DefaultNameSize);
                    base.CreateAddParam(proc, HostPIDParam, ParameterDirection.InputOutput, _lockerPID, DbType.Int32, 4);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.MoveToFolder:
                    if (!string.IsNullOrEmpty(_fieldInfo.Path))
                    {
                        base.CreateAddParam(proc, NewPathParam, ParameterDirection.Input, _fieldInfo.Path, DbType.String, MaxPathLength);
                    }
                    goto case GlobalDataOpType.Delete;

                case GlobalDataOpType.CreatePath:
                    base.CreateAddParam(proc, PathParam, ParameterDirection.Input, _fieldInfo.Path, DbType.String, MaxPathLength);
                    base.CreateAddParam(proc, PathDelimParam, ParameterDirection.Input, DefaultDelimiter.ToString(), DbType.String, DefaultDelimiter.ToString().Length);
                    // The direction is Output, and the value passed in is only a placeholder
                    // because it is overwritten by the procedure.
                    base.CreateAddParam(proc, FolderIdParam, ParameterDirection.Output, _result, DbType.Int32, 4);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.MoveFolder:
                    base.CreateAddParam(proc, OldPathParam, ParameterDirection.Input, _oldPath, DbType.String, MaxPathLength);
                    base.CreateAddParam(proc, NewPathParam, ParameterDirection.Input, _newPath, DbType.String, MaxPathLength);
                    base.CreateAddParam(proc, FolderParam, ParameterDirection.Input, _folder, DbType.String, MaxFolderLength);
                    base.CreateAddParam(proc, PathDelimParam, ParameterDirection.Input, DefaultDelimiter.ToString(), DbType.String, DefaultDelimiter.ToString().Length);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.RenameFolder:
                    base.CreateAddParam(proc, FullPathToFolderParam, ParameterDirection.Input, _oldPath, DbType.String, MaxPathLength);
                    base.CreateAddParam(proc, NewNameParam, ParameterDirection.Input, _folder, DbType.String, MaxFolderLength);
                    base.CreateAddParam(proc, PathDelimParam, ParameterDirection.Input, DefaultDelimiter.ToString(), DbType.String, DefaultDelimiter.ToString().Length);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.DeletePath:
                    base.CreateAddParam(proc, FullPathToFolderParam, ParameterDirection.Input, _oldPath, DbType.String, MaxPathLength);
                    base.CreateAddParam(proc, PathDelimParam, ParameterDirection.Input, DefaultDelimiter.ToString(), DbType.String, DefaultDelimiter.ToString().Length);
                    goto case GlobalDataOpType.Delete;
                case GlobalDataOpType.Async:
                case GlobalDataOpType.GetClientInfo:
                    return;

                case GlobalDataOpType.Delete:
                case GlobalDataOpType.Unlock:
                    // UnlockTimedOut and CreatePath also end up in this case through their goto,
                    // but they get no @success parameter. UnlockTimedOut reports nothing and
                    // CreatePath reads its result from @leafFolderId instead.
                    if (_operation != GlobalDataOpType.UnlockTimedOut && _operation != GlobalDataOpType.CreatePath)
                    {
                        base.CreateAddParam(proc, SuccessParam, ParameterDirection.Output, _result, DbType.Int32, 4);
                    }
                    return;

                default:
                    return;

            }
        }

        #endregion
        #region Private Helpers

        /// <summary>
        /// Every public operation calls this first, because one instance is reused and stale
        /// parameters from a previous call would otherwise be sent to the next procedure.
        /// </summary>
        private void ClearAllMembers()
        {
            base.Name = string.Empty;

            _operation = GlobalDataOpType.NoOp;

            _fieldInfo.Clear();
            _fieldUseLock = 0;
            _fieldDoTransaction = 0;
            _fieldNewName = string.Empty;

            _fieldIdString = string.Empty;
            _fieldIdsAreGuids = 0;

            _numItems = 0;
            _numRetries = 0;
            _timeoutSecs = 0;
            _msecsBetween = 0;

            _oldPath = string.Empty;
            _newPath = string.Empty;
            _folder = string.Empty;

            _lockerPID = 0;
            _lockerHost = string.Empty;
            _locked = 0;
            _lockTimeUTC = DateTime.MinValue;

            _result = EBtGlobalDataResult.NoOp;

            _forceOperation = false;
        }

        /// <summary>
        /// Operations with no stored procedure leave _operation unchanged, which is NoOp after
        /// ClearAllMembers. Execute then runs with an empty procedure name and fails inside its
        /// catch.
        /// </summary>
        private void SetOperation(GlobalDataOpType theType)
        {
            switch (theType)
            {
                case GlobalDataOpType.Create:
                    base.Name = SpCreateGlobalData;
                    break;
                case GlobalDataOpType.CreateOrUpdate:
                    base.Name = SpCreateOrUpdateGlobalData;
                    break;
                case GlobalDataOpType.Delete:
                    base.Name = SpDeleteGlobalData;
                    break;
                case GlobalDataOpType.DeleteFolderAndContents:
                    base.Name = SpDeleteFolderAndContents;
                    break;
                case GlobalDataOpType.Rename:
                    base.Name = SpRenameGlobalData;
                    break;
                case GlobalDataOpType.Update:
                    base.Name = SpUpdateGlobalData;
                    break;
                case GlobalDataOpType.MoveToFolder:
                    base.Name = SpMoveGlobalDataPath;
                    break;
                case GlobalDataOpType.Lock:
                    base.Name = SpLockGlobalData;
                    break;
                case GlobalDataOpType.Unlock:
                    base.Name = SpUnlockGlobalData;
                    break;
                case GlobalDataOpType.LockSet:
                    base.Name = SpLockGlobalDataSet;
                    break;
                case GlobalDataOpType.UnlockSet:
                    base.Name = SpUnlockGlobalDataSet;
                    break;
                case GlobalDataOpType.UnlockTimedOut:
                    base.Name = SpUnlockTimedOutGlobalData;
                    break;

                case GlobalDataOpType.CreatePath:
                    base.Name = SpCreatePath;
                    break;
                case GlobalDataOpType.MoveFolder:
                    base.Name = SpMoveFolder;
                    break;
                case GlobalDataOpType.RenameFolder:
                    base.Name = SpRenameFolder;
                    break;
                case GlobalDataOpType.DeletePath:
                    base.Name = SpDeleteSubtree;
                    break;

                case GlobalDataOpType.Async:
                case GlobalDataOpType.GetClientInfo:
                default:
                    return;
            }
            _operation = theType;
        }

        private int ParseResults(DbParameterCollection parameters)
        {
            if (null == parameters || parameters.Count == 0)
            {
                return 0;
            }

            int paramsRead = 0;
            int start = parameters.Count - 1;
            int intResult;
            switch (_operation)
            {
                case GlobalDataOpType.Lock:
                case GlobalDataOpType.Update:
                    // With fewer than four parameters there can be no id or name plus @host,
                    // @hostPID and @success, so the lock outputs are not read and the result stays
                    // as it is.
                    if (parameters.Count < MinNumLockParams)
                    {
                        // Doesn't contain the lock information.
                        goto case GlobalDataOpType.UnlockTimedOut;
                    }

                    // Lock and Update read their outputs backwards from the end of the collection:
                    // @success first, then @hostPID, then @host. This relies on @host and @hostPID
                    // being the last parameters added before @success, and on them being
                    // InputOutput so the stored procedure can report the current lock holder.
                    if (base.ParseIntParam(parameters[start--], out intResult))
                    {
                        _result = (EBtGlobalDataResult)intResult;
                        ++paramsRead;
                    }
                    if (base.ParseIntParam(parameters[start--], out _lockerPID))
                    {
                        ++paramsRead;
                    }
                    _lockerHost = base.ParseStringParam(parameters[start--]);
                    ++paramsRead;
                    goto case GlobalDataOpType.UnlockTimedOut;

                case GlobalDataOpType.Create:
                case GlobalDataOpType.CreateOrUpdate:
                case GlobalDataOpType.Delete:
                case GlobalDataOpType.DeleteFolderAndContents:
                case GlobalDataOpType.Rename:
                case GlobalDataOpType.MoveToFolder:
                case GlobalDataOpType.Unlock:
                case GlobalDataOpType.UnlockSet:
                case GlobalDataOpType.LockSet:
                case GlobalDataOpType.DeletePath:
                case GlobalDataOpType.MoveFolder:
                case GlobalDataOpType.RenameFolder:
                    // The result is taken only from the last parameter, because every operation in
                    // this group adds @success last. The start > 0 test skips a collection that
                    // holds nothing but that one parameter.
                    if (start > 0 && base.ParseIntParam(parameters[start], out intResult))
                    {
                        _result = (EBtGlobalDataResult)intResult;
                        ++paramsRead;
                        TranslateSuccessCode();
                    }
                    goto case GlobalDataOpType.UnlockTimedOut;

                case GlobalDataOpType.CreatePath:
                    if (start > 0 && base.ParseIntParam(parameters[start], out intResult))
                    {
                        // The output here is the new leaf folder id, not a result code. Any
                        // positive id counts as success; zero or a negative value becomes
                        // UnknownError.
                        if (intResult > 0)
                        {
                            _result = EBtGlobalDataResult.Success;
                        }
                        else
                        {
                            _result = EBtGlobalDataResult.UnknownError;
                        }
                    }
                    goto case GlobalDataOpType.UnlockTimedOut;

                case GlobalDataOpType.UnlockTimedOut:
                    return paramsRead;

                default:
                    break;
            }
            return 0;
        }

        private bool PrepareIdSet(List<Guid> ids)
        {
            List<string> stringList = new List<string>();
            foreach (Guid id in ids)
            {
                if (id != Guid.Empty)
                {
                    stringList.Add(id.ToString());
                }
            }
            return PrepareNameSet(stringList, true);
        }

        private bool PrepareNameSet(List<string> names, bool quoteNames)
        {
            ISqlAssistant asst = EntityFactory.SqlAssistant;
            if (null == asst)
            {
                return false;
            }

            System.Text.StringBuilder fieldIds = new System.Text.StringBuilder();
            int cnt = 1;
            // _numItems is the count of the list as given, including empty entries that are
            // skipped below. For PrepareIdSet the list has already had Guid.Empty values removed.
            _numItems = names.Count;
            foreach (string str in names)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    if (quoteNames)
                    {
                        fieldIds.Append(asst.QuoteValue(str));
                    }
                    else
                    {
                        fieldIds.Append(str);
                    }
                    // When names are quoted, which happens only for GUID lists, commas go between
                    // the items and none follows the last one. When names are not quoted, every
                    // item is followed by a comma, including the last. For example, the names A
                    // and B become "A,B,", and two GUIDs become "'g1','g2'" in whatever form
                    // QuoteValue produces. The trailing comma matters for the CHARINDEX match in
                    // FindExistingFieldsByName.
                    if (cnt++ < names.Count || !quoteNames)
                    {
                        fieldIds.Append(",");
                    }
                }
            }

            _fieldIdString = fieldIds.ToString();
            return true;
        }

        private void TranslateSuccessCode()
        {
            // The stored procedures return a positive @success on success, so any value above zero
            // becomes Success. Other values are kept unless the operation maps NoOp to a more
            // specific code below.
            if ((int)_result > 0)
            {
                _result = EBtGlobalDataResult.Success;
                return;
            }
            switch (_operation)
            {
                case GlobalDataOpType.Delete:
                case GlobalDataOpType.Rename:
                case GlobalDataOpType.Update:
                    // For Delete, Rename and Update, a zero (NoOp) result from the procedure means
                    // no matching field was found.
                    if (_result == EBtGlobalDataResult.NoOp)
                    {
                        _result = EBtGlobalDataResult.FieldDoesNotExist;
                    }
                    break;
                case GlobalDataOpType.Create:
                    // For Create, a zero (NoOp) result means a field with that name or id already
                    // exists.
                    if (_result == EBtGlobalDataResult.NoOp)
                    {
                        _result = EBtGlobalDataResult.FieldExists;
                    }
                    break;
                case GlobalDataOpType.CreateOrUpdate:
                case GlobalDataOpType.DeleteFolderAndContents:
                case GlobalDataOpType.GetClientInfo:
                default:
                    break;
            }
        }
        #endregion
    }
}
