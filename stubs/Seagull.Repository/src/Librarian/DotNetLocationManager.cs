// Replacement for the document library client's location setup: the default folder of a named
// location of a program. The replacement keeps them below the user's documents folder,
// e.g. "Documents/BarTender/Label Formats".
using System;
using System.IO;

namespace Seagull.Librarian.LocationSetup
{
    public class DotNetLocationManager
    {
        public DotNetLocationManager()
        {
        }

        public string GetLocation(string application, string location)
        {
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (String.IsNullOrEmpty(documents))
                documents = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return System.IO.Path.Combine(System.IO.Path.Combine(documents, application), location);
        }
    }
}
