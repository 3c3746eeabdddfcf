// Test data: a print history in a SQLite file (the tables and columns the plug-in and the viewer's
// views read) with three logged jobs, and a stand-in data service on loopback that records the
// reprint scripts it is sent.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Seagull.BtSystem;
using Seagull.BtSystem.Interface;
using Seagull.Security;
using Seagull.XpoDataAccess;

internal static class PrintHistory
{
    public const int SimplexJob = 1;   // labels 1, 2 on page 1 (IsBlank left NULL, as the data service logs them)
    public const int DuplexJob = 2;    // front page 1: labels 10, 11; back page 2: label 12 (back of 10), 13 (blank)
    /// <summary>
    /// Job 3 still claims TotalLabels 4 but has no BtPrintedLabels rows.
    /// </summary>
    public const int PurgedJob = 3;    // no labels left

    /// <summary>
    /// Statements run in array order, so every table exists before its inserts. BtPrintedLabels
    /// columns are PrintedLabelID, PrintJobID, PrintedPageNumber, LabelNumber, JobLabelNumber,
    /// IsBack, IsBlank. Row (12, 2, 2, 1, 3, 1, 0) is job 2's back on page 2 and its third label.
    /// Label 13 has no BtObjects row, so it carries no data.
    /// </summary>
    private static readonly string[] s_schema =
    {
        "CREATE TABLE BtPrintJobs (PrintJobID INTEGER PRIMARY KEY, PrinterID INT, ServerID INT, FormatID INT, FormatFileNameID INT, NameID INT, TotalLabels INT)",
        "CREATE TABLE BtPrintJobNames (NameID INTEGER PRIMARY KEY, Name TEXT)",
        "CREATE TABLE Printers (PrinterID INTEGER PRIMARY KEY, Name TEXT)",
        "CREATE TABLE Servers (ServerID INTEGER PRIMARY KEY, Name TEXT, Domain TEXT)",
        "CREATE TABLE BtFormatFileNames (FileNameID INTEGER PRIMARY KEY, Name TEXT)",
        "CREATE TABLE BtPrintJobOptions (PrintJobID INT, PrintToFile BIT, PrintToFilenameID INT)",
        "CREATE TABLE BtOutputFileNames (FileNameID INTEGER PRIMARY KEY, Name TEXT)",
        "CREATE TABLE BtPrintedLabels (PrintedLabelID INTEGER PRIMARY KEY, PrintJobID INT, PrintedPageNumber INT, LabelNumber INT, JobLabelNumber INT, IsBack BIT, IsBlank BIT)",
        "CREATE TABLE BtObjects (ObjectID INTEGER PRIMARY KEY, PrintedLabelID INT, ObjectNameID INT)",
        "CREATE TABLE BtObjectNames (ObjectNameID INTEGER PRIMARY KEY, Name TEXT)",
        "CREATE TABLE BtSubStrings (SubStringID INTEGER PRIMARY KEY, ObjectID INT, ShareNameID INT, StringNumber INT, SubStringValueID INT)",
        "CREATE TABLE BtSubStringValues (SubStringValueID INTEGER PRIMARY KEY, String TEXT)",
        "INSERT INTO Printers VALUES (1, 'Printer A')",
        "INSERT INTO Servers VALUES (1, 'localhost', '')",
        "INSERT INTO BtFormatFileNames VALUES (1, 'Shipping.btw'), (2, 'Duplex.btw')",
        "INSERT INTO BtPrintJobs VALUES (1, 1, 1, 5, 1, NULL, 2), (2, 1, 1, 6, 2, 1, 3), (3, 1, 1, 5, 1, NULL, 4)",
        "INSERT INTO BtPrintJobNames VALUES (1, 'Duplex run')",
        "INSERT INTO BtPrintedLabels VALUES (1, 1, 1, 1, 1, 0, NULL), (2, 1, 1, 2, 2, 0, NULL), " +
            "(10, 2, 1, 1, 1, 0, 0), (11, 2, 1, 2, 2, 0, 0), (12, 2, 2, 1, 3, 1, 0), (13, 2, 2, 2, 4, 1, 1)",
        "INSERT INTO BtObjectNames VALUES (1, 'Text 1'), (2, 'Serial')",
        "INSERT INTO BtObjects VALUES (1, 1, 1), (2, 2, 1), (10, 10, 1), (11, 11, 1), (12, 12, 1)",
        "INSERT INTO BtSubStringValues VALUES (1, 'S-1'), (2, 'S-2'), (10, 'A-10'), (11, 'A-11'), (12, 'B-10')",
        "INSERT INTO BtSubStrings VALUES (1, 1, 2, 1, 1), (2, 2, 2, 1, 2), (10, 10, 2, 1, 10), (11, 11, 2, 1, 11), (12, 12, 2, 1, 12)",
    };

    private static FakeDataService s_service;

    /// <summary>
    /// A fresh history file for the viewer's connection, security off, and the data service listening.
    /// </summary>
    public static FakeDataService Create(string folder)
    {
        // Each caller passes its own folder, so every test gets a new, empty history.db.
        string connectionString = "Data Source=" + Path.Combine(folder, "history.db");
        DbProviderFactory factory = DbProviderFactories.GetFactory("Mono.Data.Sqlite");
        using (DbConnection connection = factory.CreateConnection())
        {
            connection.ConnectionString = connectionString;
            connection.Open();
            foreach (string sql in s_schema)
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }
        // The viewer's XPO objects read the same file that was just filled.
        XpoDatabaseConnection.Instance.Connect("Mono.Data.Sqlite", connectionString);
        // Security settings go to a file in the test folder, where tests can switch security on
        // without affecting other folders.
        Environment.SetEnvironmentVariable(StorageManager.SettingsVariable, Path.Combine(folder, "SecuritySettings.xml"));

        // The TCP channel on port 51607 and the "DataService" object are set up once per process,
        // because registering the channel a second time throws. Later calls reuse the same
        // service.
        if (s_service == null)
        {
            ChannelServices.RegisterChannel(new TcpChannel(51607), false);
            s_service = new FakeDataService();
            RemotingServices.Marshal(s_service, "DataService");
        }
        // Cleared so each test sees only the scripts it caused.
        s_service.Scripts.Clear();
        return s_service;
    }
}

internal class FakeDataService : MarshalByRefObject, IDataServices, IBtReprintJob
{
    public readonly List<string> Scripts = new List<string>();

    /// <summary>
    /// A null lease keeps the marshalled object alive for the whole process instead of letting
    /// remoting's default lease expire it between tests.
    /// </summary>
    public override object InitializeLifetimeService()
    {
        return null;
    }

    public string Reprint(string xmlScript)
    {
        Scripts.Add(xmlScript);
        // Fixed reply with one Information message whose text, "Printed.", is what the results
        // dialog is expected to list.
        return "<Response><Command><Reprint><Message Severity=\"Information\" Category=\"Print\" Id=\"1\"><Text>Printed.</Text></Message></Reprint></Command></Response>";
    }

    /// <summary>
    /// Only the reprint path is answered. HasDuplexLabels always reports false, and every other
    /// getter returns null.
    /// </summary>
    public bool HasDuplexLabels(int printJobId) { return false; }
    public IBtReprintJob GetReprintJob() { return this; }
    public IMessageLog GetMessageLog() { return null; }
    public IBtPrintJob GetBtPrintJob() { return null; }
    public IQuery GetQuery() { return null; }
    public IPrintService GetPrintService() { return null; }
    public IMaintainDb GetMaintenance() { return null; }
    public ISystemData GetSystemData() { return null; }
    public ISecurityLog GetSecurityLog() { return null; }
    public IBtGlobalData GetBtGlobalData() { return null; }
    public IServerProperties GetProperties() { return null; }
}
