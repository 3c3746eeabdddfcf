/*
 * Keeps one process-wide BarTender LicensedTaskManager running a single task engine, started
 * lazily and restarted when that engine stops. All state is static: the manager, the engine
 * settings reused on each start, and the parent window handle pushed to the engine whenever it is
 * set. GetInstance is the usual entry; it starts through StartInstance when nothing runs, and
 * calls DeleteInstance before restarting an engine that is no longer alive. A failed start or an
 * engine below the required version shows a message box and returns null, leaving no manager
 * stored.
 */
using System;
using System.Windows;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;

namespace LanleTia.Support
{
    internal class TaskManagerSingleton
    {
        /// <summary>
        /// Minimum engine version checked by IsVersionOrBetter and inserted into both error
        /// messages.
        /// </summary>
        const string RequiredVersion = "9.3";

        #region members
        static LicensedTaskManager _licencedTaskManager = null;
        /// <summary>
        /// Shared settings object; the three-argument StartInstance overwrites its document limits,
        /// so they carry over to later parameterless starts.
        /// </summary>
        static EngineSettings _engineSettings = new EngineSettings();
        /// <summary>
        /// Kept even while no engine runs, so a handle set before starting is applied when
        /// StartInstance creates the engine.
        /// </summary>
        static IntPtr _parentWindow = IntPtr.Zero;
        #endregion

        #region properties
        public static IntPtr ParentWindow
        {
            get
            {
                return _parentWindow;
            }
            set
            {
                _parentWindow = value;
                // Only engine 0 is updated because the manager is started with exactly one engine.
                if (_licencedTaskManager != null && _licencedTaskManager.TaskManager != null)
                    _licencedTaskManager.TaskManager.TaskEngines[0].ParentWindow = _parentWindow;
            }
        }

        public static Seagull.BarTender.Print.Window Window
        {
            get
            {
                if (_licencedTaskManager != null && _licencedTaskManager.TaskManager != null)
                    return _licencedTaskManager.TaskManager.TaskEngines[0].Window;

                return null;
            }
        }

        public static bool TopMost
        {
            get
            {
                if (_licencedTaskManager != null && _licencedTaskManager.TaskManager != null)
                    return _licencedTaskManager.TaskManager.TaskEngines[0].TopMost;

                return false;
            }
            set
            {
                // With no running manager the value is dropped and the getter reports false.
                // Turning topmost on clears the parent window, sets TopMost, then restores the
                // stored handle; turning it off only sets TopMost.
                if (_licencedTaskManager != null && _licencedTaskManager.TaskManager != null)
                {
                    if (value == true)
                        _licencedTaskManager.TaskManager.TaskEngines[0].ParentWindow = IntPtr.Zero;

                    _licencedTaskManager.TaskManager.TaskEngines[0].TopMost = value;

                    if (value == true)
                        _licencedTaskManager.TaskManager.TaskEngines[0].ParentWindow = ParentWindow;
                }
            }
        }
        #endregion

        #region interface methods
        public static TaskManager GetInstance()
        {
            if (_licencedTaskManager == null)
                return TaskManagerSingleton.StartInstance();

            // Restart the engine if it is no longer running.
            if (_licencedTaskManager.TaskManager.TaskEngines[0].IsAlive == false)
            {
                // The dead manager is terminated and released first; otherwise StartInstance would
                // find the field still set and return the dead manager again.
                DeleteInstance();
                return TaskManagerSingleton.StartInstance();
            }

            return _licencedTaskManager.TaskManager;
        }

        public static TaskManager StartInstance()
        {
            return StartInstance(_engineSettings);
        }

        /// <summary>
        /// If an engine is already running, these limits only take effect after it is deleted and
        /// restarted, since an existing manager is returned as is.
        /// </summary>
        public static TaskManager StartInstance(int openDocumentLimit, int openDocumentIdleTime, int openDocumentRefreshTime)
        {
            _engineSettings.OpenDocumentLimit = openDocumentLimit;
            _engineSettings.OpenDocumentIdleTime = openDocumentIdleTime;
            _engineSettings.OpenDocumentRefreshTime = openDocumentRefreshTime;

            return StartInstance(_engineSettings);
        }

        public static TaskManager StartInstance(EngineSettings engineSettings)
        {
            // When a manager already exists the passed settings are ignored and the existing task
            // manager is returned.
            if (_licencedTaskManager == null)
            {
                LicensedTaskManager manager;

                try
                {
                    engineSettings.ParentWindow = ParentWindow;

                    manager = new LicensedTaskManager();

                    // Automatic restarts are turned off; restarting is left to GetInstance when it
                    // finds the engine no longer alive.
                    manager.TaskManager.RestartSchedule.Type = RestartSchedule.RestartType.Never;
                    manager.Start(1, engineSettings);
                    manager.TaskManager.TaskEngines[0].VisibleWindows = VisibleWindows.InteractiveDialogs;
                    manager.TaskManager.TaskEngines[0].ParentWindow = ParentWindow;

                    if (manager.IsVersionOrBetter(RequiredVersion) == false)
                    {
                        string title = Properties.Resources.Control_MainWindowTitle;
                        string message = String.Format(Properties.Resources.Message_InvalidBarTenderVersion
                                            , manager.TaskManager.EngineVersion
                                            , RequiredVersion);

                        MessageBox.Show(System.Windows.Application.Current.MainWindow, message, title);
                        // The field is not set yet at this point, so the manager that was just
                        // started is terminated and disposed here directly.
                        try
                        {
                            manager.TaskManager.Terminate();
                            manager.TaskManager.Dispose();
                        }
                        catch (Exception ) { }
                        return null;
                    }

                    // Stored only after the version check passes, so no caller receives a manager
                    // that failed it.
                    _licencedTaskManager = manager;
                }
                catch (System.Exception e)
                {
                    string message = Properties.Resources.Message_CantStartBarTender;
                    string title = Properties.Resources.Control_MainWindowTitle;
                    string extraInfo = e.Message;
                    
                    // Example: outer message "A" with inner message "B" gives extra info "A B"; an
                    // empty inner message adds nothing.
                    if (e.InnerException != null && string.IsNullOrEmpty(e.InnerException.Message) == false)
                        extraInfo += " " + e.InnerException.Message;

                    string errMessage = String.Format(message, RequiredVersion, extraInfo);

                    
                    MessageBox.Show(System.Windows.Application.Current.MainWindow, errMessage, title);
                    return null;
                }
            }

            return _licencedTaskManager.TaskManager;
        }

        /// <summary>
        /// If Terminate or Dispose throws, the exception is swallowed and the field keeps its
        /// manager, because it is cleared only after both calls.
        /// </summary>
        public static void DeleteInstance()
        {
            try
            {
                if (_licencedTaskManager != null)
                {
                    _licencedTaskManager.TaskManager.Terminate();
                    _licencedTaskManager.TaskManager.Dispose();
                    _licencedTaskManager = null;
                }
            }
            catch (Exception ) { }
        }
        #endregion
    }
}
