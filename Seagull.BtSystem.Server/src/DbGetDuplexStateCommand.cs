/*
 * Runs the SpHasDuplexLabels stored procedure for a single print job and reports whether that job
 * has duplex labels. The caller sets PrintJobId, normally through the constructor, calls Execute,
 * and then reads IsDuplex. IsDuplex is true when the procedure's output count is above zero.
 */
using System;
using System.Data;
using System.Data.Common;
using Seagull.BtSystem.DataAccess;

namespace Seagull.BtSystem.Server
{
	/// <summary>
	/// run stored procedure SpHasDuplexLabels @printJobId, @hasDuplex OUTPUT
	/// </summary>
    internal class DbGetDuplexStateCommand : BaseDbCommand
	{
        public int PrintJobId { get; set; }
		private static readonly string PrintJobIdParam = "@printJobId";
		private static readonly string HasDuplexParam = "@hasDuplex";

		private int _numDuplexLabels = 0;
		public bool IsDuplex { get { return _numDuplexLabels > 0; } }

		public DbGetDuplexStateCommand(int printJobId)
            : base("[dbo].[SpHasDuplexLabels]") {
			this.PrintJobId = printJobId;
		}

        public override bool Execute() {
            // int.MinValue marks an unset job id; in that case Execute returns false without
            // querying, and IsDuplex keeps its earlier value.
            if (this.PrintJobId == int.MinValue) {
                return false;
            }

            using (DbStoredProcedure cmd = new DbStoredProcedure())
            {
                //Setup the command
                InitializeProcedure(cmd);

                //Add parameter for printjob id
                DbParameter param = cmd.CreateParameter(PrintJobIdParam, ParameterDirection.Input);
                param.Value = PrintJobId;
                cmd.Parameters.Add(param);

                //Parameter for result - out
                param = cmd.CreateParameter(HasDuplexParam, ParameterDirection.Output);
                param.DbType = DbType.Int32;
                param.Size = 4; //size for int32
                cmd.Parameters.Add(param);

                //Execute command
                cmd.Execute();
                // Get result from out parameters
                if (cmd.Parameters.Count > 1 && cmd.Parameters[1].Value != null && cmd.Parameters[1].Value != DBNull.Value)
                {
                    // The output is read by index 1, which depends on the job id parameter being
                    // added first. An output of 3 makes IsDuplex true, and an unparsable value
                    // makes TryParse store 0. A null or DBNull output leaves the earlier count
                    // unchanged.
                    int.TryParse(cmd.Parameters[1].Value.ToString(), out _numDuplexLabels);
                }
            }
            return true;
        }                
    }
}
