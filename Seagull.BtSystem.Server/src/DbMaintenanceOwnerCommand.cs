/*
 * Tracks, through stored procedures, which host owns database maintenance, whether maintenance is
 * enabled, which host holds the maintenance lock, and heartbeat and server times. Each public
 * method sets the fields it needs and calls SetOperation to choose the procedure name and
 * operation type. It then calls Execute, which has InitializeProcedure add parameters for that
 * operation, runs the procedure, and has ParseResults read the output parameters back by position
 * into the fields behind the properties. SetOperation must come before Execute, because both
 * InitializeProcedure and ParseResults switch on _operation. State persists between calls on one
 * instance: some methods clear every field first, others reset only _result.
 */
using System;
using System.Data;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// A class encapsulating a stored procedure exchange with the database that is used to support
    /// database maintenance owner (BarTender services).
    /// </summary>
    internal class DbMaintenanceOwnerCommand 
        : DataAccess.BaseDbCommand
    {
        #region Public Constants

        /// <summary>
        /// Standard string <c>DbParameter</c> size.
        /// </summary>
        public const int DefaultStringSize = 1024;

        #endregion // Public Constants

        #region Private Constants

        // Stored procedures
        private static readonly string 
            SpDsAddMaintenancePrimary = "[dbo].[SpDsAddMaintenancePrimary]";
        /// <summary>
        /// SetOperation assigns one of these schema-qualified procedure names to the base Name
        /// before each Execute.
        /// </summary>
        private static readonly string 
            SpDsBecomeMaintenancePrimary = "[dbo].[SpDsBecomeMaintenancePrimary]";
        private static readonly string 
            SpDsEnableMaintenance = "[dbo].[SpDsEnableMaintenance]";
        private static readonly string 
            SpDsGetMaintenanceInfo = "[dbo].[SpDsGetMaintenanceInfo]";
        private static readonly string 
            SpDsGetMaintenanceTime = "[dbo].[SpDsGetMaintenanceTime]";
        private static readonly string 
            SpDsLockMaintenance = "[dbo].[SpDsLockMaintenance]";
        private static readonly string 
            SpDsUnlockMaintenance = "[dbo].[SpDsUnlockMaintenance]";
        private static readonly string 
            SpDsUpdateMaintenanceHB = "[dbo].[SpDsUpdateMaintenanceHB]";

        // Parameter names
        private static readonly string CheckHBParam = "@checkHeartbeat";
        private static readonly string EnableParam = "@enable";
        private static readonly string EnabledParam = "@enabled";
        private static readonly string ForceParam = "@force";
        private static readonly string LockHeartbeatTimeUTCParam = "@heartbeatTimeUTC";
        private static readonly string HostNameParam = "@host";
        private static readonly string LockedParam = "@locked";
        private static readonly string LockerNameParam = "@locker";
        private static readonly string LockTimeUTCParam = "@lockTimeUTC";
        private static readonly string ServerTimeParam = "@serverTime";
        private static readonly string SuccessParam = "@success";
        private static readonly string TimeParam = "@timeUTC";
        #endregion // Private Constants

        #region Public Properties

        /// <summary>
        /// Holds the local host name set by InitializeOwnerTable or BecomePrimary. After a
        /// become-primary or info call, it is overwritten with the host the procedure returns.
        /// </summary>
        public string PrimaryHost
        {
            get
            {
                return _primaryHost;
            }
        }
        
        /// <summary>
        /// Filled from the host returned by a lock call or from the info query's locker output.
        /// Lock empties it first, so a failed call leaves it empty.
        /// </summary>
        public string LockHost
        {
            get
            {
                return _lockerHost;
            }
        }
        
        /// <summary>
        /// Any positive stored value counts as enabled. Before ReadInfo, the field holds whatever
        /// EnableMaintenance last sent.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return 0 < _enabled;
            }
        }
        
        /// <summary>
        /// Only ReadInfo fills this value. After ClearAllMembers it reads false.
        /// </summary>
        public bool Locked
        {
            get
            {
                return 0 < _locked;
            }
        }
        
        /// <summary>
        /// Stays DateTime.MinValue until ReadInfo parses the lock time.
        /// </summary>
        public DateTime LockTimeUTC
        {
            get
            {
                return _lockTimeUTC;
            }
        }
        
        /// <summary>
        /// Set either by ReadInfo or by ReadHeartbeatTime, which routes the time query's UTC value
        /// here.
        /// </summary>
        public DateTime LockHeartbeatTimeUTC
        {
            get
            {
                return _lockHeartbeatTimeUTC;
            }
        }
        
        /// <summary>
        /// Filled by the time query in both modes, because ParseResults parses the server time
        /// position whatever _checkHeartbeat is.
        /// </summary>
        public DateTime DbServerTime
        {
            get
            {
                return _dbServerTime;
            }
        }
        
        /// <summary>
        /// Only ReadDbServerTime fills this value. ReadHeartbeatTime sends the same UTC output to
        /// LockHeartbeatTimeUTC instead.
        /// </summary>
        public DateTime DbServerTimeUTC
        {
            get
            {
                return _dbServerTimeUTC;
            }
        }
        
        public bool Success
        {
            get
            {
                return 0 < _result;
            }
        }

        #endregion // Public Properties

        #region Constructors

        /// <summary>
        /// Constructs a <c>DbMaintenanceOwnerCommand</c> object with all members cleared.
        /// </summary>
        public DbMaintenanceOwnerCommand()
            : base(String.Empty)
        {
            // ClearAllMembers also empties Name, so no procedure is chosen until a public method
            // calls SetOperation.
            ClearAllMembers();
        }

        #endregion // Public Constructors

        #region Public Methods

        /// <summary>
        /// Adds this host name as the primary maintenance host.
        /// </summary>
        public bool InitializeOwnerTable()
        {
            // Every field is wiped first, so after this call the other properties read as cleared,
            // not as earlier results.
            ClearAllMembers();
            _primaryHost = Seagull.BtSystem.Support.Utils.SimpleHostName;

            SetOperation(OpType.OpAddPrimary);
            Execute();

            // If Execute caught an exception, _result is still 0 and this returns false.
            return Success;
        }

        /// <summary>
        /// Adds this host as the maintenance-owner, if the current owner has not logged a 
        /// recent heartbeat, OR if force==true.
        /// </summary>
        /// <param name="force">If <c>force == true</c>, take over as owner without a heartbeat check.</param>
        public bool BecomePrimary(bool force)
        {
            _primaryHost = Seagull.BtSystem.Support.Utils.SimpleHostName;
            _forceOperation = force;
            // Only _result is reset here, so host and lock fields from earlier calls survive, and
            // a stale success cannot be reported.
            _result = 0;

            SetOperation(OpType.OpBecomePrimary);
            Execute();

            return Success;
        }
        
        /// <summary>
        /// Enable or disable the global data maintenance owner.
        /// </summary>
        /// <param name="onOff">If <c>true</c> engage maintenance owner, otherwise, don't.</param>
        /// <returns>True only if operation successful.</returns>
        public bool EnableMaintenance(bool onOff)
        {
            _result = 0;
            SetOperation(OpType.OpEnable);
            // The value is sent as 1 or 0. It only has to be set before Execute, so its order
            // relative to SetOperation does not matter.
            _enabled = (onOff ? 1 : 0);
            Execute();

            return Success;
        }
        
        /// <summary>
        /// Attempts to get or release the maintenance lock.
        /// </summary>
        /// <param name="onOff">If <c>true</c> request a lock. <c>false</c> releases a lock.</param>
        /// <param name="force">If <c>true</c> ignore heartbeat checks and issue lock.</param>
        /// <returns>True only if operation successful.</returns>
        public bool Lock(bool onOff, bool force)
        {
            _result = 0;
            // Cleared so that LockHost reflects only this call's outcome. A failed lock leaves it
            // empty.
            _lockerHost = String.Empty;
            SetOperation(onOff ? OpType.OpLock : OpType.OpUnlock);

            // Force only matters for locking, because the unlock procedure is sent no input
            // parameters. The host sent with a lock is _primaryHost as earlier calls left it,
            // which is empty on a fresh instance.
            if (onOff)
            {
                _forceOperation = force;
            }

            Execute();

            return Success; 
        }

        /// <summary>
        /// Reads the current state of the maintenance owner and locker.
        /// </summary>
        /// <returns>True if successful.</returns>
        public bool ReadInfo()
        {
            // Clearing first means any info output that fails to parse stays at its default, not
            // at an earlier value.
            ClearAllMembers();
            SetOperation(OpType.OpInfo);
            Execute();

            return Success;
        }

        public bool ReadHeartbeatTime()
        {
            // Uses the time procedure with _checkHeartbeat set to 1, so the UTC output lands in
            // LockHeartbeatTimeUTC instead of DbServerTimeUTC.
            SetOperation(OpType.OpUpdateTime);

            _checkHeartbeat = 1;
            Execute();

            return Success;
        }

        public bool ReadDbServerTime()
        {
            // Both times are reset so that a failed call leaves DateTime.MinValue rather than an
            // old reading.
            _dbServerTime = DateTime.MinValue;
            _dbServerTimeUTC = DateTime.MinValue;

            SetOperation(OpType.OpUpdateTime);
            // A zero here routes the UTC output to DbServerTimeUTC in ParseResults.
            _checkHeartbeat = 0;

            Execute();

            return Success;
        }
        
        /// <summary>
        /// Updates the maintenance owner, or the maintenance locker, heartbeat value.
        /// </summary>
        /// <returns>True only if operation successful.</returns>
        public bool UpdateHeartbeat()
        {
            _result = 0;
            // Adds no input parameters, only "@success", which ParseResults then reads at index 0.
            SetOperation(OpType.OpUpdateHB);
            Execute();

            return Success;
        }

        #endregion // Public Methods
        #region Public Overrides

        /// <summary>
        /// Exectutes the stored procedure assuming a specific operation has been set.
        /// </summary>
        public override bool Execute()
        {
            bool ret = false;
            using (DataAccess.DbStoredProcedure  proc = new DataAccess.DbStoredProcedure((DataAccess.EntityConnection)null, false))
            {
                try
                {
                    // Builds the parameters, runs the procedure, then parses the outputs. ret
                    // becomes true once all three finish, whatever the procedure reported.
                    InitializeProcedure(proc);
                    proc.Execute();
                    ParseResults(proc.Parameters);
                    ret = true;
                }
                catch (Seagull.BtSystem.Support.DbSchemaVersionException ex)
                {
                    // The counter lives for the instance's lifetime and ClearAllMembers never
                    // resets it. Only the first five failures are traced, and later ones are
                    // swallowed silently. Both catch branches behave the same.
                    if (_exceptionLogCount++ < 5)
                        Diagnostics.DataServiceTrace.TraceError(Seagull.BtSystem.Support.MsgNum.MsgNumber10182, BtSystem.BtStringResources.BtStrings.IDS_MAINTENANCEOWNERFAIL, ex);
                }
                catch (Exception ex)
                {
                    if (_exceptionLogCount++ < 5)
                        Diagnostics.DataServiceTrace.TraceError(Seagull.BtSystem.Support.MsgNum.MsgNumber10182, BtSystem.BtStringResources.BtStrings.IDS_MAINTENANCEOWNERFAIL, ex);
                }
            }

            // This reports whether the round trip completed, not the procedure's outcome. The
            // public methods return Success instead.
            return ret;
        }

        /// <summary>
        /// Set the parameters for the command based on the given operation. This method assumes
        /// the necessary data members have already been set.
        /// </summary>
        protected override void InitializeProcedure(DataAccess.DbStoredProcedure proc)
        {
            // The base setup runs first. ParamPos assumes the parameters below are indexed in the
            // order they are added here.
            base.InitializeProcedure(proc);
            switch (_operation)
            {
                case OpType.OpAddPrimary:
                    CreateAddParam(proc, HostNameParam, ParameterDirection.Input, _primaryHost);
                    break;
                case OpType.OpBecomePrimary:
                    // Input/output with 1024 characters, so the host name the procedure returns
                    // fits.
                    CreateAddParam(proc, HostNameParam, ParameterDirection.InputOutput, _primaryHost, DbType.String, DefaultStringSize);
                    // The bool is sent as an Int32 of 1 or 0 with size 4.
                    CreateAddParam(proc, ForceParam, ParameterDirection.Input, (_forceOperation ? 1 : 0), DbType.Int32, 4);
                    break;
                case OpType.OpEnable:
                    CreateAddParam(proc, EnableParam, ParameterDirection.Input, _enabled);
                    break;
                case OpType.OpInfo:
                    // Output parameters start from the values ReadInfo just cleared.
                    CreateAddParam(proc, HostNameParam, ParameterDirection.Output, _primaryHost, DbType.String, DefaultStringSize);
                    CreateAddParam(proc, LockerNameParam, ParameterDirection.Output, _lockerHost, DbType.String, DefaultStringSize);
                    CreateAddParam(proc, EnabledParam, ParameterDirection.Output, _enabled, DbType.Int32, 4);
                    CreateAddParam(proc, LockedParam, ParameterDirection.Output, _locked, DbType.Int32, 4);
                    CreateAddParam(proc, LockTimeUTCParam, ParameterDirection.Output, _lockTimeUTC, DbType.DateTime, 0);
                    CreateAddParam(proc, LockHeartbeatTimeUTCParam, ParameterDirection.Output, _lockHeartbeatTimeUTC, DbType.DateTime, 0);
                    break;
                case OpType.OpLock:
                    CreateAddParam(proc, HostNameParam, ParameterDirection.InputOutput, _primaryHost, DbType.String, DefaultStringSize);
                    CreateAddParam(proc, ForceParam, ParameterDirection.Input, (_forceOperation ? 1 : 0), DbType.Int32, 4);
                    break;
                // Unlock and heartbeat update add only "@success" below, so it sits at index 0.
                case OpType.OpUnlock:
                    break;
                case OpType.OpUpdateHB:
                    break;
                case OpType.OpUpdateTime:
                    CreateAddParam(proc, CheckHBParam, ParameterDirection.Input, _checkHeartbeat, DbType.Int32, 4);
                    CreateAddParam(proc, TimeParam, ParameterDirection.Output, _dbServerTimeUTC, DbType.DateTime, 0);
                    CreateAddParam(proc, ServerTimeParam, ParameterDirection.Output, _dbServerTime, DbType.DateTime, 0);
                    break;
                default:
                    // Operation OpNone leaves the procedure with no parameters, not even
                    // "@success".
                    return;
            }

            // The info and time queries report through their other outputs, and ParseResults
            // computes _result for them.
            if (_operation != OpType.OpInfo && _operation != OpType.OpUpdateTime)
            {
                CreateAddParam(proc, SuccessParam, ParameterDirection.Output, null, DbType.Int32, 4);
            }
        }
        #endregion // Public Overrides

        #region Private Data Members and Methods

        /// <summary>
        /// OpNone is the state after ClearAllMembers. SetOperation ignores it.
        /// </summary>
        private enum OpType
        {
            OpNone = 0,
            OpEnable,
            OpInfo,
            OpAddPrimary,
            OpBecomePrimary,
            OpLock,
            OpUnlock,
            OpUpdateHB,
            OpUpdateTime
        };

        /// <summary>
        /// 1 makes the time query a heartbeat read, 0 a server time read.
        /// </summary>
        private int _checkHeartbeat;
        private bool _forceOperation;
        private string _primaryHost;
        private string _lockerHost;
        private int _enabled;
        private int _locked;
        private DateTime _lockTimeUTC;
        private DateTime _lockHeartbeatTimeUTC;
        private DateTime _dbServerTime;
        private DateTime _dbServerTimeUTC;
        private int _result;
        private OpType _operation;
        /// <summary>
        /// Counts caught exceptions so that tracing stops after five.
        /// </summary>
        private int _exceptionLogCount;

        /// <summary>
        /// Indexes into the parameter collection for each operation's layout, so several names
        /// share a value. Become-primary and lock place host at 0, force at 1, success at 2.
        /// Add-primary and enable put their input at 0 and success at 1. The time query places
        /// check at 0, UTC time at 1, server time at 2. The info query has six outputs at 0 through
        /// 5, and MaxPos is that count.
        /// </summary>
        private enum ParamPos
        {
            HostPos = 0,
            InfoLockHostPos = 1,
            SuccessPos = 1,
            TimePos = 1,
            BcPrimaryLockSuccessPos = 2,
            EnabledPos = 2,
            ServerTimePos = 2,
            LockedPos = 3,
            LockTimePos = 4,
            HeartbeatTimePos = 5,
            MaxPos = 6
        }

        private void ClearAllMembers()
        {
            _checkHeartbeat = 0;
            _forceOperation = false;
            Name = String.Empty;
            _primaryHost = String.Empty;
            _lockerHost = String.Empty;
            _enabled = 0;
            _locked = 0;
            _result = 0;
            _operation = OpType.OpNone;
            _lockTimeUTC = DateTime.MinValue;
            _lockHeartbeatTimeUTC = DateTime.MinValue;
            _dbServerTime = DateTime.MinValue;
            _dbServerTimeUTC = DateTime.MinValue;
        }

        /// <summary>
        /// An unrecognized type such as OpNone returns early, leaving the previous _operation and
        /// Name unchanged.
        /// </summary>
        private void SetOperation(OpType theType)
        {
            switch (theType)
            {
                case OpType.OpAddPrimary:
                    Name = SpDsAddMaintenancePrimary;
                    break;
                case OpType.OpBecomePrimary:
                    Name = SpDsBecomeMaintenancePrimary;
                    break;
                case OpType.OpEnable:
                    Name = SpDsEnableMaintenance;
                    break;
                case OpType.OpInfo:
                    Name = SpDsGetMaintenanceInfo;
                    break;
                case OpType.OpLock:
                    Name = SpDsLockMaintenance;
                    break;
                case OpType.OpUnlock:
                    Name = SpDsUnlockMaintenance;
                    break;
                case OpType.OpUpdateHB:
                    Name = SpDsUpdateMaintenanceHB;
                    break;
                case OpType.OpUpdateTime:
                    Name = SpDsGetMaintenanceTime;
                    break;
                default:
                    return;
            }

            _operation = theType;
        }

        /// <summary>
        /// Returns the number of values parsed, plus one for a non-empty host. Execute ignores the
        /// return value, and _result carries the outcome.
        /// </summary>
        private int ParseResults(System.Data.Common.DbParameterCollection parameters)
        {
            // Returning early leaves _result as it was, so Success keeps its earlier value.
            if (null == parameters || parameters.Count == 0)
            {
                return 0;
            }

            int num = 0;
            string host = String.Empty;

            switch (_operation)
            {
                case OpType.OpAddPrimary:
                    // For add-primary this is the input host. It only counts toward the return
                    // value, because the code after the switch assigns host only for
                    // become-primary, info and lock.
                    host = ParseStringParam(parameters[(int)ParamPos.HostPos]);
                    // The count check keeps the index in range if the success parameter is
                    // missing.
                    if (parameters.Count > (int)ParamPos.SuccessPos && ParseIntParam(parameters[(int)ParamPos.SuccessPos], out _result))
                    {
                        num++;
                    }
                    break;
                case OpType.OpBecomePrimary:
                    host = ParseStringParam(parameters[(int)ParamPos.HostPos]);
                    if (parameters.Count > (int)ParamPos.BcPrimaryLockSuccessPos && ParseIntParam(parameters[(int)ParamPos.BcPrimaryLockSuccessPos], out _result))
                    {
                        num++;
                    }
                    break;
                case OpType.OpLock:
                    host = ParseStringParam(parameters[(int)ParamPos.HostPos]);
                    if (parameters.Count > (int)ParamPos.BcPrimaryLockSuccessPos && ParseIntParam(parameters[(int)ParamPos.BcPrimaryLockSuccessPos], out _result))
                    {
                        num++;
                    }
                    break;
                case OpType.OpUnlock:
                case OpType.OpUpdateHB:
                    // "@success" is the only parameter for these operations, so it is read at
                    // index 0 through HostPos.
                    if (ParseIntParam(parameters[(int)ParamPos.HostPos], out _result))
                    {
                        num++;
                    }
                    break;
                case OpType.OpEnable:
                    if (parameters.Count > (int)ParamPos.SuccessPos && ParseIntParam(parameters[(int)ParamPos.SuccessPos], out _result))
                    {
                        num++;
                    }
                    break;
                case OpType.OpInfo:
                    // Anything other than six outputs returns 0, leaving all info fields as
                    // ReadInfo cleared them and Success false.
                    if (parameters.Count != (int)ParamPos.MaxPos)
                    {
                        return 0;
                    }
                    host = ParseStringParam(parameters[(int)ParamPos.HostPos]);
                    _lockerHost = ParseStringParam(parameters[(int)ParamPos.InfoLockHostPos]);
                    // BcPrimaryLockSuccessPos has the same value, 2, as EnabledPos, which is where
                    // "@enabled" sits.
                    if (ParseIntParam(parameters[(int)ParamPos.BcPrimaryLockSuccessPos], out _enabled))
                    {
                        num++;
                    }
                    if (ParseIntParam(parameters[(int)ParamPos.LockedPos], out _locked))
                    {
                        num++;
                    }
                    if (ParseDateParam(parameters[(int)ParamPos.LockTimePos], out _lockTimeUTC))
                    {
                        num++;
                    }
                    if (ParseDateParam(parameters[(int)ParamPos.HeartbeatTimePos], out _lockHeartbeatTimeUTC))
                    {
                        num++;
                    }
                    // Success is derived, not read. For example, if only "@locked" parses, num is
                    // 1 and _result becomes 1. The host has not been counted yet, so a result with
                    // only a host gives false.
                    _result = (num > 0 ? 1 : 0);
                    break;
                case OpType.OpUpdateTime:
                    DateTime nowUTC;
                    if (ParseDateParam(parameters[(int)ParamPos.TimePos], out nowUTC))
                    {
                        num++;
                        _result = 1;
                        // The same UTC output becomes the heartbeat time or the server UTC time,
                        // depending on which read method set _checkHeartbeat.
                        if (_checkHeartbeat > 0)
                        {
                            _lockHeartbeatTimeUTC = nowUTC;
                        }
                        else
                        {
                            _dbServerTimeUTC = nowUTC;
                        }
                    }

                    // The server time is parsed in both modes and does not affect _result.
                    if (ParseDateParam(parameters[(int)ParamPos.ServerTimePos], out _dbServerTime))
                    {
                        num++;
                    }

                    break;
                default:
                    return 0;
            }

            // Only become-primary and info overwrite _primaryHost, and only lock overwrites
            // _lockerHost.
            if (_operation == OpType.OpBecomePrimary || _operation == OpType.OpInfo)
            {
                _primaryHost = host;
            }
            else if (_operation == OpType.OpLock)
            {
                _lockerHost = host;
            }

            // A successful add-primary with a non-empty host returns 2: one for the success value
            // and one for the host.
            if (!String.IsNullOrEmpty(host))
            {
                num += 1;
            }

            return num;
        }

        #endregion // Private Data Members and Methods
    }
}
