using System;
using System.Windows.Forms;

namespace Seagull.BtSystem.Wizard.LogDb
{
    // *************************************************************************
    //
    //  Class:  Program
    //
    //  Command-line start of the LogDB Wizard. The exit code is 0 when the
    //  setup succeeded, else the wizard's dialog result (None counts as 1).
    //
    // *************************************************************************
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            LogDBWizardProgram program = new LogDBWizardProgram();
            if (program.EvaluateBaseParameters(args))
            {
                program.Run(null);
            }

            if (program.Result == DialogResult.OK)
            {
                return 0;
            }
            return program.Result == DialogResult.None ? 1 : (int)program.Result;
        }
    }
}
