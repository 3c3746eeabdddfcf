// SQL Server stand-in: runs a T-SQL batch. Control flow (BEGIN/END, IF/ELSE, WHILE, DECLARE,
// SET, RETURN, EXEC), procedures, functions, transactions and the database statements are
// interpreted here; each SELECT/INSERT/UPDATE/DELETE is translated into SQLite SQL (variables
// become SQLite parameters) and run on the session's database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal class Variable
    {
        public string Type;
        public object Value;

        public Variable(string type, object value)
        {
            Type = type;
            Value = value;
        }
    }

    /// <summary>
    /// An argument of a procedure call; Value is updated for an OUTPUT argument.
    /// </summary>
    internal class ProcArg
    {
        public string Name;
        public object Value;
        public bool Output;
    }

    internal enum Flow { Next, Return, Break, Continue }

    internal class TSqlInterpreter
    {
        private class ModuleParam
        {
            public string Name;
            public string Type;
            public int DefaultStart = -1, DefaultEnd;
            public bool Output;
        }

        private class Module
        {
            public string Name;
            public bool IsFunction;
            public string ReturnType;
            public List<ModuleParam> Params = new List<ModuleParam>();
            public List<TSqlToken> Tokens;
            public int BodyStart;
        }

        private static readonly HashSet<string> s_starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "ELSE", "WHILE", "BEGIN", "END", "RETURN",
            "EXEC", "EXECUTE", "USE", "CREATE", "DROP", "ALTER", "PRINT", "RAISERROR", "COMMIT", "ROLLBACK", "BACKUP",
            "RESTORE", "BREAK", "CONTINUE", "GRANT", "DENY", "REVOKE", "GO"
        };

        private static readonly HashSet<string> s_hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "UPDLOCK", "HOLDLOCK", "ROWLOCK", "TABLOCK", "TABLOCKX", "READPAST", "XLOCK", "PAGLOCK",
            "READCOMMITTED", "READUNCOMMITTED", "SERIALIZABLE", "REPEATABLEREAD", "INDEX", "NOWAIT"
        };

        [ThreadStatic]
        private static TSqlInterpreter s_current;

        private readonly StandInSession m_session;
        private object m_returnValue;

        public readonly List<DataTable> Results = new List<DataTable>();
        public int RowsAffected = -1;

        public TSqlInterpreter(StandInSession session)
        {
            m_session = session;
        }

        public static TSqlInterpreter Current { get { return s_current; } }

        public StandInSession Session { get { return m_session; } }

        #region Entry points

        public void RunBatch(string sql, Dictionary<string, Variable> scope)
        {
            Run(() =>
            {
                List<TSqlToken> t = TSqlToken.Tokenize(sql);
                int pos = 0;
                while (pos < t.Count && t[pos].IsSymbol(";"))
                    pos++;
                if (pos + 1 < t.Count && (t[pos].Is("CREATE") || t[pos].Is("ALTER")) && IsModuleWord(t[NextWord(t, pos)]))
                {
                    DefineModule(sql, t, pos);
                    return;
                }
                while (pos < t.Count)
                {
                    if (Exec(t, ref pos, scope) == Flow.Return)
                        break;
                }
            });
        }

        public object RunProcedure(string name, List<ProcArg> args)
        {
            object result = null;
            Run(() => { result = CallProcedure(SplitName(name), args); });
            return result;
        }

        private void Run(Action action)
        {
            TSqlInterpreter previous = s_current;
            s_current = this;
            try
            {
                action();
            }
            catch (SqliteException ex)
            {
                throw SqlErrors.FromSqlite(ex);
            }
            finally
            {
                s_current = previous;
            }
        }

        #endregion

        #region Statements

        private Flow Exec(List<TSqlToken> t, ref int pos, Dictionary<string, Variable> scope)
        {
            TSqlToken k = t[pos];
            if (k.IsSymbol(";"))
            {
                pos++;
                return Flow.Next;
            }
            int end;
            switch (k.Kind == TokenKind.Word ? k.Text.ToUpperInvariant() : string.Empty)
            {
                case "BEGIN":
                    if (pos + 1 < t.Count && (t[pos + 1].Is("TRAN") || t[pos + 1].Is("TRANSACTION")))
                    {
                        pos = StatementEnd(t, pos);
                        BeginTran();
                        return Flow.Next;
                    }
                    if (pos + 1 < t.Count && t[pos + 1].Is("TRY"))
                        return TryCatch(t, ref pos, scope);
                    pos++;
                    while (pos < t.Count && !t[pos].Is("END"))
                    {
                        Flow flow = Exec(t, ref pos, scope);
                        if (flow != Flow.Next)
                            return flow;
                    }
                    pos++;
                    return Flow.Next;
                case "IF":
                {
                    end = StatementEnd(t, pos);
                    bool condition = Condition(t, pos + 1, end, scope);
                    pos = end;
                    if (condition)
                    {
                        Flow flow = Exec(t, ref pos, scope);
                        if (flow != Flow.Next)
                            return flow;
                    }
                    else
                    {
                        pos = Skip(t, pos);
                    }
                    if (pos + 1 < t.Count && t[pos].IsSymbol(";") && t[pos + 1].Is("ELSE"))
                        pos++;
                    if (pos < t.Count && t[pos].Is("ELSE"))
                    {
                        pos++;
                        if (!condition)
                            return Exec(t, ref pos, scope);
                        pos = Skip(t, pos);
                    }
                    return Flow.Next;
                }
                case "WHILE":
                {
                    end = StatementEnd(t, pos);
                    int bodyEnd = Skip(t, end);
                    while (Condition(t, pos + 1, end, scope))
                    {
                        int body = end;
                        Flow flow = Exec(t, ref body, scope);
                        if (flow == Flow.Break)
                            break;
                        if (flow == Flow.Return)
                            return flow;
                    }
                    pos = bodyEnd;
                    return Flow.Next;
                }
                case "BREAK":
                    pos++;
                    return Flow.Break;
                case "CONTINUE":
                    pos++;
                    return Flow.Continue;
                case "RETURN":
                    end = StatementEnd(t, pos);
                    m_returnValue = end > pos + 1 ? Eval(t, pos + 1, end, scope) : null;
                    pos = end;
                    return Flow.Return;
                case "DECLARE":
                    end = StatementEnd(t, pos);
                    Declare(t, pos + 1, end, scope);
                    break;
                case "SET":
                    end = StatementEnd(t, pos);
                    // Only variable assignments run here. Session options such as SET NOCOUNT ON
                    // are read past without effect, whereas SQL Server applies them.
                    if (t[pos + 1].Kind == TokenKind.Variable)
                    {
                        object value = Eval(t, pos + 3, end, scope);
                        string op = t[pos + 2].Text;
                        if (op == "+=" || op == "-=")
                            value = Eval(t, pos + 1, pos + 2, scope) is string && op == "+="
                                        ? (object)(Convert.ToString(Eval(t, pos + 1, pos + 2, scope)) + Convert.ToString(value))
                                        : Convert.ToDecimal(Eval(t, pos + 1, pos + 2, scope)) + (op == "+=" ? 1 : -1) * Convert.ToDecimal(value);
                        Assign(scope, t[pos + 1].Text, value);
                    }
                    break;
                case "WITH":
                case "SELECT":
                case "INSERT":
                case "UPDATE":
                case "DELETE":
                    end = StatementEnd(t, pos);
                    DataStatement(t, pos, end, scope);
                    break;
                case "EXEC":
                case "EXECUTE":
                    end = StatementEnd(t, pos);
                    ExecStatement(t, pos + 1, end, scope);
                    break;
                case "COMMIT":
                    end = StatementEnd(t, pos);
                    CommitTran();
                    break;
                case "ROLLBACK":
                    end = StatementEnd(t, pos);
                    RollbackTran();
                    break;
                case "USE":
                    end = StatementEnd(t, pos);
                    m_session.Use(t[pos + 1].Text, SqlErrors.DatabaseNotFound);
                    break;
                case "CREATE":
                case "DROP":
                case "ALTER":
                    end = StatementEnd(t, pos);
                    Ddl(t, pos, end, scope);
                    break;
                case "BACKUP":
                case "RESTORE":
                    end = StatementEnd(t, pos);
                    BackupRestore(t, pos, end, scope);
                    break;
                case "RAISERROR":
                {
                    end = StatementEnd(t, pos);
                    int close = MatchParen(t, pos + 1);
                    List<int[]> args = SplitArgs(t, pos + 2, close);
                    // The message is used as written. SQL Server fills placeholders such as %s and
                    // %d from further arguments, but this stub does not. A severity of 10 or less
                    // drops the message here, where SQL Server sends it as an informational
                    // message.
                    string message = Convert.ToString(Eval(t, args[0][0], args[0][1], scope));
                    int severity = args.Count > 1 ? Convert.ToInt32(Eval(t, args[1][0], args[1][1], scope)) : 16;
                    if (severity > 10)
                        throw SqlErrors.Create(SqlErrors.User, severity, message, null);
                    break;
                }
                // PRINT, GRANT, DENY and REVOKE are skipped without effect here. SQL Server sends
                // PRINT text as an informational message and changes permissions for the other
                // three.
                case "PRINT":
                case "GRANT":
                case "DENY":
                case "REVOKE":
                case "GO":
                    end = StatementEnd(t, pos);
                    break;
                default:
                    throw SqlErrors.Create(SqlErrors.Syntax, string.Format("Incorrect syntax near '{0}'.", k.Text));
            }
            pos = end;
            return Flow.Next;
        }

        /// <summary>
        /// The index after the statement (or IF/WHILE condition) that starts at start: the next
        /// statement keyword or ';' outside parentheses and CASE.
        /// </summary>
        private static int StatementEnd(List<TSqlToken> t, int start)
        {
            string kind = t[start].Text.ToUpperInvariant();
            int depth = 0, caseDepth = 0;
            bool sawRows = false, sawSet = false;
            for (int i = start + 1; i < t.Count; i++)
            {
                TSqlToken k = t[i];
                if (k.IsSymbol("("))
                    depth++;
                else if (k.IsSymbol(")"))
                    depth--;
                else if (depth == 0 && k.IsSymbol(";"))
                    return i;
                else if (depth == 0 && k.Kind == TokenKind.Word)
                {
                    if (k.Is("CASE"))
                        caseDepth++;
                    else if (k.Is("END") && caseDepth > 0)
                        caseDepth--;
                    else if (k.Is("VALUES"))
                        sawRows = true;
                    else if (caseDepth == 0 && kind == "WITH" && (k.Is("SELECT") || k.Is("INSERT") || k.Is("UPDATE") || k.Is("DELETE")))
                    {
                        kind = k.Text.ToUpperInvariant();
                    }
                    else if (caseDepth == 0 && s_starts.Contains(k.Text))
                    {
                        if (k.Is("SELECT") && (t[i - 1].Is("UNION") || t[i - 1].Is("ALL") || t[i - 1].Is("EXCEPT") || t[i - 1].Is("INTERSECT")))
                            continue;
                        if (k.Is("SELECT") && kind == "INSERT" && !sawRows)
                        {
                            sawRows = true;
                            continue;
                        }
                        if (k.Is("SET") && kind == "UPDATE" && !sawSet)
                        {
                            sawSet = true;
                            continue;
                        }
                        // ALTER DATABASE ... SET ... WITH ROLLBACK IMMEDIATE: options, not statements.
                        if ((k.Is("SET") && kind == "ALTER") || (k.Is("ROLLBACK") && t[i - 1].Is("WITH")))
                            continue;
                        return i;
                    }
                }
            }
            return t.Count;
        }

        /// <summary>
        /// The index after the statement at pos, without running it.
        /// </summary>
        private static int Skip(List<TSqlToken> t, int pos)
        {
            if (t[pos].IsSymbol(";"))
                return pos + 1;
            if (t[pos].Is("BEGIN") && !(pos + 1 < t.Count && (t[pos + 1].Is("TRAN") || t[pos + 1].Is("TRANSACTION"))))
            {
                int close = BlockClose(t, pos);
                if (close + 1 < t.Count && t[close + 1].Is("TRY"))
                    return Skip(t, close + 2);
                return close + 1 < t.Count && t[close + 1].Is("CATCH") ? close + 2 : close + 1;
            }
            if (t[pos].Is("IF"))
            {
                int p = Skip(t, StatementEnd(t, pos));
                if (p + 1 < t.Count && t[p].IsSymbol(";") && t[p + 1].Is("ELSE"))
                    p++;
                return p < t.Count && t[p].Is("ELSE") ? Skip(t, p + 1) : p;
            }
            if (t[pos].Is("WHILE"))
                return Skip(t, StatementEnd(t, pos));
            return StatementEnd(t, pos);
        }

        /// <summary>
        /// The index of the END that closes the BEGIN at pos (CASE ... END counted too).
        /// </summary>
        private static int BlockClose(List<TSqlToken> t, int pos)
        {
            int depth = 0;
            for (int i = pos; i < t.Count; i++)
            {
                if (t[i].Is("CASE") || (t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION")))))
                    depth++;
                else if (t[i].Is("END") && --depth == 0)
                    return i;
            }
            return t.Count;
        }

        private void Declare(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope)
        {
            while (pos < end)
            {
                string name = t[pos++].Text;
                if (t[pos].Is("AS"))
                    pos++;
                int typeStart = pos;
                string type = ParseType(t, ref pos);
                // Table variables raise an error in this stub, unlike SQL Server, which supports
                // them.
                if (string.Equals(type, "table", StringComparison.OrdinalIgnoreCase))
                    throw SqlErrors.Create(SqlErrors.Syntax, "Table variables are not supported.");
                scope[name] = new Variable(type, null);
                if (pos < end && t[pos].IsSymbol("="))
                {
                    int exprEnd = ArgEnd(t, pos + 1, end);
                    Assign(scope, name, Eval(t, pos + 1, exprEnd, scope));
                    pos = exprEnd;
                }
                if (pos < end && t[pos].IsSymbol(","))
                    pos++;
                else
                    break;
            }
        }

        private static string ParseType(List<TSqlToken> t, ref int pos)
        {
            string type = t[pos++].Text.ToLowerInvariant();
            if (pos < t.Count && t[pos].IsSymbol("("))
                pos = MatchParen(t, pos) + 1;
            return type;
        }

        private void DataStatement(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope)
        {
            Dictionary<string, object> bind = new Dictionary<string, object>();
            if (t[pos].Is("SELECT") && pos + 2 < end && t[pos + 1].Kind == TokenKind.Variable && t[pos + 2].IsSymbol("="))
            {
                AssignSelect(t, pos, end, scope);
                return;
            }
            string limit = null;
            int from = pos + 1;
            if (t[pos].Is("SELECT"))
            {
                if (t[from].Is("DISTINCT"))
                    from++;
                if (t[from].Is("TOP"))
                {
                    int topEnd = t[from + 1].IsSymbol("(") ? MatchParen(t, from + 1) + 1 : from + 2;
                    limit = " LIMIT " + Translate(t, from + 1, topEnd, scope, bind);
                    StringBuilder sql = new StringBuilder(Translate(t, pos, from, scope, bind));
                    sql.Append(' ').Append(Translate(t, topEnd, end, scope, bind)).Append(limit);
                    AddResult(Query(sql.ToString(), bind));
                    return;
                }
            }
            string text = Translate(t, pos, end, scope, bind);
            if (t[pos].Is("WITH"))
                text = "WITH RECURSIVE" + text.Substring(4);
            if (t[pos].Is("SELECT") || (t[pos].Is("WITH") && t[MainKeyword(t, pos, end)].Is("SELECT")))
            {
                AddResult(Query(text, bind));
            }
            else
            {
                int n = NonQuery(text, bind);
                m_session.RowCount = n;
                RowsAffected = (RowsAffected < 0 ? 0 : RowsAffected) + n;
            }
        }

        private static int MainKeyword(List<TSqlToken> t, int pos, int end)
        {
            int depth = 0;
            for (int i = pos; i < end; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")")) depth--;
                else if (depth == 0 && (t[i].Is("SELECT") || t[i].Is("INSERT") || t[i].Is("UPDATE") || t[i].Is("DELETE"))) return i;
            }
            return pos;
        }

        /// <summary>
        /// BEGIN TRY ... END TRY BEGIN CATCH ... END CATCH: an error in the first block runs the
        /// second.
        /// </summary>
        private Flow TryCatch(List<TSqlToken> t, ref int pos, Dictionary<string, Variable> scope)
        {
            int tryClose = BlockClose(t, pos);
            int catchStart = tryClose + 2;
            int catchClose = BlockClose(t, catchStart);
            int catchEnd = catchClose + 2;
            try
            {
                int p = pos + 2;
                while (p < tryClose)
                {
                    Flow flow = Exec(t, ref p, scope);
                    if (flow != Flow.Next)
                    {
                        pos = catchEnd;
                        return flow;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is System.Data.SqlClient.SqlException) && !(ex is SqliteException))
                    throw;
                int p = catchStart + 2;
                while (p < catchClose)
                {
                    Flow flow = Exec(t, ref p, scope);
                    if (flow != Flow.Next)
                    {
                        pos = catchEnd;
                        return flow;
                    }
                }
            }
            pos = catchEnd;
            return Flow.Next;
        }

        private void AddResult(DataTable table)
        {
            m_session.RowCount = table.Rows.Count;
            Results.Add(table);
        }

        /// <summary>
        /// SELECT @a = expr, @b = expr [FROM ...]: the variables take the last row's values.
        /// </summary>
        private void AssignSelect(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope)
        {
            int from = end, depth = 0;
            for (int i = pos + 1; i < end; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")")) depth--;
                else if (depth == 0 && t[i].Is("FROM")) { from = i; break; }
            }
            Dictionary<string, object> bind = new Dictionary<string, object>();
            List<string> names = new List<string>();
            StringBuilder sql = new StringBuilder("SELECT ");
            foreach (int[] item in SplitArgs(t, pos + 1, from))
            {
                names.Add(t[item[0]].Text);
                sql.Append(names.Count > 1 ? ", " : string.Empty).Append(Translate(t, item[0] + 2, item[1], scope, bind));
            }
            sql.Append(' ').Append(Translate(t, from, end, scope, bind));
            DataTable table = Query(sql.ToString(), bind);
            m_session.RowCount = table.Rows.Count;
            if (table.Rows.Count == 0)
                return;
            DataRow last = table.Rows[table.Rows.Count - 1];
            for (int i = 0; i < names.Count; i++)
                Assign(scope, names[i], last[i]);
        }

        private void ExecStatement(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope)
        {
            string returnVariable = null;
            if (t[pos].IsSymbol("("))
            {
                RunBatch(Convert.ToString(Eval(t, pos + 1, MatchParen(t, pos), scope)), new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase));
                return;
            }
            if (t[pos].Kind == TokenKind.Variable && t[pos + 1].IsSymbol("="))
            {
                returnVariable = t[pos].Text;
                pos += 2;
            }
            List<string> name = new List<string>();
            while (pos < end && (t[pos].IsName || t[pos].IsSymbol(".")))
            {
                if (t[pos].IsName)
                    name.Add(t[pos].Text);
                else if (pos + 1 < end && t[pos + 1].IsSymbol("."))
                    name.Add(string.Empty);
                pos++;
            }
            List<ProcArg> args = new List<ProcArg>();
            List<string> outputs = new List<string>();
            foreach (int[] range in SplitArgs(t, pos, end))
            {
                int a = range[0], b = range[1];
                ProcArg arg = new ProcArg();
                if (b - a > 2 && t[a].Kind == TokenKind.Variable && t[a + 1].IsSymbol("="))
                {
                    arg.Name = t[a].Text;
                    a += 2;
                }
                if (t[b - 1].Is("OUTPUT") || t[b - 1].Is("OUT"))
                {
                    arg.Output = true;
                    b--;
                }
                arg.Value = Eval(t, a, b, scope);
                args.Add(arg);
                outputs.Add(arg.Output ? t[a].Text : null);
            }
            object result = CallProcedure(name, args);
            for (int i = 0; i < args.Count; i++)
            {
                if (outputs[i] != null)
                    Assign(scope, outputs[i], args[i].Value);
            }
            if (returnVariable != null)
                Assign(scope, returnVariable, result);
        }

        private void Ddl(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope)
        {
            int what = pos + 1;
            bool unique = false;
            while (t[what].Is("UNIQUE") || t[what].Is("CLUSTERED") || t[what].Is("NONCLUSTERED"))
            {
                unique |= t[what].Is("UNIQUE");
                what++;
            }
            string verb = t[pos].Text.ToUpperInvariant();
            string kind = t[what].Text.ToUpperInvariant();
            Dictionary<string, object> bind = new Dictionary<string, object>();
            if (kind == "DATABASE")
            {
                string name = t[what + 1].Text;
                if (verb == "CREATE")
                    m_session.CreateDatabase(name);
                else if (verb == "DROP")
                    m_session.DropDatabase(name);
                else if (what + 3 < end && t[what + 2].Is("SET") && (t[what + 3].Is("SINGLE_USER") || t[what + 3].Is("MULTI_USER")))
                    m_session.SetUserMode(name, t[what + 3].Is("SINGLE_USER"), what + 5 < end && t[what + 4].Is("WITH") && t[what + 5].Is("ROLLBACK"));
                return;
            }
            if (kind == "PROCEDURE" || kind == "PROC" || kind == "FUNCTION")
            {
                if (verb != "DROP")
                    throw SqlErrors.Create(111, string.Format("'{0} {1}' must be the first statement in a query batch.", verb, kind));
                List<string> name = SplitName(NameText(t, what + 1, end));
                if (LoadModule(name[name.Count - 1]) == null)
                    throw SqlErrors.Create(3701, string.Format("Cannot drop the {0} '{1}', because it does not exist or you do not have permission.", kind.ToLowerInvariant(), name[name.Count - 1]));
                using (SqliteCommand command = m_session.Db.CreateCommand())
                {
                    command.CommandText = "DELETE FROM __standin_objects WHERE name = @name";
                    command.Parameters.AddWithValue("@name", name[name.Count - 1]);
                    command.ExecuteNonQuery();
                }
                return;
            }
            if (verb == "CREATE" && kind == "TABLE")
            {
                NonQuery(CreateTable(t, what + 1, end, scope, bind), bind);
                return;
            }
            if (kind == "INDEX")
            {
                StringBuilder sql = new StringBuilder(verb + (unique ? " UNIQUE INDEX " : " INDEX "));
                int on = what + 1;
                while (on < end && !t[on].Is("ON"))
                    on++;
                sql.Append(Translate(t, what + 1, on, scope, bind));
                if (verb == "CREATE")
                {
                    int close = MatchParen(t, on + 2 + (t[on + 2].IsSymbol(".") ? 2 : 0));
                    sql.Append(" ON ").Append(Translate(t, on + 1, close + 1, scope, bind));
                }
                NonQuery(sql.ToString(), bind);
                return;
            }
            NonQuery(Translate(t, pos, end, scope, bind), bind);
        }

        private void BackupRestore(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope)
        {
            if (!t[pos + 1].Is("DATABASE"))
                throw SqlErrors.Create(SqlErrors.Syntax, "Only BACKUP DATABASE and RESTORE DATABASE are supported.");
            string database = Convert.ToString(Eval(t, pos + 2, pos + 3, scope));
            int disk = pos + 3;
            while (disk < end && !t[disk].Is("DISK") && !t[disk].Is("TAPE"))
                disk++;
            int with = disk;
            while (with < end && !t[with].Is("WITH"))
                with++;
            string device = Convert.ToString(Eval(t, disk + 2, with, scope));
            if (t[pos].Is("BACKUP"))
                m_session.Backup(database, device);
            else
                m_session.Restore(database, device);
        }

        #endregion

        #region Transactions

        public void BeginTran()
        {
            // A transaction takes the write lock at its start: two sessions that both read and
            // then write would otherwise lock each other out until the command timeout.
            if (m_session.TranCount == 0)
                NonQuery("BEGIN IMMEDIATE", null);
            m_session.TranCount++;
        }

        public void CommitTran()
        {
            if (m_session.TranCount == 0)
                throw SqlErrors.Create(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (m_session.TranCount == 1)
                NonQuery("COMMIT", null);
            m_session.TranCount--;
        }

        public void RollbackTran()
        {
            if (m_session.TranCount == 0)
                throw SqlErrors.Create(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            NonQuery("ROLLBACK", null);
            m_session.TranCount = 0;
        }

        #endregion

        #region Procedures and functions

        private object CallProcedure(List<string> name, List<ProcArg> args)
        {
            string procName = name[name.Count - 1];
            if (string.Equals(procName, "xp_instance_regread", StringComparison.OrdinalIgnoreCase))
                return RegRead(args);
            if (name.Count >= 3 && name[0].Length > 0 && !string.Equals(name[0], m_session.DatabaseName, StringComparison.OrdinalIgnoreCase))
            {
                using (StandInSession other = new StandInSession(m_session.Login, name[0]))
                {
                    TSqlInterpreter inner = new TSqlInterpreter(other);
                    object result = null;
                    inner.Run(() => { result = inner.CallProcedure(new List<string> { procName }, args); });
                    Results.AddRange(inner.Results);
                    return result;
                }
            }
            Module module = LoadModule(procName);
            if (module == null || module.IsFunction)
                throw SqlErrors.Create(SqlErrors.ProcedureNotFound, string.Format("Could not find stored procedure '{0}'.", procName));
            Dictionary<string, Variable> scope = BindParams(module, args);
            object saved = m_returnValue;
            m_returnValue = null;
            int pos = module.BodyStart;
            while (pos < module.Tokens.Count && Exec(module.Tokens, ref pos, scope) != Flow.Return)
            {
            }
            object returnValue = m_returnValue == null ? 0 : Convert.ToInt32(m_returnValue);
            m_returnValue = saved;
            for (int i = 0; i < args.Count; i++)
            {
                ModuleParam param = FindParam(module, args[i], i);
                // An argument marked OUTPUT for a parameter not declared OUTPUT is left unchanged
                // here, while SQL Server rejects the call.
                if (args[i].Output && param != null && param.Output)
                    args[i].Value = scope[param.Name].Value;
            }
            return returnValue;
        }

        public object CallFunction(string name, object[] values)
        {
            Module module = LoadModule(name);
            List<ProcArg> args = new List<ProcArg>();
            foreach (object value in values)
                args.Add(new ProcArg { Value = value is DBNull ? null : value });
            Dictionary<string, Variable> scope = BindParams(module, args);
            object saved = m_returnValue;
            m_returnValue = null;
            int pos = module.BodyStart;
            while (pos < module.Tokens.Count && Exec(module.Tokens, ref pos, scope) != Flow.Return)
            {
            }
            object result = ConvertTo(module.ReturnType, m_returnValue);
            m_returnValue = saved;
            return result;
        }

        private Dictionary<string, Variable> BindParams(Module module, List<ProcArg> args)
        {
            Dictionary<string, Variable> scope = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Count; i++)
            {
                if (FindParam(module, args[i], i) == null)
                    throw SqlErrors.Create(SqlErrors.NotAParameter, string.Format("{0} is not a parameter for procedure {1}.", args[i].Name ?? "#" + (i + 1), module.Name));
            }
            for (int p = 0; p < module.Params.Count; p++)
            {
                ModuleParam param = module.Params[p];
                int index = args.FindIndex(a => a.Name != null ? ParamName(a.Name) == ParamName(param.Name) : args.IndexOf(a) == p);
                scope[param.Name] = new Variable(param.Type, null);
                if (index >= 0)
                    Assign(scope, param.Name, args[index].Value);
                else if (param.DefaultStart >= 0)
                    Assign(scope, param.Name, Eval(module.Tokens, param.DefaultStart, param.DefaultEnd, scope));
                else if (!param.Output)
                    throw SqlErrors.Create(SqlErrors.MissingParameter, string.Format("Procedure or function '{0}' expects parameter '{1}', which was not supplied.", module.Name, param.Name));
            }
            return scope;
        }

        private static ModuleParam FindParam(Module module, ProcArg arg, int position)
        {
            if (arg.Name == null)
                return position < module.Params.Count ? module.Params[position] : null;
            return module.Params.Find(p => ParamName(p.Name) == ParamName(arg.Name));
        }

        private static string ParamName(string name)
        {
            return name.TrimStart('@').ToLowerInvariant();
        }

        /// <summary>
        /// xp_instance_regread for the instance's backup directory, which is this server's backup
        /// folder.
        /// </summary>
        private object RegRead(List<ProcArg> args)
        {
            bool backupDirectory = args.Count > 3 && string.Equals(Convert.ToString(args[2].Value), "BackupDirectory", StringComparison.OrdinalIgnoreCase);
            if (args.Count > 3)
                args[3].Value = backupDirectory ? StandInServer.BackupFolder : null;
            return backupDirectory ? 0 : 1;
        }

        private static bool IsModuleWord(TSqlToken token)
        {
            return token.Is("PROCEDURE") || token.Is("PROC") || token.Is("FUNCTION");
        }

        private static int NextWord(List<TSqlToken> t, int pos)
        {
            int next = pos + 1;
            if (t[next].Is("OR") && next + 2 < t.Count)
                next += 2;
            return next;
        }

        private void DefineModule(string sql, List<TSqlToken> t, int pos)
        {
            Module module = ParseModule(t, pos);
            Module existing = LoadModule(module.Name);
            bool create = t[pos].Is("CREATE") && !t[pos + 1].Is("OR");
            if (existing != null && create)
                throw SqlErrors.Create(2714, string.Format("There is already an object named '{0}' in the database.", module.Name));
            using (SqliteCommand command = m_session.Db.CreateCommand())
            {
                command.CommandText = "INSERT OR REPLACE INTO __standin_objects (name, type, definition) VALUES (@name, @type, @definition)";
                command.Parameters.AddWithValue("@name", module.Name);
                command.Parameters.AddWithValue("@type", module.IsFunction ? "FN" : "P");
                command.Parameters.AddWithValue("@definition", sql);
                command.ExecuteNonQuery();
            }
        }

        private Module LoadModule(string name)
        {
            string definition;
            using (SqliteCommand command = m_session.Db.CreateCommand())
            {
                command.CommandText = "SELECT definition FROM __standin_objects WHERE name = @name AND type IN ('P', 'FN')";
                command.Parameters.AddWithValue("@name", name);
                definition = command.ExecuteScalar() as string;
            }
            if (definition == null)
                return null;
            List<TSqlToken> t = TSqlToken.Tokenize(definition);
            int pos = 0;
            while (!t[pos].Is("CREATE") && !t[pos].Is("ALTER"))
                pos++;
            return ParseModule(t, pos);
        }

        private static Module ParseModule(List<TSqlToken> t, int pos)
        {
            Module module = new Module { Tokens = t };
            pos = NextWord(t, pos);
            module.IsFunction = t[pos].Is("FUNCTION");
            pos++;
            int nameStart = pos;
            while (pos + 1 < t.Count && t[pos + 1].IsSymbol("."))
                pos += 2;
            module.Name = t[pos].Text;
            pos++;
            bool parens = t[pos].IsSymbol("(");
            int paramsEnd = parens ? MatchParen(t, pos) : pos;
            if (parens)
                pos++;
            else
                while (paramsEnd < t.Count && !t[paramsEnd].Is("AS"))
                    paramsEnd++;
            foreach (int[] range in SplitArgs(t, pos, paramsEnd))
            {
                int p = range[0];
                ModuleParam param = new ModuleParam { Name = t[p++].Text };
                if (t[p].Is("AS"))
                    p++;
                param.Type = ParseType(t, ref p);
                int last = range[1];
                while (last > p && (t[last - 1].Is("OUTPUT") || t[last - 1].Is("OUT") || t[last - 1].Is("READONLY")))
                {
                    param.Output |= !t[last - 1].Is("READONLY");
                    last--;
                }
                if (p < last && t[p].IsSymbol("="))
                {
                    param.DefaultStart = p + 1;
                    param.DefaultEnd = last;
                }
                module.Params.Add(param);
            }
            pos = parens ? paramsEnd + 1 : paramsEnd;
            if (module.IsFunction && t[pos].Is("RETURNS"))
            {
                pos++;
                module.ReturnType = ParseType(t, ref pos);
            }
            while (!t[pos].Is("AS"))
                pos++;
            module.BodyStart = pos + 1;
            return module;
        }

        #endregion

        #region Expressions

        private object Eval(List<TSqlToken> t, int a, int b, Dictionary<string, Variable> scope)
        {
            if (b - a == 1)
            {
                TSqlToken k = t[a];
                if (k.Kind == TokenKind.String)
                    return k.Text;
                if (k.Kind == TokenKind.Variable && scope.ContainsKey(k.Text))
                    return scope[k.Text].Value;
                if (k.Is("NULL"))
                    return null;
                if (k.IsName && !k.Is("NULL") && t[a].Kind == TokenKind.Quoted)
                    return k.Text;
                if (k.Kind == TokenKind.Word && !k.Text.StartsWith("@"))
                    return k.Text;
            }
            Dictionary<string, object> bind = new Dictionary<string, object>();
            object value = Scalar("SELECT " + Translate(t, a, b, scope, bind), bind);
            return value is DBNull ? null : value;
        }

        private bool Condition(List<TSqlToken> t, int a, int b, Dictionary<string, Variable> scope)
        {
            Dictionary<string, object> bind = new Dictionary<string, object>();
            return Convert.ToInt32(Scalar("SELECT CASE WHEN " + Translate(t, a, b, scope, bind) + " THEN 1 ELSE 0 END", bind)) == 1;
        }

        private void Assign(Dictionary<string, Variable> scope, string name, object value)
        {
            Variable variable;
            if (!scope.TryGetValue(name, out variable))
                throw SqlErrors.Create(137, string.Format("Must declare the scalar variable \"{0}\".", name));
            variable.Value = ConvertTo(variable.Type, value);
        }

        /// <summary>
        /// A value as a T-SQL type holds it: int, bigint, datetime, string, binary or Guid.
        /// </summary>
        public static object ConvertTo(string type, object value)
        {
            if (value == null || value is DBNull)
                return null;
            switch (type)
            {
                case "int":
                case "smallint":
                case "tinyint":
                case "bit":
                    // A bit keeps any integer here, so 5 stays 5, whereas SQL Server stores any
                    // nonzero value in a bit as 1.
                    return value is bool ? ((bool)value ? 1 : 0) : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case "bigint":
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                case "date":
                    return StandInFunctions.ToDate(value);
                case "uniqueidentifier":
                    return value is Guid ? value : new Guid(Convert.ToString(value));
                case "varbinary":
                case "binary":
                case "image":
                    return value;
                case "nvarchar":
                case "varchar":
                case "nchar":
                case "char":
                case "sysname":
                case "ntext":
                case "text":
                    return value is byte[] ? value : Convert.ToString(value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) : value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        private static bool IsStringType(string type)
        {
            return type != null && (type.EndsWith("char") || type == "sysname" || type.EndsWith("text"));
        }

        #endregion

        #region Translation to SQLite

        private string Translate(List<TSqlToken> t, int a, int b, Dictionary<string, Variable> scope, Dictionary<string, object> bind)
        {
            StringBuilder sql = new StringBuilder();
            for (int i = a; i < b; i++)
            {
                TSqlToken k = t[i];
                if (sql.Length > 0)
                    sql.Append(' ');
                switch (k.Kind)
                {
                    case TokenKind.String:
                        sql.Append('\'').Append(k.Text.Replace("'", "''")).Append('\'');
                        break;
                    case TokenKind.Number:
                        sql.Append(k.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? "X'" + k.Text.Substring(2) + "'" : k.Text);
                        break;
                    case TokenKind.Variable:
                        sql.Append(VariableRef(k.Text, scope, bind));
                        break;
                    case TokenKind.Symbol:
                        if (k.Text == "+" && (IsStringOperand(t, i - 1, a, b, scope) || IsStringOperand(t, i + 1, a, b, scope)))
                            sql.Append("||");
                        else
                            sql.Append(k.Text);
                        break;
                    default:
                        // Table hints such as WITH (NOLOCK) are dropped from the SQLite text, so
                        // they change nothing about locking here.
                        if (k.Is("WITH") && i + 2 < b && t[i + 1].IsSymbol("(") && s_hints.Contains(t[i + 2].Text))
                            i = MatchParen(t, i + 1);
                        else
                            i = TranslateName(t, i, b, scope, bind, sql);
                        break;
                }
            }
            return sql.ToString();
        }

        private static bool IsStringOperand(List<TSqlToken> t, int i, int a, int b, Dictionary<string, Variable> scope)
        {
            if (i < a || i >= b)
                return false;
            Variable variable;
            return t[i].Kind == TokenKind.String
                   || (t[i].Kind == TokenKind.Variable && scope.TryGetValue(t[i].Text, out variable) && IsStringType(variable.Type));
        }

        private string VariableRef(string name, Dictionary<string, Variable> scope, Dictionary<string, object> bind)
        {
            string param = "@" + name.TrimStart('@').Replace("@", "_");
            switch (name.ToUpperInvariant())
            {
                case "@@ROWCOUNT": bind[param] = m_session.RowCount; return param;
                case "@@TRANCOUNT": bind[param] = m_session.TranCount; return param;
                // @@ERROR is always 0 in this stub, while SQL Server gives the error number of the
                // last statement.
                case "@@ERROR": return "0";
                case "@@IDENTITY": return "last_insert_rowid()";
            }
            Variable variable;
            if (!scope.TryGetValue(name, out variable))
                throw SqlErrors.Create(137, string.Format("Must declare the scalar variable \"{0}\".", name));
            object value = variable.Value;
            bind[param] = value is Guid ? value.ToString() : value is bool ? ((bool)value ? 1 : 0) : value;
            return param;
        }

        private int TranslateName(List<TSqlToken> t, int i, int b, Dictionary<string, Variable> scope, Dictionary<string, object> bind, StringBuilder sql)
        {
            List<string> parts = new List<string> { t[i].Text };
            int j = i;
            while (j + 1 < b && t[j + 1].IsSymbol("."))
            {
                if (j + 2 < b && t[j + 2].IsName)
                {
                    parts.Add(t[j + 2].Text);
                    j += 2;
                }
                else if (j + 2 < b && t[j + 2].IsSymbol("."))
                {
                    parts.Add(string.Empty);
                    j++;
                }
                else
                {
                    break;
                }
            }
            if (j + 3 < b && t[j + 1].IsSymbol("(") && t[j + 2].Is("max") && t[j + 3].IsSymbol(")"))
            {
                sql.Append(t[j].Text);
                return j + 3;
            }
            bool target = i > 0 && (t[i - 1].Is("INTO") || t[i - 1].Is("INSERT") || t[i - 1].Is("TABLE") || t[i - 1].Is("REFERENCES") || t[i - 1].Is("ON"));
            if (j + 1 < b && t[j + 1].IsSymbol("(") && !target)
                return TranslateCall(t, i, j, parts, scope, bind, sql);
            if (parts.Count > 1)
            {
                string catalog = CatalogTable(parts);
                sql.Append(catalog ?? ObjectName(parts));
                return j;
            }
            if (t[i].Kind == TokenKind.Quoted)
                sql.Append(Quote(t[i].Text));
            else
                sql.Append(t[i].Text);
            return j;
        }

        /// <summary>
        /// A table or column name without its database and dbo parts.
        /// </summary>
        private static string ObjectName(List<string> parts)
        {
            List<string> kept = new List<string>();
            for (int p = parts.Count >= 3 ? parts.Count - 2 : 0; p < parts.Count; p++)
            {
                if (parts[p].Length > 0 && !(p < parts.Count - 1 && string.Equals(parts[p], "dbo", StringComparison.OrdinalIgnoreCase)))
                    kept.Add(Quote(parts[p]));
            }
            return string.Join(".", kept.ToArray());
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private int TranslateCall(List<TSqlToken> t, int start, int nameEnd, List<string> parts, Dictionary<string, Variable> scope,
                                  Dictionary<string, object> bind, StringBuilder sql)
        {
            int open = nameEnd + 1, close = MatchParen(t, open);
            string name = parts[parts.Count - 1];
            string inner = Translate(t, open + 1, close, scope, bind);
            List<int[]> args = SplitArgs(t, open + 1, close);
            switch (name.ToUpperInvariant())
            {
                case "ISNULL": sql.Append("ifnull(").Append(inner).Append(')'); break;
                case "LEN": sql.Append("length(rtrim(").Append(inner).Append("))"); break;
                case "GETDATE": case "SYSDATETIME": sql.Append("standin_getdate()"); break;
                case "GETUTCDATE": case "SYSUTCDATETIME": sql.Append("standin_getutcdate()"); break;
                case "NEWID": sql.Append("standin_newid()"); break;
                case "SCOPE_IDENTITY": sql.Append("last_insert_rowid()"); break;
                case "SUBSTRING": sql.Append("substr(").Append(inner).Append(')'); break;
                case "QUOTENAME": sql.Append("('[' || replace(").Append(inner).Append(", ']', ']]') || ']')"); break;
                case "CHARINDEX": case "OBJECT_ID":
                case "IS_SRVROLEMEMBER": case "IS_ROLEMEMBER": case "HAS_PERMS_BY_NAME":
                    sql.Append("standin_").Append(name.ToLowerInvariant()).Append('(').Append(inner).Append(')');
                    break;
                case "DATEADD": case "DATEDIFF":
                    sql.Append("standin_").Append(name.ToLowerInvariant()).Append("('").Append(t[args[0][0]].Text).Append("', ")
                       .Append(Translate(t, args[1][0], args[1][1], scope, bind)).Append(", ")
                       .Append(Translate(t, args[2][0], args[2][1], scope, bind)).Append(')');
                    break;
                case "CONVERT":
                    // The style argument of CONVERT is ignored here, so a style that changes a
                    // date or number format in SQL Server has no effect.
                    sql.Append(Cast(t[args[0][0]].Text, Translate(t, args[1][0], args[1][1], scope, bind)));
                    break;
                case "CAST":
                {
                    int asIndex = close - 1;
                    while (!t[asIndex].Is("AS"))
                        asIndex--;
                    sql.Append(Cast(t[asIndex + 1].Text, Translate(t, open + 1, asIndex, scope, bind)));
                    break;
                }
                default:
                    if (parts.Count > 1 || IsUserFunction(name))
                        sql.Append("standin_udf('").Append(name.Replace("'", "''")).Append('\'').Append(inner.Length > 0 ? ", " + inner : string.Empty).Append(')');
                    else
                        sql.Append(t[start].Kind == TokenKind.Quoted ? Quote(name) : name).Append(" (").Append(inner).Append(')');
                    break;
            }
            return close;
        }

        private static string Cast(string type, string expression)
        {
            switch (type.ToLowerInvariant())
            {
                // A cast to a date type or uniqueidentifier leaves the value unchanged here. SQL
                // Server converts the value or raises a conversion error.
                case "datetime": case "datetime2": case "smalldatetime": case "date": case "uniqueidentifier":
                    return "(" + expression + ")";
                case "varbinary": case "binary": case "image":
                    return "CAST(" + expression + " AS BLOB)";
                case "bit": case "int": case "bigint": case "smallint": case "tinyint":
                    return "CAST(" + expression + " AS INTEGER)";
                case "float": case "real": case "decimal": case "numeric": case "money":
                    return "CAST(" + expression + " AS REAL)";
                default:
                    return "CAST(" + expression + " AS TEXT)";
            }
        }

        private bool IsUserFunction(string name)
        {
            using (SqliteCommand command = m_session.Db.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM __standin_objects WHERE name = @name AND type = 'FN'";
                command.Parameters.AddWithValue("@name", name);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// CREATE TABLE with SQL Server column definitions: an IDENTITY column becomes SQLite's
        /// INTEGER PRIMARY KEY AUTOINCREMENT, text columns compare with case ignored.
        /// </summary>
        private string CreateTable(List<TSqlToken> t, int pos, int end, Dictionary<string, Variable> scope, Dictionary<string, object> bind)
        {
            int open = pos;
            while (!t[open].IsSymbol("("))
                open++;
            int close = MatchParen(t, open);
            StringBuilder sql = new StringBuilder("CREATE TABLE ").Append(Translate(t, pos, open, scope, bind)).Append(" (");
            string identity = null;
            List<string> defs = new List<string>();
            foreach (int[] def in SplitArgs(t, open + 1, close))
            {
                int a = def[0], b = def[1];
                if (t[a].Is("CONSTRAINT") || t[a].Is("PRIMARY") || t[a].Is("UNIQUE") || t[a].Is("FOREIGN") || t[a].Is("CHECK"))
                {
                    if (t[a].Is("CONSTRAINT"))
                        a += 2;
                    string constraint = Translate(t, a, b, scope, bind).Replace(" NONCLUSTERED", string.Empty).Replace(" CLUSTERED", string.Empty);
                    if (!(t[a].Is("PRIMARY") && identity != null))
                        defs.Add(constraint);
                    continue;
                }
                string column = t[a].Text;
                int p = a + 1;
                string type = ParseType(t, ref p);
                bool isIdentity = false;
                StringBuilder rest = new StringBuilder();
                while (p < b)
                {
                    if (t[p].Is("IDENTITY"))
                    {
                        isIdentity = true;
                        // The seed and increment of IDENTITY are skipped, so numbering follows
                        // SQLite AUTOINCREMENT from 1 in steps of 1. IDENTITY(100, 5) does not
                        // start at 100 as it does in SQL Server.
                        p = t[p + 1].IsSymbol("(") ? MatchParen(t, p + 1) + 1 : p + 1;
                    }
                    else if (t[p].Is("CLUSTERED") || t[p].Is("NONCLUSTERED") || t[p].Is("ROWGUIDCOL"))
                    {
                        p++;
                    }
                    else if (t[p].Is("DEFAULT"))
                    {
                        int e = p + 1;
                        if (t[e].IsSymbol("-"))
                            e++;
                        e = e + 1 < b && t[e + 1].IsSymbol("(") ? MatchParen(t, e + 1) + 1 : t[e].IsSymbol("(") ? MatchParen(t, e) + 1 : e + 1;
                        rest.Append(" DEFAULT (").Append(Translate(t, p + 1, e, scope, bind)).Append(')');
                        p = e;
                    }
                    else
                    {
                        rest.Append(' ').Append(Translate(t, p, p + 1, scope, bind));
                        p++;
                    }
                }
                if (isIdentity)
                {
                    identity = column;
                    defs.Add(Quote(column) + " INTEGER PRIMARY KEY AUTOINCREMENT");
                }
                else
                {
                    string declared = Translate(t, a + 1, a + 1 + (t[a + 2].IsSymbol("(") ? MatchParen(t, a + 2) - a : 1), scope, bind);
                    defs.Add(Quote(column) + " " + declared + (IsStringType(type) ? " COLLATE NOCASE" : string.Empty) + rest);
                }
            }
            return sql.Append(string.Join(", ", defs.ToArray())).Append(')').ToString();
        }

        #endregion

        #region Catalogue

        /// <summary>
        /// For a server catalogue view (sys.sysdatabases, INFORMATION_SCHEMA.TABLES ...): fills a
        /// temporary table with the answer from this server's files and returns its name; null for
        /// an ordinary name.
        /// </summary>
        private string CatalogTable(List<string> parts)
        {
            string last = parts[parts.Count - 1].ToLowerInvariant();
            string schema = parts.Count > 1 ? parts[parts.Count - 2].ToLowerInvariant() : string.Empty;
            string database = parts.Count > 2 && parts[0].Length > 0 ? parts[0] : m_session.DatabaseName;
            if (last == "sysdatabases" || (schema == "sys" && last == "databases"))
            {
                List<object[]> rows = new List<object[]>();
                int id = 1;
                foreach (string name in StandInServer.SystemDatabases)
                    rows.Add(new object[] { name, id, id++ });
                foreach (string name in StandInServer.UserDatabases())
                    rows.Add(new object[] { name, id, id++ });
                // Only name, dbid and database_id are provided, far fewer columns than SQL
                // Server's views.
                return TempTable("sysdatabases", new[] { "name", "dbid", "database_id" }, rows);
            }
            if (schema == "information_schema" && last == "tables")
            {
                if (!StandInServer.DatabaseExists(database))
                    throw SqlErrors.Create(SqlErrors.DatabaseNotFound, string.Format("Database '{0}' does not exist.", database));
                if (!m_session.HasAccess(database))
                    throw SqlErrors.Create(916, 14, string.Format("The server principal \"{0}\" is not able to access the database \"{1}\" under the current security context.", m_session.Login.Name, database), null);
                List<object[]> rows = new List<object[]>();
                if (!StandInServer.IsSystemDatabase(database))
                {
                    using (SqliteConnection db = StandInSession.OpenFile(database))
                    using (SqliteCommand command = db.CreateCommand())
                    {
                        command.CommandText = "SELECT name, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END FROM sqlite_master " +
                                              "WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_standin%' ESCAPE '\\'";
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                rows.Add(new object[] { database, "dbo", reader.GetString(0), reader.GetString(1) });
                        }
                    }
                }
                return TempTable("information_schema_tables", new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" }, rows);
            }
            if (schema == "sys" && last == "dm_db_partition_stats")
            {
                List<object[]> rows = new List<object[]>();
                foreach (DataRow row in Query("SELECT m.tbl_name, SUM(s.pgsize), SUM(s.ncell) FROM dbstat s JOIN sqlite_master m ON m.name = s.name GROUP BY m.tbl_name", null).Rows)
                {
                    long pages = (Convert.ToInt64(row[1]) + 8191) / 8192;
                    rows.Add(new object[] { ObjectId(Convert.ToString(row[0])), pages, pages, Convert.ToInt64(row[2]) });
                }
                return TempTable("dm_db_partition_stats", new[] { "object_id", "used_page_count", "reserved_page_count", "row_count" }, rows);
            }
            if (schema == "sys" && last == "database_files")
            {
                string file = StandInServer.DatabaseFile(m_session.DatabaseName);
                long dataPages = System.IO.File.Exists(file) ? (new System.IO.FileInfo(file).Length + 8191) / 8192 : 0;
                long logPages = System.IO.File.Exists(file + "-journal") ? (new System.IO.FileInfo(file + "-journal").Length + 8191) / 8192 : 0;
                List<object[]> rows = new List<object[]>
                {
                    new object[] { 1, 0, m_session.DatabaseName, dataPages, file },
                    new object[] { 2, 1, m_session.DatabaseName + "_log", logPages, file + "-journal" },
                };
                return TempTable("database_files", new[] { "file_id", "type", "name", "size", "physical_name" }, rows);
            }
            return null;
        }

        /// <summary>
        /// The object id of a table, view, procedure or function of the current database, or null.
        /// </summary>
        public object ObjectId(string name)
        {
            List<string> parts = SplitName(name);
            string last = parts[parts.Count - 1];
            Dictionary<string, object> bind = new Dictionary<string, object> { { "@name", last } };
            object found = Scalar("SELECT name FROM sqlite_master WHERE name = @name COLLATE NOCASE AND type IN ('table', 'view') " +
                                  "UNION ALL SELECT name FROM __standin_objects WHERE name = @name AND type IN ('P', 'FN')", bind);
            if (found == null || found is DBNull)
                return null;
            // The id is a hash of the lowercased name, so an object that is dropped and created
            // again keeps the same id. SQL Server gives a newly created object a new id.
            uint hash = 2166136261;
            foreach (char c in Convert.ToString(found).ToLowerInvariant())
                hash = (hash ^ c) * 16777619;
            return (int)(hash & 0x3fffffff) + 1;
        }

        private string TempTable(string name, string[] columns, List<object[]> rows)
        {
            string table = "temp.standin_" + name;
            NonQuery("DROP TABLE IF EXISTS " + table, null);
            NonQuery("CREATE TABLE " + table + " (" + string.Join(", ", Array.ConvertAll(columns, c => Quote(c) + " COLLATE NOCASE")) + ")", null);
            foreach (object[] row in rows)
            {
                Dictionary<string, object> bind = new Dictionary<string, object>();
                string[] names = new string[row.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    names[i] = "@p" + i;
                    bind[names[i]] = row[i];
                }
                NonQuery("INSERT INTO " + table + " VALUES (" + string.Join(", ", names) + ")", bind);
            }
            return table;
        }

        #endregion

        #region SQLite execution

        private SqliteCommand NewCommand(string sql, Dictionary<string, object> bind)
        {
            SqliteCommand command = m_session.Db.CreateCommand();
            command.CommandText = sql;
            if (bind != null)
            {
                foreach (KeyValuePair<string, object> pair in bind)
                    command.Parameters.AddWithValue(pair.Key, pair.Value ?? DBNull.Value);
            }
            return command;
        }

        private int NonQuery(string sql, Dictionary<string, object> bind)
        {
            using (SqliteCommand command = NewCommand(sql, bind))
                return command.ExecuteNonQuery();
        }

        private object Scalar(string sql, Dictionary<string, object> bind)
        {
            using (SqliteCommand command = NewCommand(sql, bind))
                return command.ExecuteScalar();
        }

        private DataTable Query(string sql, Dictionary<string, object> bind)
        {
            using (SqliteCommand command = NewCommand(sql, bind))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                        values[i] = reader.GetValue(i);
                    rows.Add(values);
                }
                DataTable table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    Type type = null;
                    foreach (object[] row in rows)
                    {
                        if (!(row[i] is DBNull))
                        {
                            type = row[i].GetType();
                            break;
                        }
                    }
                    if (type == null)
                    {
                        try { type = reader.GetFieldType(i); }
                        catch (Exception) { type = typeof(object); }
                    }
                    string name = reader.GetName(i);
                    if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                        name = "Column" + (i + 1);
                    table.Columns.Add(name, type ?? typeof(object));
                }
                foreach (object[] row in rows)
                {
                    for (int i = 0; i < row.Length; i++)
                    {
                        Type type = table.Columns[i].DataType;
                        if (!(row[i] is DBNull) && type != typeof(object) && !type.IsInstanceOfType(row[i]))
                            row[i] = Convert.ChangeType(row[i], type, CultureInfo.InvariantCulture);
                    }
                    table.Rows.Add(row);
                }
                return table;
            }
        }

        #endregion

        #region Token helpers

        private static int MatchParen(List<TSqlToken> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")") && --depth == 0) return i;
            }
            throw SqlErrors.Create(SqlErrors.Syntax, "Incorrect syntax: missing ')'.");
        }

        /// <summary>
        /// The comma-separated ranges between a and b, outside parentheses and CASE.
        /// </summary>
        private static List<int[]> SplitArgs(List<TSqlToken> t, int a, int b)
        {
            List<int[]> ranges = new List<int[]>();
            int start = a;
            while (start < b)
            {
                int end = ArgEnd(t, start, b);
                ranges.Add(new[] { start, end });
                start = end + 1;
            }
            return ranges;
        }

        private static int ArgEnd(List<TSqlToken> t, int a, int b)
        {
            int depth = 0;
            for (int i = a; i < b; i++)
            {
                if (t[i].IsSymbol("(") || t[i].Is("CASE")) depth++;
                else if (t[i].IsSymbol(")") || (t[i].Is("END") && depth > 0)) depth--;
                else if (depth == 0 && t[i].IsSymbol(",")) return i;
            }
            return b;
        }

        private static string NameText(List<TSqlToken> t, int a, int b)
        {
            StringBuilder name = new StringBuilder();
            for (int i = a; i < b && (t[i].IsName || t[i].IsSymbol(".")); i++)
                name.Append(t[i].IsName ? "[" + t[i].Text + "]" : ".");
            return name.ToString();
        }

        /// <summary>
        /// The parts of a possibly [bracketed] multi-part name.
        /// </summary>
        public static List<string> SplitName(string name)
        {
            List<string> parts = new List<string>();
            List<TSqlToken> t = TSqlToken.Tokenize(name);
            bool expectPart = true;
            foreach (TSqlToken token in t)
            {
                if (token.IsSymbol("."))
                {
                    if (expectPart)
                        parts.Add(string.Empty);
                    expectPart = true;
                }
                else
                {
                    parts.Add(token.Text);
                    expectPart = false;
                }
            }
            if (parts.Count == 0)
                parts.Add(name);
            return parts;
        }

        #endregion
    }
}
