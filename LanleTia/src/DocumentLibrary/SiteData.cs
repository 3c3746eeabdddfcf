#region " Using Statements "
using System.Collections.ObjectModel;
using LanleTia.DocumentLibrary.Events;
using LanleTia.Support;
using Seagull.Repository;
using Path = Seagull.Repository.Path;
#endregion " Using Statements "

namespace LanleTia.DocumentLibrary
{
	/// <summary>
	/// SiteData Class
	/// </summary>
	public class SiteData
	{
		#region " Fields "

		/// <summary>
		/// Contains all the files held in the repository.
		/// </summary>
		protected RepositoryFileCollection _files = null;
		
        /// <summary>
		/// Contains all the folders held in the repository.
		/// </summary>
		protected RepositoryFolderCollection _folders = null;

		protected RepositoryFolder _rootFolder = null;
		#endregion " Fields "

		#region " Events "

		public virtual event FilesChangedEventHandler FilesChanged;
		public virtual event FoldersChangedEventHandler FoldersChanged;

		#endregion " Events "

		#region " Ctor "

		/// <summary>
		/// Initializes a new instance of the <see cref="SiteData"/> class.
		/// </summary>
		/// <param name="owner">The site.</param>
		/// <param name="path">The path.</param>
		public SiteData(Site owner, string path)
		{
			// A null owner leaves Owner null, and a null or empty path leaves the collections,
			// Files and Folders null and IsInitilized false.
			if (owner != null)
				Owner = owner;

			if (!string.IsNullOrEmpty(path))
			{
				InitilizeSiteData(path);
			}
		}

		/// <summary>
		/// Shares the same file and folder collections and root folder with the source instead of
		/// copying them, but doesn't copy the read-only views, so Files and Folders stay null on
		/// the new instance.
		/// </summary>
		internal SiteData(SiteData siteData)
		{
			if (siteData != null)
			{
				_files = siteData._files;
				_folders = siteData._folders;
				_rootFolder = siteData._rootFolder;
				IsInitilized = siteData.IsInitilized;
				Owner = siteData.Owner;
			}
		}
		
        #endregion " Ctor "
		
        #region " Properties "

		private object _isInitilizedLock = new object();

		public string Path { get; set; }
		/// <summary>
		/// Gets the root folder.
		/// </summary>
		/// <value>The root folder.</value>
		public RepositoryFolder RootFolder
		{
			get { return _rootFolder; }
		}

		public Site Owner { get; private set; }

		/// <summary>
		/// Gets the files.
		/// </summary>
		/// <value>The files.</value>
		public virtual ReadOnlyObservableCollection<RepositoryFile> Files
		{
			get { return _filesReadOnly; }

		}

		/// <summary>
		/// Gets the folders.
		/// </summary>
		/// <value>The folders.</value>
		public virtual ReadOnlyObservableCollection<RepositoryFolder> Folders
		{
			get { return _foldersReadOnly; }

		}

		/// <summary>
		/// Gets a value indicating whether this instance has been initilized.
		/// </summary>
		/// <value><c>true</c> if this instance is initilized; otherwise, <c>false</c>.</value>
		public bool IsInitilized 
		{
			get {return _isInitilized; }
			private set
			{
				lock (_isInitilizedLock)
				{
					_isInitilized = value;
				}
			}
		}
		#endregion " Properties "
		
        #region " Event Handlers "
		
        protected virtual void OnFilesChanged(FilesChangedEventArgs e)
		{
			if (FilesChanged != null) FilesChanged(this, e);
		}
		
		protected virtual void OnFoldersChanged(FoldersChangedEventArgs e)
		{
			if (FoldersChanged != null) FoldersChanged(this, e);
		}
		#endregion

		#region " Methods "

		/// <summary>
		/// Initilizes the site data.
		/// </summary>
		/// <param name="path">The repository path.</param>
		private void InitilizeSiteData(string path)
		{
			#region Populate site data

			if (!string.IsNullOrEmpty(path))
			{

				_files = new RepositoryFileCollection();
				_filesReadOnly = new ReadOnlyObservableCollection<RepositoryFile>(_files);

				_folders = new RepositoryFolderCollection();
				_foldersReadOnly = new ReadOnlyObservableCollection<RepositoryFolder>(_folders);
                
				//Create a repository for the current path
				Repository repository = RepositoryFactory.CreateInstance(path);
				// If no repository is returned, the empty collections remain and Path is never
				// set.
				if (repository == null)
					return;

				_rootFolder = repository.RootFolder;

				//Iterate through the repository to find all files and folders
				Collection<RepositoryFile> repositoryFiles = repository.GetFiles();
				// Hidden files are left out of the initial list, but AddFile adds a file without
				// checking Hidden.
				lock (_files)
				{
					foreach (RepositoryFile file in repositoryFiles)
					{
						//Ignore file if hidden attribute is true
						if (!file.Hidden)
						{
							_files.Add(file);
						}
					}
				}

				Collection<RepositoryFolder> repositoryFolders = repository.GetFolders();
				lock (_folders)
				{
					foreach (RepositoryFolder folder in repositoryFolders)
					{
						_folders.Add(folder);
					}
				}
			}
			// Path is set only after both collections are filled.
			Path = path;
			IsInitilized = true;

			#endregion
		}

		#region " File Management Methods "

		/// <summary>
		/// Adding an item already in the collection changes nothing and raises no event.
		/// </summary>
		internal void AddFile(RepositoryFile file)
		{
			lock (_files)
			{
				if (!_files.ContainsItem(file))
				{
					_files.Add(file);
					OnFilesChanged(new FilesChangedEventArgs(LibraryChangeAction.Add, file));
				}
			}
		}

		internal void AddFolder(RepositoryFolder folder)
		{
			lock (_folders)
			{
				if (!_folders.ContainsItem(folder))
				{
					_folders.Add(folder);
					// The event is raised while the lock is still held, so handlers run inside it.
					OnFoldersChanged(new FoldersChangedEventArgs(LibraryChangeAction.Add, new LocationData(Owner, folder.FullName, folder)));
				}
			}
		}

		/// <summary>
		/// Removes the file.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <returns></returns>
		internal bool RemoveFile(RepositoryFile file)
		{
			lock (_files)
			{
				// The Delete event fires only when an item was actually removed.
				bool result = _files.RemoveItem(file);
                if (result)
				{
					OnFilesChanged(new FilesChangedEventArgs(LibraryChangeAction.Delete, file));
				}
				return result;
			}
		}

		/// <summary>
		/// Removes the file by file name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		internal bool RemoveFileByName(string name)
		{
			lock (_files)
			{
				bool result = _files.RemoveItemByName(name);
                if (result)
				{
					OnFilesChanged(new FilesChangedEventArgs(LibraryChangeAction.Delete, name));
				}
				return result;
			}
		}

		/// <summary>
		/// Removes the folder.
		/// </summary>
		/// <param name="folder">The folder.</param>
		/// <returns></returns>
		internal bool RemoveFolder(RepositoryFolder folder)
		{
			lock (_folders)
			{
				bool result = _folders.RemoveItem(folder);
                if (result)
				{
					OnFoldersChanged(new FoldersChangedEventArgs(LibraryChangeAction.Delete, new LocationData(Owner, folder.FullName, folder)));
				}
				return result;
			}
		}

		/// <summary>
		/// Removes the folder by folder name.
		/// </summary>
		/// <param name="name">The folder name.</param>
		/// <returns></returns>
		internal bool RemoveFolderByName(string name)
		{
			lock (_folders)
			{
				bool result = _folders.RemoveItemByName(name);
                if (result)
				{
					OnFoldersChanged(new FoldersChangedEventArgs(LibraryChangeAction.Delete, name));
				}
				return result;
			}
		}
		
        #endregion " File Management Methods "
		
		#endregion " Methods "

		private ReadOnlyObservableCollection<RepositoryFile> _filesReadOnly;

		private ReadOnlyObservableCollection<RepositoryFolder> _foldersReadOnly;

		private bool _isInitilized;
	}
}
