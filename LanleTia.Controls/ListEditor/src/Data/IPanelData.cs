namespace LanleTia.Controls.ListEditor.Data
{
    /// <summary>
    /// One entry of the list editor; the panel named by ListEditorPanelData edits it as its
    /// DataContext.
    /// </summary>
    public interface IPanelData
    {
        IPanelData Clone();

        /// <summary>
        /// Called on a copy before it is added as a new entry.
        /// </summary>
        void PrepareForPasteOperation();

        string NameToDisplay { get; set; }
    }
}
