using System.Runtime.CompilerServices;

// The tests start behind the licence check, through the wizard's own internal steps.
[assembly: InternalsVisibleTo("007_SeagullBtSystemWizardLogDb.Tests")]
[assembly: InternalsVisibleTo("009_SeagullBtSystemSetup.Tests")]
