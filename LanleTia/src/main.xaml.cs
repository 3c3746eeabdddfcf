/*
 * Main window code-behind for a browser of label documents that are grouped into libraries (print
 * sites) read from AppData. Startup runs from the constructor through Window_Loaded to
 * InitializeLabelBrowserAsync, which builds one Site per visible library into _homeSites, fills
 * the folder tree and calls ShowDefaultView. ShowDefaultView picks the home page, a single
 * library, or a remembered folder. Folder data arrives through asynchronous GetDataAsyncForPath
 * callbacks, and each callback compares its path with CurrentPathBeingShown so that stale results
 * are dropped. Change events from the current site and its SiteData are moved to the dispatcher
 * before they update the browser or the tree. On close, state goes back into AppData and is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using LanleTia.Commands;
using LanleTia.Controls.FolderNavigator;
using LanleTia.Controls.FolderNavigator.Support;
using LanleTia.Controls.HistoryNavigator;
using LanleTia.Controls.HistoryNavigator.Helpers;
using LanleTia.Controls.LabelBrowser;
using LanleTia.Controls.LabelBrowser.Core;
using LanleTia.DocumentLibrary;
using LanleTia.DocumentLibrary.Events;
using LanleTia.DocumentLibrary.FileTypes;
using LanleTia.HistoryItems;
using LanleTia.Library.Graphics;
using LanleTia.Library.Helpers;
using LanleTia.Library.UI;
using LanleTia.Support;
using LanleTia.Tasks;
using LanleTia.UI.Controls;
using LanleTia.UI.Windows;
using Seagull.BarTender.PrintServer;
using Seagull.BtSystem.Support;
using Seagull.Framework.About;
using Seagull.Framework.Logging;
using Seagull.Framework.Utility;
using Seagull.Repository;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Path = Seagull.Repository.Path;
using ICommand = LanleTia.Commands.ICommand;
using ISite = LanleTia.DocumentLibrary.ISite;
using LanleTia.Properties;

namespace LanleTia
{
    public partial class Main
    {
        #region Constants

        /// <summary>
        /// Lower bound for the width chosen by SetDefaultWindowState. On a 1200-pixel-wide screen
        /// two thirds is 800, so the window opens 1000 wide.
        /// </summary>
        private const int _defaultWidth = 1000;

        /// <summary>
        /// Lower bound for the default height. On a 1080-pixel-tall screen two thirds is 720, which
        /// is more than 700, so 720 is used.
        /// </summary>
        private const int _defaultHeight = 700;

        /// <summary>
        /// Milliseconds handed to Yield.Wait in FadeEscMessageAway before the full-screen Esc hint
        /// starts to fade.
        /// </summary>
        private const double FadeEscStartTimeMilliseconds = 1500;

        /// <summary>
        /// Seconds given to FadeOutEffect for the fade of the Esc hint. FadeEsc_Completed then
        /// collapses the hint.
        /// </summary>
        private const double FadeEscEffectDurationSeconds = 0.8;

        #endregion

        #region Statics

        /// <summary>
        /// Set by the ViewFolder callback when loading a folder throws. The next root-loading
        /// callback in SetFolderNavigatorRootFolder reads it, clears it, hides the loading node and
        /// clears the current site. It is static, so every Main instance shares it.
        /// </summary>
        private static bool _cancelFolderNavigatorProcessing = false;

        #region _currentPathBeingShown

        /// <summary>
        /// Guards _currentPathBeingShown for the CurrentPathBeingShown property. That path is read
        /// inside asynchronous data callbacks as well as UI handlers.
        /// </summary>
        private static object _currentPathBeingShownLock = new object();

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// True while the window is borderless and maximized. Only SetFullScreen changes it.
        /// Escape, F11, ShowAbout and OnClosing read it.
        /// </summary>
        private bool _fullScreen;

        /// <summary>
        /// True from the moment ShowSetupWindow shows the setup panel until
        /// ResetViewAfterSetUpWindowClose hides it. While it is true, search and view shortcuts,
        /// F12 and the mouse back/forward buttons are ignored.
        /// </summary>
        private bool _inAdminSetupMode;

        /// <summary>
        /// Settings and persisted state supplied to the constructor. It drives the display options
        /// and receives the window, zoom and location state written by ShutdownApplication.
        /// </summary>
        private AppData _appData;

        // the current site being browsed 
        private ISite _currentSite;

        // used to keep track if the current site should be refreshed when changes have been saved
        private bool _currentSiteNeedsUpdated;

        // The current site data that is being used to display contents 
        private SiteData _currentSiteData;

        // The list of sites that is root nodes in the lanletia UI. These sites are written on exit.
        private List<ISite> _homeSites = new List<ISite>();

        // Last document library that was displayed in the LanleTia
        private Guid _lastDocumentLibraryDisplayedId;

        /// <summary>
        /// Recomputed on every key down and key up. It is true only when Control is the sole
        /// modifier. Main_PreviewMouseWheel uses it to turn the wheel into zoom.
        /// </summary>
        private bool _ctrlPressed;

        // if there is only one site, this is it's root
        private string _singleSiteRootPath = string.Empty;

        // for save restore state 
        private double _browserVerticalOffset;

        // resource dictionaries to change default view
        private ResourceDictionary _homeView = new ResourceDictionary();

        /// <summary>
        /// Starts empty; the constructor merges RepositoryThumbnailView.xaml into it.
        /// SetBrowserView assigns it to _browser.Resources for the thumbnail view.
        /// </summary>
        private ResourceDictionary _thumbnailView = new ResourceDictionary();

        /// <summary>
        /// Starts empty; the constructor merges RepositoryTileView.xaml into it. SetBrowserView
        /// assigns it for the tile view.
        /// </summary>
        private ResourceDictionary _tileView = new ResourceDictionary();

        /// <summary>
        /// Replaced in the constructor by the loaded FileSystemFileToolTipView dictionary.
        /// CreateDocumentBrowserItem uses it for files whose FileInfo has no "Revision" key.
        /// </summary>
        private ResourceDictionary _fileSystemFileToolTipView = new ResourceDictionary();

        /// <summary>
        /// Replaced in the constructor by the loaded LibrarianFileToolTipView dictionary. It is
        /// used for files whose FileInfo has a "Revision" key.
        /// </summary>
        private ResourceDictionary _librarianFileToolTipView = new ResourceDictionary();

        /// <summary>
        /// Tooltip resources shared by folder items in CreateDocumentBrowserItem and by library
        /// entries on the home page.
        /// </summary>
        private ResourceDictionary _folderToolTipView = new ResourceDictionary();

        // settings to control thumbnail or tile zoom levels
        private ZoomSliderData _zoomSliderData;

        /// <summary>
        /// Value of the /RootFolderName= argument, read in InitializeLabelBrowserAsync. When it is
        /// set, CreatePrintSites looks for a library with exactly this name and shows a message if
        /// none matches.
        /// </summary>
        private string _commandLineRootFolderName;

        /// <summary>
        /// Value of the /Folder= argument. It is matched against library locations, or written into
        /// a cloned library as its location when no library matches.
        /// </summary>
        private string _commandLineFolder;

        /// <summary>
        /// Value of /InstructionalText=, or of /Title= when that is absent. When it is non-empty it
        /// replaces AppData.SiteTitle in _labelTitle wherever the title is reset.
        /// </summary>
        private string _commandLineInstructionalText;

        /// <summary>
        /// Set at the start of Window_Closed, so the final AppData.Save skips the rebuild of sites,
        /// history and tree done in AppData_Saving.
        /// </summary>
        private bool _shuttingDown = false;

        /// <summary>
        /// Folder that is shown, or that has been requested and not yet loaded. Asynchronous
        /// callbacks compare their path with it to drop results for a folder the user has already
        /// left.
        /// </summary>
        private Seagull.Repository.Path _currentPathBeingShown;

        #endregion
        
        #region Constructors

        /// <summary>
        /// Each failure in the setup steps goes to DisplayUnknownError, and the steps after the
        /// failing one are skipped. The window still gets constructed.
        /// </summary>
        public Main(AppData appData)
        {
            try
            {
                // Command-line values count until ShowSetupWindow sets this to false.
                UseCommandLineValues = true;

                _appData = appData;

                // AppData_Saving runs on each settings save and resyncs _homeSites, the history
                // stacks and the folder tree with the saved libraries.
                _appData.SettingsSaving += AppData_Saving;

                // Must run before any named element such as _browser or _breadCrumb is touched
                // below.
                InitializeComponent();

                // Window bounds are restored before full screen is decided. Entering full screen
                // then saves these bounds through SaveMainWindowState, so leaving full screen can
                // restore them.
                LoadMainWindowState();

                // A FullScreen command-line toggle, when given, overrides the
                // ShowFullScreenAtStartup setting. Null means the toggle was not given.
                bool? showFullScreenAtStartup = _appData.GetCommandLineToggle("FullScreen");
                // checkPermission is false, so a startup request to stay windowed never asks for
                // the exit permission or the password.
                SetFullScreen(showFullScreenAtStartup ?? _appData.ShowFullScreenAtStartup, false);

                _browser.Zoom = _appData.ZoomLevel;

                _searchTextBox.Visibility = _appData.EnableDocumentSearch ? Visibility.Visible : Visibility.Collapsed;
                // The breadcrumb stays hidden until a site is shown; ShowBreadCrumb decides later.
                _breadCrumb.Visibility = Visibility.Collapsed;
                _breadCrumb.Clicked += BreadCrumb_Clicked;

                {
                    // Click settings are copied from AppData here. UpdateLabelBrowser copies them
                    // again after setup changes.
                    _browser.ClickWaitMilliseconds = _appData.ClickWaitMilliseconds;
                    _browser.SingleClickToPrint = (_appData.ClickPrintMethod == AppData.ClickMethod.SingleClick) ? true : false;
                    _browser.ItemClicked += Browser_ItemClicked;
                    _browser.ItemRequested += Browser_ItemRequested;
                    // Text the browser shows when a search matches nothing.
                    _browser.NoSearchItemsFoundString = Properties.Resources.Message_NoSearchItemsFound;
                }

                // The view XAML files are merged into the existing dictionaries. The tooltip
                // dictionaries below instead replace the field instances outright.
                _thumbnailView.MergedDictionaries.Add(Application.LoadComponent(new Uri("/LanleTia;component/UI/Views/RepositoryThumbnailView.xaml", UriKind.Relative)) as ResourceDictionary);
                _tileView.MergedDictionaries.Add(Application.LoadComponent(new Uri("/LanleTia;component/UI/Views/RepositoryTileView.xaml", UriKind.Relative)) as ResourceDictionary);
                _homeView.MergedDictionaries.Add(Application.LoadComponent(new Uri("/LanleTia;component/UI/Views/HomeView.xaml", UriKind.Relative)) as ResourceDictionary);

                _fileSystemFileToolTipView = Application.LoadComponent(new Uri("/LanleTia;component/UI/Views/FileSystemFileToolTipView.xaml", UriKind.Relative)) as ResourceDictionary;
                _librarianFileToolTipView = Application.LoadComponent(new Uri("/LanleTia;component/UI/Views/LibrarianFileToolTipView.xaml", UriKind.Relative)) as ResourceDictionary;
                _folderToolTipView = Application.LoadComponent(new Uri("/LanleTia;component/UI/Views/FolderToolTipView.xaml", UriKind.Relative)) as ResourceDictionary;

                // Thumbnail resources are the starting view until SetBrowserView or
                // SetViewForHomeSite switches them.
                _browser.Resources = _thumbnailView;

                // Id of the library shown last. ShowDefaultView uses it once to reopen that
                // library, then resets it to Guid.Empty.
                _lastDocumentLibraryDisplayedId = _appData.LastDocumentLibraryDisplayedId;
                // At this point _commandLineInstructionalText has not been read yet, so SiteTitle
                // shows. InitializeLabelBrowserAsync sets the title again after reading the
                // command line.
                _labelTitle.Text = string.IsNullOrEmpty(_commandLineInstructionalText) ? _appData.SiteTitle : _commandLineInstructionalText;

                ArrangeBrowserItems(AppData.ArrangeItems.ByName);

                {
                    // setup features on system info
                    bool hasTechSupport = Seagull.Framework.Utility.HelpUtility.CanShowTechSupport;
                    // Each support menu entry appears only when its tool is present. The separator
                    // appears when at least one of the three entries is visible.
                    bool hasSysInfo = SeagullAppManager.IsInstalled("SysInfo.exe");
                    bool hasSupportCollector = SeagullAppManager.IsInstalled("SupportCollector.exe");

                    _menuItemSystemInfo.Visibility = hasSysInfo ? Visibility.Visible : Visibility.Collapsed;
                    _menuItemSendInfo.Visibility = hasSupportCollector ? Visibility.Visible : Visibility.Collapsed;

                    _menuItemTechSupport.Visibility = hasTechSupport ? Visibility.Visible : Visibility.Collapsed;

                    _separatorSupport.Visibility = (hasSysInfo || hasSupportCollector || hasTechSupport) ? Visibility.Visible : Visibility.Collapsed;
                }

                // Selecting a tree node opens its folder. Expanding a node loads its children on
                // demand.
                _folderTreeViewNavigator.Selected += FolderTreeViewNavigator_Selected;
                _folderTreeViewNavigator.Expanded += FolderTreeViewNavigator_Expanded;
                // Placeholder node displayed while ShowLoadingNode is true during root loading.
                _folderTreeViewNavigator.SetLoadingNode = new FolderNode(Properties.Resources.Control_NavigatorLoadingMessage, null, null, null) { ShowLoadingBar = true };

                // Config the zoom slider setting data for thumbnails and tiles
                {
                    // Minimum and Maximum clamp the Ctrl+wheel zoom in Main_PreviewMouseWheel. The
                    // Small to ExtraLarge presets used by the size menu items are read from this
                    // object.
                    _zoomSliderData = new ZoomSliderData
                    {
                        Minimum = 125d,
                        Maximum = 500d,
                        SmallMultiplier = 1d,
                        MediumMultiplier = 2d,
                        LargeMultiplier = 3d,
                        ExtraLargeMultiplier = 4d
                    };
                }

                // configure the top sliding print preview panel
                _printPreviewPanel.PreviewFinished += PrintPreview_Finished;

                // Template the history control uses for its home entry.
                _historyNavigator.HomeHistoryItemTemplate = new LanleTia.HistoryItems.HomeHistoryItem();
            }
            catch (Exception ex)
            {
                // Any exception during construction is reported in a message box instead of ending
                // the program.
                DisplayUnknownError(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both reads and writes take _currentPathBeingShownLock. Callbacks that may run off the UI
        /// thread read this value to decide whether their result is still wanted.
        /// </summary>
        private Seagull.Repository.Path CurrentPathBeingShown
        {
            get
            {
                Seagull.Repository.Path tempPath;
                lock(_currentPathBeingShownLock)
                {
                    tempPath = _currentPathBeingShown;
                }
                return tempPath;
            }
            set
            {
                lock(_currentPathBeingShownLock)
                {
                    _currentPathBeingShown = value;
                }
            }
        }

        /// <summary>
        /// True from construction until ShowSetupWindow first opens setup. Nothing in this class
        /// sets it back to true.
        /// </summary>
        public bool UseCommandLineValues
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs the command registered for the clicked file's type. The "FileType" entry of
        /// FileInfo gives a FileTypeBase, and its GetExecuteCommand(fullName) returns the command
        /// that CreateSingleSystemSite attached. A null item, a folder, or a file without a type or
        /// command does nothing.
        /// </summary>
        public void ExecuteElementCommand(DocumentBrowserItem browserItem)
        {
            if (browserItem == null)
            {
                return;
            }

            Seagull.Repository.RepositoryFile fileItem = browserItem.Data as Seagull.Repository.RepositoryFile;
            if (fileItem == null)
            {
                return;
            }

            if (fileItem.FileInfo != null && fileItem.FileInfo.ContainsKey("FileType"))
            {
                FileTypeBase fileType = fileItem.FileInfo.GetPropertyValue<FileTypeBase>("FileType");
                if (fileType != null)
                {
                    ICommand executeCommand = fileType.GetExecuteCommand(fileItem.FullName);
                    if (executeCommand != null)
                    {
                        // The command receives both the repository file and the browser item, so
                        // it can act on the document and on its tile.
                        executeCommand.Execute(new LanleTiaCommandItem(fileItem) {BrowserItem = browserItem});
                    }
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Control plus Shift counts as not pressed, because the whole modifier set must equal
            // Control.
            _ctrlPressed = (Keyboard.Modifiers == ModifierKeys.Control) ? true : false;

            if (e.IsRepeat == false && e.IsDown)   // Don't process repeated or un-pressed keys.
            {
                // ctrl-f = search box focus
                if (_inAdminSetupMode == false)
                {
                    // Ctrl+F or F3 moves focus to the search box, except during admin setup.
                    if ((_ctrlPressed && e.Key == Key.F) || (e.Key == Key.F3))
                    {
                        _searchTextBox.Focus();
                    }
                }

                // Escape first empties the search text. Only with an empty search does it leave
                // full screen, and that exit asks CheckExitFullScreenPermission.
                if ((e.Key == Key.Escape))
                {
                    if (_searchTextBox.HasText)
                    {
                        _searchTextBox.Clear();
                    }
                    else if (_fullScreen)
                    {
                        SetFullScreen(false, true);
                    }
                }

                if ((_inAdminSetupMode == false) && (_appData.AllowChangingViewOptions))
                {
                    if ((_ctrlPressed && e.Key == Key.I))
                    {
                        SetBrowserView(AppData.SiteView.Thumbnail);
                    }

                    if ((_ctrlPressed && e.Key == Key.D))
                    {
                        SetBrowserView(AppData.SiteView.Tile);
                    }
                }

                // F11 toggles full screen. Leaving can still be refused by the permission or
                // password check.
                if (e.Key == Key.F11)
                {
                    if (_fullScreen)
                    {
                        SetFullScreen(false, true);
                    }
                    else
                    {
                        SetFullScreen(true, true);
                    }
                }

                if (_inAdminSetupMode == false)
                {
                    // F12 opens the setup panel, but not while it is already open.
                    if (e.Key == Key.F12)
                    {
                        ShowSetupWindow();
                    }
                }

                // F1 opens help at any time, setup mode included.
                if (e.Key == Key.F1)
                {
                    ShowHelp();
                }
            }
            // The base handler still runs for every key, repeats included, so other key handling
            // is not lost.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Recomputes the Ctrl flag on release, so letting go of Ctrl ends wheel zooming.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e) 
        {
            _ctrlPressed = (Keyboard.Modifiers == ModifierKeys.Control) ? true : false;
            base.OnKeyUp(e);
        }

        /// <summary>
        /// The mouse's XButton1 and XButton2 act as history back and forward. They are marked
        /// handled, and ignored during admin setup.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (_inAdminSetupMode == false)
            {
                if (e.ChangedButton == MouseButton.XButton1)
                {
                    _historyNavigator.ClickBack();
                    e.Handled = true;
                }


                if (e.ChangedButton == MouseButton.XButton2)
                {
                    _historyNavigator.ClickForward();
                    e.Handled = true;
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Closing while in full screen needs the same permission as leaving full screen.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // If in full screen and can't exit then cancel the close
            if (_fullScreen && CheckExitFullScreenPermission() == false)
            {
                e.Cancel = true;
            }

            // When the close is cancelled, base.OnClosing is skipped, so the Closing event and its
            // Window_Closing handler do not run.
            if (e.Cancel == false)
            {
                base.OnClosing(e);
            }
        }

        /// <summary>
        /// Goes to the default view. With the navigation tree visible and a site count other than
        /// one, the request is ignored, because the tree replaces the home page. e may be null when
        /// called from SetViewForSite on a failed read or from BackButtonClicked.
        /// </summary>
        private void HomeButtonClicked(object sender, HistoryEventArgs e)
        {
            if (_appData.ShowNavigationTree && _homeSites.Count != 1)
            {
                return;
            }

            BusyCursor.Wait();

            // A non-null e carries the item being left, so its scroll offset can be saved or the
            // setup panel closed.
            if (e != null)
            {
                // store the vertical scroll bar offset only if we're on the home page
                if (e.LastViewedNavigationItem is SiteHistoryItem)
                {
                    SiteHistoryItem historyItem = e.LastViewedNavigationItem as SiteHistoryItem;
                    if (historyItem != null)
                    {
                        // Saves how far the site page was scrolled, so returning to it through
                        // history restores the position.
                        historyItem.VerticalScrollBarOffset = _browser.BrowserListBoxScrollBarVerticalOffset;
                    }
                }
                else if(e.LastViewedNavigationItem is AdminHistoryItem)
                {
                    // Leaving the setup entry through the home button closes the setup panel
                    // first.
                    ResetViewAfterSetUpWindowClose();
                }
            }

            // The default view is rebuilt first, and the current tooltip and click settings are
            // then applied to its items.
            ShowDefaultView();
            UpdateLabelBrowser();
        }

        /// <summary>
        /// Folder events of the current site can arrive off the UI thread, so all work is queued on
        /// the dispatcher. Add inserts a sorted tree node. Delete leaves a shown folder for its
        /// parent and drops the node. Rename follows the folder and re-sorts its node.
        /// </summary>
        private void CurrentSite_FolderChanged(object sender, FoldersChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            Dispatcher.BeginInvoke(
                new UpdateBrowser(
                    () =>
                    {
                        // Both separators are passed, so tree lookups split paths written with
                        // either slash.
                        char[] seperatorChars = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };

                        switch (e.ActionType)
                        {
                            case LibraryChangeAction.Add:
                                {
                                    // Tree work happens only when the tree is shown and the event
                                    // carries the new folder.
                                    if (_appData.ShowNavigationTree && e.FolderData != null && e.FolderData.Folder != null)
                                    {
                                        IFolderNode parentDirectory = _folderTreeViewNavigator.GetParentNodeByPath(e.FolderData.Folder.FullName, seperatorChars);
                                        if (parentDirectory != null && parentDirectory is FolderNode)
                                        {
                                            FolderNode parentFolderNode = parentDirectory as FolderNode;
                                            IFolderNode child = _folderTreeViewNavigator.GetChildByPath(parentFolderNode, e.FolderData.Folder.FullName);
                                            // An existing child at that path means the folder is
                                            // already in the tree, so a repeated notification adds
                                            // nothing.
                                            if (child == null)
                                            {
                                                FolderNode nodeToAdd = new FolderNode(e.FolderData.Folder.Name, e.FolderData.Folder.FullName, e.FolderData.Folder, parentFolderNode);
                                                FolderNavigatorAddSortedChild(parentFolderNode, nodeToAdd);

                                                // cache the children under the node
                                                if (_appData.ImageLocation != AppData.ImageDockLocation.None)
                                                {
                                                    // Runs on the thread pool because
                                                    // PrePopulateFolderNode calls the synchronous
                                                    // GetDataForPath.
                                                    ThreadPool.QueueUserWorkItem(
                                                        (o) =>
                                                        {
                                                            PrePopulateFolderNode(nodeToAdd);
                                                            DocumentItemWorker.GetPreviewAndComment(nodeToAdd);
                                                        }
                                                    );
                                                }

                                                _folderTreeViewNavigator.Refresh();
                                            }
                                        }
                                    }
                                }
                                break;
                            case LibraryChangeAction.Delete:
                                {
                                    // Deleting the folder on screen moves the view to its parent,
                                    // computed by Path.GetDirectory, within the same site.
                                    if (CurrentPathBeingShown.Equals(e.FolderName))
                                    {
                                        if (e.FolderData != null && e.FolderData.Site != null)
                                        {
                                            string parentPath = Path.GetDirectory(e.FolderName);
                                            ViewFolder(e.FolderData.Site as Site, parentPath);
                                        }
                                    }

                                    if (_appData.ShowNavigationTree && !string.IsNullOrEmpty(e.FolderName))
                                    {
                                        IFolderNode parentNode = _folderTreeViewNavigator.GetParentNodeByPath(e.FolderName, seperatorChars);
                                        if (parentNode != null)
                                        {
                                            IFolderNode childNodeToRemove = _folderTreeViewNavigator.GetChildByPath(parentNode, e.FolderName);
                                            if (childNodeToRemove != null && childNodeToRemove is FolderNode)
                                            {
                                                // When the deleted node is selected, the parent is
                                                // selected first, so selection never stays on a
                                                // detached node.
                                                if (childNodeToRemove.IsSelected)
                                                {
                                                    _folderTreeViewNavigator.SetAsSelected(parentNode, false);
                                                    parentNode.Children.Remove(childNodeToRemove);
                                                }
                                                else
                                                {
                                                    parentNode.Children.Remove(childNodeToRemove);
                                                }
                                                _folderTreeViewNavigator.Refresh();
                                            }

                                            // A parent that lost its last child is collapsed.
                                            if (parentNode.Children.Count == 0)
                                            {
                                                _folderTreeViewNavigator.SetAsExpanded(parentNode, false);
                                            }
                                        }
                                    }
                                }
                                break;
                            case LibraryChangeAction.Rename:
                                {
                                    // The old name is compared ignoring case. On a match the view
                                    // moves to the folder's new path.
                                    if (CurrentPathBeingShown.Equals(e.OldFolderName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        if (e.FolderData != null && e.FolderData.Site != null)
                                        {
                                            ViewFolder(e.FolderData.Site as Site, e.FolderName);
                                        }
                                    }

                                    if (_appData.ShowNavigationTree)
                                    {
                                        if (e.FolderData != null && e.FolderData.Folder != null)
                                        {
                                            IFolderNode parentNode = _folderTreeViewNavigator.GetParentNodeByPath(e.OldFolderName, seperatorChars);
                                            if (parentNode != null)
                                            {
                                                // since the path of the folder is changed, we're pretty sure it's not sorted correctly. 
                                                // Instead of deleting and adding, let's just re-sort.
                                                int index = _folderTreeViewNavigator.GetChildIndexByPath(parentNode, e.OldFolderName);

                                                // -1 means the old path is not among the parent's
                                                // children, so the tree is left untouched.
                                                if (index > -1)
                                                {
                                                    IFolderNode childNodeToUpdate = parentNode.Children[index];
                                                    childNodeToUpdate.Data = e.FolderData.Folder;
                                                    childNodeToUpdate.DisplayName = e.FolderData.Folder.Name;
                                                    childNodeToUpdate.FullPath = e.FolderData.Folder.FullName;
                                                    // The same node object, with its children, is taken
                                                    // out and put back at its sorted place under the new
                                                    // name.
                                                    parentNode.Children.RemoveAt(index);
                                                    FolderNavigatorAddSortedChild(parentNode, childNodeToUpdate);
                                                    _folderTreeViewNavigator.Refresh();
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }), null);
        }

        /// <summary>
        /// Only nodes whose Data is a LocationData with both site and path open a folder. The
        /// loading placeholder and other nodes are ignored.
        /// </summary>
        private void FolderTreeViewNavigator_Selected(object sender, FolderNavigatorClickedArgs e)
        {
            if (e == null || e.SelectedNode == null)
            {
                return;
            }

            if (e.SelectedNode.Data != null && e.SelectedNode.Data is LocationData)
            {
                LocationData locationData = e.SelectedNode.Data as LocationData;
                if (locationData.Site != null && locationData.Path != null)
                {
                    ViewFolder(locationData.Site as Site, locationData.Path.ToString());
                }
            }
        }

        /// <summary>
        /// When the node's children are already loaded or loading, only grandchildren and images
        /// are prepared. Otherwise a loading bar shows while a pool thread reads the node's path
        /// from _currentSite synchronously. UpdatedFolderNodesChildren then adds the children on
        /// the UI thread.
        /// </summary>
        private void FolderTreeViewNavigator_Expanded(object sender, FolderNavigatorClickedArgs e)
        {
            if (e.SelectedNode.ChildrenPopulated || e.SelectedNode.ChildrenPopulating)
            {
                PrePopulateFolderNodeThread(e.SelectedNode);
                PrePopulateFolderNodeImageThread(e.SelectedNode, false);
                return;
            }

            e.SelectedNode.ShowLoadingBar = true;
            ThreadPool.QueueUserWorkItem(
                (o) =>
                {
                    if (this._currentSite != null)
                    {
                        SiteData data = this._currentSite.GetDataForPath(e.SelectedNode.FullPath, true);
                        UpdatedFolderNodesChildren(e.SelectedNode, data);
                        PrePopulateFolderNodeThread(e.SelectedNode);
                        PrePopulateFolderNodeImageThread(e.SelectedNode, false);
                    }
                }
            );
        }

        /// <summary>
        /// Shows the history item the navigator moved to. A missing item leads to the home view.
        /// The item being left has its scroll offset saved, and a move away from the setup entry
        /// counts as accepting setup.
        /// </summary>
        private void BackButtonClicked(object sender, HistoryEventArgs e)
        {
            if (e == null || e.CurrentNavigationItem == null)
            {
                HomeButtonClicked(null, e);

                return;
            }

            HistoryItem navigatedHistoryItem = e.CurrentNavigationItem as HistoryItem;
            HistoryItem lastHistoryItem = e.LastViewedNavigationItem as HistoryItem;
            if (navigatedHistoryItem != null)
            {
                // store the vertical scroll bar offset only if we're on the home page
                if (lastHistoryItem != null && lastHistoryItem is SiteHistoryItem)
                {
                    (lastHistoryItem as SiteHistoryItem).VerticalScrollBarOffset = _browser.BrowserListBoxScrollBarVerticalOffset;
                }

                // Home entries go through HomeButtonClicked, which also applies the
                // navigation-tree rule.
                if (navigatedHistoryItem is HomeHistoryItem)
                {
                    HomeButtonClicked(null, e);

                    return;
                }

                if (navigatedHistoryItem is SiteHistoryItem)
                {
                    if (lastHistoryItem is AdminHistoryItem)
                    {
                        ResetViewAfterSetUpWindowClose();
                        // Moving from the setup entry to a site entry applies the setup exactly as
                        // the accept button does.
                        LanleTiaSetupWindow_Accepted(sender);
                    }

                    SiteHistoryItem siteItem = navigatedHistoryItem as SiteHistoryItem;

                    // SetLabelBrowserItemsForFolder applies this offset once the folder loads,
                    // then resets it to 0.
                    _browserVerticalOffset = siteItem.VerticalScrollBarOffset;
                    if (siteItem.Site != null)
                    {
                        ViewFolder(siteItem.Site as Site, siteItem.Folder);
                        return;
                    }
                }
                else if (navigatedHistoryItem is AdminHistoryItem)
                {
                    // Two setup entries in a row need no action.
                    if (lastHistoryItem is AdminHistoryItem)
                    {
                        return;
                    }

                    ShowSetupWindow();

                }
            }
        }

        /// <summary>
        /// Only a non-empty breadcrumb path opens a folder of the current site.
        /// </summary>
        private void BreadCrumb_Clicked(object sender, LanleTia.Controls.BreadCrumbControl.BreadCrumbEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Path))
            {
                ViewFolder(_currentSite as Site, e.Path);
            }
        }

        /// <summary>
        /// Ctrl+wheel zooms in steps of 10, clamped to the slider range of 125 to 500. At 495, a
        /// wheel-up gives 505, which exceeds 500, so zoom becomes 500. At 130, a wheel-down gives
        /// 120, so zoom becomes 125.
        /// </summary>
        private void Main_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (_ctrlPressed && _appData.AllowChangingViewOptions)
            {
                const double zoomSpacing = 10;
                if (e.Delta > 0)    // zoom in
                {
                    if ((_browser.Zoom + zoomSpacing) > _zoomSliderData.Maximum)
                    {
                        _browser.Zoom = _zoomSliderData.Maximum;
                    }
                    else
                    {
                        _browser.Zoom += zoomSpacing;
                    }
                }
                else if (e.Delta < 0)   // zoom out
                {
                    if ((_browser.Zoom - zoomSpacing) < _zoomSliderData.Minimum)
                    {
                        _browser.Zoom = _zoomSliderData.Minimum;
                    }
                    else
                    {
                        _browser.Zoom -= zoomSpacing;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles full screen. Leaving goes through the permission check.
        /// </summary>
        private void FullScreen_Click(object sender, RoutedEventArgs e)
        {
            SetFullScreen(!_fullScreen, true);
        }

        /// <summary>
        /// Queued by ShowFullScreenEscMessage at Background priority. Yield.Wait receives the 1500
        /// ms start time, then a 0.8 second fade begins on _fullScreenEscMessage. The null return
        /// fits DispatcherOperationCallback.
        /// </summary>
        private object FadeEscMessageAway(object escMessage)
        {
            try
            {
                Yield.Wait(FadeEscStartTimeMilliseconds);

                FadeOutEffect fader = new FadeOutEffect(FadeEscEffectDurationSeconds);
                fader.Completed += FadeEsc_Completed;
                fader.Start(_fullScreenEscMessage);
            }
            catch (Exception ex)
            {
                DisplayUnknownError(ex);
            }

            return null;
        }

        /// <summary>
        /// Runs once the fade ends. Collapsing the hint and removing its animation leaves it ready
        /// for ShowFullScreenEscMessage, which resets Opacity to 1.
        /// </summary>
        private void FadeEsc_Completed(object sender, EventArgs e)
        {
            try
            {
                // reset the border back to solid rather than animated
                _fullScreenEscMessage.BeginAnimation(UIElement.OpacityProperty, null);
                // The animation was removed first, so the hint's opacity goes back to its own
                // value. It is hidden by collapsing it.
                _fullScreenEscMessage.Visibility = Visibility.Collapsed;
                _mainGrid.InvalidateVisual();
            }
            catch (Exception ex)
            {
                DisplayUnknownError(ex);
            }
        }

        /// <summary>
        /// Copies window, zoom and location state into AppData. Window_Closed later writes it to
        /// storage.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ShutdownApplication();
        }

        /// <summary>
        /// With no configured libraries the startup window asks for a first location. Otherwise the
        /// splash shows a searching message, browser setup is queued, and the splash closes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SecuritySupport.ParentWindow = this;
                
                int printSites = _appData.PublicLibraries.PrintSiteDataCollection.Count;
                if (printSites == 0)
                {
                    OpenStartUpWindow();
                }
                else
                {
                    Splash.Instance.LoadingProgressText = Properties.Resources.Message_Searching;
                    InitializeLabelBrowser();

                    // close the splash window
                    try
                    {
                        // Errors while closing the splash are ignored, so they cannot stop
                        // startup.
                        Splash.Instance.Close();
                    }
                    catch (Exception)
                    {
                    }

                    Activate();
                }

                // Restores a maximized state on load. This also covers the default-size path,
                // where LoadMainWindowState sets no WindowState.
                if (_appData.LastMainWindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Maximized;
                }
            }
            catch (Exception ex)
            {
                // On a startup failure the splash is closed before the error message is shown.
                Splash.Instance.Close();
                DisplayUnknownError(ex);
            }
        }

        /// <summary>
        /// The task manager is started here because StartBarTender passes the window's native
        /// handle. Documents from the MRU list are then reopened when OpenDocumentsOnStartup is
        /// set.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            StartBarTender();

            if (_appData.OpenDocumentsOnStartup)
            {
                LoadBarTenderDocuments(true);
            }

            Activate();
        }


        private void StartupWindow_ExitButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// sender must be the StartupWindow. Its chosen location becomes one new library with the
        /// default name, and the browser is then built from it as on a normal start.
        /// </summary>
        private void StartupWindow_OKButtonClick(object sender, RoutedEventArgs e)
        {
            BusyCursor.Wait();
            
            StartupWindow startupWindow = sender as StartupWindow;

            PrintSiteData data = new PrintSiteData();
            data.Location = startupWindow.SiteLocation;
            data.Name = Properties.Resources.Control_PrintSiteDefaultSeed;
            _appData.PublicLibraries.PrintSiteDataCollection.Add(data);

            // Create the site and add to the collection
            InitializeLabelBrowser();
        }

        private void Setup_Click(object sender, RoutedEventArgs e)
        {
            ShowSetupWindow();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            ShowHelp();
        }

        private void TechSupport_Click(object sender, RoutedEventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowTechSupport(null);
        }

        private void SystemInfo_Click(object sender, RoutedEventArgs e)
        {
            SeagullAppManager.LaunchSystemInfo();
        }

        private void SendInfo_Click(object sender, RoutedEventArgs e)
        {
            SeagullAppManager.LaunchSupportCollector();
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowRegisterOnTheWeb();
        }

        private void Web_Click(object sender, RoutedEventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowSeagullOnTheWeb();
        }

        private void ThumbnailViewButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetBrowserView(AppData.SiteView.Thumbnail);
        }

        private void TileViewButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetBrowserView(AppData.SiteView.Tile);
        }

        /// <summary>
        /// The browser filters its items by the text, and the term is kept in the settings.
        /// </summary>
        private void PerformSearch_Event(object sender, RoutedEventArgs e)
        {
            _browser.SearchString = _searchTextBox.Text;
            _appData.LastSearchTerm = _searchTextBox.Text; // store the last term in user settings
        }

        /// <summary>
        /// Preview and comment for each item the browser asks for are loaded on the thread pool,
        /// one work item per request.
        /// </summary>
        private void Browser_ItemRequested(object sender, Controls.LabelBrowser.Events.BrowserItemRequestedEventArgs e)
        {
            if (e.RequestedItem != null)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(DocumentItemWorker.GetPreviewAndComment), e.RequestedItem);
            }
        }

        /// <summary>
        /// A Site (a home page entry) opens that library. A RepositoryFolder opens inside the
        /// current site. A RepositoryFile runs its type's command under a busy cursor.
        /// </summary>
        private void Browser_ItemClicked(object sender, Controls.LabelBrowser.Events.BrowserItemClickedEventArgs e)
        {
            IBrowserItem clickedBrowserItem = e.ClickedItem;

            if (clickedBrowserItem.Data != null)
            {
                if (clickedBrowserItem.Data is Site)
                {
                    // If the item is a Site, the site is clicked on the home screen.
                    // Switch to the site view.
                    SetViewForSite(clickedBrowserItem.Data as ISite);

                    return;
                }

                if (clickedBrowserItem.Data is RepositoryItem)
                {
                    if (clickedBrowserItem.Data is RepositoryFolder)
                    {
                        RepositoryFolder clickedFolder = clickedBrowserItem.Data as RepositoryFolder;
                        ViewFolder(_currentSite as Site, clickedFolder);
                    }

                    if (clickedBrowserItem.Data is RepositoryFile)
                    {
                        BusyCursor.Wait();
                        ExecuteElementCommand(clickedBrowserItem as DocumentBrowserItem);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed only to the SiteData of the folder on screen. Adds and deletes are applied on
        /// the dispatcher. A delete without a folder object falls back to removing by name.
        /// </summary>
        private void SiteData_FoldersChanged(object sender, FoldersChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(
                new UpdateBrowser(
                    () =>
                    {
                        switch (e.ActionType)
                        {
                            case LibraryChangeAction.Add:
                                if (e.FolderData != null && e.FolderData.Folder != null)
                                {
                                    AddItemToBrowser(e.FolderData.Folder);
                                }
                                break;
                            case LibraryChangeAction.Delete:
                                if (e.FolderData != null)
                                {
                                    if (e.FolderData.Folder != null)
                                    {
                                        RemoveItemFromBrowser(e.FolderData.Folder);
                                    }
                                    else if (!string.IsNullOrEmpty(e.FolderName))
                                    {
                                        RemoveItemFromBrowserByName(e.FolderName);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }), null);
        }

        /// <summary>
        /// Same pattern for files: an added file gets a new browser item, and a delete removes by
        /// object name or by the event's file name.
        /// </summary>
        private void SiteData_FilesChanged(object sender, FilesChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(
                new UpdateBrowser(
                    () =>
                    {
                        switch (e.ActionType)
                        {
                            case LibraryChangeAction.Add:
                                if (e.File != null)
                                {
                                    AddItemToBrowser(e.File);
                                }
                                break;
                            case LibraryChangeAction.Delete:
                                if (e.File != null)
                                {
                                    RemoveItemFromBrowser(e.File);
                                }
                                else if (!string.IsNullOrEmpty(e.FileName))
                                {
                                    RemoveItemFromBrowserByName(e.FileName);
                                }
                                break;
                            default:
                                break;
                        }
                    }), null);
        }

        /// <summary>
        /// Runs last during shutdown. With OpenDocumentsOnStartup, the task queue is emptied and a
        /// query for open documents is queued with a timeout argument of 10000. Its paths become
        /// the MRU list only when the task completes. Errors from the save are ignored, and the
        /// application then shuts down.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            _shuttingDown = true;

            // stores the MRU list for reopening later.
            if (_appData.OpenDocumentsOnStartup)
            {
                BtTask_GetOpenDocument openTask = new BtTask_GetOpenDocument();
                TaskManager taskManager = TaskManagerSingleton.GetInstance();
                if (taskManager != null)
                {
                    // Pending tasks are dropped, so the open-document query is the only task the
                    // queue holds.
                    taskManager.TaskQueue.Clear();

                    TaskStatus status = taskManager.TaskQueue.QueueTaskAndWait(openTask, 10000);
                    if (status == TaskStatus.Completed)
                    {
                        _appData.MRU = openTask.OpenDocumentPathsCollection.ToArray();
                    }
                }
            }

            try
            {
                _appData.Save();
            }
            catch
            {
            }

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Closing setup with cancel restores the normal view. With no site open, the default view
        /// is rebuilt.
        /// </summary>
        private void LanleTiaSetupWindow_Canceled(object sender, EventArgs e)
        {
            ResetViewAfterSetUpWindowClose();

            if (_currentSite == null)
            {
                ShowDefaultView();
            }
        }

        /// <summary>
        /// Also called from BackButtonClicked. When AppData_Saving replaced the current site, the
        /// breadcrumb is reset. The current path is reopened if it lies under the new root and
        /// folder navigation is on; otherwise the root is opened. Navigation buttons, tree
        /// selection, task manager and item settings then follow the new settings.
        /// </summary>
        private void LanleTiaSetupWindow_Accepted(object sender)
        {
            ResetViewAfterSetUpWindowClose();

            _searchTextBox.Clear();

            if (_currentSite == null)
            {
                ShowDefaultView();
            }
            else
            {
                if (_currentSiteNeedsUpdated)
                {
                    _currentSiteNeedsUpdated = false;
                    _breadCrumb.RootName = _currentSite.Name;
                    _breadCrumb.RootPath = _currentSite.RootFolder;
                    // Contains checks that the current path lies inside the library root, because
                    // the library's location may have changed in setup.
                    if(CurrentPathBeingShown.Contains(new Path(_currentSite.RootFolder)) && (_appData.ShowFolders || _appData.ShowNavigationTree))
                    {
                        ViewFolder(_currentSite as Site, CurrentPathBeingShown.ToString());
                    }
                    else
                    {
                        ViewFolder(_currentSite as Site, _currentSite.RootFolder);
                    }
                }

                // With several libraries, back and forward stay available. With a single library,
                // ShowNavigationButtons(false) may hide them when neither folders nor the tree are
                // shown.
                if (_homeSites.Count > 1)
                {
                    ShowNavigationButtons(true);

                    // By setting the visibility of the navigator, the home button may be hidden.
                    // It would be a shame if you still had everything loaded correctly, but
                    // were unable to get back to the home page because the home button is hidden.
                    _historyNavigator.IsHomeButtonEnabled = (_appData.ShowNavigationTree == false);

                }
                else if (_homeSites.Count == 1)
                {
                    ShowNavigationButtons(false);
                }
            }

            // Re-selects the current folder in the rebuilt tree.
            if (_appData.ShowNavigationTree && CurrentPathBeingShown != null)
            {
                SetFolderNavigatorFolders(CurrentPathBeingShown.ToString(), true);
            }

            // When setup changed document cache settings, the task manager restarts and
            // current-folder documents reload without the MRU list.
            if (_lanleTiaSetupWindow.RequiresDocumentCacheReload)
            {
                RestartBarTender();
                LoadBarTenderDocuments(false);
            }

            _buttonView.Visibility = _appData.AllowChangingViewOptions ? Visibility.Visible : Visibility.Collapsed;
            _searchTextBox.Visibility = _appData.EnableDocumentSearch ? Visibility.Visible : Visibility.Collapsed;

            UpdateLabelBrowser();
        }

        /// <summary>
        /// The zoom slider in the menu starts at the browser's current zoom.
        /// </summary>
        private void MenuItemSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // set the initial setting
            Slider slider = sender as Slider;
            if (slider != null)
            {
                slider.Value = _browser.Zoom;
            }
        }

        /// <summary>
        /// Slider values are rounded to whole numbers, so 137.6 becomes 138.
        /// </summary>
        private void MenuItemSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                _browser.Zoom = Math.Round(slider.Value, 0);
            }
        }

        /// <summary>
        /// Preset sizes come from _zoomSliderData and bypass the wheel's 10-step logic.
        /// </summary>
        private void SmallTileView_Click(object sender, RoutedEventArgs e)
        {
            _browser.Zoom = _zoomSliderData.Small;
        }

        private void MediumTileView_Click(object sender, RoutedEventArgs e)
        {
            _browser.Zoom = _zoomSliderData.Medium;
        }

        private void LargeTileView_Click(object sender, RoutedEventArgs e)
        {
            _browser.Zoom = _zoomSliderData.Large;
        }

        private void ExtraLargeTileView_Click(object sender, RoutedEventArgs e)
        {
            _browser.Zoom = _zoomSliderData.ExtraLarge;
        }

        /// <summary>
        /// Swaps thumbnail and tile views, but only while a site is open.
        /// </summary>
        private void SwitchViewButton_Click(object sender, RoutedEventArgs e)
        {
            if (_currentSite != null)
            {
                switch (_appData.CurrentSiteView)
                {
                    case AppData.SiteView.Thumbnail:
                        SetBrowserView(AppData.SiteView.Tile);
                        break;
                    case AppData.SiteView.Tile:
                        SetBrowserView(AppData.SiteView.Thumbnail);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs on each AppData save, except at shutdown. Each saved library is rebuilt, added or
        /// reordered, and sites missing from the settings are deleted. History entries are
        /// repointed to rebuilt sites or removed for deleted ones. The tree is rebuilt from
        /// _homeSites, and with the tree visible, stale home entries are removed from history.
        /// </summary>
        private void AppData_Saving(object sender, CancelEventArgs e)
        {
            // Don't update the data stored on the user config if we're shutting down the app.
            if (_shuttingDown)
            {
                return;
            }

            // Collected by UpdateOrAddPrintSite and then used to rewrite history.
            List<Site> changedSites = new List<Site>();
            List<Site> deletedSites = new List<Site>();

            if (_appData.PublicLibraries.PrintSiteDataCollection != null)
            {
                // store new sites
                foreach (PrintSiteData data in _appData.PublicLibraries.PrintSiteDataCollection)
                {
                    UpdateOrAddPrintSite(data, changedSites, deletedSites);
                }
            }

            // A home site whose SiteId matches no saved Id has been removed in setup.
            for (int i = 0; i < _homeSites.Count; i++)
            {
                bool foundInSettings = false;
                Site siteFromNavigation = _homeSites[i] as Site;
                if (siteFromNavigation != null)
                {
                    // find the item and see if it is still there
                    foreach (PrintSiteData data in _appData.PublicLibraries.PrintSiteDataCollection)
                    {
                        if (siteFromNavigation.SiteId == data.Id)
                        {
                            foundInSettings = true;
                        }
                    }

                    if (foundInSettings == false)
                    {
                        // A removed site that is current is released at once.
                        if (_currentSite != null)
                        {
                            if (_currentSite.SiteId == siteFromNavigation.SiteId)
                            {
                                _currentSite = null;
                            }
                        }

                        deletedSites.Add(siteFromNavigation);
                    }
                }
            }

            // History entries hold Site references, so rebuilt libraries must be swapped into both
            // stacks.
            if (changedSites.Count > 0)
            {
                Stack<IHistoryItem> backStack = _historyNavigator.BackHistoryStack;
                Stack<IHistoryItem> forwardStack = _historyNavigator.ForwardHistoryStack;

                for (int index = 0; index < changedSites.Count; index++)
                {
                    // an existing site had changes and has been re-added
                    Site changedSite = changedSites[index];
                    ResetHistoryStackItemsForSite(backStack, changedSite);
                    ResetHistoryStackItemsForSite(forwardStack, changedSite);
                }
            }

            // History entries for a deleted site would reopen a disposed site, so they are removed
            // from both stacks before the site is disposed.
            if (deletedSites.Count > 0)
            {
                // if a site was deleted and we have a back stack, remove any entries that would lead to
                // this site

                Stack<IHistoryItem> backStack = _historyNavigator.BackHistoryStack;
                Stack<IHistoryItem> forwardStack = _historyNavigator.ForwardHistoryStack;

                for (int index = 0; index < deletedSites.Count; index++)
                {
                    Site deletedSite = deletedSites[index];

                    DeleteHistoryStackItemsWithSite(backStack, deletedSite);
                    DeleteHistoryStackItemsWithSite(forwardStack, deletedSite);

                    // remove the site from the main collection
                    _homeSites.Remove(deletedSite);
                    deletedSite.Dispose();

                    // remove deleted site from the navigator tree
                    for(int sitesIndex = _folderTreeViewNavigator.RootNodes.Count - 1; sitesIndex >= 0; sitesIndex--)
                    {
                        // The first root node whose path matches the site root, ignoring case, is
                        // removed.
                        IFolderNode node = _folderTreeViewNavigator.RootNodes[sitesIndex];
                        if(node.FullPath.Equals(deletedSite.RootFolder, StringComparison.CurrentCultureIgnoreCase))
                        {
                            _folderTreeViewNavigator.RootNodes.RemoveAt(sitesIndex);
                            break;
                        }
                    }

                    // if the deleted site is the current browser site, let go of it
                    if (_currentSite != null)
                    {
                        if (_currentSite.SiteId == deletedSite.SiteId)
                        {
                            _currentSite = null;
                        }
                    }
                }
            }

            // clear navigator tree
            _folderTreeViewNavigator.RootNodes.Clear();

            // recreate everything
            foreach (Site site in _homeSites)
            {
                // rebuild the root sites, but use the current path
                SetFolderNavigatorRootFolder(site, CurrentPathBeingShown == null ? string.Empty : CurrentPathBeingShown.ToString(), true);
            }

            // With the tree shown, home entries are removed from history except a single library's
            // own root.
            if (_appData.ShowNavigationTree)
            {
                DeleteHomeHistoryStackItems(_historyNavigator.BackHistoryStack);
                DeleteHomeHistoryStackItems(_historyNavigator.ForwardHistoryStack);
            }
        }

        /// <summary>
        /// For a changed library the matching site is disposed, removed and recreated in sort-order
        /// position. A null result counts as a deletion, and a non-null one as a change; if it was
        /// current, the new site becomes current and is flagged for a refresh. An unknown Id adds a
        /// new site. An unchanged library is only moved to its LibrarySortOrder position.
        /// </summary>
        private void UpdateOrAddPrintSite(PrintSiteData siteData, List<Site> changed, List<Site> deleted)
        {
            // if the site has changed. Go through the site collection, find the site and update it.
            if (siteData.HasChanged)
            {
                // Cleared first, so a later save does not rebuild the same library again.
                siteData.HasChanged = false;

                // flag to see if the site was found
                bool foundSite = false;

                for (int homeSiteIndex = 0; homeSiteIndex < _homeSites.Count; homeSiteIndex++)
                {
                    Site siteToCheck = _homeSites[homeSiteIndex] as Site;
                    if (siteToCheck != null)
                    {
                        if (siteToCheck.SiteId == siteData.Id)
                        {
                            foundSite = true;

                            // The old Site is disposed before its replacement is created.
                            siteToCheck.Dispose();

                            // found the site so remove it and re-add it
                            _homeSites.RemoveAt(homeSiteIndex);
                            // AddSiteToSiteCollection may return null when the user can no longer
                            // see the library or the site could not be built.
                            Site siteToUpdate = AddSiteToSiteCollection(siteData, true);
                            if (siteToUpdate == null)
                            {
                                // Hidden or failed rebuilds are treated as deletions, so history
                                // and tree entries for the old site are removed.
                                deleted.Add(siteToCheck);
                            }
                            else
                            {
                                changed.Add(siteToUpdate);
                            }

                            if (_currentSite != null && siteToUpdate != null)
                            {
                                if (_currentSite.SiteId == siteToUpdate.SiteId)
                                {
                                    _currentSiteNeedsUpdated = true;
                                    _currentSite = siteToUpdate;
                                }   
                            }
                            
                            break;
                        }
                    }
                }

                // if no site was found a new one was added
                if(!foundSite)
                {
                    // A library not found among the home sites is new. It is added but not
                    // recorded in either list.
                    AddSiteToSiteCollection(siteData, true);
                }
            }
            // if the has not changed, them the sort order changed just change the site order in the collection.
            else
            {
                // IndexOf gives -1 when the Id is not in the order list. In that case the site is
                // kept in place.
                int requestedIndex = _appData.LibrarySortOrder.IndexOf(siteData.Id);
                // Example: with sort order [A,B,C] and home sites [B,A,C], library A has
                // requestedIndex 0 and sits at 1, so it is removed and inserted at 0, giving
                // [A,B,C].
                for (int homeSiteIndex = 0; homeSiteIndex < _homeSites.Count; homeSiteIndex++)
                {
                    Site siteToCheck = _homeSites[homeSiteIndex] as Site;
                    if (siteToCheck != null)
                    {
                        if (siteToCheck.SiteId == siteData.Id && requestedIndex != -1 && homeSiteIndex != requestedIndex)
                        {
                            _homeSites.RemoveAt(homeSiteIndex);
                            // Insert at an index equal to Count appends. Larger indexes use Add.
                            if (requestedIndex <= _homeSites.Count)
                            {
                                _homeSites.Insert(requestedIndex, siteToCheck);
                            }
                            else
                            {
                                _homeSites.Add(siteToCheck);
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pops every entry into tempStack, which reverses the order, and points site entries of
        /// the rebuilt library at the new Site. An entry equal (AreEqual) to the last one kept is
        /// dropped. Pushing back restores the order: top-to-bottom [X, X, Y] becomes [X, Y].
        /// </summary>
        private void ResetHistoryStackItemsForSite(Stack<IHistoryItem> stack, Site changedSite)
        {
            if (stack == null)
            {
                return;
            }
            if (changedSite == null)
            {
                return;
            }

            Stack<IHistoryItem> tempStack = new Stack<IHistoryItem>();
            while (stack.Count > 0)
            {
                IHistoryItem historyItemToCheck = stack.Pop();
                if (historyItemToCheck is SiteHistoryItem)
                {
                    SiteHistoryItem siteItemToCheck = historyItemToCheck as SiteHistoryItem;
                    if (siteItemToCheck.Site != null)
                    {
                        if (siteItemToCheck.Site.SiteId == changedSite.SiteId)
                        {
                            // found an item so re-reference the same site
                            siteItemToCheck.Site = changedSite;
                        }
                    }
                }

                // Only adjacent duplicates are merged; equal entries further apart are both kept.
                if (tempStack.Count == 0 || (historyItemToCheck.AreEqual(tempStack.Peek())) == false)
                {
                    tempStack.Push(historyItemToCheck);
                }
            }

            while (tempStack.Count > 0)
            {
                stack.Push(tempStack.Pop());
            }
        }

        /// <summary>
        /// Same pop-and-rebuild pattern as ResetHistoryStackItemsForSite. Entries for the deleted
        /// site are removed and adjacent duplicates merged. Site entries whose Site is null fail
        /// the first test and are kept through the else branch.
        /// </summary>
        private void DeleteHistoryStackItemsWithSite(Stack<IHistoryItem> stack, Site deletedSite)
        {
            if (stack == null)
            {
                return;
            }
            if (deletedSite == null)
            {
                return;
            }

            // create a new stack to hold stack items we can keep.
            Stack<IHistoryItem> tempStack = new Stack<IHistoryItem>();

            // go through the stack until all items are checked
            while (stack.Count > 0)
            {
                // grab the next item in the navigation stack to check
                IHistoryItem historyItemToCheck = stack.Pop();

                // If it's a site item, check to see if it is the deleted site. 
                SiteHistoryItem historyItemToCheckAsSiteItem = historyItemToCheck as SiteHistoryItem;
                // A site entry with a non-null Site is kept only when it belongs to another
                // library.
                if (historyItemToCheckAsSiteItem != null && historyItemToCheckAsSiteItem.Site != null)
                {
                    if (historyItemToCheckAsSiteItem.Site.SiteId != deletedSite.SiteId)
                    {
                        if (tempStack.Count == 0 || (historyItemToCheck.AreEqual(tempStack.Peek())) == false)
                        {
                            tempStack.Push(historyItemToCheck);
                        }
                    }
                }
                // if it isn't a site history item, then it's probably a home item
                else if (tempStack.Count == 0 || (historyItemToCheck.AreEqual(tempStack.Peek())) == false)
                {
                    tempStack.Push(historyItemToCheck);
                }
            }

            // re-add the newly created stack
            while (tempStack.Count > 0)
            {
                stack.Push(tempStack.Pop());
            }
        }

        /// <summary>
        /// With the tree hidden, the stack is left as is. Otherwise home entries are removed,
        /// except with exactly one library, where entries whose Folder equals that library's root
        /// (ignoring case) are kept. Every other entry is kept, with adjacent duplicates merged.
        /// </summary>
        private void DeleteHomeHistoryStackItems(Stack<IHistoryItem> stack)
        {
            if (stack == null)
            {
                return;
            }

            if (_appData.ShowNavigationTree == false)
            {
                return;
            }

            // create a new stack to hold stack items we can keep.
            Stack<IHistoryItem> tempStack = new Stack<IHistoryItem>();

            // go through the stack until all items are checked
            while (stack.Count > 0)
            {
                // grab the next item in the navigation stack to check
                IHistoryItem historyItemToCheck = stack.Pop();

                // If it's not a home history item, then lets check for duplicates
                if (!(historyItemToCheck is HomeHistoryItem))
                {
                    if (tempStack.Count == 0 || (historyItemToCheck.AreEqual(tempStack.Peek())) == false)
                    {
                        tempStack.Push(historyItemToCheck);
                    }
                }
                else
                {
                    // It is a home history item. Only keep it when there is a single site.
                    if (_homeSites.Count == 1)
                    {
                        if (historyItemToCheck is HomeHistoryItem)
                        {
                            HomeHistoryItem homeItem = historyItemToCheck as HomeHistoryItem;
                            if (_homeSites[0].RootFolder.Equals(homeItem.Folder, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // keep home items that point at the single site's root
                                if (tempStack.Count == 0 || (historyItemToCheck.AreEqual(tempStack.Peek())) == false)
                                {
                                    tempStack.Push(historyItemToCheck);
                                }
                            }
                        }
                    }
                }
            }

            // re-add the newly created stack
            while (tempStack.Count > 0)
            {
                stack.Push(tempStack.Pop());
            }
        }

        /// <summary>
        /// Clears both the visible search text and the filter the browser applies.
        /// </summary>
        private void ClearSearch()
        {
            _searchTextBox.Clear();
            _browser.SearchString = string.Empty;
        }

         /// <summary>
         /// Queued at Normal priority, so building starts after the calling handler (Window_Loaded
         /// or the startup OK button) returns.
         /// </summary>
         private void InitializeLabelBrowser()
        {
            // start an async call to do the site creation
            Application dispatcher = Application.Current;
            dispatcher.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                              new System.Windows.Threading.DispatcherOperationCallback(InitializeLabelBrowserAsync), null);
        }

        /// <summary>
        /// Reads the command-line values, builds sites and tree through InitializePrintSites, and
        /// applies view settings. The ordering matters: CreatePrintSites needs the command-line
        /// fields set first.
        /// </summary>
        private object InitializeLabelBrowserAsync(object escMessage)
        {
            BusyCursor.Wait();

            _browser.ShowExtension = _appData.ShowFileExtension;
            _showExtensionButton.IsChecked = _browser.ShowExtension;

            _commandLineRootFolderName = GetCommandLineString("RootFolderName");
            _commandLineFolder = GetCommandLineString("Folder");
            _commandLineInstructionalText = GetCommandLineString("InstructionalText");
            // /Title= is the fallback when /InstructionalText= is not given.
            if(string.IsNullOrEmpty(_commandLineInstructionalText))
            {
                _commandLineInstructionalText = GetCommandLineString("Title");
            }
            _labelTitle.Text = string.IsNullOrEmpty(_commandLineInstructionalText) ? _appData.SiteTitle : _commandLineInstructionalText;

            // create the sites
            InitializePrintSites();

            // With the tree visible, the home button is hidden, because the tree's root nodes
            // stand in for the home page.
            if (_appData.ShowNavigationTree)
            {
                // Hide the home button if the navigator is visible;
                _historyNavigator.IsHomeButtonVisible = false;
            }

            {
                // setup the default number of columns
                int columns = _appData.TileViewColumns;
                // Only 1 to 5 columns are applied; any other value leaves the browser's own
                // default.
                if (columns > 0 && columns <= 5)
                {
                    _browser.TileViewColumns = columns;
                }
            }
             
            ArrangeBrowserItems(_appData.LastArrangeItems);

            UpdateLabelBrowser();

            return null;
        }

        /// <summary>
        /// Returns the value of the first argument shaped "/Name=value", matching the name ignoring
        /// case, with double quotes trimmed from both ends. /Folder="C:\Labels" gives C:\Labels.
        /// Returns null when the argument is absent, and an empty string for "/Folder=".
        /// </summary>
        private string GetCommandLineString(string argumentName)
        {
            string findArgument = "/" + argumentName + "=";
            foreach (string argument in Environment.GetCommandLineArgs())
            {
                if (argument.StartsWith(findArgument, StringComparison.InvariantCultureIgnoreCase))
                {
                    return argument.Substring(findArgument.Length).Trim(new Char[] {'"'});
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the home page. Site data events are detached, the current site is cleared, and
        /// one HomeItem per library is listed with folder tooltips. Library details are requested
        /// asynchronously, and the page is scrolled to the top.
        /// </summary>
        private void SetViewForHomeSite()
        {            
            ClearCurrentSiteDataEvents();
            ShowBreadCrumb(false);

            SetCurrentSite(null);
            ClearSearch();

            // clear the browser items
            _browser.Clear();
            _browser.ErrorText = string.Empty;
            _browser.Sorter = null;

            // No tree node stays selected while the home page shows.
            _folderTreeViewNavigator.ClearSelectedItem();

            foreach (ISite site in _homeSites)
            {
                HomeItem browserHomeItem = new HomeItem { Name = site.Name, Data = site };

                // assign various properties
                browserHomeItem.ShowToolTip = _appData.ShowInformationOnHover;
                browserHomeItem.ShowInfo = _appData.ShowFileInformation;
                browserHomeItem.ShowComment = _appData.ShowFileComments;

                // set up the custom control to use
                browserHomeItem.CustomToolTipResourceDictionary = _folderToolTipView;

                _browser.Items.Add(browserHomeItem);

                // Fills the item's SiteData in the background when the library root can be read.
                GetSiteInformation(browserHomeItem);
            }


            // With the tree visible, home pages are not recorded in history;
            // DeleteHomeHistoryStackItems applies the same rule.
            if (_appData.ShowNavigationTree == false)
            {
                AddHistoryItem(null, string.Empty, false);
            }

            _browser.Resources = _homeView;
            _labelTitle.Text = string.IsNullOrEmpty(_commandLineInstructionalText) ? _appData.SiteTitle : _commandLineInstructionalText;

            _browser.BrowserListBoxScrollBarVerticalOffset = 0;
            _browser.RefreshBrowser();
        }

        /// <summary>
        /// Shows the first-run window over the main grid. It spans rows 0 to 2 (RowSpan 3), the
        /// same area as the cover panel. OK adds a library and Exit closes the main window.
        /// </summary>
        private void OpenStartUpWindow()
        {
            StartupWindow startupWindow = new StartupWindow(_mainGrid);
            startupWindow.OKButtonClick += StartupWindow_OKButtonClick;
            startupWindow.ExitButtonClick += StartupWindow_ExitButtonClick;

            try
            {
                Splash.Instance.Close();
            }
            catch (Exception)
            {
            }

            Activate();

            // Setup position of the startup window. This is the same as gridCoverPanel row
            startupWindow.SetValue(Grid.RowProperty, 0);
            startupWindow.SetValue(Grid.RowSpanProperty, 3);

            startupWindow.Show();
        }

        /// <summary>
        /// Keeps a parent's children ordered by NaturalStringComparer on DisplayName. When the new
        /// name compares at or after the last child, it is appended at once. Otherwise it goes
        /// before the first child that compares greater, so names that compare equal end up after
        /// the existing ones. Children must already be ordered for this to hold.
        /// </summary>
        private void FolderNavigatorAddSortedChild(IFolderNode parentFolder, IFolderNode childToAdd)
        {
            if (parentFolder == null || childToAdd == null)
            {
                return;
            }

            NaturalStringComparer stringComparer = new NaturalStringComparer();

            if (parentFolder.Children.Count == 0 || stringComparer.Compare(parentFolder.Children[parentFolder.Children.Count - 1].DisplayName, childToAdd.DisplayName) <= 0)
            {
                parentFolder.Children.Add(childToAdd);
            }
            else
            {
                for (int index = 0; index < parentFolder.Children.Count; index++)
                {
                    if (stringComparer.Compare(parentFolder.Children[index].DisplayName, childToAdd.DisplayName) > 0)
                    {
                        parentFolder.Children.Insert(index, childToAdd);
                        break;
                    }
                }
            }
        }
                    
        /// <summary>
        /// Opens a library at its root. The path is set before the request, so the callback can
        /// tell whether the user moved on. Unreadable roots remove the library and return home.
        /// With the tree shown and a root with no files, the first subfolder opens instead.
        /// </summary>
        private void SetViewForSite(ISite site)
        {
            CurrentPathBeingShown = new Seagull.Repository.Path(site.RootFolder);
            _breadCrumb.RootName = site.Name;
            _breadCrumb.RootPath = site.RootFolder;

            // start a get data thread that we'll catch when it's ready;
            BusyCursor.Wait();
            site.GetDataAsyncForPath(site.RootFolder, true, 
                (path, e) =>
                {
                    // The site becomes current even when reading failed, before the null check
                    // below.
                    SetCurrentSite(site);

                    if (e.SiteData == null)
                    {
                        // A library whose root cannot be read is dropped from _homeSites, but not
                        // disposed.
                        RemoveSiteFromCollection(site);

                        // failure to read to the home base. 
                        HomeButtonClicked(null, null);
                        return;
                    }

                    // make sure we're wanting to transition to this folder.
                    if(CurrentPathBeingShown.Equals(path, StringComparison.CurrentCultureIgnoreCase) == false)
                    {
                        // A newer navigation replaced this request, so its result is discarded.
                        return;
                    }

                    // If there are no files AND only folders that means this is the root and folders are hidden
                    // Just go to the next folder in the list.
                    if (e.SiteData.Files.Count > 0 || _appData.ShowNavigationTree == false)
                    {
                        _breadCrumb.SetPath(path);
                        UpdateCurrentSiteDataEvents(e.SiteData);
                        SetLabelBrowserItemsForFolder(e.SiteData);
                        // AddHistoryItem compares against this root, so with one library the root
                        // entry is recorded as a home entry.
                        _singleSiteRootPath = site.RootFolder;
                        SetFolderNavigatorFolders(site.RootFolder, true);
                        AddHistoryItem(site, site.RootFolder, true);
                        ShowViewButtons(true);
                    }
                    else
                    {
                        // no files. just folders. 
                        if (e.SiteData.Folders.Count > 0)
                        {
                            // The first folder in the returned data is opened in place of the
                            // empty root.
                            ViewFolder(site as Site, e.SiteData.Folders[0]);
                        }
                        else
                        {
                            // no folders or files. Can't do anything here.
                            SetFolderNavigatorFolders(site.RootFolder, true);
                            this._breadCrumb.SetPath(path);
                            SetLabelBrowserItemsForFolder(e.SiteData);
                            AddHistoryItem(site, site.RootFolder, true);
                        }

                    }
                }
            );
        }

        /// <summary>
        /// Records a home entry when site is null, or when there is one library and folder equals
        /// its root exactly. Because &amp;&amp; binds tighter than ||, the count test applies only
        /// to the second case. All other cases record a SiteHistoryItem.
        /// </summary>
        private void AddHistoryItem(ISite site, string folder, bool showRooFolder)
        {
            if (site == null || _homeSites.Count == 1 && _singleSiteRootPath.Equals(folder))
            {
                _historyNavigator.AddHistoryItem(
                    new HomeHistoryItem
                    {
                        Site = null,
                        Folder = folder,
                        ShowRootFolder = showRooFolder
                    });
            }
            else
            {
                _historyNavigator.AddHistoryItem(
                    new SiteHistoryItem
                    {
                        Site = site,
                        Folder = folder,
                        ShowRootFolder = showRooFolder
                    });
            }
        }

        /// <summary>
        /// Only site entries keep a scroll offset. Home and setup entries are left unchanged.
        /// </summary>
        private void UpdateCurrentHistoryItemVerticalOffset(double currentOffset)
        {
            // store the vertical scroll bar offset if we're on the home page
            HistoryItem currentHistoryItem = _historyNavigator.CurrentNavigationItem as HistoryItem;
            if (currentHistoryItem != null && currentHistoryItem is SiteHistoryItem)
            {
                (currentHistoryItem as SiteHistoryItem).VerticalScrollBarOffset = currentOffset;
            }
        }

        /// <summary>
        /// Handlers on the old site are removed first, so events reach Main from at most one site.
        /// A null site removes the centered image and hides the breadcrumb. A Site sets the
        /// breadcrumb root and a sorter that matches its SortBy.
        /// </summary>
        private void SetCurrentSite(ISite site)
        {
            if (_currentSite != null)
            {
                _currentSite.FolderChanged -= CurrentSite_FolderChanged;
                _currentSite.SiteDeleted -= CurrentSite_SiteDeleted;
            }

            _currentSite = site;

            ShowNavigationTree(_appData.ShowNavigationTree);

            if (_currentSite == null)
            {
                // With nodeHasChildren true, CreateCenteredFolderNavigatorView always takes its
                // removal branch, dropping the center image dictionary if present.
                CreateCenteredFolderNavigatorView(null, true);
                ShowBreadCrumb(false);
            }
            else
            {
                Site library = site as Site;
                ShowBreadCrumb(true);
                if (library != null)
                {
                    _breadCrumb.RootName = site.Name;
                    _breadCrumb.RootPath = site.RootFolder;
                    if (library.SortBy == DocumentLibrary.Site.SortFlags.ByFileType)
                    {
                        _browser.Sorter = new DocumentBrowserSorter.CompareByType();
                    }
                    else if (library.SortBy == DocumentLibrary.Site.SortFlags.ByName)
                    {
                        _browser.Sorter = new DocumentBrowserSorter.CompareByName();
                    }
                }

                // Folder and deletion events from the new site update the tree, the browser and
                // the home list.
                _currentSite.FolderChanged += CurrentSite_FolderChanged;
                _currentSite.SiteDeleted += CurrentSite_SiteDeleted;
            }
        }

        /// <summary>
        /// When the current library is deleted, it leaves _homeSites and the home page is rebuilt.
        /// </summary>
        private void CurrentSite_SiteDeleted(object sender, EventArgs e)
        {
            Site site = sender as Site;
            if (site != null)
            {
                RemoveSiteFromCollection(site);
            }

            SetViewForHomeSite();
        }

        /// <summary>
        /// Removes the first site whose SiteId matches, under a lock on the list. A missing site
        /// changes nothing, and the site is not disposed.
        /// </summary>
        private void RemoveSiteFromCollection(ISite site)
        {
            lock (_homeSites)
            {
                bool siteFound = false;
                int siteIndex = 0;
                for (; siteIndex < _homeSites.Count; siteIndex++)
                {
                    if (_homeSites[siteIndex].SiteId == site.SiteId)
                    {
                        siteFound = true;
                        break;
                    }
                }

                if(siteFound)
                {
                    _homeSites.RemoveAt(siteIndex);
                }
            }
        }

        /// <summary>
        /// Loads a folder tile's contents in the background and stores them in its SiteData. Errors
        /// or missing data leave SiteData unset.
        /// </summary>
        private void GetSubFolderInformation(DocumentBrowserItem browserFolderItem)
        {
            if (browserFolderItem != null && browserFolderItem.Data != null)
            {
                RepositoryFolder browserFolder = browserFolderItem.Data as RepositoryFolder;
                if (browserFolder != null && _currentSite != null)
                {
                    _currentSite.GetDataAsyncForPath(browserFolder.FullName, true,
                        (path, e) =>
                        {
                            if (e.SiteData == null || e.Exception != null)
                            {
                                return;
                            }

                            browserFolderItem.SiteData = e.SiteData;
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Same as GetSubFolderInformation, but for a library's root on the home page.
        /// </summary>
        private void GetSiteInformation(HomeItem browserHomeItem)
        {
            if (browserHomeItem != null && browserHomeItem.Data != null)
            {
                Site site = browserHomeItem.Data as Site;

                if (site != null)
                {
                    site.GetDataAsyncForPath(site.RootFolder, true,
                        (path, e) =>
                        {
                            if (e.SiteData == null || e.Exception != null)
                            {
                                return;
                            }

                            browserHomeItem.SiteData = e.SiteData;
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Replaces the browser contents with the files, then the subfolders when ShowFolders is
        /// set. Each folder starts its own background load. An empty result shows the no-items
        /// text. The saved offset is applied after the refresh and then reset to 0.
        /// </summary>
        private void SetLabelBrowserItemsForFolder(SiteData siteData)
        {
            if (siteData == null)
            {
                return;
            }

            _browser.Clear();
            ClearSearch();
            _browser.ErrorText = string.Empty;

            // add all the files
            foreach (RepositoryFile file in siteData.Files)
            {
                _browser.Items.Add(CreateDocumentBrowserItem(file));
            }

            // add all the folders
            if (_appData != null && _appData.ShowFolders)
            {
                for (int folderIndex = 0; folderIndex < siteData.Folders.Count; folderIndex++)
                
                {
                    RepositoryFolder folder = siteData.Folders[folderIndex];
                    if (folder != null)
                    {
                        DocumentBrowserItem childBrowserItem = CreateDocumentBrowserItem(folder);
                        _browser.Items.Add(childBrowserItem);
                        GetSubFolderInformation(childBrowserItem);
                    }
                }
            }

            // handle the case where we've moved back to the original page
            if (_browser.Items.Count == 0)
            {
                _browser.ErrorText = Properties.Resources.Message_NoBrowserItemsFound;
            }

            // Re-applies the stored view, so a folder opens in the last chosen thumbnail or tile
            // layout.
            SetBrowserView(_appData.CurrentSiteView);
            _browser.RefreshBrowser();
            _browser.BrowserListBoxScrollBarVerticalOffset = _browserVerticalOffset;
            _browserVerticalOffset = 0;
        }

        /// <summary>
        /// A null showRootNode leaves the tree's ShowRootNode setting unchanged.
        /// </summary>
        private void SetFolderNavigatorFolders(string pathToSelect, bool? showRootNode)
        {
            if (showRootNode.HasValue)
            {
                if (showRootNode.Value)
                {
                    _folderTreeViewNavigator.ShowRootNode = true;
                }
                else
                {
                    _folderTreeViewNavigator.ShowRootNode = false;
                }
            }

            _folderTreeViewNavigator.SetPath(pathToSelect);
        }

        /// <summary>
        /// Shows the loading node while the tree is empty and reads the library root
        /// asynchronously. Once data arrives, a root node is built. If a folder load failed
        /// meanwhile, the pending cancellation is consumed and the current site cleared.
        /// </summary>
        private void SetFolderNavigatorRootFolder(ISite site, string folder, bool showRootFolder)
        {
            if (_folderTreeViewNavigator.RootNodes.Count < 1)
            {
                _folderTreeViewNavigator.ShowLoadingNode = true;
            }


            site.GetDataAsyncForPath(site.RootFolder, true,
                (path, e) =>
                {
                    if (e.SiteData == null || e.Exception != null)
                    {
                        return;
                    }

                    // add the site to the navigator
                    SetFolderNavigatorRootFolder(site, e.SiteData, site.Title);
                    // The node is added before the flag is checked, so a cancelled load still
                    // leaves its root in the tree.
                    if (_cancelFolderNavigatorProcessing)
                    {
                        _cancelFolderNavigatorProcessing = false;
                        _folderTreeViewNavigator.ShowLoadingNode = false;
                        SetCurrentSite(null);
                        return;
                    }

                    if (_folderTreeViewNavigator.RootNodes.Count > 0)
                    {
                        // turn off the loading node.
                        _folderTreeViewNavigator.ShowLoadingNode = false;
                    }
                }
            );
        }

        /// <summary>
        /// Builds a root node marked as populated, with its first-level folders in sorted order.
        /// Each child shows a loading bar until its own children arrive. Exact, case-sensitive path
        /// equality with the current path decides selection. Roots are appended when their
        /// callbacks finish, so their order follows completion.
        /// </summary>
        private void SetFolderNavigatorRootFolder(ISite site, SiteData siteData, string title)
        {
            if (siteData == null || siteData.RootFolder == null)
            {
                return;
            }

            FolderNode tempNode = new FolderNode(title, siteData.RootFolder.FullName, new LocationData(site, siteData.RootFolder.FullName, siteData.RootFolder), null);
            tempNode.ChildrenPopulated = true;
            if (CurrentPathBeingShown != null && CurrentPathBeingShown.ToString().Equals(tempNode.FullPath))
            {
                tempNode.IsSelected = true;
            }

            bool currentPathIsChild;
            foreach (RepositoryFolder folder in siteData.Folders)
            {
                currentPathIsChild = false;
                if (CurrentPathBeingShown != null && CurrentPathBeingShown.ToString().Equals(folder.FullName))
                {
                    currentPathIsChild = true;
                }

                FolderNavigatorAddSortedChild(
                    tempNode,
                    new FolderNode(
                        folder.Name,
                        folder.FullName,
                        new LocationData(site, folder.FullName, folder),
                        tempNode)
                        {
                            ShowLoadingBar = true,
                            IsSelected = currentPathIsChild
                        });
            }

            // Grandchildren and previews are fetched on pool threads after the node is built.
            PrePopulateFolderNodeThread(tempNode);
            PrePopulateFolderNodeImageThread(tempNode, true);

            _folderTreeViewNavigator.RootNodes.Add(tempNode);
        }

        /// <summary>
        /// On a pool thread, loads each child's children one after another. PrePopulateFolderNode
        /// finishes its UI update through a synchronous Dispatcher.Invoke, so each child's count
        /// can be read right after. nodeHasChildren then decides the centered image.
        /// </summary>
        private void PrePopulateFolderNodeThread(IFolderNode folderNode)
        {
            if (folderNode == null || folderNode.Children.Count == 0)
            {
                return;
            }

            bool nodeHasChildren = false;

            ThreadPool.QueueUserWorkItem(
                (o) =>
                {
                    for (int i = 0; i < folderNode.Children.Count; i++)
                    {
                        IFolderNode child = folderNode.Children[i];
                        if (child != null)
                        {
                            PrePopulateFolderNode(child);

                            if(child.Children.Count > 0)
                            {
                                nodeHasChildren = true;
                            }
                        }
                    }

                    CreateCenteredFolderNavigatorView(folderNode, nodeHasChildren);
                }
            );

        }

        /// <summary>
        /// The center image dictionary is added only when all of these hold: folderNode is a root
        /// node, no child has children, images are on, and the top-dock dictionary is merged. The
        /// flag named imageDockToTopEnabled is true when TopDockPanelDockLocation.xaml is absent.
        /// Every other case removes the dictionary if present. The changes run through
        /// Dispatcher.Invoke because callers include pool threads.
        /// </summary>
        private void CreateCenteredFolderNavigatorView(IFolderNode folderNode, bool nodeHasChildren)
        {
            // only show when it's the root node and we don't have any child directories
            bool imageDockToTopEnabled = (FolderTreeNavigatorMergedDictionaryIndex("TopDockPanelDockLocation.xaml") == -1);

            int resourceIndex = FolderTreeNavigatorMergedDictionaryIndex("FolderViewCenterImage.xaml");
            if (nodeHasChildren == false && _folderTreeViewNavigator.RootNodes.Contains(folderNode) && _appData.ImageLocation != AppData.ImageDockLocation.None && imageDockToTopEnabled == false)
            {
                // add it in since it doesn't exist
                if (resourceIndex == -1)
                {
                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Normal,
                        new ThreadStart(
                                () =>
                                    {
                                        _folderTreeViewNavigator.Resources.MergedDictionaries.Add(
                                            new ResourceDictionary
                                                {
                                                    Source = new Uri("/LanleTia;component/UI/Views/FolderViewCenterImage.xaml", UriKind.Relative)
                                                });
                                    }
                            ));
                }
            }
            else
            {
                if (resourceIndex > -1)
                {
                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Normal,
                        new ThreadStart(
                                delegate
                                    {
                                        _folderTreeViewNavigator.Resources.MergedDictionaries.RemoveAt(resourceIndex);

                                    }
                            ));
                }
            }
        }

        /// <summary>
        /// Loads a node's children synchronously through its LocationData site, so callers run it
        /// off the UI thread. It returns at once when no site is current, or when the node is
        /// already loading or loaded.
        /// </summary>
        private void PrePopulateFolderNode(IFolderNode child)
        {
            if (child == null || _currentSite == null)
            {
                return;
            }

            if (child.ChildrenPopulating || child.ChildrenPopulated)
            {
                return;
            }

            if (child.Data != null && child.Data is LocationData)
            {
                LocationData childLocationData = child.Data as LocationData;

                // Set before the read, so later calls see the node as in progress and return.
                child.ChildrenPopulating = true;
                SiteData data = childLocationData.Site.GetDataForPath(child.FullPath, true);
                UpdatedFolderNodesChildren(child, data);
            }
        }

        private void PrePopulateFolderNodeImageThread(IFolderNode folderNode, bool isRootNode)
        {
            if (folderNode == null || (folderNode.Children.Count == 0 && !isRootNode))
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(
                (o) =>
                {
                    if (isRootNode)
                    {
                        DocumentItemWorker.GetPreviewAndComment(folderNode);
                    }

                    for (int i = 0; i < folderNode.Children.Count; i++)
                    {
                        DocumentItemWorker.GetPreviewAndComment(folderNode.Children[i]);
                    }
                }
            );
        }

        /// <summary>
        /// Must change nodes on the UI thread. Calls from other threads re-enter it through a
        /// synchronous Dispatcher.Invoke. Folders whose names are not yet children are appended in
        /// data order, not sorted. The loading flags are cleared even for null or empty data, so a
        /// failed read still ends the loading bar.
        /// </summary>
        private void UpdatedFolderNodesChildren(IFolderNode nodeToUpdate, SiteData siteData)
        {
            if (nodeToUpdate == null)
            {
                return;
            }

            if (Application.Current.Dispatcher.CheckAccess())
            {
                bool doUpdate = true;

                if (siteData == null || siteData.Folders == null || siteData.Folders.Count == 0)
                {
                    doUpdate = false;
                }

                if (doUpdate)
                {
                    foreach (RepositoryFolder folder in siteData.Folders)
                    {
                        if (nodeToUpdate.ContainsChild(folder.Name) == false)
                        {
                            bool currentPathIsChild = false;
                            if (CurrentPathBeingShown != null && CurrentPathBeingShown.ToString().Equals(folder.FullName))
                            {
                                currentPathIsChild = true;
                            }

                            // The new node's site comes from siteData.Owner, cast to ISite.
                            nodeToUpdate.Children.Add(
                                    new FolderNode(folder.Name,
                                                   folder.FullName,
                                                   new LocationData((ISite)siteData.Owner, folder.FullName, folder),
                                                   nodeToUpdate) { IsSelected = currentPathIsChild }
                                );

                        }
                    }
                }

                nodeToUpdate.ShowLoadingBar = false;
                nodeToUpdate.ChildrenPopulated = true;
                nodeToUpdate.ChildrenPopulating = false;
            }
            else
            {
                Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new ThreadStart(
                        delegate
                        {
                            UpdatedFolderNodesChildren(nodeToUpdate, siteData);

                        }
                    ));
            }

        }

        /// <summary>
        /// siteData must not be null. Handlers move from the previous folder's data to this one, so
        /// only the folder on screen feeds the browser.
        /// </summary>
        private void UpdateCurrentSiteDataEvents(SiteData siteData)
        {
            ClearCurrentSiteDataEvents();

            _currentSiteData = siteData;
            _currentSiteData.FilesChanged += SiteData_FilesChanged;
            _currentSiteData.FoldersChanged += SiteData_FoldersChanged;
        }

        /// <summary>
        /// Detaches from the folder data on screen, if any, without clearing the field.
        /// </summary>
        private void ClearCurrentSiteDataEvents()
        {
            if (_currentSiteData != null)
            {
                _currentSiteData.FilesChanged -= SiteData_FilesChanged;
                _currentSiteData.FoldersChanged -= SiteData_FoldersChanged;
            }
        }

        /// <summary>
        /// Builds a browser tile. The "FileType" entry must be present on a file's FileInfo or a
        /// folder's DirectoryInfo. Its default image shows until a preview arrives. Files with a
        /// "Revision" key get the librarian tooltip, and other files the file-system tooltip.
        /// </summary>
        private DocumentBrowserItem CreateDocumentBrowserItem(RepositoryItem repoItem)
        {
            DocumentBrowserItem childBrowserItem = new DocumentBrowserItem(repoItem.Name) { Data = repoItem };

            // assign various properties
            childBrowserItem.ShowToolTip = _appData.ShowInformationOnHover;
            childBrowserItem.ShowInfoInToolTip = _appData.ShowFileInformation;
            childBrowserItem.ShowCommentInToolTip = _appData.ShowFileComments;

            // just an initialization of the filetype. This allows cache retrieval of previews
            if (repoItem is RepositoryFile)
            {
                RepositoryFile file = repoItem as RepositoryFile;
                childBrowserItem.Image = file.FileInfo.GetPropertyValue<FileTypeBase>("FileType").DefaultImage;
                if (file.FileInfo.ContainsKey("Revision"))
                {
                    childBrowserItem.CustomToolTipResourceDictionary = _librarianFileToolTipView;
                }
                else
                {
                    childBrowserItem.CustomToolTipResourceDictionary = _fileSystemFileToolTipView;
                }
            }
            else if (repoItem is RepositoryFolder)
            {
                RepositoryFolder repoFolder = repoItem as RepositoryFolder;

                childBrowserItem.Image = repoFolder.DirectoryInfo.GetPropertyValue<FileTypeBase>("FileType").DefaultImage;
                childBrowserItem.IsFolder = true;
                childBrowserItem.CustomToolTipResourceDictionary = _folderToolTipView;
            }

            return childBrowserItem;
        }

        /// <summary>
        /// Folders added by a change event also start loading their contents, like folders listed
        /// when a folder opens.
        /// </summary>
        private void AddItemToBrowser(RepositoryItem item)
        {
            DocumentBrowserItem newBrowserItem = CreateDocumentBrowserItem(item);
            _browser.Items.Add(newBrowserItem);

            if (item is RepositoryFolder)
            {
                GetSubFolderInformation(newBrowserItem);
            }

            _browser.RefreshBrowser();
        }

        private void RemoveItemFromBrowser(RepositoryItem item)
        {
            RemoveItemFromBrowserByName(item.Name);
        }

        /// <summary>
        /// Compares names ignoring case. When several items match, the loop keeps the last one, so
        /// one call removes a single item: the later of two named "A". An empty name or no match
        /// changes nothing.
        /// </summary>
        private void RemoveItemFromBrowserByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            IBrowserItem itemToRemove = null;
            for (int index = 0; index < _browser.Items.Count; index++)
            {
                if (_browser.Items[index].Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    itemToRemove = _browser.Items[index];
                }
            }

            if (itemToRemove != null)
            {
                _browser.Items.Remove(itemToRemove);
                _browser.RefreshBrowser();
            }
        }

        /// <summary>
        /// View all items within the folder.
        /// </summary>
        /// <param name="folder">The folder to view.</param>
        private void ViewFolder(Site site, RepositoryFolder folder)
        {
            // A null folder is ignored.
            if (folder == null)
            {
                return;
            }

            ViewFolder(site, folder.FullName);
        }

        /// <summary>
        /// Makes site current, records the requested path and sets a wait cursor before the
        /// asynchronous read. The callback ignores data for a path no longer requested. Success
        /// updates breadcrumb, history, events, browser and tree. An exception shows a message and
        /// arms the tree cancellation. The cursor is reset in every case.
        /// </summary>
        private void ViewFolder(Site site, string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            if (site == null)
            {
                return;
            }

            Path newPath = new Path(folderPath);

            SetCurrentSite(site);

            CurrentPathBeingShown = newPath;

            Mouse.OverrideCursor = Cursors.Wait;
            site.GetDataAsyncForPath(CurrentPathBeingShown.ToString(), true, 
                (path, e) =>
                {
                    if (e.SiteData != null && CurrentPathBeingShown.Equals(path, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ShowBreadCrumb(true);
                        _breadCrumb.SetPath(path);

                        // store the vertical scroll bar offset
                        UpdateCurrentHistoryItemVerticalOffset(_browser.BrowserListBoxScrollBarVerticalOffset);

                        // The old entry's offset is saved before this call makes the new entry
                        // current, so the order matters.
                        AddHistoryItem(site, path, _folderTreeViewNavigator.ShowRootNode);
                        UpdateCurrentSiteDataEvents(e.SiteData);
                        SetLabelBrowserItemsForFolder(e.SiteData);
                        ShowViewButtons(true);

                        SetFolderNavigatorFolders(path, true);
                    }
                    else if(e.Exception != null)
                    {
                        // A pending tree load sees this flag and clears the current site.
                        _cancelFolderNavigatorProcessing = true;
                        MessageBox.Show(string.Format(Properties.Resources.Message_NavigationToFolderFailed, path), Properties.Resources.Control_MainWindowTitle); 
                    }

                    // Null data without an exception changes nothing but the cursor.
                    Mouse.OverrideCursor = null;
                }
            );
        }

        /// <summary>
        /// Creates the print sites from the configured libraries and command line.
        /// </summary>
        private void CreatePrintSites()
        {
            // destroy current pages
            _browser.Clear();

            // destroy previous sites
            foreach (ISite site in _homeSites)
            {
                // All existing sites are disposed and the list emptied, so the rebuild starts from
                // nothing.
                site.Dispose();
            }

            _homeSites.Clear();

            // The list that later becomes sites. A library targeted by the command line goes in as
            // a clone, so overriding its location leaves the saved settings untouched.
            List<PrintSiteData> printSites = new List<PrintSiteData>();
            bool foundCommandLineTarget = false;

            if (_appData.PublicLibraries.PrintSiteDataCollection != null)
            {
                foreach (PrintSiteData data in _appData.PublicLibraries.PrintSiteDataCollection)
                {
                    // Only the first library matching the command line is treated as the target.
                    if (foundCommandLineTarget == false && IsCommandLineDocumentTarget(data))
                    {
                        foundCommandLineTarget = true;
                        PrintSiteData clone = (PrintSiteData)data.Clone();
                        _lastDocumentLibraryDisplayedId = clone.Id;

                        if (!string.IsNullOrEmpty(_commandLineFolder) && !clone.Location.Equals(_commandLineFolder, StringComparison.CurrentCultureIgnoreCase))
                        {
                            clone.Location = _commandLineFolder;
                        }

                        printSites.Add(clone);
                    }
                    else
                    {
                        printSites.Add(data);
                    }
                }
            }

            // Without /RootFolderName but with an unmatched /Folder, a clone of one library points
            // at that folder. That library is the one first in LibrarySortOrder, or else the first
            // in the list. It then becomes the library ShowDefaultView reopens.
            if (string.IsNullOrEmpty(_commandLineRootFolderName))
            {
                // if no command line target has been found show the last site.
                if (foundCommandLineTarget == false && !string.IsNullOrEmpty(_commandLineFolder))
                {
                    if (_appData.LibrarySortOrder != null && _appData.LibrarySortOrder.Count > 0 && printSites.Count > 0)
                    {
                        for (int i = 0; i < printSites.Count; i++)
                        {
                            if (printSites[i].Id == _appData.LibrarySortOrder[0])
                            {
                                PrintSiteData clone = (PrintSiteData)printSites[i].Clone();
                                if (!string.IsNullOrEmpty(_commandLineFolder))
                                {
                                    clone.Location = _commandLineFolder;
                                }
                                _lastDocumentLibraryDisplayedId = clone.Id;
                                printSites[i] = clone;   
                            }
                        }
                
                    }
                    else
                    {
                        // Grab the first site and replace the folder with the command line
                        if (printSites.Count > 0)
                        {
                            PrintSiteData clone = (PrintSiteData)printSites[0].Clone();
                            if (!string.IsNullOrEmpty(_commandLineFolder))
                            {
                                clone.Location = _commandLineFolder;
                            }
                            printSites[0] = clone;
                        }
                    }
                }
            }
            else
            {
                // A /RootFolderName that matches no library name produces a message. The libraries
                // are still shown unchanged.
                if (foundCommandLineTarget == false)
                {
                    // target was not found, show message
                    MessageBox.Show(string.Format(Properties.Resources.Message_CommandLineRootFolderNotFound, _commandLineRootFolderName), Properties.Resources.Control_MainWindowTitle, MessageBoxButton.OK);
                }
            }

            // Root paths are not initialized here; ShowDefaultView does that. Libraries the user
            // may not see are dropped by AddSiteToSiteCollection.
            foreach (PrintSiteData data in printSites)
            {
                AddSiteToSiteCollection(data, false);
            }
        }
        
        /// <summary>
        /// With /RootFolderName set, only an exact, case-sensitive name match counts and /Folder is
        /// not checked. Otherwise a non-empty /Folder must equal the library location, ignoring
        /// case.
        /// </summary>
        private bool IsCommandLineDocumentTarget(PrintSiteData data)
        {
            if (!string.IsNullOrEmpty(_commandLineRootFolderName))
            {
                if (data.Name.Equals(_commandLineRootFolderName, StringComparison.CurrentCulture))
                {
                    return true;
                }
            }
            else if (!string.IsNullOrEmpty(_commandLineFolder) && data.Location.Equals(_commandLineFolder, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Public libraries are always visible. Others need the current Windows account's SID, or
        /// one of its group SIDs, in ValidVisibleUsers, so a private library with an empty list is
        /// hidden. Visible sites are inserted at their LibrarySortOrder index when it is below the
        /// current count, else appended. With order [B,A], adding A to [B] appends it; adding B to
        /// [A] inserts it at 0.
        /// </summary>
        private Site AddSiteToSiteCollection(PrintSiteData siteData, bool initilizeRootPath)
        {
            // check if the site is available to for the current user.
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();

            bool addSite = true;
            if (!siteData.IsPublicRootFolder)
            {
                addSite = false;
                if (siteData.ValidVisibleUsers != null && siteData.ValidVisibleUsers.Count > 0)
                {
                    foreach (UserAccountInfo user in siteData.ValidVisibleUsers)
                    {
                        // check whether the current user is one of the visible users.
                        SecurityIdentifier userSID = new SecurityIdentifier(user.SID);
                        // SecurityIdentifier equality compares SID values, not references.
                        if (currentIdentity.User == userSID)
                        {
                            addSite = true;
                            break;
                        }
                    }

                    if (!addSite)
                    {
                        // go through the groups and add site if the groups match.
                        foreach (IdentityReference group in currentIdentity.Groups)
                        {
                            if (group is SecurityIdentifier)
                            {
                                SecurityIdentifier securityGroupIdentifier = group as SecurityIdentifier;
                                if (securityGroupIdentifier != (SecurityIdentifier)null)
                                {
                                    foreach (UserAccountInfo user in siteData.ValidVisibleUsers)
                                    {
                                        SecurityIdentifier groupSID = new SecurityIdentifier(user.SID);
                                        if (securityGroupIdentifier == groupSID)
                                        {
                                            addSite = true;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }


                }
            }

            if (!addSite)
            {
                // only public libraries that don't have any visible users. Everyone can see them.
                return null;
            }

            // handle sites residing locally or on the files system
            Site newSite = CreateSingleSystemSite(siteData);

            if (newSite != null)
            {
                if (initilizeRootPath)
                {
                    newSite.InitalizeRootPath();
                }

                if (_appData.LibrarySortOrder != null)
                {
                    // splice in the site after the sites that have been ordered.
                    int sortOrderIndex = _appData.LibrarySortOrder.IndexOf(siteData.Id);
                    if (sortOrderIndex != -1 && sortOrderIndex < _homeSites.Count)
                    {
                        _homeSites.Insert(sortOrderIndex, newSite);
                    }
                    else
                    {
                        _homeSites.Add(newSite);
                    }
                }
                else
                {
                    _homeSites.Add(newSite);
                }
            }

            return newSite;
        }

        /// <summary>
        /// With no sites, only the no-items text shows. With one site, the last path reopens if it
        /// lies under the root and folder navigation is on; otherwise the root opens. With several
        /// sites, the remembered library reopens once. Failing that, the first site opens when the
        /// tree is shown, or the home page otherwise.
        /// </summary>
        private void ShowDefaultView()
        {
            if (_homeSites.Count == 0)
            {
                _browser.Items.Clear(); 
                _browser.ErrorText = Properties.Resources.Message_NoBrowserItemsFound;
                _browser.RefreshBrowser();
                ShowBreadCrumb(false);
                return;
            }

            // just one site so goto just to that site
            if (_homeSites.Count == 1)
            {
                // Root paths are initialized before a site is shown.
                _homeSites[0].InitalizeRootPath();

                if (string.IsNullOrEmpty(_appData.LastSitePathShown) == false)
                {
                    // Don't go to the last site shown if it is not within this lanletia object';
                    // It may not have values set, and may have been created using command line. Take it to the root.
                    Path homePath = new Path(_homeSites[0].RootFolder);
                    Path lastSitePathShown = new Path(_appData.LastSitePathShown);
                    // The remembered path must lie under this library's root. Otherwise the root
                    // is opened instead.
                    if (lastSitePathShown.Contains(homePath))
                    {
                        if (_appData.ShowFolders || _appData.ShowNavigationTree)
                        {
                            ViewFolder(_homeSites[0] as Site, _appData.LastSitePathShown);
                        }
                        else
                        {
                            SetViewForSite(_homeSites[0]);
                        }
                    }
                    else
                    {
                        SetViewForSite(_homeSites[0]);
                    }
                }
                else
                {
                    SetViewForSite(_homeSites[0]);
                }

                ShowNavigationButtons(false);
                ShowViewButtons(true);
            }
            else
            {
                ShowNavigationTree(_appData.ShowNavigationTree);
                ShowBreadCrumb(true);
                bool showedRememberedFolder = false;

                foreach (ISite site in _homeSites)
                {
                    site.InitalizeRootPath();

                    if (showedRememberedFolder == false && _lastDocumentLibraryDisplayedId != Guid.Empty)
                    {
                        if (site.SiteId == _lastDocumentLibraryDisplayedId)
                        {
                            // A command-line target opens at its root, because its location may
                            // differ from the remembered path.
                            if (!string.IsNullOrEmpty(this._commandLineRootFolderName) || !string.IsNullOrEmpty(this._commandLineFolder))
                            {
                                SetViewForSite(site);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(_appData.LastSitePathShown))
                                {
                                    ViewFolder(site as Site, _appData.LastSitePathShown);
                                }
                                else
                                {
                                    SetViewForSite(site);
                                }
                            }
                            showedRememberedFolder = true;
                            ShowNavigationButtons(true);
                            ShowViewButtons(true);
                        }
                    }
                }

                // Cleared, so later calls such as the home button show the normal home page
                // instead of the remembered library.
                if (_lastDocumentLibraryDisplayedId != Guid.Empty)
                {
                    _lastDocumentLibraryDisplayedId = Guid.Empty;
                }

                if (!showedRememberedFolder)
                {
                    if (_appData.ShowNavigationTree)
                    {
                        SetViewForSite(_homeSites[0]);
                    }
                    else
                    {
                        SetViewForHomeSite();
                    }

                    ShowNavigationButtons(true);
                    ShowViewButtons(false);
                }
            }
        }

        /// <summary>
        /// The startup window appears only when there are no visible sites and no libraries are
        /// configured at all. Configured but hidden libraries lead to an empty browser instead.
        /// </summary>
        private void InitializePrintSites()
        {
            CreatePrintSites();
            if (_homeSites.Count == 0 && _appData.PublicLibraries.PrintSiteDataCollection.Count == 0)
            {
                OpenStartUpWindow();
                return;
            }

            // Image docking is applied before root nodes are built, because
            // CreateCenteredFolderNavigatorView checks for the top-dock dictionary.
            FolderNavigatorImageDockLocation(_appData.ImageLocation);

            foreach(ISite site in _homeSites)
            {
                SetFolderNavigatorRootFolder(site, site.RootFolder, true);
            }
            ShowDefaultView();
        }

        private Site CreateSingleSystemSite(PrintSiteData printSiteData)
        {
            Site site = null;

            try
            {
                // bail if no BarTender Library and site is of of that type.
                if (printSiteData.Location.StartsWith("lib://"))
                {
                    if (BtEditionHelper.IsBtEdition(BtEdition.ProfessionalWithLibrary, true) == false)
                    {
                        return null;
                    }
                    printSiteData.Location = printSiteData.Location.Replace('\\', '/');
                }

                site = new Site(printSiteData.Name, printSiteData.Location);
                site.Title = printSiteData.Name;
                site.SiteId = printSiteData.Id;
                site.IsPublicRootFolder = printSiteData.IsPublicRootFolder;
                // Creating the site counts as syncing it with its settings.
                printSiteData.HasChanged = false;

                // Both commands receive this window and its browser, tree and breadcrumb.
                CommandPrintLabel printLabelCommand = new CommandPrintLabel(_appData, this, _browser, _folderTreeViewNavigator, _breadCrumb);
                CommandRunCommandFile runCommandFile = new CommandRunCommandFile(_appData, this, _browser, _folderTreeViewNavigator, _breadCrumb);

                FileTypeBase fileTypeBtw = new FileTypeBtw();
                FileTypeBase fileTypeBtXml = new FileTypeBtXml();
                FileTypeBase filetypeBtBatch = new FileTypeBtBatch();

                // The shortcut type is given the three label document types it can point to.
                FileTypeLnk btwLink = new FileTypeLnk(new FileTypeBase[] { fileTypeBtw, fileTypeBtXml, filetypeBtBatch });

                FileTypeFilterer filterer = new FileTypeFilterer();
                // The library's own filter string is applied before the file types.
                filterer.FirstPassFilterString = printSiteData.FilterString;

                // add file types
                filterer.AddFileType(CreateLabelBrowserFileType(InitializeFileType(fileTypeBtw), printLabelCommand, Properties.Resources.Control_BarTenderLabelFormatDescription));
                filterer.AddFileType(CreateLabelBrowserFileType(InitializeFileType(fileTypeBtXml), runCommandFile, Properties.Resources.Control_BarTenderXMLScriptDescription));
                filterer.AddFileType(CreateLabelBrowserFileType(InitializeFileType(filetypeBtBatch), runCommandFile, Properties.Resources.Control_BarTenderBatchDescription));
                filterer.AddFileType(CreateLabelBrowserFileType(InitializeFileType(btwLink), printLabelCommand, Properties.Resources.Control_BarTenderLabelFormatDescription));

                FileTypeFolder fileTypeFolder = new FileTypeFolder();
                fileTypeFolder.StringDescription = Properties.Resources.Control_Folder;
                fileTypeFolder.StringDateModified = Properties.Resources.Control_DateModified;
                fileTypeFolder.StringFileSize = Properties.Resources.Control_FileSize;

                filterer.AddFileType(fileTypeFolder);

                site.Filterer = filterer;

            }
            catch
            {
                // Catch the exception and just return the site. Shouldn't take down lanletia if there is a problem with the contents.
            }

            return site;
        }

        /// <summary>
        /// Thumbnail create and decode sizes come from the settings for every registered file type.
        /// </summary>
        private FileTypeBase InitializeFileType(FileTypeBase fileType)
        {
            fileType.ImageCreateSize = _appData.ThumbnailCreateSize;
            fileType.ImageDecodeSize = _appData.ThumbnailDecodeSize;

            return fileType;
        }

        /// <summary>
        /// The text passed as descriptionResourceName is already resolved and is stored directly as
        /// StringDescription. The command becomes what ExecuteElementCommand runs for this type.
        /// </summary>
        private FileTypeBase CreateLabelBrowserFileType(FileTypeBase fileTypeObject, ICommand executeCommand, string descriptionResourceName)
        {
            fileTypeObject.ExecuteCommand = executeCommand;
            fileTypeObject.StringDescription = descriptionResourceName;
            fileTypeObject.StringDateModified = Properties.Resources.Control_DateModified;
            fileTypeObject.StringFileSize = Properties.Resources.Control_FileSize;

            return fileTypeObject;
        }

        /// <summary>
        /// Changes the layout only while a site is open and stores the choice in CurrentSiteView.
        /// Without a site, only the view indicator icons are reset.
        /// </summary>
        private void SetBrowserView(AppData.SiteView browserViewID)
        {
            // Don't update view if not viewing a site
            if (_currentSite != null)
            {
                UpdateViewButtons(browserViewID);

                switch (browserViewID)
                {
                    case AppData.SiteView.Thumbnail:
                        _browser.Resources = _thumbnailView;
                        _currentViewIcons.Visibility = Visibility.Visible;
                        _currentViewDetails.Visibility = Visibility.Hidden;
                        _appData.CurrentSiteView = AppData.SiteView.Thumbnail;
                        break;
                    case AppData.SiteView.Tile:
                        _browser.Resources = _tileView;
                        _currentViewIcons.Visibility = Visibility.Hidden;
                        _currentViewDetails.Visibility = Visibility.Visible;
                        _appData.CurrentSiteView = AppData.SiteView.Tile;
                        break;
                }

                _browser.RefreshBrowser();
            }
            else
            {
                _currentViewIcons.Visibility = Visibility.Visible;
                _currentViewDetails.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Any view other than thumbnail checks the tile radio button.
        /// </summary>
        private void UpdateViewButtons(AppData.SiteView browserViewID)
        {
            switch (browserViewID)
            {
                case AppData.SiteView.Thumbnail:
                    _thumbnailViewRadioButton.IsChecked = true;
                    break;
                default:
                    _thumbnailViewRadioButton.IsChecked = false;
                    break;
            }

            _tileViewRadioButton.IsChecked = !_thumbnailViewRadioButton.IsChecked;
        }

        /// <summary>
        /// Applies click and tooltip settings to the browser and to every item it shows, files and
        /// home entries alike, then refreshes.
        /// </summary>
        private void UpdateLabelBrowser()
        {
            // The click and tool tip settings may have changed in the setup; they are applied to
            // the browser and the items it shows.
            _browser.ClickWaitMilliseconds = _appData.ClickWaitMilliseconds;
            _browser.SingleClickToPrint = (_appData.ClickPrintMethod == AppData.ClickMethod.SingleClick);
            foreach (IBrowserItem item in _browser.Items)
            {
                DocumentBrowserItem documentItem = item as DocumentBrowserItem;
                if (documentItem != null)
                {
                    documentItem.ShowToolTip = _appData.ShowInformationOnHover;
                    documentItem.ShowInfoInToolTip = _appData.ShowFileInformation;
                    documentItem.ShowCommentInToolTip = _appData.ShowFileComments;
                }

                HomeItem homeItem = item as HomeItem;
                if (homeItem != null)
                {
                    homeItem.ShowToolTip = _appData.ShowInformationOnHover;
                    homeItem.ShowInfo = _appData.ShowFileInformation;
                    homeItem.ShowComment = _appData.ShowFileComments;
                }
            }
            _browser.RefreshBrowser();
        }

        /// <summary>
        /// Back and forward are visible by default, and home only without the tree. All three are
        /// hidden when show is false and neither folders nor the tree are enabled: a single library
        /// with both off has no navigation.
        /// </summary>
        private void ShowNavigationButtons(bool show)
        {
            _historyNavigator.IsBackButtonVisible = true;
            _historyNavigator.IsForwardButtonVisible = true;
            _historyNavigator.IsHomeButtonVisible = !_appData.ShowNavigationTree;

            if (!show && !_appData.ShowFolders && !_appData.ShowNavigationTree)
            {
                // hide all options.
                _historyNavigator.IsBackButtonVisible = false;
                _historyNavigator.IsForwardButtonVisible = false;
                _historyNavigator.IsHomeButtonVisible = false;
            }
        }

        /// <summary>
        /// With show false, both view radio buttons are unchecked and both view buttons disabled.
        /// With true, the check states stay as they are.
        /// </summary>
        private void ShowViewButtons(bool show)
        {
            _buttonView.Visibility = _appData.AllowChangingViewOptions ? Visibility.Visible : Visibility.Collapsed;
            _thumbnailViewRadioButton.IsChecked = (show == true) ? _thumbnailViewRadioButton.IsChecked : false;
            _tileViewRadioButton.IsChecked = (show == true) ? _tileViewRadioButton.IsChecked : false;

            _thumbnailViewButton.IsEnabled = show;
            _tileViewButton.IsEnabled = show;
        }

        private void ShowNavigationTree(bool show)
        {
            _folderTreeViewNavigator.Visibility = (show == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The breadcrumb needs ShowFolders. With one library it also stays hidden with no path and
        /// at that library's root. The title label always takes the opposite visibility.
        /// </summary>
        private void ShowBreadCrumb(bool show)
        {
            if (!_appData.ShowFolders)
            {
                show = false;
            }

            if (_homeSites.Count == 1)
            {
                if (_currentPathBeingShown == null)
                {
                    show = false;
                }
                else if (_currentPathBeingShown.Equals(_homeSites[0].RootFolder))
                {
                    show = false;
                }
            }

            _breadCrumb.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            
            // the label title has to be opposite of the breadcrumb
            _labelTitle.Visibility = show ? Visibility.Collapsed : Visibility.Visible; 
        }

        /// <summary>
        /// OnTop merges the top-dock dictionary once. Any other value removes it, and icons are
        /// turned off only for None.
        /// </summary>
        private void FolderNavigatorImageDockLocation(AppData.ImageDockLocation location)
        {
            int resourceIndex = FolderTreeNavigatorMergedDictionaryIndex("TopDockPanelDockLocation.xaml");

            if (location != AppData.ImageDockLocation.None && location == AppData.ImageDockLocation.OnTop)
            {
                if(resourceIndex == -1)
                {
                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Normal, 
                        new ThreadStart(
                                () =>
                                {
                                    _folderTreeViewNavigator.Resources.MergedDictionaries.Add(
                                        new ResourceDictionary { Source = new Uri("/LanleTia;component/UI/Views/TopDockPanelDockLocation.xaml", UriKind.Relative) });
                                }
                        ));
                }
            }
            else
            {
                if(resourceIndex > -1)
                {
                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Normal,
                        new ThreadStart(
                                delegate
                                    {
                                        _folderTreeViewNavigator.Resources.MergedDictionaries.RemoveAt(resourceIndex);

                                    }
                            )); 
                }
            }

            if (location == AppData.ImageDockLocation.None)
            {
                // turn off icons
                _folderTreeViewNavigator.ShowIcons = false;
            }
            else
            {
                _folderTreeViewNavigator.ShowIcons = true;
            }

            _folderTreeViewNavigator.Refresh();
        }

        /// <summary>
        /// Returns the index of the first merged dictionary whose Source ends with the given file
        /// name. It returns -1 when there is no match or the name is empty.
        /// </summary>
        private int FolderTreeNavigatorMergedDictionaryIndex(string resourceFileNameWithExtention)
        {
            int resourceIndex = -1;

            if (string.IsNullOrEmpty(resourceFileNameWithExtention))
            {
                return resourceIndex;
            }

            for(int index = 0; index < _folderTreeViewNavigator.Resources.MergedDictionaries.Count; index++)
            {
                if(_folderTreeViewNavigator.Resources.MergedDictionaries[index].Source != null && _folderTreeViewNavigator.Resources.MergedDictionaries[index].Source.ToString().EndsWith(resourceFileNameWithExtention))
                {
                    resourceIndex = index;
                    break;
                }
            }

            return resourceIndex;
        }

        private void UpdateViewToggles(ToggleButton toggleButton, bool isChecked)
        {
            toggleButton.IsChecked = isChecked;
        }

        /// <summary>
        /// Only with OpenDocumentsOnStartup, opens up to OpenDocumentLimit documents. Existing MRU
        /// paths come first, in order, then .btw files of the current folder not yet opened. With
        /// limit 3 and MRU [a,b], both are opened. Folder files [a,c,d] then skip a, open c, and
        /// stop at the limit.
        /// </summary>
        private void LoadBarTenderDocuments(bool loadMRU)
        {
            if (_appData == null)
            {
                return;
            }

            if (_appData.OpenDocumentsOnStartup)
            {
                TaskManager taskManager = TaskManagerSingleton.GetInstance();
                int documentCountLoaded = 0;
                bool loadedMRUItems = false;

                List<string> list = new List<string>();

                // get the ones store in MRU, so the documents don't jump positions
                if (loadMRU)
                {
                    // try placing items in their original order
                    string[] allItems = _appData.MRU;
                    loadedMRUItems = allItems != null && allItems.Length > 0;
                    if (loadedMRUItems)
                    {
                        for (int index = 0; index < allItems.Length && documentCountLoaded < _appData.OpenDocumentLimit; index++)
                        {
                            if (Repository.Exists(allItems[index]))
                            {
                                BarTenderTaskHelper.LoadBarTenderDocument(allItems[index], taskManager);
                                list.Add(allItems[index]);
                                documentCountLoaded++;
                            }
                        }
                    }
                }

                // keep loading documents off current library that are not in MRU list
                if (documentCountLoaded < _appData.OpenDocumentLimit && _currentSiteData != null)
                {
                    // start looking for new items to add
                    foreach (RepositoryFile file in _currentSiteData.Files)
                    {
                        if (file.FileInfo != null && file.FileInfo.ContainsKey("FileType"))
                        {
                            if (documentCountLoaded >= _appData.OpenDocumentLimit)
                            {
                                break;
                            }

                            FileTypeBase fileType = file.FileInfo.GetPropertyValue<FileTypeBase>("FileType");
                            if (fileType is FileTypeBtw)
                            {
                                string path = file.FullName;
                                if (string.IsNullOrEmpty(path) == false)
                                {
                                    // The duplicate check matters only after MRU items were
                                    // loaded; otherwise the list is empty anyway.
                                    if (!loadedMRUItems || !list.Contains(path))
                                    {
                                        BarTenderTaskHelper.LoadBarTenderDocument(path, taskManager);
                                        list.Add(path);
                                        documentCountLoaded++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the exception message and stack trace under a generic header.
        /// </summary>
        private void DisplayUnknownError(Exception ex)
        {
            string caption = Properties.Resources.Control_MainWindowTitle;
            string header = Properties.Resources.Message_Unknown;

            string messageDetails = header + "\n\n " + ex.Message + " \n\n" + ex.StackTrace;

            MessageBox.Show(messageDetails, caption);
        }

        /// <summary>
        /// Only BtTask_PrintPreview tasks are shown. The title names the document file, and search,
        /// history, view buttons and breadcrumb are hidden. The panel opens with a top offset of
        /// the menu bar height minus the browser's top margin minus 1, truncated to an integer.
        /// PrintPreview_Finished restores the view.
        /// </summary>
        public void ShowPrintPreview(Seagull.BarTender.PrintServer.Tasks.Task task)
        {
            BtTask_PrintPreview printPreviewTask = task as BtTask_PrintPreview;
            if (printPreviewTask != null)
            {
                _labelTitle.Text = System.String.Format(Properties.Resources.Control_PrintPreviewTitle, System.IO.Path.GetFileName(printPreviewTask.DocumentName));

                // hide the side navigator
                _folderTreeViewNavigator.SaveSelectedItem = true;
                _searchTextBox.Visibility = Visibility.Collapsed;
                _historyNavigator.Visibility = Visibility.Collapsed;
                _buttonView.Visibility = Visibility.Collapsed;
                _breadCrumb.Visibility = Visibility.Collapsed;

                _menuItemAdminSetup.IsEnabled = false;
                _printPreviewPanel.ShowPrintPreview(printPreviewTask, 0, (int)(_menuBar.ActualHeight - _browser.Margin.Top - 1));
            }
        }

        private void PrintPreview_Finished(object sender, EventArgs e)
        {
            // hide the view.
            _printPreviewPanel.Visibility = Visibility.Collapsed;
            ResetViewAfterSetUpWindowClose();
        }

        /// <summary>
        /// Does nothing if setup is already open or the user lacks the administer permission. Zoom
        /// and extension settings are saved first. A set admin password must be confirmed; only a
        /// false dialog result keeps setup closed. Then the browser is hidden, a setup entry is
        /// added to history, and _inAdminSetupMode is set.
        /// </summary>
        private void ShowSetupWindow()
        {
            if (_inAdminSetupMode)
            {
                return;
            }

            // get the current data for the site
            WriteOutSiteZoomAndView();

            SecuritySupport.ParentWindow = this;

            if (SecuritySupport.HasAdministerPermission() == false)
            {
                return;
            }

            bool openAdminWindow = true;

            BusyCursor.Wait();
            UseCommandLineValues = false;

            // do pswd secured check
            if (!string.IsNullOrEmpty(_appData.AdminPassword))
            {
                AdminPasswordWindow passwordWindow = new AdminPasswordWindow(_appData.AdminPassword);
                passwordWindow.Owner = this;
                bool? result = passwordWindow.ShowDialog();
                if (result == false)
                {
                    openAdminWindow = false;
                }
            }

            if (openAdminWindow)
            {
                _lanleTiaSetupWindow.Initialize(_appData.LastSetupTab, _appData);
                _labelTitle.Text = LanleTia.Properties.Resources.Control_AdministrativeSetupTitle;

                ShowNavigationTree(false);
                ShowBreadCrumb(false);

                _searchTextBox.Visibility = Visibility.Collapsed;
                _browserDockPanel.Visibility = Visibility.Collapsed;
                _historyNavigator.AddHistoryItem(
                    new AdminHistoryItem
                    {
                        ShowRootFolder = true,
                        AdminWindow = _lanleTiaSetupWindow
                    });
                ShowNavigationButtons(true);
                _menuItemAdminSetup.IsEnabled = false;
                _buttonView.Visibility = Visibility.Collapsed;
                _lanleTiaSetupWindow.Visibility = Visibility.Visible;

                _inAdminSetupMode = true;

                BusyCursor.Wait();
            }
        }

        /// <summary>
        /// Opens help at the LanleTiaOverview topic.
        /// </summary>
        private void ShowHelp()
        {
            LanleTia.Support.HelpUtility.ShowHelp("LanleTiaOverview");
        }

        /// <summary>
        /// In full screen the dialog is made topmost, and it is centered on the window's current
        /// bounds.
        /// </summary>
        private void ShowAbout()
        {
            BusyCursor.Wait();

            AboutDialog aboutDialog = new AboutDialog();

            // This solves the issue that the about dialog does not display wen the lanletia
            // is running in full screen mode.
            if (_fullScreen)
            {
                aboutDialog.TopMost = true;
            }

            aboutDialog.Culture = Thread.CurrentThread.CurrentCulture;
            aboutDialog.Title = Properties.Resources.Control_MainWindowTitle;
            aboutDialog.SubTitle = Properties.Resources.Control_AboutSubTitle;
            aboutDialog.CollectData();
            aboutDialog.CenterOnOwner((int)Left, (int)Top, (int)Width, (int)Height);
            aboutDialog.ShowDialog();
        }

        /// <summary>
        /// Without a current Site nothing changes. Otherwise the site's SortBy and the browser
        /// sorter are set together.
        /// </summary>
        private void ArrangeBrowserItems(AppData.ArrangeItems arrangeItemsBy)
        {
            if (_currentSite != null)
            {
                Site library = _currentSite as Site;
                if (library != null)
                {
                    if (arrangeItemsBy == AppData.ArrangeItems.ByType)
                    {
                        library.SortBy = DocumentLibrary.Site.SortFlags.ByFileType;
                        _browser.Sorter = new DocumentBrowserSorter.CompareByType();
                    }
                    else if (arrangeItemsBy == AppData.ArrangeItems.ByName)
                    {
                        library.SortBy = DocumentLibrary.Site.SortFlags.ByName;
                        _browser.Sorter = new DocumentBrowserSorter.CompareByName();
                    }
                }
            }
        }

        /// <summary>
        /// An empty stored rect or a zero size leads to default centering. Otherwise the stored
        /// bounds and window state are restored.
        /// </summary>
        private void LoadMainWindowState()
        {
            // get the last position info
            Rect lastWindowPosition = _appData.LastMainWindowPositionAndSize;
            if (lastWindowPosition != System.Windows.Rect.Empty)
            {
                // if the position is 0, 0 then we're in Citrix. If we're in citrix set the default size
                if (lastWindowPosition.Width == 0 && lastWindowPosition.Height == 0)
                {
                    SetDefaultWindowState();
                }
                else
                {
                    // set the main form position to the previous
                    Left = lastWindowPosition.Left;
                    Top = lastWindowPosition.Top;
                    Width = lastWindowPosition.Width;
                    Height = lastWindowPosition.Height;
                    WindowState = _appData.LastMainWindowState;
                }
            }
            else
            {
                SetDefaultWindowState();
            }
        }

        /// <summary>
        /// RestoreBounds holds the normal-state bounds even while maximized, so the saved size is
        /// the windowed one. An empty value is not stored.
        /// </summary>
        private void SaveMainWindowState()
        {
            if (RestoreBounds != System.Windows.Rect.Empty)
            {
                _appData.LastMainWindowPositionAndSize = RestoreBounds;
            }
            _appData.LastMainWindowState = WindowState;
        }

        /// <summary>
        /// Takes two thirds of the screen the window is on, using integer division, bounded below
        /// by 1000 by 700. A 1920×1080 screen gives 1280×720. A 1280×800 screen gives 853 and 533,
        /// so 1000×700 is used.
        /// </summary>
        private void SetDefaultWindowState()
        {
            // center the window on the screen for the first time.
            System.Windows.Forms.Screen screenToPositionOn = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            // Set the default width to be 2/3rds of the screen. 
            Width = Math.Max(_defaultWidth, screenToPositionOn.Bounds.Width * 2 / 3);

            // Set the default height to be 2/3rds of the screen. 
            Height = Math.Max(_defaultHeight, screenToPositionOn.Bounds.Height * 2 / 3);

            // center the screen
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Arrangement is always stored as ByName. The current library id and path are saved for
        /// the next start, empty when none.
        /// </summary>
        private void ShutdownApplication()
        {
            SaveMainWindowState();
            WriteOutSiteZoomAndView();
            _appData.LastArrangeItems = AppData.ArrangeItems.ByName;
            _appData.LastDocumentLibraryDisplayedId = _currentSite == null ? Guid.Empty : _currentSite.SiteId;
            _appData.LastSitePathShown = CurrentPathBeingShown == null ? string.Empty : CurrentPathBeingShown.ToString();
        }

        private void WriteOutSiteZoomAndView()
        {
            if (this._browser != null)
            {
                _appData.ZoomLevel = _browser.Zoom;
                _appData.ShowFileExtension = _browser.ShowExtension;
            }
        }

        /// <summary>
        /// Disabled limits are passed as 0 and the worker count as -1. The window's native handle
        /// must exist, which is why Window_ContentRendered calls this. ParentWindow is set both
        /// before and after StartInstance.
        /// </summary>
        private void StartBarTender()
        {
            if (_appData != null)
            {
                // set the task limits
                int openDocumentLimit = _appData.LimitOpenDocuments ? _appData.OpenDocumentLimit : 0;
                int openDocumentIdleTime = _appData.CloseUnusedDocuments ? _appData.OpenDocumentIdleTime : 0;
                int maxWorkerThreads = -1;
                IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

                // configure the PrintsStation parent window
                TaskManagerSingleton.ParentWindow = handle;

                // start the task manager
                TaskManagerSingleton.StartInstance(openDocumentLimit, openDocumentIdleTime, maxWorkerThreads);
                TaskManagerSingleton.ParentWindow = handle;
            }
        }

        /// <summary>
        /// Deletes the current task manager before starting one with the current settings.
        /// </summary>
        private void RestartBarTender()
        {
            TaskManagerSingleton.DeleteInstance();
            StartBarTender();
        }

        /// <summary>
        /// Shared by setup close and print preview end. It restores browser, history and search,
        /// records the current location in history, re-enables the setup menu, and reapplies tree,
        /// image docking and breadcrumb settings.
        /// </summary>
        private void ResetViewAfterSetUpWindowClose()
        {
            _lanleTiaSetupWindow.Visibility = Visibility.Collapsed;
            _browserDockPanel.Visibility = Visibility.Visible;
            _historyNavigator.Visibility = Visibility.Visible;

            _searchTextBox.Visibility = _appData.EnableDocumentSearch ? Visibility.Visible : Visibility.Collapsed;

            AddHistoryItem(_currentSite, CurrentPathBeingShown == null ? string.Empty : CurrentPathBeingShown.ToString(), _folderTreeViewNavigator.ShowRootNode);

            _buttonView.Visibility = _appData.AllowChangingViewOptions ? Visibility.Visible : Visibility.Collapsed;
            _labelTitle.Text = string.IsNullOrEmpty(_commandLineInstructionalText) ? _appData.SiteTitle : _commandLineInstructionalText;
            _menuItemAdminSetup.IsEnabled = true;

            _inAdminSetupMode = false;

            ShowNavigationTree(_appData.ShowNavigationTree);
            FolderNavigatorImageDockLocation(_appData.ImageLocation);
            ShowBreadCrumb(true);
        }

        /// <summary>
        /// Entering saves the windowed bounds, removes the border, hides the toolbar if configured,
        /// and shows the Esc hint. Leaving needs permission when checkPermission is true, then
        /// restores the border and bounds through LoadMainWindowState.
        /// </summary>
        private void SetFullScreen(bool fullScreen, bool checkPermission)
        {
            new ImageSourceConverter();
            if (fullScreen)
            {
                SaveMainWindowState();

                ResizeMode = ResizeMode.NoResize;
                _fullScreen = true;

                _enterFullScreenItem.Visibility = Visibility.Collapsed;
                _exitFullScreenItem.Visibility = Visibility.Visible;

                WindowStyle = WindowStyle.None;
                WindowState = WindowState.Normal;
                // Switching through Normal makes the maximize take effect even when the window was
                // already maximized.
                WindowState = WindowState.Maximized;

                if (_appData.ShowToolbarInFullScreen == false)
                {
                    _toolbarPanel.Visibility = Visibility.Collapsed;
                }

                _mainGrid.InvalidateVisual();
                ShowFullScreenEscMessage();
                Activate();
            }
            else
            {
                if (!checkPermission || CheckExitFullScreenPermission())
                {
                    ResizeMode = ResizeMode.CanResize;
                    WindowStyle = WindowStyle.ThreeDBorderWindow;
                    LoadMainWindowState();

                    _fullScreen = false;
                    _exitFullScreenItem.Visibility = Visibility.Collapsed;
                    _enterFullScreenItem.Visibility = Visibility.Visible;

                    _toolbarPanel.Visibility = Visibility.Visible;

                    _mainGrid.InvalidateVisual();
                    Activate();
                }
            }
        }

        /// <summary>
        /// Needs the exit-full-screen permission. The password is asked only after the window has
        /// loaded, when the setting requires it and a password is set; only a false result blocks.
        /// So a full-screen start never prompts.
        /// </summary>
        private bool CheckExitFullScreenPermission()
        {
            SecuritySupport.ParentWindow = this;
            
            if (!SecuritySupport.HasExitFullScreenPermission())
            {
                return false;
            }
            
            // set to true by default. This will allow 'Yes' to not require a password
            // setting the password to string.Empty will not show the password widnow
            bool learnButAllowExit = true;

            // When LanleTia is loading we don't want to show the window because it will succedd
            // By ignoring it when the window is not not loaded, never exsits without showing.
            if (IsLoaded && _appData.RequireAdminPasswordToExitFullscreen && !string.IsNullOrEmpty(_appData.AdminPassword))
            {
                AdminPasswordWindow passwordWindow = new AdminPasswordWindow(_appData.AdminPassword);
                passwordWindow.Owner = this;
                bool? result = passwordWindow.ShowDialog();
                if (result == false)
                {
                    learnButAllowExit = false;
                }
            }

            return learnButAllowExit;
        }

        /// <summary>
        /// Opacity returns to 1 in case the previous fade left it lower. The fade is queued at
        /// Background priority, behind the work that brings the hint on screen.
        /// </summary>
        private void ShowFullScreenEscMessage()
        {
            // show the esc message
            _fullScreenEscMessage.Opacity = 1;
            _fullScreenEscMessage.Visibility = Visibility.Visible;

            _folderTreeViewNavigator.Refresh();

            // start an async call to fade the message away
            Application dispatcher = Application.Current;
            dispatcher.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                              new System.Windows.Threading.DispatcherOperationCallback(FadeEscMessageAway), null);
        }

        /// <summary>
        /// Flips the extension display on the browser and mirrors the new value back onto the
        /// button.
        /// </summary>
        private void _showExtensionButton_Click(object sender, RoutedEventArgs e)
        {
            _showExtensionButton.IsChecked = _browser.ShowExtension = !_showExtensionButton.IsChecked;
        }

        #endregion
        /// <summary>
        /// This delegate is used to allow a browser operation to occur off the main thread and not atempt to 
        /// update the collection within the GUI refresh mechanism
        /// </summary>
        private delegate void UpdateBrowser();
    }
}
