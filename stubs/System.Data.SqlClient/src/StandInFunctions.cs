// SQL Server stand-in: the T-SQL built-in functions that SQLite lacks, registered as SQLite
// functions (standin_*); the translator maps the T-SQL names onto them. Catalogue functions
// (IS_SRVROLEMEMBER, HAS_PERMS_BY_NAME ...) answer for the login of the running session.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class StandInFunctions
    {
        private static bool s_registered;

        public static void Register()
        {
            if (s_registered)
                return;
            s_registered = true;
            foreach (Type type in typeof(StandInFunctions).GetNestedTypes(System.Reflection.BindingFlags.NonPublic))
                SqliteFunction.RegisterFunction(type);
        }

        public static DateTime ToDate(object value)
        {
            if (value is DateTime)
                return (DateTime)value;
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private static object Session(Func<StandInSession, object> answer)
        {
            TSqlInterpreter current = TSqlInterpreter.Current;
            return current == null ? null : answer(current.Session);
        }

        private static bool IsNull(object[] args, int count)
        {
            for (int i = 0; i < count && i < args.Length; i++)
                if (args[i] == null || args[i] is DBNull)
                    return true;
            return false;
        }

        [SqliteFunction(Name = "standin_getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        private class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args) { return DateTime.Now; }
        }

        [SqliteFunction(Name = "standin_getutcdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        private class GetUtcDate : SqliteFunction
        {
            public override object Invoke(object[] args) { return DateTime.UtcNow; }
        }

        [SqliteFunction(Name = "standin_newid", Arguments = 0, FuncType = FunctionType.Scalar)]
        private class NewId : SqliteFunction
        {
            public override object Invoke(object[] args) { return Guid.NewGuid().ToString(); }
        }

        /// <summary>
        /// CHARINDEX(find, within [, start]): 1-based, 0 when absent, case ignored as under the
        /// default collation.
        /// </summary>
        [SqliteFunction(Name = "standin_charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args, 2))
                    return null;
                string find = Convert.ToString(args[0], CultureInfo.InvariantCulture);
                string within = Convert.ToString(args[1], CultureInfo.InvariantCulture);
                int start = args.Length > 2 && !(args[2] is DBNull) ? Math.Max(1, Convert.ToInt32(args[2])) : 1;
                if (start > within.Length + 1)
                    return 0;
                // An empty search string is found at the start position here, where SQL Server
                // returns 0.
                return within.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1;
            }
        }

        /// <summary>
        /// DATEADD(part, number, date) and DATEDIFF(part, start, end) with the part as text.
        /// </summary>
        [SqliteFunction(Name = "standin_dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args, 3))
                    return null;
                DateTime date = ToDate(args[2]);
                // The fraction is kept for day and smaller parts, where SQL Server truncates the
                // number for every part.
                double n = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                switch (Part(args[0]))
                {
                    case "year": return date.AddYears((int)n);
                    case "month": return date.AddMonths((int)n);
                    case "week": return date.AddDays(7 * n);
                    case "hour": return date.AddHours(n);
                    case "minute": return date.AddMinutes(n);
                    case "second": return date.AddSeconds(n);
                    case "millisecond": return date.AddMilliseconds(n);
                    default: return date.AddDays(n);
                }
            }
        }

        [SqliteFunction(Name = "standin_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args, 3))
                    return null;
                DateTime start = ToDate(args[1]), end = ToDate(args[2]);
                switch (Part(args[0]))
                {
                    case "year": return (long)(end.Year - start.Year);
                    case "month": return (long)((end.Year - start.Year) * 12 + end.Month - start.Month);
                    // Counts whole 7-day spans; SQL Server counts week boundaries crossed, so
                    // Saturday to the next Sunday gives 1 there and 0 here.
                    case "week": return (long)((end.Date - start.Date).TotalDays / 7);
                    case "hour": return (long)(Trunc(end, TimeSpan.TicksPerHour) - Trunc(start, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                    case "minute": return (long)(Trunc(end, TimeSpan.TicksPerMinute) - Trunc(start, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                    case "second": return (long)(Trunc(end, TimeSpan.TicksPerSecond) - Trunc(start, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                    case "millisecond": return (long)(end - start).TotalMilliseconds;
                    default: return (long)(end.Date - start.Date).TotalDays;
                }
            }

            private static long Trunc(DateTime d, long unit) { return d.Ticks - d.Ticks % unit; }
        }

        private static string Part(object part)
        {
            switch (Convert.ToString(part).ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "mm": case "m": case "month": return "month";
                case "wk": case "ww": case "week": return "week";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // Quarter counts as day here, where SQL Server adds three months per quarter and
                // rejects unknown part names.
                default: return "day";
            }
        }

        [SqliteFunction(Name = "standin_object_id", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class ObjectId : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return IsNull(args, 1) ? null : Session(s => TSqlInterpreter.Current.ObjectId(Convert.ToString(args[0])));
            }
        }

        [SqliteFunction(Name = "standin_is_srvrolemember", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class IsSrvRoleMember : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // A second argument naming a login is ignored here; the session's own login is
                // always checked.
                string role = Convert.ToString(args[0]);
                return Session(s => (s.Login.IsSysAdmin || s.Login.ServerRoles.Contains(role)) ? 1 : 0);
            }
        }

        [SqliteFunction(Name = "standin_is_rolemember", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class IsRoleMember : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string role = Convert.ToString(args[0]);
                return Session(s => (s.IsDbOwner(s.DatabaseName) || s.Login.HasGrant(s.DatabaseName, role)) ? 1 : 0);
            }
        }

        /// <summary>
        /// HAS_PERMS_BY_NAME(database, 'DATABASE', permission).
        /// </summary>
        [SqliteFunction(Name = "standin_has_perms_by_name", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class HasPermsByName : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string securable = Convert.ToString(args[0]);
                string permission = Convert.ToString(args[2]);
                return Session(s => s.HasPermission(securable, permission) ? 1 : 0);
            }
        }

        /// <summary>
        /// A call of a user-defined scalar function: the name, then its arguments.
        /// </summary>
        [SqliteFunction(Name = "standin_udf", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class UserFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                object[] values = new object[args.Length - 1];
                Array.Copy(args, 1, values, 0, values.Length);
                return TSqlInterpreter.Current.CallFunction(Convert.ToString(args[0]), values);
            }
        }
    }
}
