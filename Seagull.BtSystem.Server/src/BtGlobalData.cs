using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.DataAccess;
using System.Data.SqlClient;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// Provides access to the Global Data fields and folders stored in the database.
    /// </summary>
    internal class BtGlobalData : MarshalByRefObject, IBtGlobalData
    {
        /// <summary>
        /// This is the lowest database schema version that supports global data. It is compared
        /// against the version read from the database.
        /// </summary>
        const int MinimumRequiredDbSchemaVersion = 150;

        /// <summary>
        /// Create a new global data field.
        /// </summary>
        public EBtGlobalDataResult Create(GlobalDataInfo fieldInfo)
        {
            // Each call makes a new command object and does not share it with other calls, so one
            // call's state cannot carry over into another.
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.Create(fieldInfo);
        }

        /// <summary>
        /// Delete the named global data field.
        /// </summary>
        /// <remarks>fieldName used for audit trail purposes.</remarks>
        public EBtGlobalDataResult Delete(Guid id, string fieldName)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.Delete(id, fieldName);
        }

        /// <summary>
        /// Delete all contents and subfolders of the specified folder.
        /// </summary>
        /// <returns>EBtGlobalDataResult</returns>
        public EBtGlobalDataResult DeleteFolderAndContents(string folderName)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.DeleteFolderAndContents(folderName);
        }

        /// <summary>
        /// Rename a global data field.
        /// </summary>
        /// <returns>EBtGlobalDataResult</returns>
        public EBtGlobalDataResult Rename(string oldName, string newName, byte[] newBlob)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.Rename(oldName, newName, newBlob);
        }

        /// <summary>
        /// Update the value of a global data field.
        /// </summary>
        /// <returns>EBtGlobalDataResult</returns>
        public EBtGlobalDataResult Update(GlobalDataInfo fieldInfo, bool useLock, int callerPID, int numRetries, int msecsBetween)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.Update(fieldInfo, useLock, callerPID, numRetries, msecsBetween);
        }

        /// <summary>
        /// Read the specific information about a specific Global Data field; given an id.
        /// </summary>
        /// <returns>EBtGlobalDataResult</returns>
        public EBtGlobalDataResult Read(string fieldName, Guid id, out int version, out int dataSourceType,
            out DateTime writeTimeUTC, out byte[] blob)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.Read(fieldName, id, out version, out dataSourceType, out writeTimeUTC, out blob);
        }

        /// <summary>
        /// Moves a global data field into a folder. Folder must exist first to successfully make the move.
        /// </summary>
        /// <returns>EBtGlobalDataResult</returns>
        public EBtGlobalDataResult MoveToFolder(string fieldName, Guid id, string path)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.MoveToFolder(fieldName, id, path);
        }

        /// <summary>
        /// Checks out a global data field.
        /// </summary>
        /// <returns>EBtGlobalDataResult</returns>
        public EBtGlobalDataResult Lock(string fieldName, Guid id, int callerPID, bool onOff, bool force)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.Lock(fieldName, id, callerPID, onOff, force);
        }

        public EBtGlobalDataResult LockSetByName(List<string> fieldNames, int callerPID, int numRetries, int msecsBetween, out List<string> fieldsFound, out List<string> fieldsNotFound)
        {
            // Both lists are always created before the lock attempt, so callers get empty lists
            // rather than null, even on failure.
            fieldsFound = new List<string>();
            fieldsNotFound = new List<string>();

            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.LockFieldSetByName(fieldNames, callerPID, numRetries, msecsBetween, fieldsFound, fieldsNotFound);
        }

        public EBtGlobalDataResult LockSet<T>(List<T> ids, int callerPID, int numRetries, int msecsBetween)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            // Null is passed together with two false flags to the command's LockSet. What those
            // arguments do is decided by DbBtGlobalDataCommand.
            return proc.LockSet<T>(ids, callerPID, numRetries, msecsBetween, null, false, false);
        }

		public EBtGlobalDataResult UnlockSet<T>(List<T> ids)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.UnlockSet<T>(ids, null, false, false);
        }

        /// <summary>
        /// The list given by the caller is filled in place. The ref is not reassigned.
        /// </summary>
        public void ListFields(ref List<GlobalDataInfo> fields)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            proc.ListFields(fields);
        }

        public int LoadFields(ref List<GlobalDataInfo> fields)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.LoadFields(fields);
        }

        /// <summary>
        /// Load all the field data for all fields.
        /// </summary>
        /// <returns>The number of fields that were loaded to the <paramref name="fields"/> list</returns>
        public int LoadAllFieldData(ref List<GlobalDataInfo> fields)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.LoadAllFieldData(fields);
        }

        public EBtGlobalDataResult ReplaceFields(List<GlobalDataInfo> fields, int callerPID)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.ReplaceFields(fields, callerPID);
        }

        public EBtGlobalDataResult CreatePath(string pathName)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.CreatePath(pathName);
        }

        public EBtGlobalDataResult MoveFolder(string oldPath, string newPath, string folderName)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.MoveFolder(oldPath, newPath, folderName);
        }

        public EBtGlobalDataResult RenameFolder(string fullPathToFolder, string newFolderName)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.RenameFolder(fullPathToFolder, newFolderName);
        }

        public EBtGlobalDataResult DeleteSubtree(string fullPathToFolder)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.DeleteSubtree(fullPathToFolder);
        }

        public int ListFolders(ref List<string> folders)
        {
            DbBtGlobalDataCommand proc = new DbBtGlobalDataCommand();
            return proc.ListFolders(folders);
        }

        public bool IsSupportedByCurrentDatabaseVersion()
        {
            // Stays 0 if no connection could be made or the version check threw, so the method
            // then returns false.
            int dbSchemaCurrentVersion = 0;

            try
            {
                using (EntityConnection eConn = EntityFactory.CreateConnection(false))
                {
                    // If the factory returns null, the version check is skipped and the version
                    // stays 0.
                    if (eConn != null)
                        dbSchemaCurrentVersion = VersionHelper.CheckVersion(eConn.Connection);
                }
            }
            catch { }

            // For example, version 150 or higher returns true, and version 149 returns false.
            return (dbSchemaCurrentVersion >= MinimumRequiredDbSchemaVersion);
        }
    } // End class BtGlobalData
} // End namespace Seagull.BtSystem.Server
