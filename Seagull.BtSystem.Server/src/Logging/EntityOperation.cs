namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// One database step of a logger, run through BaseLogger.SafeOperation.
    /// </summary>
    internal delegate bool EntityOperation(object clientData);
}
