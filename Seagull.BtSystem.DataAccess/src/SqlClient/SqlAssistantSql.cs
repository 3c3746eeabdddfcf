using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    /// <summary>
    /// Generates an entity's T-SQL from its field flags. Values are never written into the text:
    /// each field appears as the parameter @ColumnName, which BaseDataEntity binds; a null value in
    /// a WHERE clause becomes IS NULL.
    /// </summary>
    public class SqlAssistantSql : ISqlAssistant
    {
        /// <summary>
        /// Builds the SELECT list from selectType: COUNT(*), MAX or MIN of the first field passing
        /// fieldFlag, the fields passing fieldFlag (DISTINCT if asked), or all fields for any other
        /// type.
        /// </summary>
        public string EmitSelect(IDataEntity iEntity, ESqlSelect selectType, ETableLockType lockType, int fieldFlag, int keyFlag)
        {
            StringBuilder sql = new StringBuilder("SELECT ");
            switch (selectType)
            {
                case ESqlSelect.Count:
                    sql.Append("COUNT(*)");
                    break;
                case ESqlSelect.Max:
                case ESqlSelect.Min:
                    sql.Append(selectType == ESqlSelect.Max ? "MAX(" : "MIN(");
                    // Only the first matching field is used. If none match, indexing [0] throws
                    // ArgumentOutOfRangeException.
                    sql.Append(ConformEntityName(Fields(iEntity, fieldFlag)[0].ColumnName)).Append(")");
                    break;
                case ESqlSelect.Distinct:
                case ESqlSelect.Fields:
                    if (selectType == ESqlSelect.Distinct)
                        sql.Append("DISTINCT ");
                    sql.Append(ColumnList(Fields(iEntity, fieldFlag)));
                    break;
                default:
                    // Ignores fieldFlag and lists every field of the entity.
                    sql.Append(ColumnList(new List<IDbField>(iEntity)));
                    break;
            }
            sql.Append(" FROM ").Append(TableName(iEntity));
            // NOLOCK lets the read see uncommitted rows. UPDLOCK with HOLDLOCK holds the rows and
            // range read until the transaction ends. Any other lock type adds no hint.
            if (lockType == ETableLockType.NoLock)
                sql.Append(" WITH (NOLOCK)");
            else if (lockType == ETableLockType.Exclusive)
                sql.Append(" WITH (UPDLOCK, HOLDLOCK)");
            AppendWhere(sql, iEntity, keyFlag);
            return sql.ToString();
        }

        /// <summary>
        /// bAutoNumber leaves out the key fields and returns the new identity; otherwise every
        /// selected field, keys included, is inserted.
        /// </summary>
        public string EmitInsert(IDataEntity iEntity, bool bAutoNumber)
        {
            List<IDbField> fields = new List<IDbField>();
            foreach (IDbField field in iEntity)
            {
                if (field.Selected && !(bAutoNumber && field.Key))
                    fields.Add(field);
            }
            StringBuilder sql = new StringBuilder("INSERT INTO ").Append(TableName(iEntity));
            // Happens when only key fields are selected under bAutoNumber; DEFAULT VALUES keeps
            // the statement valid.
            if (fields.Count == 0)
            {
                sql.Append(" DEFAULT VALUES");
            }
            else
            {
                sql.Append(" (").Append(ColumnList(fields)).Append(") VALUES (");
                for (int i = 0; i < fields.Count; i++)
                    sql.Append(i > 0 ? ", @" : "@").Append(fields[i].ColumnName);
                sql.Append(")");
            }
            if (bAutoNumber)
                sql.Append("; SELECT CAST(SCOPE_IDENTITY() AS int)");
            return sql.ToString();
        }

        /// <summary>
        /// Sets the selected fields that are neither keys nor flagged with keyFlag.
        /// </summary>
        public string EmitUpdate(IDataEntity iEntity, int keyFlag)
        {
            StringBuilder sql = new StringBuilder("UPDATE ").Append(TableName(iEntity)).Append(" SET ");
            int count = 0;
            foreach (IDbField field in iEntity)
            {
                // Fields used as match keys stay out of SET because they appear in the WHERE
                // clause.
                if (!field.Selected || field.Key || field.Test(keyFlag))
                    continue;
                sql.Append(count++ > 0 ? ", " : "").Append(ConformEntityName(field.ColumnName))
                   .Append(" = @").Append(field.ColumnName);
            }
            // With DbFlags.None no WHERE is added, so every row is updated.
            AppendWhere(sql, iEntity, keyFlag);
            return sql.ToString();
        }

        public string EmitDelete(IDataEntity iEntity, int keyFlag)
        {
            StringBuilder sql = new StringBuilder("DELETE FROM ").Append(TableName(iEntity));
            // As with UPDATE, DbFlags.None deletes every row.
            AppendWhere(sql, iEntity, keyFlag);
            return sql.ToString();
        }

        /// <summary>
        /// Copies the row's columns into the fields of the same name; returns how many were set.
        /// </summary>
        public int AssignValues(IDataEntity iEntity, DataRow row)
        {
            int count = 0;
            foreach (IDbField field in iEntity)
            {
                // Fields whose column the row lacks are skipped and keep their current value;
                // extra row columns are ignored. A row holding 3 of 5 fields returns 3.
                if (!row.Table.Columns.Contains(field.ColumnName))
                    continue;
                BaseDataEntity.SetDbValue(field, row[field.ColumnName]);
                count++;
            }
            return count;
        }

        public string ConformEntityName(string originalName)
        {
            // Closing brackets are doubled, so a]b becomes [a]]b].
            return "[" + originalName.Replace("]", "]]") + "]";
        }

        public string QuoteValue(string value)
        {
            // Single quotes are doubled, so it's becomes 'it''s'.
            return "'" + value.Replace("'", "''") + "'";
        }

        public string MakeVarcharConstant(string value)
        {
            // The N prefix makes it a Unicode literal: N'it''s'.
            return "N" + QuoteValue(value);
        }

        private string TableName(IDataEntity iEntity)
        {
            // The schema is always dbo.
            return "[dbo]." + ConformEntityName(iEntity.TableName);
        }

        private static List<IDbField> Fields(IDataEntity iEntity, int flag)
        {
            List<IDbField> fields = new List<IDbField>();
            foreach (IDbField field in iEntity)
            {
                if (field.Test(flag))
                    fields.Add(field);
            }
            return fields;
        }

        private string ColumnList(List<IDbField> fields)
        {
            StringBuilder list = new StringBuilder();
            foreach (IDbField field in fields)
                list.Append(list.Length > 0 ? ", " : "").Append(ConformEntityName(field.ColumnName));
            return list.ToString();
        }

        private void AppendWhere(StringBuilder sql, IDataEntity iEntity, int keyFlag)
        {
            // DbFlags.None means no WHERE clause at all.
            List<IDbField> fields = keyFlag == DbFlags.None ? new List<IDbField>() : Fields(iEntity, keyFlag);
            for (int i = 0; i < fields.Count; i++)
            {
                sql.Append(i == 0 ? " WHERE " : " AND ").Append(ConformEntityName(fields[i].ColumnName));
                // In SQL, = never matches NULL, so a null value is tested with IS NULL and its
                // parameter goes unused.
                if (BaseDataEntity.GetDbValue(fields[i]) == null)
                    sql.Append(" IS NULL");
                else
                    sql.Append(" = @").Append(fields[i].ColumnName);
            }
        }
    }
}
