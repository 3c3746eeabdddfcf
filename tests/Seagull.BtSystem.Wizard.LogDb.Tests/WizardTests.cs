using System;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Seagull.BtSystem.BtStringResources;
using Seagull.BtSystem.Client;
using Seagull.BtSystem.DataAccess.SqlClient;
using Seagull.BtSystem.Wizard.LogDb;
using Xunit;

// The wizard runs through its own code; the licence check (in force, it refuses on this machine)
// is the one step of Run that the tests skip: they make the calls that come after it.
[Collection(DataServiceCollection.Name)]
public class WizardTests
{
    private readonly DataServiceProcess m_service;

    public WizardTests(DataServiceProcess service)
    {
        m_service = service;
    }

    private string NewLog()
    {
        return Path.Combine(m_service.Folder, Guid.NewGuid().ToString("N") + ".log");
    }

    /// <summary>
    /// This invokes a private parameterless instance method that returns bool. A wrong name makes
    /// GetMethod return null and the call throw.
    /// </summary>
    private static bool Call(LogDBWizardProgram program, string method)
    {
        return (bool)typeof(LogDBWizardProgram).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(program, null);
    }

    // Run behind the licence check: connect to the data service, read the options, walk the steps.
    private static bool RunSilent(params string[] args)
    {
        LogDBWizardProgram program = new LogDBWizardProgram();
        Assert.True(program.EvaluateBaseParameters(args));
        try
        {
            // The order is the one Run uses after the licence check. Either call returning false
            // ends the run as failed.
            if (!Call(program, "EvaluateBss") || !Call(program, "InitializeWizardValues"))
                return false;
            WizardEngine.Instance.RunInSilentMode();
            return WizardConfiguration.Instance.SetupSuccess;
        }
        finally
        {
            // The shared engine is shut down even when a step throws.
            WizardEngine.Instance.Shutdown();
        }
    }

    // The schema version the database's SpGetDBVersion answers.
    private static int SchemaVersion(string database)
    {
        // The version is read through the database's own procedure, not through the service.
        using (DbConnection conn = SqlClassifier.CreateConnection("Data Source=localhost;Initial Catalog=" + database + ";Integrated Security=True"))
        using (DbCommand cmd = conn.CreateCommand())
        {
            conn.Open();
            cmd.CommandText = "[dbo].[SpGetDBVersion]";
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            DbParameter version = cmd.CreateParameter();
            version.ParameterName = "@Version";
            version.DbType = System.Data.DbType.Int32;
            version.Direction = System.Data.ParameterDirection.Output;
            cmd.Parameters.Add(version);
            DbParameter description = cmd.CreateParameter();
            description.ParameterName = "@DbDescription";
            description.DbType = System.Data.DbType.String;
            // String output parameters need a size, here 100 characters.
            description.Size = 100;
            description.Direction = System.Data.ParameterDirection.Output;
            cmd.Parameters.Add(description);
            cmd.ExecuteNonQuery();
            return Convert.ToInt32(version.Value);
        }
    }

    private static void Execute(string database, string sql)
    {
        using (DbConnection conn = SqlClassifier.CreateConnection("Data Source=localhost;Initial Catalog=" + database + ";Integrated Security=True"))
        using (DbCommand cmd = conn.CreateCommand())
        {
            conn.Open();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
    }

    [Fact]
    public void SilentRunCreatesTheDatabaseFromTheScriptAndHandsItToTheService()
    {
        string log = NewLog();
        // The log is the failure message, so a refused run shows why.
        Assert.True(RunSilent("/Silent", "/Log:" + log, "/Type:Connect", "/Server:localhost", "/Database:BtWizardNew"), File.ReadAllText(log));

        Assert.Equal(150, SchemaVersion("BtWizardNew"));
        Assert.Contains(BtStrings.IDS_SETUPSUCCESS, File.ReadAllText(log));

        ServiceClientHelper client = new ServiceClientHelper();
        Assert.True(client.Connect());
        Assert.True(client.SystemDbIsSetup);
        Assert.Contains("Initial Catalog=BtWizardNew", client.GetConnectionString());
    }

    [Fact]
    public void SilentUpgradeBringsAnOlderDatabaseToTheServiceSchema()
    {
        // First a current database is created. It is then marked as version 100, so the upgrade
        // below has work to do.
        Assert.True(RunSilent("/Silent", "/Log:" + NewLog(), "/Type:Connect", "/Server:localhost", "/Database:BtWizardOld"));
        // SpGetDBVersion reports what this table holds. Replacing its rows with 100 makes the
        // database look older.
        Execute("BtWizardOld", "DELETE FROM [dbo].[DbSchemaUpdates]; INSERT INTO [dbo].[DbSchemaUpdates] ([Version]) VALUES (100)");
        Assert.Equal(100, SchemaVersion("BtWizardOld"));

        string log = NewLog();
        Assert.True(RunSilent("/Silent", "/Upgrade", "/Log:" + log, "/Type:Connect", "/Server:localhost", "/Database:BtWizardOld"), File.ReadAllText(log));
        Assert.Equal(150, SchemaVersion("BtWizardOld"));
        Assert.Contains("Upgrading the database BtWizardOld", File.ReadAllText(log));
    }

    [Fact]
    public void SilentUpgradeOfAMissingDatabaseEndsWithTheWizardsMessage()
    {
        string log = NewLog();
        // A missing database still makes the run return true, with the success message in the log.
        Assert.True(RunSilent("/Silent", "/Upgrade", "/Log:" + log, "/Type:Connect", "/Server:localhost", "/Database:NoSuchDb"), File.ReadAllText(log));
        Assert.Contains(BtStrings.IDS_SETUPSUCCESS, File.ReadAllText(log));
    }

    [Fact]
    public void StartStopsAtTheLicenceCheckAndLogsWhy()
    {
        string log = NewLog();
        // Main goes through the licence check, unlike RunSilent.
        int exitCode = Program.Main(new[] { "/Silent", "/Log:" + log, "/Type:Connect", "/Server:localhost", "/Database:BtWizardStart" });

        Assert.NotEqual(0, exitCode);
        string text = File.ReadAllText(log);
        Assert.Contains("needs the Automation edition or better", text);
        // No BtWizardStart.sqlite in the data folder shows the run stopped before creating a
        // database.
        Assert.False(File.Exists(Path.Combine(m_service.DataFolder, "BtWizardStart.sqlite")));
    }

    [Fact]
    public void SilentRunWithoutTheWizardPermissionDoesNothing()
    {
        string log = NewLog();
        string settings = Path.Combine(m_service.Folder, "security.xml");
        File.WriteAllText(settings, "<SecuritySettings><Security SecurityEnabled=\"true\" /></SecuritySettings>");
        Environment.SetEnvironmentVariable("SEAGULL_SECURITY_SETTINGS", settings);
        try
        {
            Assert.NotEqual(0, Program.Main(new[] { "/Silent", "/Log:" + log, "/Type:Connect", "/Server:localhost", "/Database:BtWizardDenied" }));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SEAGULL_SECURITY_SETTINGS", null);
        }
        Assert.Contains("does not hold the permission \"AdminDatabaseWizard\"", File.ReadAllText(log));
        Assert.False(File.Exists(Path.Combine(m_service.DataFolder, "BtWizardDenied.sqlite")));
    }

    [Fact]
    public void DataServiceThatDoesNotAnswerAbortsTheRun()
    {
        string log = NewLog();
        LogDBWizardProgram program = new LogDBWizardProgram();
        // Names under the .invalid top-level domain never resolve, so EvaluateBss cannot reach a
        // service.
        Assert.True(program.EvaluateBaseParameters(new[] { "/Silent", "/Log:" + log, "/Type:Connect", "/BtSystem:nohost.invalid", "/Server:localhost", "/Database:BtWizardNoService" }));

        Assert.False(Call(program, "EvaluateBss"));
        Assert.Equal(System.Windows.Forms.DialogResult.Abort, program.Result);
        Assert.Contains("could not communicate with the System Database Service on nohost.invalid", File.ReadAllText(log));
    }

    [Theory]
    [InlineData("none.exe", false, "installer for instance")]
    [InlineData("SQLEXPR.exe", true, "cannot run the SQL Server installer")]
    public void SqlExpressInstallThatCannotRunFailsWithTheEnginesMessage(string installer, bool exists, string message)
    {
        string log = NewLog();
        // The two cases are a missing installer and an empty file that exists but cannot run.
        string path = Path.Combine(m_service.Folder, installer);
        if (exists)
            File.WriteAllText(path, string.Empty);
        Assert.False(RunSilent("/Silent", "/Log:" + log, "/Type:InstallSQLExpress", "/SQLExpressInstaller:" + path));
        Assert.Contains(message, File.ReadAllText(log));
    }

    [Theory]
    [InlineData("A silent run needs the /Log option", "/Silent", "/Type:Connect")]
    [InlineData("A silent run needs the /Type option", "/Silent", "/Log:{log}")]
    [InlineData("/Type=InstallSQLExpress cannot be used with /UserName=", "/Silent", "/Log:{log}", "/Type:InstallSQLExpress", "/UserName:sa", "/Password:x")]
    [InlineData("/Type=Connect cannot be used with /AllowOtherMachinesToConnect", "/Silent", "/Log:{log}", "/Type:Connect", "/AllowOtherMachinesToConnect")]
    [InlineData("/Server needs the option /Database", "/Silent", "/Log:{log}", "/Type:Connect", "/Server:localhost")]
    [InlineData("/Password needs the option /UserName", "/Silent", "/Log:{log}", "/Type:Connect", "/Password:x")]
    [InlineData("Unexpected command-line arguments: /Bogus", "/Silent", "/Log:{log}", "/Type:Connect", "/Bogus")]
    public void CommandLineRulesRefuseASilentRun(string message, params string[] args)
    {
        string log = NewLog();
        // InlineData values are fixed, so {log} is replaced with this run's log path.
        for (int i = 0; i < args.Length; i++)
            args[i] = args[i].Replace("{log}", log);
        LogDBWizardProgram program = new LogDBWizardProgram();
        Assert.True(program.EvaluateBaseParameters(args));

        StringWriter errors = new StringWriter();
        // The rule messages go to standard error. It is captured here and put back in the finally.
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        try
        {
            Assert.False(Call(program, "InitializeWizardValues"));
        }
        finally
        {
            Console.SetError(stderr);
        }
        Assert.Contains(message, errors.ToString());
    }

    [Fact]
    public void ScriptReaderSplitsBlocksReplacesTokensAndSkipsTheCreateWhenSchemaOnly()
    {
        SQLScriptParser parser = new SQLScriptParser();
        SQLScriptBlock block = new SQLScriptBlock();
        block.Replacements.Add("$(dbname)", "Sys1");
        block.Replacements.Add("$(schemaOnly)", "true");

        // The parser fills the block line by line. A "go" line in any case ends it.
        parser.ParseLine("CREATE DATABASE [$(dbname)]", block);
        Assert.False(block.Complete);
        parser.ParseLine("go", block);
        Assert.True(block.Complete);
        // With $(schemaOnly) set to true, the CREATE DATABASE block is disabled.
        Assert.False(block.Enabled);
        Assert.Equal("IDS_CREATESQL_PHYSICAL_FILE", block.MessageID);
        // Line numbers count from 1 across calls and keep counting after Reset: CREATE 1, go 2,
        // blank 3, GO 4, USE 5.
        Assert.Equal(1, block.StartLine);
        Assert.Equal(2, block.EndLine);
        Assert.Contains("CREATE DATABASE [Sys1]", block.ToString());

        block.Reset();
        parser.ParseLine("", block);
        parser.ParseLine("GO", block);
        // A GO with only blank lines before it does not complete a block, and those lines do not
        // set its start line.
        Assert.False(block.Complete);
        parser.ParseLine("USE [$(dbname)]", block);
        // USE marks the block as selecting a database, with the token already replaced.
        Assert.True(block.HasSelectDatabase);
        Assert.Equal("Sys1", block.DatabaseName);
        Assert.True(block.Enabled);
        Assert.Equal(5, block.StartLine);
    }
}
