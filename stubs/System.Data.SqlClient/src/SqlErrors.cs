// SQL Server stand-in: raises genuine System.Data.SqlClient.SqlException objects (built through
// the framework's own non-public factory) so that code catching SqlException and reading its
// Number and Class works unchanged; SQLite errors are given the SQL Server numbers.
using System;
using System.Data.SqlClient;
using System.Reflection;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class SqlErrors
    {
        public const int LoginFailed = 18456;
        public const int CannotOpenDatabase = 4060;
        public const int DatabaseNotFound = 911;
        public const int DatabaseExists = 1801;
        public const int ProcedureNotFound = 2812;
        public const int InvalidObject = 208;
        public const int InvalidColumn = 207;
        public const int Syntax = 102;
        public const int Duplicate = 2627;
        public const int NullNotAllowed = 515;
        public const int ForeignKey = 547;
        public const int LockTimeout = 1222;
        public const int MissingParameter = 201;
        public const int NotAParameter = 8145;
        public const int User = 50000;

        public static SqlException Create(int number, string message)
        {
            return Create(number, 16, message, null);
        }

        public static SqlException Create(int number, int errorClass, string message, Exception inner)
        {
            SqlErrorCollection errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            ConstructorInfo errorCtor = typeof(SqlError).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(int), typeof(byte), typeof(byte), typeof(string), typeof(string), typeof(string), typeof(int), typeof(Exception) }, null);
            SqlError error = (SqlError)errorCtor.Invoke(new object[] { number, (byte)1, (byte)errorClass, Environment.MachineName, message, string.Empty, 0, inner });
            typeof(SqlErrorCollection).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(errors, new object[] { error });
            MethodInfo create = typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(SqlErrorCollection), typeof(string) }, null);
            return (SqlException)create.Invoke(null, new object[] { errors, "10.50.0.0" });
        }

        /// <summary>
        /// The SqlException for a SQLite failure.
        /// </summary>
        public static SqlException FromSqlite(SqliteException ex)
        {
            string message = ex.Message;
            int number = User;
            if (message.Contains("UNIQUE constraint failed"))
                number = Duplicate;
            else if (message.Contains("NOT NULL constraint failed"))
                number = NullNotAllowed;
            else if (message.Contains("FOREIGN KEY constraint failed"))
                number = ForeignKey;
            else if (message.Contains("no such table"))
                number = InvalidObject;
            else if (message.Contains("no such column") || message.Contains("has no column"))
                number = InvalidColumn;
            else if (message.Contains("syntax error"))
                number = Syntax;
            else if (message.Contains("locked") || message.Contains("busy"))
                number = LockTimeout;
            return Create(number, number == Duplicate ? 14 : 16, message, ex);
        }
    }
}
