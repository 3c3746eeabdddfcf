/*
 * Handles application and session lifetime events. At startup it records the site path, creates
 * the shared distiller and derives the task timeout. The first session that finds no loaded
 * configuration reads config.xml and starts the worker processes, and each ending session releases
 * an administrative lock it holds and prunes temporary files.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using System.IO;

public class Global : System.Web.HttpApplication
{
	#region Application events

    protected void Application_Start(object sender, EventArgs e)
    {
		Application["ServerPath"] = Server.MapPath("./");
        Common.PDFDistiller = new Distiller();
        // ScriptTimeout is in seconds, so multiplying by 1000 gives milliseconds; a product that
        // turns negative or overflows is capped at int.MaxValue.
        int scriptTimeout = Server.ScriptTimeout;
        try
        {
            scriptTimeout = Server.ScriptTimeout * 1000;

            if (scriptTimeout < 0)
                scriptTimeout = int.MaxValue;
        }
        catch (OverflowException)
        {
            scriptTimeout = int.MaxValue;
        }
        int taskTimeout;
        if (!int.TryParse(ConfigurationManager.AppSettings["BTTaskTimeout"], out taskTimeout))
            taskTimeout = 90000;
        // Takes the smaller of the two limits, less ten seconds: a 110 second script timeout gives
        // 110000, the default task limit is 90000, so TaskTimeout becomes 80000.
        Common.TaskTimeout = (scriptTimeout < taskTimeout ? scriptTimeout : taskTimeout) - 10000;
    }

    protected void Application_End(object sender, EventArgs e)
    {
       Common.Cleanup();

       System.GC.Collect();
       System.GC.WaitForPendingFinalizers();
    }

    protected void Application_Error(object sender, EventArgs e)
    {
    }

	#endregion

	#region Session events

    protected void Session_Start(object sender, EventArgs e)
    {
        // Configuration is loaded here rather than at startup, and loaded again whenever the
        // stored object reports it is not loaded.
        Config config = (Config)Application["Config"];
        if (config == null || !config.IsLoaded)
        {
            string path = Server.MapPath("./");
            if (config == null)
                config = new Config();
            string configError = config.Read(path + "config.xml");
            // Save config in the application variables.
            Application["Config"] = config;
            // A non-empty error from Read is kept for the application, but the code still goes on
            // to initialize the processes.
            if (configError != "")
            {
                Application["ErrorString"] = configError;
            }
            int nBtProcesses = config.NumBtProcesses;
            Common.InitializeBarTenderProcesses(Response, Session, Application, nBtProcesses, config.DocumentCacheLimit);
        }
        Session["nPreviewNum"] = 0;
    }

    protected void Session_End(object sender, EventArgs e)
    {
		// If the session ends while an administrative session is still
		// running, then it must have ended unexpectedly.  In this case the
		// administrative session must be ended so that another user can log in.
		object sessionLock = Application["ADMIN_LOCKED"];
		if (sessionLock != null && sessionLock.ToString() == Session.SessionID)
		{
			Application["ADMIN_LOCKED"] = null;
		}

        // Any exception, such as a missing Config or temp folder, silently ends the rest of the
        // cleanup.
        try
        {
            // Clean up the temp folder
            Config config = (Config)Application["Config"];
            string tempPath = (string)Application["ServerPath"] + config.TempFolder;
            string[] extensions = { "*.prn", "*.ps", "*.pdf", "*.log", "*.gif", "*.jpg", "*.png" };
            for (int i = 0; i < extensions.Length; i++)
            {
                string[] fileNames = Directory.GetFiles(tempPath, extensions[i]);
                for (int n = 0; n < fileNames.Length; n++)
                {
                    // A file is deleted if its name contains this session's ID, or if it has not
                    // been accessed within one session timeout; with a 20 minute timeout, a file
                    // last read 25 minutes ago is deleted whichever session made it.
                    FileInfo file = new FileInfo(fileNames[n]);

                    // Is the file our file and is it old?
                    if (fileNames[n].Contains(Session.SessionID) ||
                        (file.LastAccessTime.AddMinutes(Session.Timeout) < System.DateTime.Now))
                    {
                        File.Delete(file.FullName);
                    }
                }
            }
        }
        catch (Exception)
        {
            // Ignore
        }
    }
		#endregion
}
