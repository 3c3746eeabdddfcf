/*
 * Builds stored-procedure parameters through the provider factory that EntityFactory exposes, and
 * reads values back with null and DBNull handling. The basic CreateAddParam creates the parameter,
 * names it, sets its direction and value, and attaches it. The two typed overloads call the basic
 * one first and then set type and size. The int overload sends codes of 1000 and above to
 * SqlDbCommandHelper when the SQL Server provider is active. The Parse helpers turn a parameter's
 * value into a string, an int or a DateTime.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Seagull.BtSystem.DataAccess
{
    public static class DbCommandHelper
    {
        /// <summary>
        /// Type codes below this value are plain DbType members; codes from this value upward are
        /// extended, vendor-specific types.
        /// </summary>
        public static readonly int ExtendedTypeBase = 1000;
        /// <summary>
        /// This evaluates to 1001, the one extended code that SqlDbCommandHelper turns into
        /// VarBinary.
        /// </summary>
        public static readonly int VariableByteArray = DbCommandHelper.ExtendedTypeBase + 1;

        public static DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName
                                                 , ParameterDirection direction, object theValue)
        {
            DbProviderFactory factory = EntityFactory.DbFactory;
            DbParameter param = factory.CreateParameter();
            param.ParameterName = paramName;
            param.Direction = direction;
            param.Value = theValue;
            // The parameter is added to the collection before it is returned, so later changes by
            // callers act on the attached instance.
            procedure.Parameters.Add(param);
            return param;
        }

        public static DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName
                                                 , ParameterDirection direction, object theValue
                                                 , int theType, int theSize)
        {
            DbParameter param = DbCommandHelper.CreateAddParam(procedure, paramName, direction, theValue);
            // For example, 16 is cast straight to DbType.String, while 1001 goes to the extended
            // branch.
            if (theType < DbCommandHelper.ExtendedTypeBase)
            {
                param.DbType = (DbType)theType;
            }
            else
            {
                // Allow for vendor specific types...
                if (EntityFactory.IsSQLServerProvider)
                {
                    // With any other provider an extended code sets no type, and the parameter
                    // keeps the provider's default.
                    SqlClient.SqlDbCommandHelper.ConfigureParamType(param, theType);
                }
            }
            // Size is applied on every path, after the type has been set.
            param.Size = theSize;
            return param;
        }

        public static DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName
                                                 , ParameterDirection direction, object theValue
                                                 , DbType theType, int theSize)
        {
            DbParameter param = DbCommandHelper.CreateAddParam(procedure, paramName, direction, theValue);
            param.DbType = theType;
            param.Size = theSize;
            return param;
        }


        public static String ParseStringParam(DbParameter param)
        {
            // A null parameter, a null value and DBNull all become string.Empty, so the result
            // looks the same as an empty string column.
            if ((param == null)||(param.Value == null)||(param.Value == System.DBNull.Value))
            {
                return string.Empty;
            }
            return param.Value.ToString();
        }

        public static bool ParseIntParam(DbParameter param, out int value)
        {
            value = 0;
            if ((param == null)||(param.Value == null)||(param.Value == System.DBNull.Value))
            {
                return false;
            }
            // The value is parsed from its string form. "42" or a boxed 42 gives true and 42,
            // while "4.5" or a number outside Int32 range gives false with value left at 0.
            return Int32.TryParse(param.Value.ToString(), out value);
        }

        public static bool ParseDateParam(DbParameter param, out DateTime value)
        {
            value = DateTime.MinValue;
            if ((param == null)||(param.Value == null)||(param.Value == System.DBNull.Value))
            {
                return false;
            }
            // This is an unboxing cast, not a parse: a value that is not a boxed DateTime throws
            // InvalidCastException instead of returning false.
            value = (DateTime)param.Value;
            return true;
        }
    }
}
