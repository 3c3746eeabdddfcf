using System;
using System.Diagnostics;
using ACRODISTXLib;
using System.Runtime.InteropServices;
using System.Security.Principal;

public class Distiller : IDisposable
{
    #region Retrieve Distiller Instance
    /// <summary>
    /// The identity is captured at construction. Later impersonation therefore runs Distiller under
    /// the application account even when the calling thread is impersonating a user.
    /// </summary>
    WindowsIdentity m_applicationIdentity;
    public PdfDistiller m_distiller;
    public PdfDistiller DistillerInstance
    {
        get
        {
            if (m_distiller == null)
            {
                WindowsImpersonationContext impersonatonCtx
                   = m_applicationIdentity.Impersonate();
                try
                {
                    // The difference of the two process id sums is the id of the started process
                    // only when exactly one acrodist process appeared between the scans and none
                    // exited.
                    int oldInstances = 0;
                    try
                    {
                        Process[] procs = Process.GetProcessesByName("acrodist");
                        foreach (Process proc in procs)
                            oldInstances += proc.Id;
                    }
                    catch { }
                    m_distiller = new PdfDistillerClass();

                    int newInstances = 0;
                    try
                    {
                        Process[] procs = Process.GetProcessesByName("acrodist");
                        foreach (Process proc in procs)
                            newInstances += proc.Id;
                    }
                    catch { }

                    m_procId = newInstances - oldInstances;
                }
                catch (Exception)
                {
                    m_distiller = null;
                }
                impersonatonCtx.Undo();
            }
            return m_distiller;
        }
    }
    int m_procId = 0;
    #endregion

    #region Constructors and Destructors
    public Distiller()
    {
        m_applicationIdentity = WindowsIdentity.GetCurrent();
    }

    /// <summary>
    /// The COM object is released before the recorded process is killed. A zero id means no process
    /// was recorded, so nothing is killed.
    /// </summary>
    public void Dispose()
    {
        if (m_distiller != null)
        {
            WindowsImpersonationContext impersonatonCtx
               = m_applicationIdentity.Impersonate();

            Marshal.FinalReleaseComObject(m_distiller);
            m_distiller = null;

            if (m_procId != 0)
            {
                try
                {
                    Process proc = Process.GetProcessById(m_procId);
                    proc.Kill();
                }
                catch (Exception)
                { }
            }

            impersonatonCtx.Undo();
        }
    }
    #endregion
}
