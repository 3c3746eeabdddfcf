using System;

namespace Seagull.BtSystem.Setup
{
    /// <summary>
    /// Start of SystemDatabaseSetup.exe: the setup dialog in the language given as the first
    /// argument (else the stored one).
    /// </summary>
    public static class SetupProgram
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Program.ShowDialog(IntPtr.Zero, args.Length > 0 ? args[0] : "");
        }
    }
}
