using System;
using System.Collections.Generic;
using System.Threading;

namespace Seagull.BtSystem.Server
{
    /// <summary>
    /// The engines that run XML scripts for the service. Execute starts the engines when needed,
    /// hands the request to the engine (one at a time unless the engine allows parallel requests)
    /// and waits until the engine marks it completed.
    /// </summary>
    public abstract class BtEngines
    {
        /// <summary>Whether the engine can run several requests at once.</summary>
        protected bool m_allowParallelRequests = true;

        private readonly object m_serialLock = new object();
        private readonly Dictionary<Guid, BtRequest> m_requests = new Dictionary<Guid, BtRequest>();

        protected BtEngines()
        {
        }

        /// <summary>
        /// Values handed to the engine's licensed activation. This installation holds none, so
        /// they are empty and the activation refuses.
        /// </summary>
        protected string BtDataMember1 { get { return string.Empty; } }
        protected string BtDataMember2 { get { return string.Empty; } }

        protected abstract void OnStartEngines();
        protected abstract void OnStopEngines();
        protected abstract void OnExecute(BtRequest request);
        protected abstract void OnAbort(BtRequest request);

        public BtRequestResult Execute(string xml, Guid requestGuid)
        {
            BtRequest request = new BtRequest(xml, requestGuid);
            if (m_allowParallelRequests)
                return Run(request);
            lock (m_serialLock)
            {
                return Run(request);
            }
        }

        private BtRequestResult Run(BtRequest request)
        {
            lock (m_requests)
            {
                m_requests[request.Guid] = request;
            }
            try
            {
                OnStartEngines();
                OnExecute(request);
                request.CompletedHandle.WaitOne();
                return request.Result;
            }
            finally
            {
                lock (m_requests)
                {
                    m_requests.Remove(request.Guid);
                }
            }
        }

        public void Abort(Guid requestGuid)
        {
            BtRequest request;
            lock (m_requests)
            {
                if (!m_requests.TryGetValue(requestGuid, out request))
                    return;
            }
            OnAbort(request);
            request.Completed = true;
        }

        public void StopAndAbortAll()
        {
            List<BtRequest> requests;
            lock (m_requests)
            {
                requests = new List<BtRequest>(m_requests.Values);
            }
            foreach (BtRequest request in requests)
            {
                OnAbort(request);
                request.Completed = true;
            }
            OnStopEngines();
        }
    }
}
