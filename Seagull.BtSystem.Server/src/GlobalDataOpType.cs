namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The operation a global data command runs (each names its stored procedure).
    /// </summary>
    internal enum GlobalDataOpType
    {
        NoOp,
        Create,
        CreateOrUpdate,
        Delete,
        DeleteFolderAndContents,
        Rename,
        Update,
        MoveToFolder,
        Lock,
        Unlock,
        LockSet,
        UnlockSet,
        UnlockTimedOut,
        CreatePath,
        MoveFolder,
        RenameFolder,
        DeletePath,
        Async,
        GetClientInfo
    }
}
