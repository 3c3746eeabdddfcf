using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;

// The data service program (008) run for a test: a copy of its build in a temporary folder whose
// settings name a port of the tests (appSettings DataServicePort), no system database yet, and
// a stand-in data folder that this test process shares (SQLSERVER_STANDIN_DATA).
public sealed class DataServiceProcess : IDisposable
{
    private readonly Process m_process;

    public DataServiceProcess()
    {
        // The port comes from the test's own app config. Port + 1 is taken as well, for
        // ClientPort, so both must be free.
        Port = int.Parse(ConfigurationManager.AppSettings["DataServicePort"]);
        Folder = Path.Combine(Path.GetTempPath(), "dataservice-" + Guid.NewGuid().ToString("N"));
        DataFolder = Path.Combine(Folder, "data");
        Directory.CreateDirectory(DataFolder);
        // The variable is set in this process as well as in the child's environment below, so the
        // tests and the service use the same data folder.
        Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_DATA", DataFolder);

        string build = Path.Combine(RepositoryRoot(), "Seagull.BtSystem.Server", "bin", "Debug");
        string program = Path.Combine(Folder, "service");
        // The whole build tree is copied with its subfolders. The + 1 drops the separator after
        // the build folder from each relative path.
        foreach (string file in Directory.GetFiles(build, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(program, file.Substring(build.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }

        string config = Path.Combine(program, "Seagull.BtSystem.Server.exe.config");
        XDocument doc = XDocument.Load(config);
        XElement settings = doc.Root.Element("appSettings");
        Set(settings, "ServerPort", Port.ToString());
        Set(settings, "ClientPort", (Port + 1).ToString());
        // An empty connection string and SystemDbIsSetup false start the service with no system
        // database.
        Set(settings, "ConnectionString", "");
        Set(settings, "SystemDbIsSetup", "false");
        Set(settings, "OptionsFile", Path.Combine(Folder, "DataService.xml"));
        Set(settings, "SqlServerStandIn.DataFolder", DataFolder);
        doc.Save(config);

        ProcessStartInfo start = new ProcessStartInfo("mono", "Seagull.BtSystem.Server.exe console");
        start.WorkingDirectory = program;
        start.UseShellExecute = false;
        // Standard input is redirected so Dispose can write a line to it. Standard output is
        // redirected so an early exit's output can go into the exception.
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.EnvironmentVariables["SQLSERVER_STANDIN_DATA"] = DataFolder;
        m_process = Process.Start(start);
        WaitForPort();
    }

    public string Folder { get; private set; }
    public string DataFolder { get; private set; }
    public int Port { get; private set; }

    private static void Set(XElement settings, string key, string value)
    {
        // An existing key is updated and a missing one is added, so the shipped config need not
        // hold every key.
        XElement add = settings.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
        if (add == null)
        {
            add = new XElement("add", new XAttribute("key", key));
            settings.Add(add);
        }
        add.SetAttributeValue("value", value);
    }

    private void WaitForPort()
    {
        // 100 tries 200 ms apart wait about 20 seconds.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", Port))
                {
                    return;
                }
            }
            catch (SocketException)
            {
                // A process that has exited will never listen, so this fails at once with its
                // output.
                if (m_process.HasExited)
                    throw new InvalidOperationException("The data service stopped: " + m_process.StandardOutput.ReadToEnd());
                Thread.Sleep(200);
            }
        }
        throw new TimeoutException("The data service does not listen on port " + Port);
    }

    public static string RepositoryRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // This walks up from the test output folder to the one holding Backend.sln, and returns
        // null if none does.
        while (dir != null && !File.Exists(Path.Combine(dir, "Backend.sln")))
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        return dir;
    }

    public void Dispose()
    {
        try
        {
            // An empty line goes to standard input, then the process gets ten seconds before Kill.
            m_process.StandardInput.WriteLine();
            if (!m_process.WaitForExit(10000))
                m_process.Kill();
        }
        catch (InvalidOperationException)
        {
        }
        catch (IOException)
        {
        }
        try
        {
            // Setting KEEP_DATASERVICE_FOLDER to any value keeps the folder.
            if (Environment.GetEnvironmentVariable("KEEP_DATASERVICE_FOLDER") == null)
                Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
        }
    }
}

// The tests that talk to the data service share one (it listens on one port).
[Xunit.CollectionDefinition(DataServiceCollection.Name)]
public class DataServiceCollection : Xunit.ICollectionFixture<DataServiceProcess>
{
    public const string Name = "data service";
}
