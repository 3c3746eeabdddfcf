using LanleTia.Controls.LabelBrowser.Core;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// FileType for the engine's label formats (.btw).
    /// </summary>
    public class FileTypeBtw : FileTypeBase
    {
        public FileTypeBtw()
        {
            // SortOrder 0 is the lowest of the three engine file types.
            this.Extension = ".btw";
            this.DefaultImage = DefaultImage.GetInstance("LanleTia.Controls.LabelBrowser.Icons.Document.png");
        }

        public override int SortOrder
        {
            get { return 0; }
        }
    }
}
