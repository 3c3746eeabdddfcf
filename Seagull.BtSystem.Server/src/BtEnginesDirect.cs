using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

using BarTender;
using Seagull.Interop;

using Seagull.BtSystem.Support;
using Seagull.BtSystem.Diagnostics;
using Seagull.BtSystem.BtStringResources;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// A straight BarTender engine operating on the local pc
    /// </summary>
    
    public class BtEnginesDirect : BtEngines
    {
        #region - Members -
        private global::BarTender.Application m_btApp = null;
        private object m_btAppLock = new object();
        private int m_procId = 0;

        #endregion

        #region - Construction -
        /// <summary>
        /// Constructor
        /// </summary>
        public BtEnginesDirect()
            : base()
        {
            // One COM engine serves all requests, so requests are run one at a time.
            m_allowParallelRequests = false;
        }
        #endregion

        #region - Protected Methods -
        /// <summary>
        /// Initialize an instance of the BarTender application
        /// </summary>
        protected override void OnStartEngines()
        {
            lock (m_btAppLock)
            {
                if (m_btApp != null)
                {
                    // we may already have an engine from a previously
                    // setup call, if so, no need to continue
                    try
                    {
                        // Reading any property is a cheap probe; it throws if the engine process
                        // has died or the COM object is disconnected.
                        int i = m_btApp.BuildNumber;
                    }
                    catch
                    {
                        // oops, engine is stale, clean up
                        m_btApp = null;
                    }
                }

                if (m_btApp == null)
                {
                    // capture current BarTender process ids so we can kill them off later
                    List<int> initialBartenders = new List<int>();
                    try
                    {
                        Process[] BtProcs = Process.GetProcessesByName("BarTend");
                        foreach (Process proc in BtProcs)
                        {
                            initialBartenders.Add(proc.Id);
                            proc.Close();
                        }
                    }
                    catch
                    {
                    }

                    // try to instantiate our application this way if desired
                    bool bUseActivator = ServiceProperties.DataServiceSettings.UseBarTenderActivator;
                    if (bUseActivator)
                    {
                        try
                        {
                            m_btApp = BartenderActivator.Activate(BtDataMember1, BtDataMember2);
                        }
                        catch
                        {
                            // Any activation failure falls back to creating the application the
                            // standard way below.
                            bUseActivator = false;
                        }
                    }

                    if (!bUseActivator)
                        // try the standard way
                        m_btApp = new global::BarTender.Application();

                    // capture current BarTender process ids so we can kill only off
                    // the ones that are associated with this service later
                    int nNewBartender = 0;
                    int nNewCount = 0;
                    try
                    {
                        Process[] BtProcs = Process.GetProcessesByName("BarTend");
                        foreach (Process proc in BtProcs)
                        {
                            if (!initialBartenders.Contains(proc.Id))
                            {
                                nNewBartender = proc.Id;
                                nNewCount++;
                            }
                            proc.Close();
                        }
                    }
                    catch
                    {
                    }
                    // Stays 0 unless exactly one new process appeared, e.g. when an already running
                    // engine was reused; that value makes OnStopEngines skip killing.
                    m_procId = (nNewCount == 1) ? nNewBartender : 0;
                }
            }
        }


        /// <summary>
        /// Kill off our instance of BarTender
        /// </summary>
        protected override void OnStopEngines()
        {
            lock (m_btAppLock)
            {
                if (m_btApp != null)
                {
                    try
                    {
                        // Quit asks the engine to close without saving open formats; the process
                        // is still killed below if it hasn't exited within a second.
                        m_btApp.Quit(BtSaveOptions.btDoNotSaveChanges);
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_btApp);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        m_btApp = null;
                        if (m_procId != 0)
                        {
                            // kill off our instance of BarTender
                            // don't kill off bartender if we don't  know where it came from
                            Process proc = null;
                            try
                            {
                                proc = Process.GetProcessById(m_procId);
                                proc.WaitForExit(1000);
                                if (proc.HasExited == false)
                                {
                                    proc.Kill();
                                    proc.WaitForExit();
                                }
                            }
                            catch (ArgumentException)
                            {
                                // ignore exceptions from a missing process
                            }
                            if (proc != null)
                                proc.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Override for direct implementation
        /// </summary>
        /// <param name="request"></param>
        protected override void OnExecute(BtRequest request)
        {
            // The call returns at once; callers learn of completion through request.Completed,
            // which is set even when the script throws.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteInvoked), request);
        }

        /// <summary>
        /// Abort, or shutdown in this case
        /// </summary>
        /// <param name="request"></param>
        protected override void OnAbort(BtRequest request)
        {
            // use a sledgehammer
            OnStopEngines();
        }

        void ExecuteInvoked(object state)
        {
            BtRequest request = state as BtRequest;
            if (request == null)
                return;

            try
            {
                try
                {
                    Messages btEngineErrors = null;
                    // m_btApp is read without m_btAppLock, so an abort that stops the engine
                    // during a request surfaces as an exception in the catch below.
                    request.Result.Response = m_btApp.XMLScript(request.Xml, BtXMLSourceType.btXMLScriptString, out btEngineErrors);
                }
                catch (Exception ex)
                {
                    string msg = String.Format(BtStrings.IDS_REQUEST_FAILED, new object[] { BtStrings.IDS_DATASERVICE_NAME, BtStrings.IDS_BARTENDER })
                        + " " + DataServiceTrace.ExceptionCompositeMessage(ex);
                                        
                    MsgNum msgNum = MsgNum.IDS_REQUEST_FAILED;
                    DataServiceTrace.TraceVerbose(msgNum, DataServiceTrace.CategoryBtSystemService, msg);
                    // Failures are reported as a message on the result rather than thrown, because
                    // this runs on a pool thread with no caller to catch it.
                    request.Result.Messages = new PmtMessage[] { Support.CreateError(msg, msgNum) };
                }
            }
            finally
            {
                request.Completed = true;
            }
        }
        #endregion

    }
}
