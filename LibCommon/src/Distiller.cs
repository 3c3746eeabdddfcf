/*
 * Wraps a COM PDF distiller object that is created lazily under the Windows identity captured at
 * construction. It also tracks the acrodist process that creation starts, so Dispose can end it.
 * The DistillerInstance getter impersonates that identity, scans acrodist processes before and
 * after creating the COM object, and records the new process id in m_procId. Dispose, again under
 * the same identity, fully releases the COM object and kills the recorded process if one was
 * found. Construct it on the thread whose identity should own the distiller, then use
 * DistillerInstance, then call Dispose.
 */
using System;
using System.Diagnostics;
using ACRODISTXLib;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Collections.Generic;

public class Distiller : IDisposable
{
    #region Retrieve Distiller Instance
    /// <summary>
    /// Captured in the constructor so that later creation and release run as this account, even if
    /// the calling thread's identity has changed by then.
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
                    // The started process is the single acrodist process whose id appeared between
                    // the scans; if none or several appeared, no id is recorded.
                    List<int> oldInstances = new List<int>();
                    // Stays false if the first scan throws, so a process seen later cannot be
                    // mistaken for a newly started one.
                    bool oldScanned = false;
                    try
                    {
                        Process[] procs = Process.GetProcessesByName("acrodist");
                        foreach (Process proc in procs)
                            oldInstances.Add(proc.Id);
                        oldScanned = true;
                    }
                    catch { }
                    m_distiller = new PdfDistillerClass();

                    int newInstances = 0;
                    int newId = 0;
                    try
                    {
                        Process[] procs = Process.GetProcessesByName("acrodist");
                        foreach (Process proc in procs)
                        {
                            if (!oldInstances.Contains(proc.Id))
                            {
                                newId = proc.Id;
                                newInstances++;
                            }
                        }
                    }
                    catch { newInstances = 0; }

                    // Example: acrodist ids 10 and 12 before, then 10, 12 and 15 after, gives one
                    // new instance, so 15 is recorded; if both 15 and 16 appeared, 0 would be
                    // recorded.
                    m_procId = (oldScanned && newInstances == 1) ? newId : 0;
                }
                catch (Exception)
                {
                    // Any failure, including failure to create the COM object, leaves the field
                    // null, so the next access tries again.
                    m_distiller = null;
                }
                // Sits after the try/catch so the impersonation is reverted whether or not
                // creation succeeded.
                impersonatonCtx.Undo();
            }
            return m_distiller;
        }
    }
    /// <summary>
    /// Zero means no process is known to belong to this instance, and Dispose then kills nothing.
    /// </summary>
    int m_procId = 0;
    #endregion

    #region Constructors and Destructors
    public Distiller()
    {
        m_applicationIdentity = WindowsIdentity.GetCurrent();
    }

    public void Dispose()
    {
        if (m_distiller != null)
        {
            WindowsImpersonationContext impersonatonCtx
               = m_applicationIdentity.Impersonate();

            // FinalReleaseComObject drops all runtime references to the object at once, before any
            // process is killed.
            Marshal.FinalReleaseComObject(m_distiller);
            m_distiller = null;

            if (m_procId != 0)
            {
                try
                {
                    Process proc = Process.GetProcessById(m_procId);
                    // Failures, such as the process having already exited, are ignored.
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
