using System;
using System.Data;
using System.Data.Common;

namespace Seagull.BtSystem.DataAccess
{
    /// <summary>
    /// The base of the commands that call one stored procedure: a subclass adds its parameters in
    /// InitializeProcedure and reads its outputs after Execute.
    /// </summary>
    public abstract class BaseDbCommand
    {
        protected BaseDbCommand(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The procedure's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Runs on its own connection, unshared and without a transaction.
        /// </summary>
        public virtual bool Execute()
        {
            return Execute(null, false, false);
        }

        /// <summary>
        /// The procedure is disposed once done. The result is true whenever no exception is thrown,
        /// so failures reach the caller as exceptions.
        /// </summary>
        public virtual bool Execute(EntityConnection connection, bool shareConnection, bool transactional)
        {
            using (DbStoredProcedure proc = new DbStoredProcedure(connection, transactional))
            {
                proc.ShareConnection = shareConnection;
                // Runs after ShareConnection is set and before execution. Overrides must call the
                // base method to set the name and command type.
                InitializeProcedure(proc);
                proc.Execute();
            }
            return true;
        }

        protected virtual void InitializeProcedure(DbStoredProcedure proc)
        {
            proc.Name = Name;
            proc.SqlCommandType = CommandType.StoredProcedure;
        }

        protected DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName,
            ParameterDirection direction, object theValue)
        {
            return DbCommandHelper.CreateAddParam(procedure, paramName, direction, theValue);
        }

        protected DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName,
            ParameterDirection direction, object theValue, DbType theType)
        {
            // The type is set after the helper creates the parameter, so it overrides whatever
            // type the helper chose.
            DbParameter param = DbCommandHelper.CreateAddParam(procedure, paramName, direction, theValue);
            param.DbType = theType;
            return param;
        }

        protected DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName,
            ParameterDirection direction, object theValue, DbType theType, int theSize)
        {
            return DbCommandHelper.CreateAddParam(procedure, paramName, direction, theValue, theType, theSize);
        }

        protected DbParameter CreateAddParam(DbStoredProcedure procedure, string paramName,
            ParameterDirection direction, object theValue, int theType, int theSize)
        {
            return DbCommandHelper.CreateAddParam(procedure, paramName, direction, theValue, theType, theSize);
        }

        protected bool ParseIntParam(DbParameter param, out int value)
        {
            return DbCommandHelper.ParseIntParam(param, out value);
        }

        protected string ParseStringParam(DbParameter param)
        {
            return DbCommandHelper.ParseStringParam(param);
        }

        protected bool ParseDateParam(DbParameter param, out DateTime value)
        {
            return DbCommandHelper.ParseDateParam(param, out value);
        }
    }
}
