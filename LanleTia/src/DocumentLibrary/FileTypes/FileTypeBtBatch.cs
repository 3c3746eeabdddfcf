using LanleTia.Controls.LabelBrowser.Core;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// FileType for the engine's batch files (.btbat).
    /// </summary>
    public class FileTypeBtBatch : FileTypeBase
    {
        public FileTypeBtBatch()
        {
            // Ranked against the other types by SortOrder: .btw 0, .btxml 2, this 3.
            this.Extension = ".btbat";
            this.DefaultImage = DefaultImage.GetInstance("LanleTia.Controls.LabelBrowser.Icons.Document.png");
        }

        public override int SortOrder
        {
            get { return 3; }
        }
    }
}
