/*
 * Describes a queued work item: its data size, completion and retry state, any failure, and the
 * callback that runs it.
 */
using System;
using System.Threading;

namespace Seagull.BtSystem.Server {
    public interface IUserWorkItem {
        int DataSize { get; }
        bool Complete { get; }
        bool IsInRetryMode { get; }
        int RetryCount { get; }
        TimeSpan RetryTimeout { get; set; }
        int RetryLimit { get; set; }
        bool RetryLimitExceeded { get; }
        Exception OpException { get; }

        WaitCallback GetCallback();
    }
}
