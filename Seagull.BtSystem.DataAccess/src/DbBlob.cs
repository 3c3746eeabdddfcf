using Seagull.BtSystem.DataAccess;
using System.Text;
using System;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// Byte Array data type
    /// </summary>
    public class DbBlob
        : DbField<byte[]>
    {
        /// <summary>
        /// Construct a new array blob with supplied non-empty array
        /// bytes.
        /// </summary>
        /// <param name="colName">The column name of the blob.</param>
        /// <param name="val">The bytes of this blob object.</param>
        /// <param name="f">flags</param>
        public DbBlob(string colName, byte[] val, int f)
            : base(colName, val, f)
        { }
        /// <summary>
        /// Construct a new array blob with supplied non-empty array
        /// bytes and an optional unselected column.
        /// </summary>
        /// <param name="colName">The column name of the blob.</param>
        /// <param name="val">The bytes of this blob object.</param>
        public DbBlob(string colName, byte[] val)
            : base(colName, val)
        { }
        /// <summary>
        /// Construct a new array blob with the column name and options flags.
        /// </summary>
        /// <param name="colName">The column name of the blob.</param>
        /// <param name="f">size flag.</param>
        public DbBlob(string colName, int f)
            : base(colName, f)
        { }
        /// <summary>
        /// Construct a new column object with void value.
        /// </summary>
        /// <param name="colName">The column name of the blob.</param>
        public DbBlob(string colName)
            : base(colName)
        { }
        /// <summary>
        /// Construct a new empty array blob with supplied size flag.
        /// </summary>
        /// <param name="val">The bytes of this blob object.</param>
        /// <param name="f">size flag.</param>
        public DbBlob(byte[] val, int f)
            : base(val, f)
        { }
        /// <summary>
        /// Construct a new array blob with supplied non-empty array
        /// bytes.
        /// </summary>
        /// <param name="val">The bytes of this blob object.</param>
        public DbBlob(byte[] val)
            : base(val)
        { }
        /// <summary>
        /// Construct a new empty array blob with supplied size flag.
        /// </summary>
        /// <param name="f">size flag.</param>
        public DbBlob(int f)
            : base(f)
        { }

        /// <summary>
        /// Output this blob with database quotes
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Val is a byte array, so the inherited ToString would print the type name; this
            // override prints a hex literal instead.
            return PrepareBlob(Val).ToString();
        }

        /// <summary>
        /// Convert a blob data to database quote format.
        /// </summary>
        /// <param name="data">a byte array containing the blob we're going to embed in a query or insert</param>
        /// <returns>a string builder containing the data formatted for a query or insert</returns>
        protected StringBuilder PrepareBlob(byte[] data)
        {
            StringBuilder build;
            if (data != null && data.Length > 0)
            {
                // The capacity is only a hint: the real length is 2 + 2 × Length, and the builder
                // grows as needed.
                build = new StringBuilder(data.Length + 2);
                // with no quotes, a blob will insert this: "System.Byte[]"
                build.Append("0x");
                for (int j = 0; j < data.Length; j++)
                {
                    // Each byte becomes two lowercase hex digits, so { 0x0A, 0xFF } becomes
                    // "0x0aff".
                    build.Append(string.Format("{0:x2}", data[j]));
                }
            }
            else
            {
                // Null and empty arrays both become "0x0", a single zero byte, so an empty blob
                // and a null blob cannot be told apart.
                build = new StringBuilder("0x0");
            }
            return build;
        }
    }
}
