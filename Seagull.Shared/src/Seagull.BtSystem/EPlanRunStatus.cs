// Run state of a maintenance plan. Complete and Completed are one state under two names.
namespace Seagull.BtSystem
{
    public enum EPlanRunStatus
    {
        Idle,
        NeedsSetup,
        ReadyToRun,
        Queued,
        Running,
        Complete,
        Completed = Complete,
        Recycle
    }
}
