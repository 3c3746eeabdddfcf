/*
 * Static helpers for a BarTender web print site, plus a calendar prompt control and two print
 * enums. Common owns one TaskManager shared by every request: InitializeBarTenderProcessesForPage
 * or InitializeBarTenderProcesses first checks the license, then starts the engines under a lock,
 * then checks the engine version, and on failure stores a message in application["ErrorString"]
 * and redirects to Error.aspx. GetWPSDocumentList lists the printable .btw files the current user
 * may print, builds their thumbnails and caches the list in session state. Other helpers build
 * HTML message text, declare JavaScript variables, set the thread culture and match wildcards.
 * CalendarControl reads date limits and a value from prompt XML and renders a DevExpress calendar.
 */
using System;
using System.Collections.Generic;
using System.Web;

using System.IO;
using System.Threading;

using BarTenderLicenseDetection;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.Print;
using Seagull.Repository;
using Path = System.IO.Path;
using Seagull.Security;

using System.Configuration;
using System.Web.SessionState;
using System.Runtime.InteropServices;
using System.Globalization;

/// <summary>
/// Holds only static state, which every request in the application domain shares. The private
/// constructor prevents instances.
/// </summary>
public class Common
{
   // Members
   static int m_taskTimeout;
   /// <summary>
   /// Stays null until StartTaskManager creates it, and CleanupTaskManager sets it back to null.
   /// The lock guards only starting; other members read it without locking.
   /// </summary>
   static TaskManager _taskManager = null;
   /// <summary>
   /// Taken around StartTaskManager so that concurrent requests cannot both create or start the
   /// manager.
   /// </summary>
   static readonly object _taskManagerLock = new object();

   /// <summary>
   /// Cleanup disposes this and then clears it, so it must be set before Cleanup runs.
   /// </summary>
   public static Distiller PDFDistiller;
   
   // Properties
   static public int TaskTimeout
   {
      get { return m_taskTimeout; }
      set { m_taskTimeout = value; }
   }

   // Methods
   private Common()
   {
      // This is a static class so no instances are required or allowed.
   }

   static public TaskManager TaskManager
   {
      // Null before the first start and after CleanupTaskManager, otherwise the running shared
      // manager.
      get { return _taskManager != null ? _taskManager : null; }
   }

   /// <summary>
   /// Disposes the distiller before stopping the engines. Both references end up null, so later
   /// requests must initialise again.
   /// </summary>
   public static void Cleanup()
   {
      PDFDistiller.Dispose();
      PDFDistiller = null;
      CleanupTaskManager();
   }

   public static string getPreviewName(Config config, HttpSessionState session, string sessionPath)
   {
      // The Guid makes each name unique even when the session and preview counter repeat. For
      // example, sessionPath "C:\tmp\" and PreviewFile "prev" give
      // "C:\tmp\prev_<guid>_<sessionId>_3.png". sessionPath is prepended as given, so it must end
      // with a separator. A missing nPreviewNum entry formats as an empty segment.
      string tempName = String.Format("{0}{1}_{2}_{3}_{4}",
         sessionPath,
         config.PreviewFile,
         Guid.NewGuid().ToString(),
         session.SessionID,
         session["nPreviewNum"]);

      tempName += ".png";

      return tempName;
   }

   /// <summary>
   /// bErrorsAndWarnings picks the group. When it is false, only Information messages can show, and
   /// only if ShowInfoMessages is "true". When it is true, Error and Warning messages show under
   /// their own settings. Setting values are compared case-sensitively. Each kept message is
   /// followed by two breaks.
   /// </summary>
   public static string GetMessageString(Messages messages, string optExceptionMessage, bool bErrorsAndWarnings)
   {
      string resultString = (String.IsNullOrEmpty(optExceptionMessage)) ? string.Empty : optExceptionMessage + "<BR /><BR />";

      bool bInfo = (!bErrorsAndWarnings) && (System.Configuration.ConfigurationManager.AppSettings["ShowInfoMessages"] == "true");
      bool bWarning = bErrorsAndWarnings && (System.Configuration.ConfigurationManager.AppSettings["ShowWarningMessages"] == "true");
      bool bExceptions = bErrorsAndWarnings && (System.Configuration.ConfigurationManager.AppSettings["ShowErrorMessages"] == "true");

      foreach (Message message in messages)
      {
         // Turns CRLF line breaks inside a message into HTML breaks so multi-line text keeps its
         // layout on the page.
         string messageString = message.Text.Replace("\r\n", "<BR />") + "<BR /><BR />";
         switch (message.Severity)
         {
            case MessageSeverity.Error:
               if (bExceptions) resultString += messageString;
               break;
            case MessageSeverity.Information:
               if (bInfo) resultString += messageString;
               break;
            case MessageSeverity.Warning:
               if (bWarning) resultString += messageString;
               break;
         }
      }
      // Removes the final break pair. For example, exception "X" with one shown error "A" gives
      // "X<BR /><BR />A", and no content at all gives an empty string.
      if (resultString.EndsWith("<BR /><BR />")) resultString = resultString.Substring(0, resultString.Length - "<BR /><BR />".Length);
      return resultString;
   }

   public static string EscapeURIString(string unsafeName)
   {
      // EscapeUriString leaves these reserved characters as they are, so they are replaced
      // afterwards. The '%' signs added here are not escaped again. For example, "a b#1" becomes
      // "a%20b%231".
      return Uri.EscapeUriString(unsafeName).Replace("#", "%23").Replace("&", "%26").Replace("'", "%27").Replace("+", "%2B");
   }

   public static int Difference(int a, int b)
   {
      // For example, (3, 7) and (7, 3) both give 4. Math.Abs throws OverflowException when the
      // unchecked difference is int.MinValue.
      return Math.Abs(a - b);
   }

   public static void HideSiteAdministrationLink(System.Web.UI.HtmlControls.HtmlForm form, System.Web.UI.HtmlControls.HtmlGenericControl adminButton, bool bIsMobile)
   {
      string showAdmin = System.Configuration.ConfigurationManager.AppSettings["ShowAdmin"];

      // The button is only ever hidden here, unless ShowAdmin is exactly "on" and the request is
      // not mobile. Otherwise it keeps the visibility set in markup.
      if (showAdmin != "on" || bIsMobile)
         adminButton.Visible = false;
   }

   public static void SetVersion(System.Web.UI.WebControls.Label lblVersion)
   {
      // A missing "version" setting shows just "Version ".
      lblVersion.Text = "Version " + System.Configuration.ConfigurationManager.AppSettings["version"];
   }

   public static bool IsEAEdition()
   {
      BarTenderLicensingRegistryInfo licenseInfo = new BarTenderLicensingRegistryInfo();

      // The answer comes from the static registry check; the instance is not consulted.
      return BarTenderLicensingRegistryInfo.IsEnterprisePrintServer();
   }
   public static bool IsTrial()
   {
      BarTenderLicensingRegistryInfo licenseInfo = new BarTenderLicensingRegistryInfo();

      return BarTenderLicensingRegistryInfo.HasExpirationDate();
   }
   public static bool IsTrialPeriodActive()
   {
      // A license without an expiration date is not a trial, so it is never treated as expired
      // here.
      if (!Common.IsTrial()) return false;
      BarTenderLicensingRegistryInfo licenseInfo = new BarTenderLicensingRegistryInfo();

      // Active only while the expiration date is later than the local current time.
      return BarTenderLicensingRegistryInfo.GetExpirationDate() > DateTime.Now;
   }

   /// <summary>
   /// Declares a global JavaScript variable "&lt;ID&gt;Id" holding the control's rendered ClientID,
   /// so client script can locate the element. The registration key is "Set&lt;ID&gt;Id" for the
   /// given type.
   /// </summary>
   public static void CreateJavaScriptControlName(System.Web.UI.Page page, Type type, System.Web.UI.Control control)
   {
      if (!page.ClientScript.IsStartupScriptRegistered(type, "Set" + control.ID + "Id"))
      {
         page.ClientScript.RegisterClientScriptBlock(type, "Set" + control.ID + "Id", String.Format("var " + control.ID + "Id = \"{0}\"; ", control.ClientID), true);
      }
   }
   /// <summary>
   /// Same as the overload above, but the variable and the key use the caller's name instead of the
   /// control ID, so two controls with the same ID can be told apart.
   /// </summary>
   public static void CreateJavaScriptControlName(System.Web.UI.Page page, Type type, System.Web.UI.Control control, string name)
   {
      if (!page.ClientScript.IsClientScriptBlockRegistered(type, "Set" + name + "Id"))
      {
         page.ClientScript.RegisterClientScriptBlock(type, "Set" + name + "Id", String.Format("var " + name + "Id = \"{0}\"; ", control.ClientID), true);
      }
   }
   /// <summary>
   /// Declares "Resource_&lt;name&gt;" with the value placed inside double quotes as given. Quotes
   /// or backslashes in the value must already be escaped, for example with JavascriptEscape.
   /// </summary>
   public static void CreateJavaScriptResourceString(System.Web.UI.Page page, Type type, string resourceName, string resourceValue)
   {
     if (!page.ClientScript.IsClientScriptBlockRegistered(type, "Set" + resourceName + "Id"))
      {
        page.ClientScript.RegisterClientScriptBlock(type, "SetResource_" + resourceName, String.Format("var Resource_" + resourceName + " = \"{0}\"; ", resourceValue), true);
      }
   }

   public static void SetCulture(string cultureID)
   {
      // Null, empty or "auto" in any case falls through to the invariant culture. Any other ID
      // must be a valid culture name, or the CultureInfo constructor throws.
      if (cultureID != null && cultureID != "" && cultureID.ToUpper() != "AUTO")
      {
         Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureID);
         // The UI culture keeps the zh-CHS or zh-CHT name, but formatting for both uses zh-CN.
         // Other IDs are made specific, for example "de" becomes de-DE.
         if (cultureID == "zh-CHS" || cultureID == "zh-CHT")
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("zh-CN");
         else
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(cultureID);
      }
      else
      {
         // An empty culture name is the invariant culture, for both resources and formatting.
         Thread.CurrentThread.CurrentUICulture = new CultureInfo("");
         Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("");
      }
   }

   public static string JavascriptEscape(string str)
   {
      // Null or empty input gives an empty string.
      if (string.IsNullOrEmpty(str)) return string.Empty;
      // Backslashes are doubled first, so the backslashes added for quotes below are not doubled
      // again. For example, a"b becomes a\"b.
      str = str.Replace("\\", "\\\\");
      str = str.Replace("\"", "\\\"");
      str = str.Replace("'", "\\'");
      return str;
   }

   /// <summary>
   /// Matches recursively, case-sensitively and over the whole string. '*' matches any run of
   /// characters, including none, and '?' matches exactly one character. For example, "abc" against
   /// "a*c": 'a' matches, then "bc" against "*c" lets '*' take "b", leaving "c" against "c". Null
   /// arguments throw.
   /// </summary>
   public static bool WildCardMatch(string str, string matchstr)
   {
      // Once either string is empty, the only matches are two equal strings or a pattern that is
      // exactly "*".
      if (str.Length < 1 || matchstr.Length < 1)
      {
         return (str == matchstr || matchstr == "*");
      }
      if (matchstr[0] == '*')
      {
         // ignore all duplicate * in matchstr
         while (matchstr.Length > 1 && matchstr[1] == '*')
            matchstr = matchstr.Substring(1);

         // The first branch lets '*' swallow one more character of str. The second ends the star's
         // run and continues with the rest of the pattern.
         return WildCardMatch(str.Substring(1), matchstr) || WildCardMatch(str, matchstr.Substring(1));
      }
      else if (matchstr[0] == '?' || str[0] == matchstr[0])
      {
         // '?' or an equal character consumes one character from both strings.
         return WildCardMatch(str.Substring(1), matchstr.Substring(1));
      }
      // normal character doesn't match
      return false;
   }

   public static void SelectListItemByValue(System.Web.UI.WebControls.DropDownList control, string value)
   {
      // FindByValue is an exact match. When nothing matches, the current selection is left
      // unchanged.
      System.Web.UI.WebControls.ListItem item = control.Items.FindByValue(value);
      if (item != null)
      {
         control.SelectedIndex = control.Items.IndexOf(item);
      }
   }
   public static void SelectListItemByText(System.Web.UI.WebControls.DropDownList control, string value)
   {
      // Like SelectListItemByValue, but matches the item's display text.
      System.Web.UI.WebControls.ListItem item = control.Items.FindByText(value);
      if (item != null)
      {
         control.SelectedIndex = control.Items.IndexOf(item);
      }
   }

   /// <summary>
   /// Verify the version of the print engine.
   /// </summary>
   /// <param name="majorRequired">If this is greater than the current version, return false.</param>
   /// <param name="minorRequired">If this is greater than the current version, return false.</param>
   /// <param name="servicePackRequired">If this is greater than the current service pack, return false.</param>
   /// <returns>True if the current version is equal or greater than parameters.</returns>
   public static bool IsAppVersionOrGreater(int majorRequired, string minorRequired, int servicePackRequired)
   {
      // With no manager started, the version cannot be read, so the check fails.
      if (_taskManager == null)
         return false;

      // Engines that have all died are restarted first, because EngineVersion needs at least one
      // live engine.
      if (_taskManager.TaskEngines.AliveCount == 0)
         _taskManager.Restart(1000, true);   // 1 second timeout

      // Will throw an exception if no TaskEngines are alive (that's why we try a Restart above)
      string version = _taskManager.EngineVersion;

      // For example, an engine version "9.4 SR2" splits into "9" and "4 SR2". When the major
      // versions are equal, the string must contain a dot, or parts[1] throws.
      string[] parts = version.Split('.');

      int majorVersion = 0;
      // A major part that is not a number counts as 0.
      int.TryParse(parts[0], out majorVersion);

      bool versionIsCurrent = true;

      if (majorRequired > majorVersion)
      {
         versionIsCurrent = false;
      }
      else if (majorRequired < majorVersion)
      {
         versionIsCurrent = true;
      }
      else
      {
         // Splits the minor part from an optional service-release token, such as "4" and "SR2".
         string[] minor = parts[1].Split(' ');
         string minorVersion = minor[0];

         // pad the numbers with zeros to make a comparison
         int maxLength = Math.Max(minorRequired.Length, minorVersion.Length);

         // Both minor strings are padded to the same length so they compare as decimal digits. For
         // example, required "5" against engine "41" compares "50" with "41" and fails, while "4"
         // against "41" compares "40" with "41" and passes.
         minorVersion = minorVersion.PadRight(maxLength, '0');
         minorRequired = minorRequired.PadRight(maxLength, '0');

         if (minorRequired.CompareTo(minorVersion) > 0)
         {
            versionIsCurrent = false;
         }
         else if (minorRequired.CompareTo(minorVersion) < 0)
         {
            versionIsCurrent = true;
         }
         else
         {
            // The service pack matters only when the minor versions are equal and a positive
            // service pack is required.
            if (versionIsCurrent && servicePackRequired > 0)
            {
               if (minor.Length > 1)
               {
                  // Drops the first two characters of the token, so "SR2" gives "2". A number that
                  // cannot be parsed counts as 0.
                  string sp = minor[1].Remove(0, 2);
                  int servicePack = 0;
                  int.TryParse(sp, out servicePack);

                  versionIsCurrent = servicePack >= servicePackRequired;
               }
               else
               {
                  // if we need 9.2 SP2 but do not have the appropriate service pack
                  versionIsCurrent = false;
               }
            }
         }
      }
      return versionIsCurrent;
   }

   /// <summary>
   /// Make sure the bartender processes are running in the current page.
   /// </summary>
   /// <param name="response">Current response will be used for redirecting to the error page when there's an error.</param>
   /// <param name="session">Must not be null.</param>
   /// <param name="numBtProcesses">Will be used to start the bar tender process with the number.</param>
   public static void InitializeBarTenderProcessesForPage(System.Web.HttpResponse response, System.Web.SessionState.HttpSessionState session, System.Web.HttpApplicationState application, int numBtProcesses, int documentCacheLimit)
   {
      // Runs the full initialisation, including the license and version checks, only when there is
      // no manager, no engines, or no live engine. Its result is discarded.
      if (_taskManager == null || _taskManager.TaskEngines.Count == 0 || _taskManager.TaskEngines.AliveCount == 0)
         InitializeBarTenderProcesses(response, session, application, numBtProcesses, documentCacheLimit);
   }

   /// <summary>
   /// Make sure the bartender processes are running.
   /// </summary>
   /// <param name="response">Current response will be used for redirecting to the error page when there's an error.</param>
   /// <param name="session">Must not be null.</param>
   /// <param name="application">Will be used to store the errors for the repository site.</param>
   /// <param name="numBtProcesses">Will be used to start the bar tender process with the number.</param>
   /// <param name="documentCacheLimit">The number of open .btw documents that BarTender can hold open waiting for reuse.</param>
   /// <returns>true if the bar tender process are running.</returns>
   public static bool InitializeBarTenderProcesses(System.Web.HttpResponse response, System.Web.SessionState.HttpSessionState session, System.Web.HttpApplicationState application, int numBtProcesses, int documentCacheLimit)
   {
      // A missing response or session returns false without recording an error or redirecting.
      if (response == null) return false;
      if (session == null) return false;

      // Non-enterprise editions and expired trials are stopped before any engine starts.
      // Redirect(url) ends the response, which in ASP.NET aborts the thread, so callers normally
      // never see this return.
      if (!IsEAEdition() || (IsTrial() && !IsTrialPeriodActive()))
      {
         application["ErrorString"] = Resources.resource.Error_BarTender_UnableToRun;
         response.Redirect(@".\Error.aspx?showLink=false");
         return false;
      }

      // Serialises starting. The version check below runs outside the lock.
      lock (_taskManagerLock)
      {
         if (!StartTaskManager(response, session, application, numBtProcesses, documentCacheLimit))
         {
            return false;
         }
      }
      // Requires engine version 9.4 with service release 1 or later. The message shows both the
      // required version and the actual one.
      if (!IsAppVersionOrGreater(9, "4", 1))
      {
         application["ErrorString"] = string.Format(Resources.resource.Error_Wrong_Version, "9.4 SR1", _taskManager.EngineVersion);
         response.Redirect(@".\Error.aspx?showLink=false");
         return false;
      }

      return true;
   }

   /// <summary>
   /// The condition is checked again inside the caller's lock, so among racing requests only the
   /// first starts the engines. An existing manager whose engines are dead is reused, not replaced.
   /// </summary>
   private static bool StartTaskManager(HttpResponse response, HttpSessionState session, HttpApplicationState application, int numBtProcesses, int documentCacheLimit)
   {
      if (_taskManager == null || _taskManager.TaskEngines.Count == 0 || _taskManager.TaskEngines.AliveCount == 0)
      {
         // Start if it is not already started, in the current context
         if (_taskManager == null)
            _taskManager = new Seagull.BarTender.PrintServer.TaskManager();

         int restartInterval;
         uint desktopHeapSize;

         // Missing settings fall back to defaults: restart type "interval", a RestartInterval of 1
         // hour, and a DesktopHeapSize of 512.
         string restart = System.Configuration.ConfigurationManager.AppSettings["RestartType"];
         if (String.IsNullOrEmpty(restart))
            restart = "interval";
         if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["RestartInterval"], out restartInterval))
            restartInterval = 1;
         if (!uint.TryParse(System.Configuration.ConfigurationManager.AppSettings["DesktopHeapSize"], out desktopHeapSize))
            desktopHeapSize = 512;

         // Here we use 90 seconds if the user has an empty or invalid setting in their web.config
         // It is critical to have a timeout so that the engines can restart on task timeout.
         TimeSpan timeout = new TimeSpan(0, 0, 0, 0, 90000);
         try
         {
            // BTTaskTimeout is in milliseconds, so "30000" gives 30 seconds. A missing or invalid
            // value throws inside the try and leaves the 90-second default.
            timeout = new TimeSpan(0, 0, 0, 0, int.Parse(ConfigurationManager.AppSettings["BTTaskTimeout"]));
         }
         catch { }

         bool makeVisible = false;
         string visible = System.Configuration.ConfigurationManager.AppSettings["MakeBarTenderVisible"];
         // Compared case-insensitively, so "True" also makes the windows visible.
         if (!String.IsNullOrEmpty(visible) && visible.ToLower() == "true")
         {
            makeVisible = true;
         }

         EngineSettings settings = new EngineSettings();
         settings.DesktopHeapSize = desktopHeapSize;
         settings.OpenDocumentLimit = documentCacheLimit;
         // The refresh time changes to -1 only when the document cache limit is positive;
         // otherwise the library default stays.
         if (documentCacheLimit > 0)
            settings.OpenDocumentRefreshTime = -1;

         // Always true, because of the default set above. Unrecognised values fall into the
         // interval case.
         if (!String.IsNullOrEmpty(restart))
         {
            switch (restart.ToLower())
            {
               case "onlyonfailure":
                  _taskManager.RestartSchedule.Type = RestartSchedule.RestartType.OnlyOnFailure;
                  break;
               case "interval":
               default:
                  _taskManager.RestartSchedule.Type = RestartSchedule.RestartType.Interval;
                  // RestartInterval counts hours, so "2" restarts the engines on a 2-hour
                  // schedule.
                  _taskManager.RestartSchedule.Duration = new TimeSpan(restartInterval, 0, 0);
                  break;
            }
         }

         // Start the manager
         try
         {
            _taskManager.Start(numBtProcesses, settings);

            // ResponsiveTimeout is assigned inside this loop, so the timeout is applied to engines
            // only when MakeBarTenderVisible is true.
            if (makeVisible)
            {
               foreach (TaskEngine engine in _taskManager.TaskEngines)
               {
                  engine.VisibleWindows = VisibleWindows.FocusedDocument;

                  // This now serves as the software mechanism to catch hung BarTender processes.
                  engine.ResponsiveTimeout = timeout;
               }
            }

            // Our timeout code will detect when the timeout occurs.
            // This tells the underlying code to reset the stuck engines.
            _taskManager.TaskQueue.RestartTaskEngineOnTaskTimeout = true;
         }
         catch (Exception ex)
         {
            // Stops and discards the half-started manager, so the next request starts from a null
            // manager.
            CleanupTaskManager();

            // The top-level exception text is not shown. Up to three levels of inner exception
            // messages are appended, each converted to HTML breaks.
            String message = Resources.resource.Error_BarTender_UnableToRun;
            if (ex.InnerException != null)
            {
               message += "<BR/><BR/>";
               if (!string.IsNullOrEmpty(Resources.resource.Error_BarTender_Details))
                  message += Resources.resource.Error_BarTender_Details;
               else
                  message += "Details:";
               message += "<BR/>";
               message += ex.InnerException.Message.Replace("\r\n", "<BR/>");
               if (ex.InnerException.InnerException != null)
               {
                  message += "<BR/><BR/>";
                  if (!string.IsNullOrEmpty(Resources.resource.Error_BarTender_Details))
                     message += Resources.resource.Error_BarTender_Details;
                  else
                     message += "Details:";
                  message += "<BR/>";
                  message += ex.InnerException.InnerException.Message.Replace("\r\n", "<BR/>");
                  if (ex.InnerException.InnerException.InnerException != null)
                  {
                     message += "<BR/>";
                     message += ex.InnerException.InnerException.InnerException.Message.Replace("\r\n", "<BR/>");
                  }
               }
            }

            application["ErrorString"] = message;
            // Unlike the license and version errors, this redirect omits showLink=false.
            response.Redirect(@".\Error.aspx");
            return false;
         }
      }
      return true;
   }

   /// <summary>
   /// Stops the engines with a 1-second timeout, disposes the manager and clears the field. It
   /// takes no lock. Calling it when nothing is running does nothing.
   /// </summary>
   public static void CleanupTaskManager()
   {
      if (_taskManager != null)
      {
         _taskManager.Stop(1000, true);
         ((IDisposable)_taskManager).Dispose();
         _taskManager = null;
      }
   }

   /// <summary>
   /// Impersonates only an authenticated request with a named Windows identity. When it returns
   /// true, the caller must Undo and Dispose the context.
   /// </summary>
   private static bool ImpersonateRequestUser(System.Web.HttpRequest request, out System.Security.Principal.WindowsImpersonationContext context)
   {
      context = null;
      if (request == null || !request.IsAuthenticated || request.LogonUserIdentity == null || string.IsNullOrEmpty(request.LogonUserIdentity.Name)) return false;
      try
      {
         context = request.LogonUserIdentity.Impersonate();
      }
      catch (Exception)
      {
         if (context != null)
         {
            context.Undo();
            context.Dispose();
            context = null;
         }
         return false;
      }
      return true;
   }

   public static List<WPSDocument> GetWPSDocumentList(Config config, HttpSessionState session, HttpRequest request, String thumbnailPath, String rootPath)
   {
      // The list is cached per session, so repository changes appear only after the session entry
      // is removed or the session ends.
      List<WPSDocument> wpsDocumentsList = session["WPSDocumentsList"] as List<WPSDocument>;
      if (wpsDocumentsList != null) return wpsDocumentsList;

      wpsDocumentsList = new List<WPSDocument>();

      if (!Directory.Exists(thumbnailPath))
      {
         try
         {
            Directory.CreateDirectory(thumbnailPath);
         }
         catch (Exception)
         {
            // If the thumbnail folder cannot be created, an empty list is returned and not cached,
            // so the next call tries again.
            return wpsDocumentsList;
         }
      }

      String sRepository = String.Empty;
      String sThumbnailDir = thumbnailPath;

      switch (config.Repository)
      {
         // A Librarian repository path is used as configured.
         case Config.RepositoryType.Librarian:
            sRepository = config.RepositoryPath;
            break;
         case Config.RepositoryType.SystemFile:
         default:
            sRepository = "file:///" + Path.Combine(rootPath, config.RepositoryPath).Replace("\\", "/");
            break;
      }

      Repository repository = RepositoryFactory.CreateInstance(sRepository);
      RepositoryFileCollection filteredRepositoryFileCollection = new RepositoryFileCollection();

      System.Security.Principal.WindowsImpersonationContext impersonationContext = null;
      bool bImpersonated = false;
      try
      {
         RepositoryFileCollection allRepositoryFiles = repository.GetFiles("*.btw");

         if (config.Repository == Config.RepositoryType.SystemFile)
         {
            // For a file system repository, the access check below runs as the requesting user, so
            // files that user cannot read are left out.
            bImpersonated = ImpersonateRequestUser(request, out impersonationContext);

            foreach (RepositoryFile rf in allRepositoryFiles)
            {
               RepositoryFile fileToAdd = rf;

               try
               {
                  // Opening the file for reading is the access test. Any failure skips the file.
                  using (FileStream s = System.IO.File.OpenRead(fileToAdd.FullName)) { s.Close(); }
                  filteredRepositoryFileCollection.Add(fileToAdd);
               }
               catch
               {
                  // Don't care.
               }
            }
         }
         else
         {
            bool bPublished = false;
            bool bUnPublished = false;
            using (SecurityManager securityManager = new SecurityManager())
            {
               // Both permissions are read once, before the loop, for the current security
               // context.
               bPublished = securityManager.HasPermission(SecurityPermission.PrintClosedSystemPublishedDocuments);
               bUnPublished = securityManager.HasPermission(SecurityPermission.PrintClosedSystemUnpublishedDocuments);
            }

            foreach (RepositoryFile rf in allRepositoryFiles)
            {
               RepositoryFile fileToAdd = rf;

               if (!fileToAdd.Name.EndsWith(".btw", StringComparison.InvariantCultureIgnoreCase))
                  continue;

               // A file is listed only if the user holds the permission matching its published
               // state. A missing or non-boolean IsPublished value throws and ends in the
               // empty-list catch.
               if ((bool)fileToAdd.FileInfo["IsPublished"] == true)
               {
                  if (bPublished)
                     filteredRepositoryFileCollection.Add(fileToAdd);
               }
               else
               {
                  if (bUnPublished)
                     filteredRepositoryFileCollection.Add(fileToAdd);
               }
            }
         }
      }
      catch (Exception)
      {
         // Any repository or permission failure returns an empty list without caching it.
         return wpsDocumentsList;
      }
      finally
      {
         // Impersonation ends before the thumbnails are built, so thumbnail files are written
         // under the process identity.
         if (bImpersonated && impersonationContext != null)
         {
            impersonationContext.Undo();
            impersonationContext.Dispose();
            impersonationContext = null;
         }
      }

      foreach (RepositoryFile file in filteredRepositoryFileCollection)
      {
         WPSDocument doc = new WPSDocument(file, sThumbnailDir, config.Repository);
         // Create the bitmap file if necessary.
         bool bSave = false;
         // A thumbnail is rebuilt when it is missing or older than the document's last write time.
         if (!File.Exists(doc.ThumbnailFileName))
            bSave = true;
         else
         {
            DateTime dt = File.GetLastWriteTime(doc.ThumbnailFileName);
            if (doc.LastWriteTime > dt)
               bSave = true;
         }

         // Documents whose thumbnail step fails are left out of the list.
         if (doc.SaveThumbnail(bSave, config.Width, config.Height))
         {
            wpsDocumentsList.Add(doc);
         }
      }

      session["WPSDocumentsList"] = wpsDocumentsList;
      return wpsDocumentsList;
   }
}

/// <summary>
/// A prompt object read from XML that renders a DevExpress calendar. Its value is kept as a string
/// in DataSourceDateFormat, both after parsing and when it comes back from a web request.
/// </summary>
public class CalendarControl : WPSXmlPromptObject
{
   private string m_objectDateFormat = string.Empty;
   private string m_dataSourceDateFormat = string.Empty;
   private bool m_showToday = true;
   private bool m_showWeekNumbers = true;
   private string m_weekNumberRule = string.Empty;
   DevExpress.Web.ASPxEditors.ASPxCalendar m_calendar;
   /// <summary>
   /// Each limit applies only when all three of its day, month and year values in the XML are
   /// positive.
   /// </summary>
   private bool m_minimumRangeEnabled = false;
   private bool m_maximumRangeEnabled = false;
   private DateTime m_minimumValue;
   private DateTime m_maximumValue;

   public string ObjectDateFormat
   {
      get { return m_objectDateFormat; }
      set { m_objectDateFormat = value; }
   }
   public string DataSourceDateFormat
   {
      get { return m_dataSourceDateFormat; }
      set { m_dataSourceDateFormat = value; }
   }
   public bool ShowToday
   {
      get { return m_showToday; }
      set { m_showToday = value; }
   }
   public bool ShowWeekNumbers
   {
      get { return m_showWeekNumbers; }
      set { m_showWeekNumbers = value; }
   }
   public string WeekNumberRule
   {
      get { return m_weekNumberRule; }
      set { m_weekNumberRule = value; }
   }
   public DateTime MinimumValue
   {
      get { return m_minimumValue; }
      set { m_minimumValue = value; }
   }
   public DateTime MaximumValue
   {
      get { return m_maximumValue; }
      set { m_maximumValue = value; }
   }

   public CalendarControl(string xmlData)
      : base(xmlData)
   {
      m_objectType = WPSXmlPromptObject.ObjectTypes.Calendar;
      m_calendar = new DevExpress.Web.ASPxEditors.ASPxCalendar();
   }

   protected override bool ParseXML()
   {
      // Base values such as m_value and m_cultureInfo are read first; the date parsing below
      // depends on them.
      if (!base.ParseXML())
         return false;

      m_dataSourceDateFormat = ParseStringValue("DataSourceDateFormat", m_dataSourceDateFormat);

      int day = ParseIntValue("FirstValidDay", -1);
      int month = ParseIntValue("FirstValidMonth", -1);
      int year = ParseIntValue("FirstValidYear", -1);
      if (day > 0 && month > 0 && year > 0)
      {
         m_minimumRangeEnabled = true;
         // An impossible date, such as month 13 or day 31 in a 30-day month, makes the DateTime
         // constructor throw.
         m_minimumValue = new DateTime(year, month, day);
      }

      int day2 = ParseIntValue("LastValidDay", -1);
      int month2 = ParseIntValue("LastValidMonth", -1);
      int year2 = ParseIntValue("LastValidYear", -1);
      if (day2 > 0 && month2 > 0 && year2 > 0)
      {
         m_maximumRangeEnabled = true;
         m_maximumValue = new DateTime(year2, month2, day2);
      }

      m_showToday = ParseBoolValue("ShowToday", m_showToday);
      m_showWeekNumbers = ParseBoolValue("ShowWeekNumbers", m_showWeekNumbers);
      m_weekNumberRule = ParseStringValue("WeekNumberRule", m_weekNumberRule);
      m_value = ParseStringValue("Value", m_value);

      DateTime parsedDateTime;
      // Tries the data source format in the prompt culture first, then general parsing in the
      // current culture. If both fail, the value becomes DateTime.MinValue.
      if (!DateTime.TryParseExact(m_value, m_dataSourceDateFormat, m_cultureInfo, DateTimeStyles.NoCurrentDateDefault, out parsedDateTime))
         DateTime.TryParse(m_value, out parsedDateTime);
      // Normalises the stored value, so it always ends up in DataSourceDateFormat.
      m_value = parsedDateTime.ToString(m_dataSourceDateFormat, m_cultureInfo);
      return true;
   }

   public override System.Web.UI.Control CreateControl()
   {
      m_calendar.ID = m_iD;
      m_calendar.Width = new System.Web.UI.WebControls.Unit(m_width);
      m_calendar.Height = new System.Web.UI.WebControls.Unit(m_height);
      // Gives days, week numbers and the month grid the same 3-pixel vertical padding.
      m_calendar.DayStyle.Paddings.PaddingTop = new System.Web.UI.WebControls.Unit(3, System.Web.UI.WebControls.UnitType.Pixel);
      m_calendar.DayStyle.Paddings.PaddingBottom = new System.Web.UI.WebControls.Unit(3, System.Web.UI.WebControls.UnitType.Pixel);
      m_calendar.WeekNumberStyle.Paddings.PaddingTop = new System.Web.UI.WebControls.Unit(3, System.Web.UI.WebControls.UnitType.Pixel);
      m_calendar.WeekNumberStyle.Paddings.PaddingBottom = new System.Web.UI.WebControls.Unit(3, System.Web.UI.WebControls.UnitType.Pixel);
      m_calendar.MonthGridPaddings.PaddingTop = new System.Web.UI.WebControls.Unit(3, System.Web.UI.WebControls.UnitType.Pixel);
      m_calendar.MonthGridPaddings.PaddingBottom = new System.Web.UI.WebControls.Unit(3, System.Web.UI.WebControls.UnitType.Pixel);
      m_calendar.ShowTodayButton = false;
      m_calendar.ShowClearButton = false;
      m_calendar.HighlightWeekends = false;
      m_calendar.HighlightToday = m_showToday;
      m_calendar.ShowWeekNumbers = m_showWeekNumbers;

      DateTime parsedDateTime = DateTime.Now;
      // TryParse always assigns its out value, so the DateTime.Now set above is replaced. If both
      // parses fail, the selected date is DateTime.MinValue.
      if (!DateTime.TryParseExact(m_value, m_dataSourceDateFormat, m_cultureInfo, DateTimeStyles.NoCurrentDateDefault, out parsedDateTime))
         DateTime.TryParse(m_value, out parsedDateTime);
      m_calendar.SelectedDate = parsedDateTime;
      // The minimum and maximum dates are set only when ParseXML found them, so otherwise the
      // calendar's own defaults apply.
      if (m_minimumRangeEnabled)
         m_calendar.MinDate = m_minimumValue;
      if (m_maximumRangeEnabled)
         m_calendar.MaxDate = m_maximumValue;
      return m_calendar;
   }

   public static string GetControlValueFromWebRequest(string webRequestValue, string dataType, CultureInfo promptCulture, string objectDataFormat, string dataSourceDateFormat)
   {
      string date = webRequestValue;
      // remove the ItemEx:objectName from webRequestValue
      int colon = webRequestValue.LastIndexOf(':');
      // Removes everything up to the last colon only when text follows it and the colon is not the
      // first character. For example, "Item:Cal1:<date>" becomes "<date>".
      if (colon > 0 && webRequestValue.Length > colon + 1)
         date = date.Substring(colon + 1);
      // Parse the date in the short format in the invariant culture because that is what the calendar sends to the web request
      DateTime dt;
      // "d" in the invariant culture is the MM/dd/yyyy short date.
      if (!DateTime.TryParseExact(date, "d", CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out dt))
      {
         DateTime.TryParse(date, promptCulture, DateTimeStyles.NoCurrentDateDefault, out dt); // ignoring errors because we can fall-through
      }
      // Returns the date re-formatted for the data source in the prompt culture. If both parses
      // failed, this is DateTime.MinValue formatted the same way.
      return dt.ToString(dataSourceDateFormat, promptCulture);
   }
}

public enum PrintClientType
{
   Auto,
   ActiveX,
   PureJava,
   None,
   // The print client installed on the local machine (ActiveX) and the one loaded from the
   // server (Java applet).
   Local = ActiveX,
   Remote = PureJava
}

public enum PrintMethod
{
   /// <summary>
   /// Values run from 0 to 3 in declaration order.
   /// </summary>
   None,
   Client,
   Client_PDF,
   Server
}
