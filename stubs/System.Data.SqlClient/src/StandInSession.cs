// SQL Server stand-in: one login's session on the server: its current database (an open SQLite
// connection; master is an empty in-memory one), its transaction count, and the database-level
// operations (CREATE/DROP/BACKUP/RESTORE DATABASE, ALTER DATABASE SET SINGLE_USER/MULTI_USER, USE)
// and rights checks. The sessions of the process are known, so that a database set to single user
// admits no other session and a restore needs exclusive access.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal class StandInSession : IDisposable
    {
        public StandInLogin Login;
        public string DatabaseName = "master";
        public SqliteConnection Db;
        public int TranCount;
        public int RowCount;
        /// <summary>Held while a command of the session runs.</summary>
        public readonly object Gate = new object();
        public bool Killed;
        private string m_entering;

        private static readonly List<StandInSession> s_open = new List<StandInSession>();
        private static readonly Dictionary<string, StandInSession> s_singleUser = new Dictionary<string, StandInSession>(StringComparer.OrdinalIgnoreCase);

        public StandInSession(StandInLogin login, string database)
        {
            Login = login;
            Use(string.IsNullOrEmpty(database) ? "master" : database, SqlErrors.CannotOpenDatabase);
        }

        public static SqliteConnection OpenFile(string name)
        {
            SqliteConnection db = new SqliteConnection("Data Source=" + StandInServer.DatabaseFile(name) +
                                                       ";Version=3;BinaryGUID=False;Default Timeout=30;Pooling=False");
            db.Open();
            return Prepare(db);
        }

        /// <summary>
        /// The table of a database's procedures and functions (and its owner row).
        /// </summary>
        private static SqliteConnection Prepare(SqliteConnection db)
        {
            using (SqliteCommand command = db.CreateCommand())
            {
                command.CommandText = "PRAGMA foreign_keys = ON; CREATE TABLE IF NOT EXISTS __standin_objects " +
                                      "(name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, definition TEXT, owner TEXT)";
                command.ExecuteNonQuery();
            }
            return db;
        }

        /// <summary>
        /// Switches the session to the database; error 911 (or the given number) when it does not
        /// exist or the login has no access to it.
        /// </summary>
        public void Use(string name, int errorNumber)
        {
            if (!StandInServer.DatabaseExists(name))
                throw SqlErrors.Create(errorNumber, string.Format("Database '{0}' does not exist.", name));
            if (!HasAccess(name))
                throw SqlErrors.Create(errorNumber, string.Format("Cannot open database \"{0}\" requested by the login.", name));
            lock (s_open)
            {
                StandInSession holder;
                if (s_singleUser.TryGetValue(name, out holder) && holder != this)
                    throw SqlErrors.Create(924, string.Format("Database '{0}' is already open and can only have one user at a time.", name));
                m_entering = name;
                if (!s_open.Contains(this))
                    s_open.Add(this);
            }
            SqliteConnection db;
            try
            {
                if (StandInServer.IsSystemDatabase(name))
                {
                    // Master is a fresh, empty in-memory database on each USE, so nothing stored
                    // in it lasts, unlike SQL Server's master.
                    db = new SqliteConnection("Data Source=:memory:;Version=3;BinaryGUID=False");
                    db.Open();
                    Prepare(db);
                }
                else
                {
                    db = OpenFile(name);
                }
            }
            finally
            {
                lock (s_open)
                    m_entering = null;
            }
            if (Db != null)
                Db.Dispose();
            lock (s_open)
            {
                Db = db;
                DatabaseName = name;
                // Switching databases drops the transaction count because the old connection is
                // closed; SQL Server keeps an open transaction across USE.
                TranCount = 0;
            }
        }

        /// <summary>
        /// ALTER DATABASE SET SINGLE_USER: this session holds the database, once the other sessions
        /// in it are gone (with ROLLBACK IMMEDIATE they are killed, their transactions rolled
        /// back; else they are waited for). SET MULTI_USER lets every session in again.
        /// </summary>
        public void SetUserMode(string name, bool singleUser, bool rollbackImmediate)
        {
            lock (s_open)
            {
                StandInSession holder;
                if (!singleUser)
                {
                    s_singleUser.Remove(name);
                    return;
                }
                if (s_singleUser.TryGetValue(name, out holder) && holder != this)
                    throw SqlErrors.Create(5064, string.Format("Changes to the state or options of database '{0}' cannot be made at this time. The database is in single-user mode, and a user is currently connected to it.", name));
                s_singleUser[name] = this;
            }
            for (int wait = 0; ; wait++)
            {
                List<StandInSession> others = OthersIn(name);
                if (others.Count == 0)
                    return;
                if (rollbackImmediate)
                {
                    others.ForEach(s => s.Kill());
                    continue;
                }
                // Gives up after about 30 seconds (300 waits of 100 ms); SQL Server waits
                // indefinitely when no termination option is given.
                if (wait == 300)
                {
                    lock (s_open)
                        s_singleUser.Remove(name);
                    throw SqlErrors.Create(5061, string.Format("ALTER DATABASE failed because a lock could not be placed on database '{0}'. Try again later.", name));
                }
                Thread.Sleep(100);
            }
        }

        private List<StandInSession> OthersIn(string name)
        {
            lock (s_open)
                return s_open.FindAll(s => s != this && (string.Equals(s.DatabaseName, name, StringComparison.OrdinalIgnoreCase)
                                                         || string.Equals(s.m_entering, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Ends the session once its running command is done: its database connection is closed
        /// (an open transaction rolls back) and its later commands fail.
        /// </summary>
        private void Kill()
        {
            lock (Gate)
            {
                Killed = true;
                TranCount = 0;
                Dispose();
            }
        }

        public string Owner(string database)
        {
            if (StandInServer.IsSystemDatabase(database) || !File.Exists(StandInServer.DatabaseFile(database)))
                return null;
            using (SqliteConnection db = OpenFile(database))
            using (SqliteCommand command = db.CreateCommand())
            {
                command.CommandText = "SELECT owner FROM __standin_objects WHERE name = '$database'";
                return command.ExecuteScalar() as string;
            }
        }

        public bool IsDbOwner(string database)
        {
            return Login.IsSysAdmin || Login.HasGrant(database, "db_owner")
                   || string.Equals(Owner(database), Login.Name, StringComparison.OrdinalIgnoreCase);
        }

        public bool HasPermission(string database, string permission)
        {
            return IsDbOwner(database) || Login.HasGrant(database, permission);
        }

        public bool HasAccess(string database)
        {
            return StandInServer.IsSystemDatabase(database) || IsDbOwner(database) || Login.Grants.ContainsKey(database);
        }

        public void CreateDatabase(string name)
        {
            if (!Login.IsSysAdmin && !Login.ServerRoles.Contains("dbcreator"))
                throw SqlErrors.Create(262, "CREATE DATABASE permission denied in database 'master'.");
            if (StandInServer.DatabaseExists(name))
                throw SqlErrors.Create(SqlErrors.DatabaseExists, string.Format("Database '{0}' already exists. Choose a different database name.", name));
            using (SqliteConnection db = OpenFile(name))
            using (SqliteCommand command = db.CreateCommand())
            {
                command.CommandText = "INSERT INTO __standin_objects (name, type, owner) VALUES ('$database', 'DB', @owner)";
                command.Parameters.AddWithValue("@owner", Login.Name);
                command.ExecuteNonQuery();
            }
        }

        public void DropDatabase(string name)
        {
            if (!IsDbOwner(name))
                throw SqlErrors.Create(3701, string.Format("Cannot drop the database '{0}', because it does not exist or you do not have permission.", name));
            // Only this session's use of the database blocks the drop here; SQL Server also
            // refuses while other sessions are in it.
            if (string.Equals(name, DatabaseName, StringComparison.OrdinalIgnoreCase))
                throw SqlErrors.Create(3702, string.Format("Cannot drop database \"{0}\" because it is currently in use.", name));
            SqliteConnection.ClearAllPools();
            File.Delete(StandInServer.DatabaseFile(name));
        }

        public void Backup(string name, string device)
        {
            // SQL Server can back up master, while this stub reports system databases as not
            // found.
            if (!StandInServer.DatabaseExists(name) || StandInServer.IsSystemDatabase(name))
                throw SqlErrors.Create(SqlErrors.DatabaseNotFound, string.Format("Database '{0}' does not exist.", name));
            if (!IsDbOwner(name))
                throw SqlErrors.Create(262, string.Format("BACKUP DATABASE permission denied in database '{0}'.", name));
            try
            {
                File.Copy(StandInServer.DatabaseFile(name), DevicePath(device), true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw SqlErrors.Create(3201, string.Format("The backup file '{0}' can't be written: {1}", device, ex.Message));
            }
        }

        public void Restore(string name, string device)
        {
            if (!Login.IsSysAdmin && !Login.ServerRoles.Contains("dbcreator") && !IsDbOwner(name))
                throw SqlErrors.Create(262, "CREATE DATABASE permission denied in database 'master'.");
            string path = DevicePath(device);
            if (!File.Exists(path))
                throw SqlErrors.Create(3201, string.Format("Cannot open backup device '{0}'.", device));
            if (!IsDatabaseFile(path))
                throw SqlErrors.Create(3241, string.Format("The file '{0}' is not a backup of a database.", device));
            if (string.Equals(name, DatabaseName, StringComparison.OrdinalIgnoreCase) || OthersIn(name).Count > 0)
                throw SqlErrors.Create(3101, "Exclusive access could not be obtained because the database is in use.");
            File.Copy(path, StandInServer.DatabaseFile(name), true);
        }

        /// <summary>
        /// A backup is a database file as BACKUP copies it: a SQLite file, which begins with
        /// SQLite's 16-byte header string.
        /// </summary>
        private static bool IsDatabaseFile(string path)
        {
            byte[] header = new byte[16];
            using (FileStream file = File.OpenRead(path))
                return file.Read(header, 0, header.Length) == header.Length && System.Text.Encoding.ASCII.GetString(header) == "SQLite format 3\0";
        }

        /// <summary>
        /// A relative device name is a file in the server's backup folder.
        /// </summary>
        private static string DevicePath(string device)
        {
            return Path.IsPathRooted(device) ? device : Path.Combine(StandInServer.BackupFolder, device);
        }

        public void Dispose()
        {
            lock (s_open)
            {
                s_open.Remove(this);
                foreach (KeyValuePair<string, StandInSession> held in new List<KeyValuePair<string, StandInSession>>(s_singleUser))
                {
                    if (held.Value == this)
                        s_singleUser.Remove(held.Key);
                }
            }
            if (Db != null)
                Db.Dispose();
            Db = null;
        }
    }
}
