using LanleTia.Controls.LabelBrowser.Core;

namespace LanleTia.DocumentLibrary.FileTypes
{
    /// <summary>
    /// FileType for the engine's XML scripts (.btxml).
    /// </summary>
    public class FileTypeBtXml : FileTypeBase
    {
        public FileTypeBtXml()
        {
            // SortOrder 2 places this type between .btw (0) and .btbat (3).
            this.Extension = ".btxml";
            this.DefaultImage = DefaultImage.GetInstance("LanleTia.Controls.LabelBrowser.Icons.Document.png");
        }

        public override int SortOrder
        {
            get { return 2; }
        }
    }
}
