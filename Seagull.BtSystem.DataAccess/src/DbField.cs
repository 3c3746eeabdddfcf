using System;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// The root class supporting the DbField&lt;T&gt; class of field.
    /// In these classes, the methods support various mutual operations on the
    /// object collections to so we can build generic code to manage them and
    /// all of the DataEntity task we want to support.
    /// </summary>
    public class DbField<T>
        : IDbField
    {
        #region Data members

        // flag bit for a key field
        private const int KeyFlagBit = 1;
        // flag bit for a selected field
        private const int SelectFlagBit = 3;

        // the value held by this field
        private T m_value;

        // key and selection flags
        BitFlags m_flags = new BitFlags();

        // Because we need a default constructor, we need to either eliminate the name
        // property or ensure that it is never null .. we chose the latter to support the
        // connection builder more easily.
        private string m_name = string.Empty;
        /// <summary>
        /// Both flags depend only on T and are set once by SetTypeFlags in every constructor.
        /// </summary>
        private bool m_bUnicode;
        private bool m_bString;

        #endregion

        #region Accessors

        /// <summary>
        /// Same as Name, this property is here because it simplifies coding.
        /// If you are using the DataEntity's generic methods to fetch
        /// and save its entities, then this must match its corresponding
        /// database column.  If the internal query building methods on the entity do not
        /// meet your needs: you can instead use an embedded DbDataReader view and analyze
        /// the results yourself, or get the name of the field to use in your sql with their
        /// corresponding database column names.
        /// </summary>
        public string ColumnName { get { return m_name; } }

        /// <summary>
        /// Get or sets the value this object holds.
        /// Set marks this object as selected if not currently a key,
        /// and to test for equality with any previous set value.
        /// </summary>
        public T Val
        {
            get { return m_value; }
            set
            {
                // Assigning a value marks a non-key field as selected even when the value is
                // unchanged and the method returns early below. Key fields are never
                // auto-selected.
                if (Key == false) Selected = true; // you can always toggle to false...

                // The equality test uses the old value, so a null old value skips it; a reference
                // type that is null is then always overwritten.
                IEquatable<T> equalThis = m_value as IEquatable<T>;
                if (equalThis != null)
                {
                    // An equal value returns before assignment, so a new but equal instance never
                    // replaces the stored one.
                    if (equalThis.Equals(value))
                        return;
                }
                else
                {
                    /* overriding the default Equals in System.Array (which a byte[] derives from) 
                     * apparently has a bug. The documentation states that if this is a one-dimensional array,
                     * a test is done against the Length property value only.  It doesn't seem to be happening.
                     * The workaround is to check whether these are both byte[] and bail early since
                     * there isn't a suitable IEquatable interface for use.  
                     */
                    byte[] thisArray = m_value as byte[];
                    // Arrays do not implement IEquatable, so byte arrays are compared element by
                    // element; other non-equatable types are always assigned.
                    byte[] valueArray = value as byte[];
                    bool noDifference = true;
                    // Arrays of different lengths, or a null on either side, skip the loop and are
                    // assigned.
                    if (thisArray != null && valueArray != null && thisArray.Length == valueArray.Length)
                    {
                        for (int i = 0; i < thisArray.Length; i++)
                        {
                            if (thisArray[i] != valueArray[i])
                            {
                                noDifference = false;
                                break;
                            }
                        }
                        if (noDifference)
                            return;
                    }
                }
                m_value = value;
            }
        }

        /// <summary>
        /// Provides direct access to the internal flag for whether it is a key or not.
        /// </summary>
        public bool Key
        {
            // KeyFlagBit (1) and SelectFlagBit (3) are arguments to BitFlags, and their meaning as
            // bit positions or masks depends on that class.
            get { return m_flags.Test(KeyFlagBit); }
            set { m_flags.Toggle(KeyFlagBit, value); }
        }

        /// <summary>
        /// True if this is part of the query for the new entity.
        /// </summary>
        public bool Selected
        {
            get { return m_flags.Test(SelectFlagBit); }
            set { m_flags.Toggle(SelectFlagBit, value); }
        }

        /// <summary>
        /// True if this is a unicode string
        /// </summary>
        public bool IsUnicode { get { return m_bUnicode; } }

        /// <summary>
        /// True is this is a string value
        /// (testing against less than this would allow for the additional use of
        /// any intrinsic types that are always fixed length, like int32)
        /// </summary>
        public bool IsString { get { return m_bString; } }

        /// <summary>
        /// Test current value against null
        /// </summary>
        public bool IsNull { get { return m_value == null; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Construct a new empty column object with a null value.
        /// </summary>
        public DbField()
        {
            // For a reference T this leaves null, so IsNull is true and ToString returns null.
            m_value = default(T);
            SetTypeFlags();
        }

        /// <summary>
        /// Construct a new non-empty column object with a value.
        /// </summary>
        /// <param name="val">The value in this column object.</param>
        public DbField(T val)
        {
            m_value = val;
            SetTypeFlags();
        }

        /// <summary>
        /// Constructor used to initialize a selection of the column in the entity.
        /// </summary>
        /// <param name="colName">The column name the database entity (e.g. table or view).</param>
        public DbField(string colName)
            : this()
        {
            m_name = colName;
        }

        /// <summary>
        /// Constructor used to setup a new column without a set column name.  There are
        /// reasons for this: 1) The class is built before we know its column name or 2)
        /// The value holder default constructor calls this with the base default value.
        /// </summary>
        /// <param name="f">field flag settings, BitFlags.DbColumnFlags</param>
        public DbField(int f)
            : this()
        {
            // flags of 0 clear all flags
            if (f == 0)
            {
                // A zero flag clears everything; a nonzero value is passed to Toggle as is, so
                // callers supply BitFlags values rather than a count.
                m_flags.Clear();
            }
            else
            {
                //toggle on inside flag
                m_flags.Toggle(f, true);
            }
        }
         
        /// <summary>
        /// Construct a new column object with a value and a selection flag.
        /// </summary>
        /// <param name="colName">The column name the database entity (e.g. table or view).</param>
        /// <param name="val">The value in this column object.</param>
        public DbField(string colName, T val)
            : this(val)
        {
            m_name = colName;
        }

        /// <summary>
        /// Construct a new column object with a value, a selection flag and
        /// options flags.
        /// </summary>
        /// <param name="colName">The column name the database entity (e.g. table or view).</param>
        /// <param name="val">The value in this column object.</param>
        /// <param name="f">flags</param>
        public DbField(string colName, T val, int f)
            : this(colName, val)
        {
            // flags of 0 clear all flags
            if (f == 0)
            {
                m_flags.Clear();
            }
            else
            {
                //toggle on inside flag
                m_flags.Toggle(f, true);
            }
        }

        /// <summary>
        /// Construct a new column object with the column name and options flags.
        /// </summary>
        /// <param name="colName">The column name in the database entity (e.g. table or view).</param>
        /// <param name="f">flags</param>
        public DbField(string colName, int f)
            : this(colName)
        {
            // flags of 0 clear all flags
            if (f == 0)
            {
                m_flags.Clear();
            }
            else
            {
                //toggle on inside flag
                m_flags.Toggle(f, true);
            }
        }

        /// <summary>
        /// Construct a new column object with a value and options flags.
        /// </summary>
        /// <param name="val">The value in this column object.</param>
        /// <param name="f">flags.</param>
        public DbField(T val, int f)
            : this(val)
        {
            // flags of 0 clear all flags
            if (f == 0)
            {
                m_flags.Clear();
            }
            else
            {
                //toggle on inside flag
                m_flags.Toggle(f, true);
            }
        }
        #endregion

        /// <summary>
        /// Convert the contained value of a dbcolumn object to a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_value == null ? null : m_value.ToString();
        }

        /// <summary>
        /// Test our flags for specified bits
        /// </summary>
        /// <param name="f">bitflags to test</param>
        /// <returns></returns>
        public bool Test(int f) { return m_flags.Test(f); }
        /// <summary>
        /// Toggle on or off our flags
        /// </summary>
        /// <param name="f">bitflags to toggle</param>
        /// <param name="bOnOff">on or off</param>
        public void Toggle(int f, bool bOnOff) { m_flags.Toggle(f, bOnOff); }

        /// <summary>
        /// Populate the value held by this typed class object without
        /// the hassle of dealing with the strongly type design for this
        /// DbField, e.g. when generating our fields we don't want to have
        /// to check for any particular type.
        /// </summary>
        /// <param name="newValue">The new value to assign.  We expect the value's equality method to test whether it has been modified, 
        /// and it should be compatible with T.
        /// </param>
        public void SetValue(object newValue)
        {
            // A value of the wrong type throws InvalidCastException. A null passed for a value
            // type T throws NullReferenceException on unboxing.
            Val = (T)newValue;
        }

        #region private methods
        // determine if type T represents a string of variable length
        void SetTypeFlags()
        {
            Type t = typeof(T);
            m_bUnicode = t == typeof(string);
            // DateTime and Guid count as strings because they are written as quoted text, but only
            // string is marked Unicode.
            m_bString = t == typeof(string) || t == typeof(DateTime) || t == typeof(Guid);
        }
        #endregion
    }
}
