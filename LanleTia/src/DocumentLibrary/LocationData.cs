using Seagull.Repository;

namespace LanleTia.DocumentLibrary
{
    /// <summary>
    /// A folder of a library: the library, the folder's path and the folder itself.
    /// </summary>
    public class LocationData
    {
        public LocationData(ISite site, string path, RepositoryFolder folder)
        {
            Site = site;
            Path = new Seagull.Repository.Path(path);
            Folder = folder;
        }

        public ISite Site { get; private set; }

        public Seagull.Repository.Path Path { get; private set; }

        public RepositoryFolder Folder { get; private set; }
    }
}
