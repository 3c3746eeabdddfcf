using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// The base of every table record: runs the SQL that the SQL assistant generates from the
    /// field flags on the entity's connection, binding each field named in the SQL as a parameter,
    /// and reads the results back into the fields. Commands run in the connection's open
    /// transaction, if any; a closed connection is opened on first use.
    /// </summary>
    public abstract class BaseDataEntity : IDataEntity
    {
        private static readonly Regex s_paramPattern = new Regex(@"@(\w+)");

        protected IDbField[] m_dbFields = new IDbField[0];
        private string m_tableName;

        protected BaseDataEntity(string tableName)
        {
            m_tableName = tableName;
        }

        public string TableName { get { return m_tableName; } }

        public EntityConnection Connection { get; set; }

        public ISqlAssistant SqlAssistant { get; set; }

        public abstract void SaveEntity();

        public abstract void SaveEntityUnique(int keyFlag, out bool bExisted);

        #region Flags

        public void ToggleAllSelected(bool bOnOff)
        {
            foreach (IDbField field in m_dbFields)
                field.Selected = bOnOff;
        }

        public void FlagSelectedForWhere(bool bOnOff)
        {
            foreach (IDbField field in m_dbFields)
                field.Toggle(DbFlags.Where, bOnOff && field.Selected);
        }

        public void FlagSelectedForSubKey()
        {
            FlagSelectedForSubKey(true);
        }

        /// <summary>
        /// The fields selected now become the sub-key, the fields that InsertIfNotFound with
        /// DbFlags.SubKey matches an existing row on.
        /// </summary>
        public void FlagSelectedForSubKey(bool bOnOff)
        {
            foreach (IDbField field in m_dbFields)
                field.Toggle(DbFlags.SubKey, bOnOff && field.Selected);
        }

        #endregion

        #region Operations

        public int Count(bool bTransactional, bool bUseSelectedAsKey)
        {
            string sql = SqlAssistant.EmitSelect(this, ESqlSelect.Count, ETableLockType.None, DbFlags.None, WhereFlag(bUseSelectedAsKey));
            return Convert.ToInt32(ExecuteScalar(sql));
        }

        public int Find(bool bTransactional, bool bUseSelectedAsKey)
        {
            return Find(bTransactional, bUseSelectedAsKey, ETableLockType.None);
        }

        /// <summary>
        /// Fills the fields from the first matching row; returns the number of matching rows.
        /// </summary>
        public int Find(bool bTransactional, bool bUseSelectedAsKey, ETableLockType lockType)
        {
            string sql = SqlAssistant.EmitSelect(this, ESqlSelect.All, lockType, DbFlags.None, WhereFlag(bUseSelectedAsKey));
            DataTable table = ExecuteTable(sql);
            if (table.Rows.Count > 0)
                SqlAssistant.AssignValues(this, table.Rows[0]);
            return table.Rows.Count;
        }

        public int FindKey(bool bTransactional, bool bUseLock)
        {
            return FindKey(bTransactional, bUseLock, false);
        }

        /// <summary>
        /// Returns the key of the first (or last) row matching the selected fields, or 0.
        /// </summary>
        public int FindKey(bool bTransactional, bool bUseLock, bool bFindLast)
        {
            return FindKeyBy(DbFlags.Selected, bUseLock, bFindLast);
        }

        public int Insert(bool bTransactional)
        {
            object id = ExecuteScalar(SqlAssistant.EmitInsert(this, true));
            return (id == null || id == DBNull.Value) ? int.MinValue : Convert.ToInt32(id);
        }

        public int InsertNoKey()
        {
            return InsertNoKey(true);
        }

        /// <summary>
        /// Inserts the selected fields, key fields included, for tables without an identity.
        /// </summary>
        public int InsertNoKey(bool bTransactional)
        {
            return ExecuteNonQuery(SqlAssistant.EmitInsert(this, false));
        }

        public int Delete(bool bTransactional)
        {
            return ExecuteNonQuery(SqlAssistant.EmitDelete(this, DbFlags.Key));
        }

        public int Update()
        {
            return Update(true, true);
        }

        public int Update(bool bTransactional)
        {
            return Update(bTransactional, true);
        }

        /// <summary>
        /// Writes the selected fields to the row found by the key fields, or else by the fields
        /// flagged through FlagSelectedForWhere; returns the rows changed.
        /// </summary>
        public int Update(bool bTransactional, bool bUseKeyFields)
        {
            return ExecuteNonQuery(SqlAssistant.EmitUpdate(this, bUseKeyFields ? DbFlags.Key : DbFlags.Where));
        }

        public int InsertIfNotFound(bool bTransactional, int keyFlag, out bool bExisted)
        {
            int id = FindKeyBy(keyFlag, true, false);
            bExisted = id != 0;
            if (bExisted)
                return id;
            return Insert(bTransactional);
        }

        public List<T> LoadCollection<T>(bool bTransactional, bool bUseSelectedAsKey, ETableLockType lockType)
            where T : BaseDataEntity, new()
        {
            return LoadRows(typeof(T), bUseSelectedAsKey, lockType).ConvertAll(row => (T)row);
        }

        /// <summary>
        /// The matching rows as new entities of the given type on this entity's connection.
        /// </summary>
        internal List<BaseDataEntity> LoadRows(Type entityType, bool bUseSelectedAsKey, ETableLockType lockType)
        {
            string sql = SqlAssistant.EmitSelect(this, ESqlSelect.All, lockType, DbFlags.None, WhereFlag(bUseSelectedAsKey));
            List<BaseDataEntity> list = new List<BaseDataEntity>();
            foreach (DataRow row in ExecuteTable(sql).Rows)
            {
                BaseDataEntity entity = (BaseDataEntity)Activator.CreateInstance(entityType);
                entity.Connection = Connection;
                entity.SqlAssistant = SqlAssistant;
                SqlAssistant.AssignValues(entity, row);
                list.Add(entity);
            }
            return list;
        }

        #endregion

        #region IEnumerable

        public IEnumerator<IDbField> GetEnumerator()
        {
            return ((IEnumerable<IDbField>)m_dbFields).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Field values

        /// <summary>
        /// The value a field stands for in SQL: null for a null value and for int.MinValue, the
        /// "no id" marker.
        /// </summary>
        public static object GetDbValue(IDbField field)
        {
            object value = field.GetType().GetProperty("Val").GetValue(field, null);
            if (value is int && (int)value == int.MinValue)
                return null;
            return value;
        }

        /// <summary>
        /// Sets a field from a database value, converting it to the field's type; a NULL gives
        /// int.MinValue for an int field and the type's default otherwise.
        /// </summary>
        public static void SetDbValue(IDbField field, object value)
        {
            Type type = field.GetType().GetProperty("Val").PropertyType;
            if (value == null || value == DBNull.Value)
            {
                if (type == typeof(int))
                    value = int.MinValue;
                else
                    value = type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            else if (type == typeof(Guid) && !(value is Guid))
            {
                value = (value is byte[]) ? new Guid((byte[])value) : new Guid(value.ToString());
            }
            else if (!type.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            field.SetValue(value);
        }

        #endregion

        #region Execution

        private static int WhereFlag(bool bUseSelectedAsKey)
        {
            return bUseSelectedAsKey ? DbFlags.Selected : DbFlags.Key;
        }

        /// <summary>
        /// With no field flagged keyFlag (a row keyed on its key fields alone, such as
        /// BtLicenseServerCheck), the key fields set find the row, not the whole table.
        /// </summary>
        private int FindKeyBy(int keyFlag, bool bUseLock, bool bFindLast)
        {
            bool bFlagged = false;
            foreach (IDbField field in m_dbFields)
                bFlagged |= field.Test(keyFlag);
            if (!bFlagged)
                keyFlag = DbFlags.Key;
            string sql = SqlAssistant.EmitSelect(this, bFindLast ? ESqlSelect.Max : ESqlSelect.Min,
                bUseLock ? ETableLockType.Exclusive : ETableLockType.None, DbFlags.Key, keyFlag);
            object id = ExecuteScalar(sql);
            return (id == null || id == DBNull.Value) ? 0 : Convert.ToInt32(id);
        }

        private DbCommand PrepareCommand(string sql)
        {
            if (Connection == null)
                throw new EntityException(TableName, sql, "No connection", null);
            DbCommand command = Connection.PrepareCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = sql;
            List<string> bound = new List<string>();
            foreach (Match match in s_paramPattern.Matches(sql))
            {
                string column = match.Groups[1].Value;
                if (bound.Contains(column))
                    continue;
                foreach (IDbField field in m_dbFields)
                {
                    if (field.ColumnName != column)
                        continue;
                    DbParameter param = command.CreateParameter();
                    param.ParameterName = "@" + column;
                    object value = GetDbValue(field);
                    if (value is byte[])
                        param.DbType = DbType.Binary;
                    param.Value = value ?? DBNull.Value;
                    command.Parameters.Add(param);
                    bound.Add(column);
                    break;
                }
            }
            return command;
        }

        private object ExecuteScalar(string sql)
        {
            try
            {
                return PrepareCommand(sql).ExecuteScalar();
            }
            catch (EntityException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new EntityException(TableName, sql, ex.Message, ex);
            }
        }

        private int ExecuteNonQuery(string sql)
        {
            try
            {
                return PrepareCommand(sql).ExecuteNonQuery();
            }
            catch (EntityException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new EntityException(TableName, sql, ex.Message, ex);
            }
        }

        private DataTable ExecuteTable(string sql)
        {
            try
            {
                DataTable table = new DataTable(TableName);
                using (DbDataReader reader = PrepareCommand(sql).ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
            catch (EntityException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new EntityException(TableName, sql, ex.Message, ex);
            }
        }

        #endregion
    }
}
