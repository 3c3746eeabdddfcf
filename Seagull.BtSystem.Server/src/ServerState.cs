namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The data service's state: Unknown before start and after stop, Running while it serves,
    /// Stopping while it shuts down.
    /// </summary>
    public static class ServerState
    {
        public enum States
        {
            Unknown,
            Running,
            Stopping
        }

        private static volatile States m_state = States.Unknown;

        public static States State
        {
            get { return m_state; }
            set { m_state = value; }
        }
    }
}
