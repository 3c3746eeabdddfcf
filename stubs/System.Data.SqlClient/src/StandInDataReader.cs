// SQL Server stand-in: a data reader over the result sets a batch produced; the typed getters
// convert, as SQL Server's reader would give the declared types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace SqlServerStandIn
{
    public sealed class StandInDataReader : DbDataReader
    {
        private readonly List<DataTable> m_results;
        private readonly int m_recordsAffected;
        private readonly StandInConnection m_closeConnection;
        private int m_result;
        private int m_row = -1;
        private bool m_closed;

        internal StandInDataReader(List<DataTable> results, int recordsAffected, StandInConnection closeConnection)
        {
            m_results = results;
            m_recordsAffected = recordsAffected;
            m_closeConnection = closeConnection;
        }

        private DataTable Table { get { return m_result < m_results.Count ? m_results[m_result] : new DataTable(); } }

        private DataRow Row
        {
            get
            {
                if (m_row < 0 || m_row >= Table.Rows.Count)
                    throw new InvalidOperationException("Invalid attempt to read when no data is present.");
                return Table.Rows[m_row];
            }
        }

        public override int Depth { get { return 0; } }

        public override int FieldCount { get { return Table.Columns.Count; } }

        public override bool HasRows { get { return Table.Rows.Count > 0; } }

        public override bool IsClosed { get { return m_closed; } }

        public override int RecordsAffected { get { return m_recordsAffected; } }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }

        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        /// <summary>
        /// This stub still reads after Close; SqlDataReader throws on a closed reader.
        /// </summary>
        public override bool Read()
        {
            return ++m_row < Table.Rows.Count;
        }

        public override bool NextResult()
        {
            m_row = -1;
            return ++m_result < m_results.Count;
        }

        public override void Close()
        {
            m_closed = true;
            if (m_closeConnection != null)
                m_closeConnection.Close();
        }

        public override DataTable GetSchemaTable()
        {
            DataTable schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("ColumnOrdinal", typeof(int));
            schema.Columns.Add("ColumnSize", typeof(int));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            schema.Columns.Add("IsKey", typeof(bool));
            schema.Columns.Add("IsUnique", typeof(bool));
            foreach (DataColumn column in Table.Columns)
                schema.Rows.Add(column.ColumnName, column.Ordinal, -1, column.DataType, true, false, false);
            return schema;
        }

        public override string GetName(int ordinal) { return Table.Columns[ordinal].ColumnName; }

        public override int GetOrdinal(string name)
        {
            int ordinal = Table.Columns.IndexOf(name);
            if (ordinal < 0)
                throw new IndexOutOfRangeException(name);
            return ordinal;
        }

        public override Type GetFieldType(int ordinal) { return Table.Columns[ordinal].DataType; }

        /// <summary>
        /// Gives the CLR type name, such as Int32, where SqlDataReader gives the SQL Server type
        /// name, such as int.
        /// </summary>
        public override string GetDataTypeName(int ordinal) { return GetFieldType(ordinal).Name; }

        public override object GetValue(int ordinal) { return Row[ordinal]; }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }

        /// <summary>
        /// The typed getters convert any compatible value; SqlDataReader throws
        /// InvalidCastException unless the column already holds that type.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override byte GetByte(int ordinal) { return Convert.ToByte(NotNull(ordinal), CultureInfo.InvariantCulture); }

        /// <summary>
        /// SqlDataReader does not support GetChar and throws, unlike this stub, which converts.
        /// </summary>
        public override char GetChar(int ordinal) { return Convert.ToChar(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override DateTime GetDateTime(int ordinal) { return StandInFunctions.ToDate(NotNull(ordinal)); }

        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override double GetDouble(int ordinal) { return Convert.ToDouble(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override float GetFloat(int ordinal) { return Convert.ToSingle(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override Guid GetGuid(int ordinal)
        {
            object value = NotNull(ordinal);
            return value is Guid ? (Guid)value : new Guid(Convert.ToString(value));
        }

        public override short GetInt16(int ordinal) { return Convert.ToInt16(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override int GetInt32(int ordinal) { return Convert.ToInt32(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override long GetInt64(int ordinal) { return Convert.ToInt64(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override string GetString(int ordinal) { return Convert.ToString(NotNull(ordinal), CultureInfo.InvariantCulture); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] data = (byte[])NotNull(ordinal);
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Min(length, data.Length - dataOffset);
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(ordinal);
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Min(length, data.Length - dataOffset);
            data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        private object NotNull(int ordinal)
        {
            object value = GetValue(ordinal);
            if (value is DBNull)
                throw new System.Data.SqlTypes.SqlNullValueException();
            return value;
        }
    }
}
