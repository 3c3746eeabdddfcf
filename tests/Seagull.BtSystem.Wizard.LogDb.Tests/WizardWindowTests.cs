using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Wizard.LogDb;
using Xunit;

// The interactive wizard, behind the licence check: connecting shows the progress form, then the
// window walks its pages as a user pressing Next would.
[Collection(DataServiceCollection.Name)]
public class WizardWindowTests
{
    private readonly DataServiceProcess m_service;

    public WizardWindowTests(DataServiceProcess service)
    {
        m_service = service;
    }

    /// <summary>
    /// The setup steps are private instance methods returning bool, so they are reached by
    /// reflection. A renamed method makes GetMethod return null, and the call then throws instead
    /// of failing an assertion.
    /// </summary>
    private static bool Call(LogDBWizardProgram program, string method)
    {
        return (bool)typeof(LogDBWizardProgram).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(program, null);
    }

    /// <summary>
    /// Depth-first search in Controls order that returns the first match at any depth, or null.
    /// Callers rely on this order when the predicate is loose.
    /// </summary>
    private static T Find<T>(Control parent, Predicate<T> match) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            T t = c as T;
            if (t != null && match(t))
                return t;
            T inner = Find(c, match);
            if (inner != null)
                return inner;
        }
        return null;
    }

    // Presses Next; a message box the page shows is recorded and closed.
    private static List<string> Next(FrmSDSetupWizard form)
    {
        List<string> seen = new List<string>();
        // A WinForms timer ticks on this thread's message loop. A modal message box raised inside
        // GoNext runs its own loop, so the tick still fires and closes the box. Without the timer,
        // GoNext would block until someone closed it.
        Timer timer = new Timer();
        timer.Interval = 300;
        timer.Tick += delegate
        {
            // Closing a form changes Application.OpenForms, so the loop walks a copy.
            foreach (Form open in new List<Form>(OpenForms()))
            {
                if (open != form)
                {
                    seen.Add(open.Text);
                    open.Close();
                }
            }
        };
        timer.Start();
        form.GoNext();
        timer.Dispose();
        return seen;
    }

    private static IEnumerable<Form> OpenForms()
    {
        foreach (Form f in Application.OpenForms)
            yield return f;
    }

    [Fact]
    public void WizardWindowCreatesTheDatabaseThroughItsPages()
    {
        LogDBWizardProgram program = new LogDBWizardProgram();
        // Same order the program uses before showing the window: parameters and log file first,
        // then EvaluateBss, then InitializeWizardValues. Each must succeed for the next to be
        // meaningful.
        Assert.True(program.EvaluateBaseParameters(new[] { "/Log:" + Path.Combine(m_service.Folder, "window.log") }));
        Assert.True(Call(program, "EvaluateBss"));
        Assert.True(Call(program, "InitializeWizardValues"));

        FrmSDSetupWizard form = new FrmSDSetupWizard();
        try
        {
            form.Show();
            // Lets the shown form process its pending messages before the first step is read.
            Application.DoEvents();
            Assert.Equal(EWizardSteps.Welcome, form.CurrentStep.Id);
            Next(form);
            Assert.Equal(EWizardSteps.SQLConnectOrInstall, form.CurrentStep.Id);
            Next(form);
            Assert.Equal(EWizardSteps.SQLSelectServer, form.CurrentStep.Id);
            Next(form);
            Assert.Equal(EWizardSteps.SelectDB, form.CurrentStep.Id);
            Find<RadioButton>(form, r => r.Text == "Create a &new database").Checked = true;
            Next(form);
            Assert.Equal(EWizardSteps.NewDBName, form.CurrentStep.Id);

            // The predicate takes the first TextBox found, which on this page is the name field.
            TextBox name = Find<TextBox>(form, t => true);
            name.Text = string.Empty;
            // An empty name raises a message box, which is recorded, and the wizard stays on
            // NewDBName.
            Assert.NotEmpty(Next(form));
            Assert.Equal(EWizardSteps.NewDBName, form.CurrentStep.Id);

            name.Text = "BtWizardPages";
            Next(form);
            Assert.Equal(EWizardSteps.Maintenance, form.CurrentStep.Id);
            Next(form);
            Assert.Equal(EWizardSteps.ReadyToSetup, form.CurrentStep.Id);
            Next(form);

            // Setup runs while SetupProgress is showing. The loop pumps messages until the step
            // changes or 60 s pass, sleeping 50 ms between pumps so it does not spin.
            Stopwatch watch = Stopwatch.StartNew();
            while (form.CurrentStep.Id == EWizardSteps.SetupProgress && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.Equal(EWizardSteps.SetupSuccess, form.CurrentStep.Id);
        }
        finally
        {
            form.Close();
            // Shutdown runs in finally so a failed assertion does not leave the engine running for
            // the next test.
            WizardEngine.Instance.Shutdown();
        }
        // The file is named after the typed name: "BtWizardPages" gives BtWizardPages.sqlite in
        // the service's data folder.
        Assert.True(File.Exists(Path.Combine(m_service.DataFolder, "BtWizardPages.sqlite")));
    }

    [Fact]
    public void FinishOnTheDownloadPageLogsOpeningTheDownloadPage()
    {
        string log = Path.Combine(m_service.Folder, "download.log");
        LogDBWizardProgram program = new LogDBWizardProgram();
        Assert.True(program.EvaluateBaseParameters(new[] { "/Log:" + log }));
        Assert.True(Call(program, "EvaluateBss"));
        Assert.True(Call(program, "InitializeWizardValues"));

        FrmSDSetupWizard form = new FrmSDSetupWizard();
        try
        {
            form.Show();
            Application.DoEvents();
            Next(form);
            Find<RadioButton>(form, r => r.Text == "&Install SQL Server Express on this computer").Checked = true;
            Next(form);
            Assert.Equal(EWizardSteps.SQLDownload, form.CurrentStep.Id);
            Next(form);
            // Next on the download page ends the wizard, so the form is already disposed here.
            Assert.True(form.IsDisposed);
        }
        finally
        {
            form.Close();
            WizardEngine.Instance.Shutdown();
        }
        Assert.Contains("Opening http", File.ReadAllText(log));
    }
}
