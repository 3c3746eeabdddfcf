// Stand-in for Mono's xsp4 web server (not a web server): listens on a loopback port and hands
// each request to the site's application domain. Options as xsp4's: --port, --address, --root,
// --nonstop. When the site's application domain unloads (its Web.config or bin changed), the next
// request starts it again, as xsp4 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace XspHost
{
    public static class Program
    {
        private static readonly object s_hostLock = new object();
        private static string s_root;
        private static SiteHost s_host;

        public static int Main(string[] args)
        {
            string address = "127.0.0.1";
            int port = 8080;
            string root = Directory.GetCurrentDirectory();
            bool nonstop = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--address" && i + 1 < args.Length) address = args[++i];
                else if (args[i] == "--root" && i + 1 < args.Length) root = args[++i];
                else if (args[i] == "--nonstop") nonstop = true;
            }

            s_root = root;
            s_host = SiteHost.Create(root);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
            listener.Start();
            Console.WriteLine("Listening on address: {0}, port: {1}, root directory: {2}", address, port, Path.GetFullPath(root));
            if (!nonstop)
            {
                Console.WriteLine("Hit Return to stop the server.");
                new Thread(delegate () { Console.ReadLine(); listener.Stop(); Environment.Exit(0); }).Start();
            }

            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(delegate { Serve(context, port); });
            }
            return 0;
        }

        /// <summary>The host of the site's application domain; a new one when the domain unloaded.</summary>
        private static SiteHost Host(SiteHost unloaded)
        {
            lock (s_hostLock)
            {
                if (s_host == unloaded)
                    s_host = SiteHost.Create(s_root);
                return s_host;
            }
        }

        private static void Serve(HttpListenerContext context, int port)
        {
            try
            {
                SiteRequest request = new SiteRequest();
                request.Method = context.Request.HttpMethod;
                request.Path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                request.Query = context.Request.Url.Query.TrimStart('?');
                request.RemoteAddress = context.Request.RemoteEndPoint.Address.ToString();
                request.LocalPort = port;
                foreach (string name in context.Request.Headers.AllKeys)
                    request.Headers[name] = context.Request.Headers[name];
                using (MemoryStream body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    request.Body = body.ToArray();
                }

                SiteHost host = s_host;
                SiteResponse response;
                try
                {
                    response = host.Process(request);
                }
                catch (AppDomainUnloadedException)
                {
                    response = Host(host).Process(request);
                }
                context.Response.StatusCode = response.Status;
                foreach (KeyValuePair<string, string> header in response.Headers)
                {
                    if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        context.Response.ContentType = header.Value;
                    else
                        context.Response.Headers.Add(header.Key, header.Value);
                }
                context.Response.ContentLength64 = response.Body.Length;
                context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { context.Response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
        }
    }
}
