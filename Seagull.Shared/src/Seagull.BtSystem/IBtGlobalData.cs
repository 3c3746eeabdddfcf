// Remote interface of the data service's global data fields and their folders.
using System;
using System.Collections.Generic;

namespace Seagull.BtSystem
{
    /// <summary>
    /// Every call reports its outcome as an EBtGlobalDataResult. The lock calls name the holder by
    /// the caller's process ID.
    /// </summary>
    public interface IBtGlobalData
    {
        EBtGlobalDataResult Create(GlobalDataInfo fieldInfo);
        EBtGlobalDataResult Delete(Guid id, string fieldName);
        EBtGlobalDataResult DeleteFolderAndContents(string folderName);
        EBtGlobalDataResult Rename(string oldName, string newName, byte[] newBlob);
        EBtGlobalDataResult Update(GlobalDataInfo fieldInfo, bool useLock, int callerPID, int numRetries, int msecsBetween);
        EBtGlobalDataResult Read(string fieldName, Guid id, out int version, out int dataSourceType, out DateTime writeTimeUTC, out byte[] blob);
        EBtGlobalDataResult MoveToFolder(string fieldName, Guid id, string path);
        EBtGlobalDataResult Lock(string fieldName, Guid id, int callerPID, bool onOff, bool force);
        /// <summary>
        /// Both lists are out parameters, so the method always assigns them. Whatever the caller's
        /// variables held before the call is replaced.
        /// </summary>
        EBtGlobalDataResult LockSetByName(List<string> fieldNames, int callerPID, int numRetries, int msecsBetween, out List<string> fieldsFound, out List<string> fieldsNotFound);
        EBtGlobalDataResult LockSet<T>(List<T> ids, int callerPID, int numRetries, int msecsBetween);
        EBtGlobalDataResult UnlockSet<T>(List<T> ids);
        /// <summary>
        /// The list is passed by ref, so the method may hand back a different list object. Read the
        /// caller's variable after the call, not an earlier copy of the reference.
        /// </summary>
        void ListFields(ref List<GlobalDataInfo> fields);
        int LoadFields(ref List<GlobalDataInfo> fields);
        int LoadAllFieldData(ref List<GlobalDataInfo> fields);
        EBtGlobalDataResult ReplaceFields(List<GlobalDataInfo> fields, int callerPID);
        EBtGlobalDataResult CreatePath(string pathName);
        EBtGlobalDataResult MoveFolder(string oldPath, string newPath, string folderName);
        EBtGlobalDataResult RenameFolder(string fullPathToFolder, string newFolderName);
        EBtGlobalDataResult DeleteSubtree(string fullPathToFolder);
        int ListFolders(ref List<string> folders);
        bool IsSupportedByCurrentDatabaseVersion();
    }
}
