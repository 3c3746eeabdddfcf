using System.Runtime.CompilerServices;

// The tests reach the service's internal loggers and commands.
[assembly: InternalsVisibleTo("Seagull.BtSystem.Server.Tests")]
