using System;
using System.Diagnostics;

namespace Seagull.Framework.OS
{
    // *************************************************************************
    //
    //  Class:  AppLauncher
    //
    //  Starts a program and waits for it: the exit code, or -1 with the
    //  exception when it could not be started.
    //
    // *************************************************************************
    public static class AppLauncher
    {
        /// <summary>
        /// nTimeoutMs 0 (or less) waits until the program ends.
        /// </summary>
        public static int Start(ProcessStartInfo psInfo, int nTimeoutMs, out Exception ex)
        {
            ex = null;
            try
            {
                using (Process process = Process.Start(psInfo))
                {
                    if (process == null)
                    {
                        return 0;
                    }
                    if (nTimeoutMs > 0)
                    {
                        if (!process.WaitForExit(nTimeoutMs))
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        process.WaitForExit();
                    }
                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                ex = e;
                return -1;
            }
        }
    }
}
