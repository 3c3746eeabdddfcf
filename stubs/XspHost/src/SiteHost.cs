// Stand-in for Mono's xsp4 web server (not a web server): the part that lives in the site's
// application domain. It runs one request through System.Web and hands back what the site wrote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace XspHost
{
    /// <summary>A request as the listener received it.</summary>
    [Serializable]
    public class SiteRequest
    {
        public string Method = "GET";
        public string Path = "/";
        public string Query = "";
        public string RemoteAddress = "127.0.0.1";
        public int LocalPort = 80;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
    }

    /// <summary>What the site answered.</summary>
    [Serializable]
    public class SiteResponse
    {
        public int Status = 200;
        public string StatusText = "OK";
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body = new byte[0];

        public string Header(string name)
        {
            foreach (KeyValuePair<string, string> header in Headers)
            {
                if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
                    return header.Value;
            }
            return null;
        }
    }

    /// <summary>The host object in the site's application domain.</summary>
    public class SiteHost : MarshalByRefObject
    {
        /// <summary>Creates the site's application domain (the host's assembly must be in the
        /// site's bin folder) and the host object in it.</summary>
        public static SiteHost Create(string physicalDir)
        {
            physicalDir = System.IO.Path.GetFullPath(physicalDir);
            string bin = System.IO.Path.Combine(physicalDir, Directory.Exists(System.IO.Path.Combine(physicalDir, "Bin")) ? "Bin" : "bin");
            string self = typeof(SiteHost).Assembly.Location;
            string target = System.IO.Path.Combine(bin, System.IO.Path.GetFileName(self));
            if (!string.Equals(System.IO.Path.GetFullPath(self), target, StringComparison.Ordinal))
                File.Copy(self, target, true);
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", physicalDir);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public SiteResponse Process(SiteRequest request)
        {
            SiteResponse response = new SiteResponse();
            WorkerRequest worker = new WorkerRequest(request, response);
            HttpRuntime.ProcessRequest(worker);
            worker.WaitForEnd();
            return response;
        }

        /// <summary>Runs an action in the site's application domain (for a test's setup).</summary>
        public void Run(CrossAppDomainDelegate action)
        {
            action();
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly SiteRequest m_request;
        private readonly SiteResponse m_response;
        private readonly MemoryStream m_body = new MemoryStream();
        private readonly ManualResetEvent m_ended = new ManualResetEvent(false);

        public WorkerRequest(SiteRequest request, SiteResponse response)
            : base(request.Path.TrimStart('/'), request.Query, TextWriter.Null)
        {
            m_request = request;
            m_response = response;
        }

        public void WaitForEnd()
        {
            m_ended.WaitOne(TimeSpan.FromMinutes(5));
            m_response.Body = m_body.ToArray();
        }

        public override string GetHttpVerbName() { return m_request.Method; }
        public override string GetUriPath() { return m_request.Path; }
        public override string GetFilePath() { return m_request.Path; }
        /// <summary>
        /// Path info is always empty here, so /page.aspx/extra is taken whole as the file path,
        /// unlike xsp, which splits off the part after the page.
        /// </summary>
        public override string GetPathInfo() { return string.Empty; }
        public override string GetRawUrl() { return m_request.Query.Length > 0 ? m_request.Path + "?" + m_request.Query : m_request.Path; }

        public override string GetFilePathTranslated()
        {
            return System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, m_request.Path.TrimStart('/').Replace('/', System.IO.Path.DirectorySeparatorChar));
        }
        public override string GetRemoteAddress() { return m_request.RemoteAddress; }
        public override int GetLocalPort() { return m_request.LocalPort; }
        public override string GetServerName() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            m_request.Headers.TryGetValue(GetKnownRequestHeaderName(index), out value);
            return value;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            m_request.Headers.TryGetValue(name, out value);
            return value;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (KeyValuePair<string, string> header in m_request.Headers)
            {
                if (GetKnownRequestHeaderIndex(header.Key) < 0)
                    headers.Add(new string[] { header.Key, header.Value });
            }
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return m_request.Body; }
        public override int GetPreloadedEntityBodyLength() { return m_request.Body.Length; }
        public override int GetTotalEntityBodyLength() { return m_request.Body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            m_response.Status = statusCode;
            m_response.StatusText = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            m_response.Headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            m_response.Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            m_body.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                if (length < 0)
                    length = file.Length - offset;
                file.Seek(offset, SeekOrigin.Begin);
                byte[] buffer = new byte[length];
                int read = file.Read(buffer, 0, buffer.Length);
                m_body.Write(buffer, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        public override void EndOfRequest()
        {
            m_ended.Set();
        }
    }
}
