// SQL Server stand-in: the "server" itself. Its databases are the SQLite files <name>.sqlite in
// one data folder: the environment variable SQLSERVER_STANDIN_DATA (one folder for every program
// on this machine), else the program's appSetting SqlServerStandIn.DataFolder, else
// <LocalApplicationData>/SqlServerStandIn; a relative folder is under the program's own folder.
// Its logins are the file logins.txt there, one "login password server-roles db:PERM+PERM,..."
// line each ("-" for none); the Windows (integrated) login of the current user is sysadmin unless
// listed there.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SqlServerStandIn
{
    internal class StandInLogin
    {
        public string Name;
        public string Password;
        public HashSet<string> ServerRoles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, HashSet<string>> Grants = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        public bool IsSysAdmin { get { return ServerRoles.Contains("sysadmin"); } }

        public bool HasGrant(string database, string permission)
        {
            HashSet<string> perms;
            return Grants.TryGetValue(database, out perms) && perms.Contains(permission);
        }
    }

    internal static class StandInServer
    {
        public const string DataFolderSetting = "SqlServerStandIn.DataFolder";
        public const string DataFolderVariable = "SQLSERVER_STANDIN_DATA";
        public static readonly string[] SystemDatabases = { "master", "tempdb", "model", "msdb" };

        public static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (string.IsNullOrEmpty(folder))
                    folder = ConfigurationManager.AppSettings[DataFolderSetting];
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SqlServerStandIn");
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string BackupFolder
        {
            get { return Directory.CreateDirectory(Path.Combine(DataFolder, "Backup")).FullName; }
        }

        public static string DatabaseFile(string name)
        {
            return Path.Combine(DataFolder, name + ".sqlite");
        }

        public static bool IsSystemDatabase(string name)
        {
            return Array.FindIndex(SystemDatabases, s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)) >= 0;
        }

        public static bool DatabaseExists(string name)
        {
            return IsSystemDatabase(name) || File.Exists(DatabaseFile(name));
        }

        /// <summary>
        /// The user databases, sorted by name.
        /// </summary>
        public static List<string> UserDatabases()
        {
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles(DataFolder, "*.sqlite"))
                names.Add(Path.GetFileNameWithoutExtension(file));
            names.Sort(StringComparer.OrdinalIgnoreCase);
            return names;
        }

        /// <summary>
        /// The login for a connection: the integrated (current user) login, or a SQL login whose
        /// password must match; null when the login fails.
        /// </summary>
        public static StandInLogin Authenticate(bool bIntegrated, string user, string password)
        {
            string name = bIntegrated ? Environment.UserName : user;
            StandInLogin login = ReadLogins().Find(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
            if (login != null)
                return (bIntegrated || login.Password == (password ?? string.Empty)) ? login : null;
            if (!bIntegrated)
                return null;
            login = new StandInLogin { Name = name };
            login.ServerRoles.Add("sysadmin");
            return login;
        }

        private static List<StandInLogin> ReadLogins()
        {
            List<StandInLogin> logins = new List<StandInLogin>();
            string file = Path.Combine(DataFolder, "logins.txt");
            if (!File.Exists(file))
                return logins;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || parts[0].StartsWith("#"))
                    continue;
                StandInLogin login = new StandInLogin { Name = parts[0], Password = parts[1] == "-" ? string.Empty : parts[1] };
                if (parts.Length > 2 && parts[2] != "-")
                    login.ServerRoles.UnionWith(parts[2].Split(','));
                if (parts.Length > 3)
                {
                    foreach (string grant in parts[3].Split(','))
                    {
                        int colon = grant.IndexOf(':');
                        if (colon > 0)
                            login.Grants[grant.Substring(0, colon)] = new HashSet<string>(grant.Substring(colon + 1).Split('+'), StringComparer.OrdinalIgnoreCase);
                    }
                }
                logins.Add(login);
            }
            return logins;
        }
    }
}
