namespace LanleTia.DocumentLibrary
{
    /// <summary>
    /// Site raises all three for folders through FolderChanged.
    /// </summary>
    public enum LibraryChangeAction
    {
        Add,
        Delete,
        Rename
    }
}
