// SQL Server stand-in: a command. Text runs as a T-SQL batch whose parameters are its variables;
// StoredProcedure calls the procedure with the parameters as its arguments. Output, InputOutput
// and ReturnValue parameters receive their values, typed by the parameter's DbType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace SqlServerStandIn
{
    public sealed class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection m_parameters = new StandInParameterCollection();

        public override string CommandText { get; set; }

        /// <summary>
        /// Unlike SqlCommand, whose timeout defaults to 30 seconds, this starts at 0 and is never
        /// read.
        /// </summary>
        public override int CommandTimeout { get; set; }

        /// <summary>
        /// Starts as 0 rather than Text, the SqlCommand default; Run treats every value but
        /// StoredProcedure as text.
        /// </summary>
        public override CommandType CommandType { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public override bool DesignTimeVisible { get; set; }

        protected override DbConnection DbConnection { get; set; }

        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameterCollection DbParameterCollection { get { return m_parameters; } }

        /// <summary>
        /// Does nothing, unlike SqlCommand.Cancel, which tries to stop the running command.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return StandInFactory.Instance.CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            return Run().RowsAffected;
        }

        public override object ExecuteScalar()
        {
            TSqlInterpreter result = Run();
            if (result.Results.Count == 0 || result.Results[0].Rows.Count == 0)
                return null;
            return result.Results[0].Rows[0][0];
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            TSqlInterpreter result = Run();
            return new StandInDataReader(result.Results, result.RowsAffected,
                                         (behavior & CommandBehavior.CloseConnection) != 0 ? (StandInConnection)DbConnection : null);
        }

        private TSqlInterpreter Run()
        {
            StandInConnection connection = DbConnection as StandInConnection;
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            // A session killed by ALTER DATABASE ... WITH ROLLBACK IMMEDIATE runs nothing more.
            StandInSession session = connection.Session;
            lock (session.Gate)
            {
                if (session.Killed)
                    throw SqlErrors.Create(596, "Cannot continue the execution because the session is in the kill state.");
                return Run(connection);
            }
        }

        private TSqlInterpreter Run(StandInConnection connection)
        {
            TSqlInterpreter interpreter = new TSqlInterpreter(connection.Session);
            if (CommandType == CommandType.StoredProcedure)
            {
                List<ProcArg> args = new List<ProcArg>();
                List<DbParameter> bound = new List<DbParameter>();
                DbParameter returnParam = null;
                foreach (DbParameter param in m_parameters)
                {
                    if (param.Direction == ParameterDirection.ReturnValue)
                    {
                        returnParam = param;
                        continue;
                    }
                    args.Add(new ProcArg
                    {
                        Name = param.ParameterName.StartsWith("@") ? param.ParameterName : "@" + param.ParameterName,
                        Value = param.Direction == ParameterDirection.Output || param.Value is DBNull ? null : param.Value,
                        Output = param.Direction != ParameterDirection.Input
                    });
                    bound.Add(param);
                }
                object returnValue = interpreter.RunProcedure(CommandText, args);
                for (int i = 0; i < args.Count; i++)
                {
                    if (args[i].Output)
                        bound[i].Value = Typed(bound[i], args[i].Value);
                }
                if (returnParam != null)
                    returnParam.Value = returnValue;
            }
            else
            {
                Dictionary<string, Variable> scope = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
                foreach (DbParameter param in m_parameters)
                {
                    string name = param.ParameterName.StartsWith("@") ? param.ParameterName : "@" + param.ParameterName;
                    scope[name] = new Variable(VariableType(param), param.Value is DBNull ? null : param.Value);
                }
                interpreter.RunBatch(CommandText ?? string.Empty, scope);
                foreach (DbParameter param in m_parameters)
                {
                    string name = param.ParameterName.StartsWith("@") ? param.ParameterName : "@" + param.ParameterName;
                    if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput)
                        param.Value = Typed(param, scope[name].Value);
                }
            }
            return interpreter;
        }

        private static string VariableType(DbParameter param)
        {
            switch (param.DbType)
            {
                case DbType.String: case DbType.AnsiString: case DbType.StringFixedLength: case DbType.AnsiStringFixedLength: return "nvarchar";
                case DbType.Int32: case DbType.Int16: case DbType.Byte: case DbType.Boolean: return "int";
                case DbType.Int64: return "bigint";
                case DbType.DateTime: case DbType.DateTime2: case DbType.Date: return "datetime";
                case DbType.Guid: return "uniqueidentifier";
                case DbType.Binary: return "varbinary";
                default: return "sql_variant";
            }
        }

        private static object Typed(DbParameter param, object value)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            switch (param.DbType)
            {
                case DbType.String: case DbType.AnsiString: case DbType.StringFixedLength: case DbType.AnsiStringFixedLength:
                    string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    // A Size of 0 keeps the whole text, whereas SqlClient rejects a
                    // variable-length output parameter whose Size is 0.
                    return param.Size > 0 && text.Length > param.Size ? text.Substring(0, param.Size) : text;
                case DbType.Int32: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case DbType.Int16: return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case DbType.Int64: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case DbType.Boolean: return Convert.ToBoolean(value is string ? (object)long.Parse((string)value) : value, CultureInfo.InvariantCulture);
                case DbType.DateTime: case DbType.DateTime2: case DbType.Date: return StandInFunctions.ToDate(value);
                case DbType.Guid: return value is Guid ? value : new Guid(Convert.ToString(value));
                default: return value;
            }
        }
    }

    public sealed class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> m_items = new List<DbParameter>();

        public override int Count { get { return m_items.Count; } }

        public override object SyncRoot { get { return m_items; } }

        public override int Add(object value)
        {
            m_items.Add((DbParameter)value);
            return m_items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear() { m_items.Clear(); }

        public override bool Contains(object value) { return m_items.Contains((DbParameter)value); }

        public override bool Contains(string value) { return IndexOf(value) >= 0; }

        public override void CopyTo(Array array, int index) { ((ICollection)m_items).CopyTo(array, index); }

        public override IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }

        public override int IndexOf(object value) { return m_items.IndexOf((DbParameter)value); }

        public override int IndexOf(string parameterName)
        {
            return m_items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { m_items.Insert(index, (DbParameter)value); }

        public override void Remove(object value) { m_items.Remove((DbParameter)value); }

        public override void RemoveAt(int index) { m_items.RemoveAt(index); }

        /// <summary>
        /// A missing name throws ArgumentOutOfRangeException here, where SqlParameterCollection
        /// throws IndexOutOfRangeException.
        /// </summary>
        public override void RemoveAt(string parameterName) { m_items.RemoveAt(IndexOf(parameterName)); }

        protected override DbParameter GetParameter(int index) { return m_items[index]; }

        protected override DbParameter GetParameter(string parameterName) { return m_items[IndexOf(parameterName)]; }

        protected override void SetParameter(int index, DbParameter value) { m_items[index] = value; }

        protected override void SetParameter(string parameterName, DbParameter value) { m_items[IndexOf(parameterName)] = value; }
    }
}
