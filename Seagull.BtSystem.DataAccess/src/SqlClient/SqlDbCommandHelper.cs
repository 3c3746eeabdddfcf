/*
 * Gives SQL Server types to parameters whose codes DbCommandHelper treats as extended; only
 * VariableByteArray is mapped, to VarBinary.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Seagull.BtSystem.DataAccess.SqlClient
{
    public static class SqlDbCommandHelper
    {
        public static bool ConfigureParamType(DbParameter param, int extendedType)
        {
            SqlParameter sqlParam = (param as SqlParameter);
            if (sqlParam == null)
            {
                return false;
            }
            else
            {
                if (extendedType == DbCommandHelper.VariableByteArray)
                {
                    sqlParam.SqlDbType = SqlDbType.VarBinary;
                }
            }
            // An unmatched extended code still returns true with no type set, and CreateAddParam
            // discards this result.
            return true;
        }
    }
}
