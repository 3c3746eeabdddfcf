// Thrown when a system database's schema version is older than the program needs.
using System;
using System.Runtime.Serialization;

namespace Seagull.BtSystem.Support
{
    [Serializable]
    public class DbSchemaVersionException : Exception
    {
        public DbSchemaVersionException() { }

        public DbSchemaVersionException(string message) : base(message) { }

        public DbSchemaVersionException(string message, Exception inner) : base(message, inner) { }

        protected DbSchemaVersionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
