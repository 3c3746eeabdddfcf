using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Provides an interface for executing SQL queries.
    /// </summary>
    public class GenericDbQuery
    {
        /// <summary>
        /// Allows only word characters, dots and square brackets, so a name such as dbo.[Printers]
        /// passes but spaces, quotes and semicolons are refused.
        /// </summary>
        private static readonly Regex s_tableNamePattern = new Regex(@"^[\w\.\[\]]+$");

        #region GenericDbQuery methods

        /// <summary>
        /// Takes a DataSet that was initialized by calling the InitSchema method for one or more
        /// DataTables. Each DataTable is then filled with the results from the appropriate table.
        /// </summary>
        public void FillTables(DataSet dataSet)
        {
            String strSQL;
            foreach (DataTable table in dataSet.Tables)
            {
                // Tables with no name are skipped and not queried.
                if (!string.IsNullOrEmpty(table.TableName))
                {
                    // The table name is concatenated into the SQL text, so it is checked against
                    // the pattern first.
                    if (!s_tableNamePattern.IsMatch(table.TableName))
                    {
                        // Throws before any later tables are filled; tables earlier in the set
                        // stay filled.
                        throw new ArgumentException("Invalid table name: " + table.TableName, "dataSet");
                    }
                    strSQL = "SELECT * FROM " + table.TableName;
                    ExecuteQuery(strSQL, table);
                }
            }
        }

        /// <summary>
        /// Executes a query and fills the given DataTable object with the requested rows.
        /// </summary>
        public void ExecuteQuery(String sSQL, DataTable result)
        {
            EntityConnection conn = null;
            try
            {
                // Open database connection...
                //
                conn = EntityFactory.CreateConnection(false);
                // The command comes from this connection, so the connection must be opened before
                // the text is set.
                conn.Open();

                // Setup the command object...
                //
                conn.Command.CommandText = sSQL;

                // Setup the adapter object...
                //
                DbDataAdapter Adapter = EntityFactory.DbFactory.CreateDataAdapter();
                // The adapter reuses the connection's command rather than creating its own.
                Adapter.SelectCommand = conn.Command;

                // Fill the DataTable object with the results...
                //
                Adapter.Fill(result);
            }
            catch (Exception exc)
            {
                // Any failure is wrapped with the SQL text so the failing query is reported.
                throw new EntityException(null, sSQL, BtStrings.IDS_QUERY_FAILED, exc);
            }
            finally
            {
                if (conn != null)
                {
                    try
                    {
                        // Close runs on success and on failure. If it throws, its exception
                        // replaces any query exception already in flight.
                        conn.Close();
                    }
                    catch (Exception exc)
                    {
                        throw new EntityException(null, sSQL, BtStrings.IDS_CLOSE_CONNECTION_FAILED,
                                    exc);
                    }
                }
            }
        }

        #endregion

    }
}
