using LanleTia.Controls.LabelBrowser;
using Seagull.Repository;

namespace LanleTia.Commands
{
    /// <summary>
    /// A library file handed to a command, with the browser item it was clicked on (whose image
    /// the print wizard shows).
    /// </summary>
    public class LanleTiaCommandItem : ICommandItem
    {
        public LanleTiaCommandItem(RepositoryFile file)
        {
            Data = file;
        }

        public object Data { get; private set; }

        public DocumentBrowserItem BrowserItem { get; set; }

        public string Name
        {
            get
            {
                RepositoryFile file = Data as RepositoryFile;
                return (file == null) ? string.Empty : file.Name;
            }
        }
    }
}
