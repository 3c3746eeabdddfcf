using System.Runtime.CompilerServices;

// The tests start behind the licence check, through the wizard's own internal steps.
[assembly: InternalsVisibleTo("Seagull.BtSystem.Wizard.LogDb.Tests")]
[assembly: InternalsVisibleTo("Seagull.BtSystem.Setup.Tests")]
