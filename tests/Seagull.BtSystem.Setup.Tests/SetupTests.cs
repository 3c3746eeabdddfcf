using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Seagull.BtSystem;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Setup;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.UI;
using Seagull.BtSystem.Wizard.LogDb;
using Xunit;

// A data service whose system database the wizard has set up (run behind its licence check).
public class SetUpDataService : IDisposable
{
    public const string Database = "BtSetupTabs";

    public SetUpDataService()
    {
        Service = new DataServiceProcess();
        LogDBWizardProgram wizard = new LogDBWizardProgram();
        // These are the arguments of a silent run. EvaluateBss and InitializeWizardValues are
        // private, so they are invoked by reflection in the order Run calls them after its licence
        // check.
        wizard.EvaluateBaseParameters(new[] { "/Silent", "/Log:" + Path.Combine(Service.Folder, "wizard.log"), "/Type:Connect", "/Server:localhost", "/Database:" + Database });
        MethodInfo evaluate = typeof(LogDBWizardProgram).GetMethod("EvaluateBss", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo initialize = typeof(LogDBWizardProgram).GetMethod("InitializeWizardValues", BindingFlags.NonPublic | BindingFlags.Instance);
        evaluate.Invoke(wizard, null);
        initialize.Invoke(wizard, null);
        WizardEngine.Instance.RunInSilentMode();
        WizardEngine.Instance.Shutdown();
        // When setup fails, the wizard log becomes the exception message, so the fixture's failure
        // shows why.
        if (!WizardConfiguration.Instance.SetupSuccess)
            throw new InvalidOperationException(File.ReadAllText(Path.Combine(Service.Folder, "wizard.log")));
    }

    public DataServiceProcess Service { get; private set; }

    public void Dispose()
    {
        Service.Dispose();
    }
}

public class SetupTests : IClassFixture<SetUpDataService>
{
    private readonly SetUpDataService m_setUp;

    public SetupTests(SetUpDataService setUp)
    {
        m_setUp = setUp;
    }

    private static T Find<T>(Control parent, string name) where T : Control
    {
        // The search covers all descendants. Index [0] throws when no control has the name, which
        // fails the test.
        return (T)parent.Controls.Find(name, true)[0];
    }

    // Shows the setup dialog through its start and records the text of every window that opens
    // (closing each).
    private static List<string> ShowSetupDialog()
    {
        return CloseWindowsWhile(delegate { Seagull.BtSystem.Setup.Program.ShowDialog(IntPtr.Zero, ""); }, null);
    }

    // Runs the action while a timer records and closes every window but the one kept open.
    private static List<string> CloseWindowsWhile(MethodInvoker action, Form keep)
    {
        List<string> seen = new List<string>();
        // A Windows Forms timer ticks on this thread, and only while messages are pumped, as a
        // modal dialog or message box inside the action does. That is how windows opened by the
        // action get closed.
        Timer timer = new Timer();
        timer.Interval = 500;
        timer.Tick += delegate
        {
            // The forms are copied into a list first, because closing a form removes it from
            // Application.OpenForms during the loop.
            foreach (Form form in new List<Form>(OpenForms()))
            {
                if (form == keep)
                    continue;
                string text = form.Text;
                // Only direct child controls are read: enough for a caption, the message text and
                // the button labels.
                foreach (Control c in form.Controls)
                    text += "|" + c.Text;
                seen.Add(text);
                form.Close();
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            // Disposing stops the timer, so no later test's windows get closed.
            timer.Dispose();
        }
        return seen;
    }

    private static IEnumerable<Form> OpenForms()
    {
        foreach (Form form in Application.OpenForms)
            yield return form;
    }

    [Fact]
    public void StartShowsTheSetupTabsWhenTheSettingsAllowAdminister()
    {
        List<string> seen = ShowSetupDialog();
        Assert.Contains(seen, s => s.StartsWith(BtStrings.IDS_SYSTEM_DB_SETUP_NAME));
    }

    [Fact]
    public void StartRefusesWithoutTheAdministerPermission()
    {
        string settings = Path.Combine(m_setUp.Service.Folder, "security.xml");
        // Security is enabled and no permission is granted. The environment variable points the
        // setup at this file.
        File.WriteAllText(settings, "<SecuritySettings><Security SecurityEnabled=\"true\" /></SecuritySettings>");
        Environment.SetEnvironmentVariable("SEAGULL_SECURITY_SETTINGS", settings);
        try
        {
            List<string> seen = ShowSetupDialog();
            // A window must still open: the refusal itself.
            Assert.NotEmpty(seen);
            Assert.DoesNotContain(seen, s => s.StartsWith(BtStrings.IDS_SYSTEM_DB_SETUP_NAME));
        }
        finally
        {
            // The variable is cleared in the finally so later tests run with the default security
            // settings.
            Environment.SetEnvironmentVariable("SEAGULL_SECURITY_SETTINGS", null);
        }
    }

    [Fact]
    public void WizardButtonLaunchesTheWizardWhichStopsAtItsLicenceCheck()
    {
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            Button wizard = Find<Button>(form, "m_LogDBWizard");
            // The setup form is kept open. Only the windows the button opens are recorded and
            // closed.
            List<string> seen = CloseWindowsWhile(delegate { wizard.PerformClick(); }, form);

            // The wizard's message (its caption is the wizard's name); its window does not open.
            Assert.Contains(seen, s => s.StartsWith(BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME));
            // "&Next >" is the text of a wizard page button. Its absence shows no wizard page
            // opened.
            Assert.DoesNotContain(seen, s => s.Contains("&Next >"));
        }
    }

    [Fact]
    public void UpgradeDialogStoppedAtItsLicenceCheckReportsFailure()
    {
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            // It starts true, so the assertion proves the dialog returned false and not that the
            // delegate never ran.
            bool upgraded = true;
            List<string> seen = CloseWindowsWhile(delegate { upgraded = LogDBWizardProgram.ShowUpgradeDialog(form.Handle, System.Globalization.CultureInfo.CurrentUICulture.Name); }, form);

            Assert.Contains(seen, s => s.StartsWith(BtStrings.IDS_SYSTEM_DATABASE_WIZARD_FULLNAME));
            Assert.False(upgraded);
        }
    }

    [Fact]
    public void DatabaseTabShowsTheConnectionTheServiceReports()
    {
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            // Tab 0 is the database tab. The tests below use 1 for the service tab and 2 for the
            // maintenance tab.
            Control tab = ((TabControl)form.Controls[0]).TabPages[0];
            Label status = Find<Label>(tab, "m_Status");
            // The status reads IDS_CHECKING until the form's timers finish the check. The wait
            // ends on any other text or after ten seconds, and the assertions decide from there.
            PumpUntil(delegate { return status.Text != BtStrings.IDS_CHECKING; });

            Assert.Equal(BtStrings.IDS_CONNECTED, status.Text);
            Assert.Equal(SetUpDataService.Database, Find<Label>(tab, "m_DB").Text);
            Assert.StartsWith("150", Find<Label>(tab, "m_LogDBVer").Text);
        }
    }

    // Lets the window's timers run until the condition holds (at most ten seconds).
    private static void PumpUntil(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            // DoEvents lets the form's timers tick on this thread, with 50 ms between pumps.
            Application.DoEvents();
            System.Threading.Thread.Sleep(50);
        }
    }

    [Fact]
    public void SavedCacheSettingsAreWhatTheServiceReportsAfterwards()
    {
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            Find<CheckBox>(form, "m_CacheLog").Checked = false;
            Find<NumericUpDown>(form, "m_MinFreeSpace").Value = 1234;
            // Apply sends the settings to the service. A separate client reads them back after the
            // form is disposed.
            PressApply(form);
        }

        ServiceClientHelper client = new ServiceClientHelper();
        Assert.True(client.Connect());
        Assert.False(client.CacheEnabled);
        Assert.Equal(1234, client.CacheMinSize);
        // Saving the cache settings must keep the database the wizard set up.
        Assert.Contains("Initial Catalog=" + SetUpDataService.Database, client.GetConnectionString());

        // The tab opened again shows what was saved.
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            Assert.False(Find<CheckBox>(form, "m_CacheLog").Checked);
            Assert.Equal(1234, Find<NumericUpDown>(form, "m_MinFreeSpace").Value);
        }
    }

    [Fact]
    public void FreeSpacePastTheDriveSizeIsRefusedAndNotSaved()
    {
        ServiceClientHelper before = new ServiceClientHelper();
        Assert.True(before.Connect());
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            NumericUpDown freeSpace = Find<NumericUpDown>(form, "m_MinFreeSpace");
            Find<CheckBox>(form, "m_CacheLog").Checked = true;
            // The number is typed into the inner text box because setting Value past Maximum
            // throws. After Apply the control must hold Maximum.
            foreach (Control box in freeSpace.Controls)
                if (box is TextBox)
                    box.Text = (freeSpace.Maximum + 1).ToString();
            // The refusal comes as a window, which the timer records and closes.
            List<string> seen = CloseWindowsWhile(delegate { PressApply(form); }, form);

            Assert.NotEmpty(seen);
            Assert.Equal(freeSpace.Maximum, freeSpace.Value);
        }
        ServiceClientHelper after = new ServiceClientHelper();
        Assert.True(after.Connect());
        // The service must still report the minimum size it had before.
        Assert.Equal(before.CacheMinSize, after.CacheMinSize);
    }

    private static void PressApply(Form form)
    {
        foreach (Control c in form.Controls)
            if (c is Button && c.Text == "&Apply")
                ((Button)c).PerformClick();
    }

    [Fact]
    public void ServiceTabReportsTheRunningService()
    {
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            TabControl tabs = (TabControl)form.Controls[0];
            tabs.SelectedIndex = 1;
            Control tab = tabs.TabPages[1];
            Label status = Find<Label>(tab, "m_Status");
            // The status label starts empty on this tab. The wait ends on the first text or after
            // ten seconds.
            PumpUntil(delegate { return status.Text.Length > 0; });

            Assert.Equal(BtStrings.IDS_RUNNING, status.Text);
            Assert.Equal(BtStrings.IDS_DATASERVICE_NAME, Find<Label>(tab, "m_Name").Text);
            Assert.NotEmpty(Find<Label>(tab, "m_Version").Text);
            // The test process started the service, so its logon shows the current user's name.
            Assert.Contains(Environment.UserName, Find<Label>(tab, "m_Logon").Text);
        }
    }

    [Fact]
    public void BackupThroughTheMaintenanceHelperLeavesABackupFile()
    {
        string backup = Path.Combine(m_setUp.Service.Folder, "setup.bak");
        MaintenanceHelper helper = new MaintenanceHelper();
        helper.BackupPath = backup;
        // This is the poll interval used while waiting for the plan.
        helper.SleepIntervalMillisecs = 200;

        int planId = helper.Backup();
        // An uninitialized id or int.MaxValue counts as no plan started. The helper's last
        // exception becomes the failure message.
        Assert.False(DbMaintenanceInfo.IsUninitializedId(planId) || planId == int.MaxValue, helper.LastException == null ? "" : helper.LastException.Message);
        Assert.True(helper.WaitForPlanToComplete(planId, TimeSpan.FromSeconds(60)));
        Assert.True(File.Exists(backup), backup);
    }

    [Fact]
    public void RestoreFromAFileThatIsNoBackupIsRefusedAndTheDatabaseKeepsItsPrintJobs()
    {
        string text = Path.Combine(m_setUp.Service.Folder, "notabackup.bak");
        // A text file under a .bak name is what the restore must refuse.
        File.WriteAllText(text, "These are notes, not a backup.");
        // One job is inserted first, so a wiped table would show as a change in the count.
        Execute("INSERT INTO [dbo].[BtPrintJobs] ([TotalLabels]) VALUES (3)");
        object jobs = Execute("SELECT COUNT(*) FROM [dbo].[BtPrintJobs]");
        MaintenanceHelper helper = new MaintenanceHelper();
        helper.BackupPath = text;
        helper.SleepIntervalMillisecs = 200;

        int planId = helper.Restore();
        Assert.True(helper.WaitForPlanToComplete(planId, TimeSpan.FromSeconds(60)));
        // The plan completes but must not pass.
        Assert.False(helper.GetCurrentMaintenanceInfo(planId).Passed);
        Assert.Equal(jobs, Execute("SELECT COUNT(*) FROM [dbo].[BtPrintJobs]"));
    }

    // Runs a statement on the set-up database; returns the first value it selects.
    private static object Execute(string sql)
    {
        using (DbConnection connection = EntityFactory.DbFactory.CreateConnection())
        {
            // This connects straight to the set-up database, not through the service.
            connection.ConnectionString = "Data Source=localhost;Integrated Security=True;Initial Catalog=" + SetUpDataService.Database;
            connection.Open();
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }
    }

    [Fact]
    public void PurgeFromTheMaintenanceTabPurgesTheDatabase()
    {
        Assert.Contains((int)SeagullMessage.MsgNum.IDS_PURGE_MSG, PressMaintenanceButton(BtStrings.IDS_PURGE));
    }

    [Fact]
    public void RunPlanNowFromTheMaintenanceTabRunsTheConfiguredPlan()
    {
        // The wizard's plan names no backup file: it backs up into the database server's backup folder.
        Assert.Contains((int)SeagullMessage.MsgNum.IDS_COMMANDED_MSG, PressMaintenanceButton("Run Plan Now"));
        // The file pattern is the database name followed by anything, ending in .bak.
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(m_setUp.Service.DataFolder, "Backup"), SetUpDataService.Database + "*.bak"));
    }

    // Presses a button of the maintenance tab; returns the ids of the messages the setup publishes.
    private static List<int> PressMaintenanceButton(string text)
    {
        using (LogDBSetupForm form = new LogDBSetupForm())
        {
            form.Show();
            TabControl tabs = (TabControl)form.Controls[0];
            tabs.SelectedIndex = 2;
            // The buttons sit on the first control of the selected tab page.
            foreach (Control c in tabs.SelectedTab.Controls[0].Controls)
                if (c is Button && c.Text == text)
                    return Published(delegate { ((Button)c).PerformClick(); });
        }
        // This is reached only when no button carries the text.
        throw new InvalidOperationException("No button " + text);
    }

    private static List<int> Published(MethodInvoker action)
    {
        List<int> ids = new List<int>();
        // LogPublisher.Published is static. The handler is removed in the finally so it stops
        // collecting ids once the action ends.
        LogPublisher.PublishHandler record = delegate(int id, string message, bool bError) { ids.Add(id); };
        LogPublisher.Published += record;
        try
        {
            action();
        }
        finally
        {
            LogPublisher.Published -= record;
        }
        return ids;
    }
}
