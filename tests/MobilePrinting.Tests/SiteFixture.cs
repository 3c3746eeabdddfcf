using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using XspHost;
using Xunit;

// Mono's AppDomain.CreateDomain is not safe from two threads at once: the sites start one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobilePrinting.Tests
{
    /// <summary>
    /// A copy of the site in a temp folder, served in-process by the xsp4 stand-in's host. The
    /// licence check refuses on this machine; BehindTheCheck starts the engine pool as Common does
    /// past the check (a helper page of the copy calls Common's own start-up).
    /// </summary>
    public class Site : IDisposable
    {
        private const string BehindPage =
            "<%@ Page Language=\"C#\" %>\n<script runat=\"server\">\nprotected void Page_Load(object s, EventArgs e)\n{\n" +
            "    Application.Remove(\"ErrorString\");\n    Config config = (Config)Application[\"Config\"];\n" +
            "    typeof(Common).GetMethod(\"StartTaskManager\", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)\n" +
            "        .Invoke(null, new object[] { Response, Session, Application, config.NumBtProcesses, config.DocumentCacheLimit });\n" +
            "    Response.Write(Common.TaskManager != null ? \"started\" : \"failed\");\n}\n</script>\n";

        public string Root { get; private set; }
        public string Output { get; private set; }
        public SiteHost Host { get; private set; }

        public Site()
        {
            string source = FindSite();
            Root = Path.Combine(Path.GetTempPath(), "wps-site-" + Guid.NewGuid().ToString("N"));
            Copy(source, Root);
            Output = Path.Combine(Root, "Output");
            string config = File.ReadAllText(Path.Combine(Root, "Web.config"));
            File.WriteAllText(Path.Combine(Root, "Web.config"), config.Replace("/tmp/BarTenderStandIn/Output", Output));
            File.WriteAllText(Path.Combine(Root, "Behind.aspx"), BehindPage);
            Host = SiteHost.Create(Root);
        }

        private static string FindSite()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "MobilePrinting", "site")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "MobilePrinting", "site");
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                if (Path.GetFileName(file) != "config.xml")
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                string name = Path.GetFileName(dir);
                if (name != "Thumbnails" && name != "Temp" && name != "bin")
                    Copy(dir, Path.Combine(to, name));
            }
            Directory.CreateDirectory(Path.Combine(to, "Temp"));
        }

        public Browser NewBrowser()
        {
            return new Browser(this);
        }

        /// <summary>Starts the engine pool as Common does once the licence check passes.</summary>
        public void BehindTheCheck()
        {
            Browser browser = NewBrowser();
            browser.Get("/Default.aspx");
            if (!browser.Get("/Behind.aspx").Body.Contains("started"))
                throw new InvalidOperationException("The engine pool did not start.");
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (Exception) { }
        }
    }

    /// <summary>A site past the licence check, shared by the tests of a class.</summary>
    public class SiteBehindTheCheck : Site
    {
        public SiteBehindTheCheck()
        {
            BehindTheCheck();
        }
    }

    public class Page
    {
        public int Status;
        public string Location;
        public string Body;
        public string Path;
    }

    /// <summary>A browser with its session cookie that posts forms as a browser would.</summary>
    public class Browser
    {
        private readonly Site m_site;
        private string m_cookie;

        public Browser(Site site)
        {
            m_site = site;
        }

        public Page Get(string url)
        {
            return Send("GET", url, null);
        }

        /// <summary>Posts the page's form: its fields as shown, changed by the given values (a
        /// null value leaves a field out, as an unchecked box is).</summary>
        public Page Submit(Page page, IDictionary<string, string> values)
        {
            Dictionary<string, string> fields = FormFields(page.Body);
            foreach (KeyValuePair<string, string> value in values)
            {
                if (value.Value == null)
                    fields.Remove(value.Key);
                else
                    fields[value.Key] = value.Value;
            }
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in fields)
                body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value));
            Match action = Regex.Match(page.Body, "<form[^>]*action=\"([^\"]*)\"");
            string path = page.Path.Substring(0, page.Path.LastIndexOf('/') + 1) + HttpUtility.HtmlDecode(action.Groups[1].Value).TrimStart('.', '/');
            return Send("POST", path, body.ToString());
        }

        public static Dictionary<string, string> FormFields(string html)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attribute(input.Value, "name");
                string type = (Attribute(input.Value, "type") ?? "text").ToLowerInvariant();
                if (name == null || type == "submit" || type == "button" || type == "image")
                    continue;
                if ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked"))
                    continue;
                fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match select in Regex.Matches(html, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attribute(select.Value.Substring(0, select.Value.IndexOf('>') + 1), "name");
                MatchCollection options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                string value = null;
                foreach (Match option in options)
                {
                    if (value == null || option.Value.Contains("selected"))
                        value = Attribute(option.Value, "value");
                    if (option.Value.Contains("selected"))
                        break;
                }
                if (name != null && value != null)
                    fields[name] = value;
            }
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private Page Send(string method, string url, string form)
        {
            SiteRequest request = new SiteRequest();
            request.Method = method;
            int query = url.IndexOf('?');
            request.Path = query < 0 ? url : url.Substring(0, query);
            request.Query = query < 0 ? "" : url.Substring(query + 1);
            request.Headers["User-Agent"] = "Mozilla/5.0 (X11; Linux x86_64) Test";
            if (m_cookie != null)
                request.Headers["Cookie"] = m_cookie;
            if (form != null)
            {
                request.Body = Encoding.UTF8.GetBytes(form);
                request.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                request.Headers["Content-Length"] = request.Body.Length.ToString();
            }
            SiteResponse response = m_site.Host.Process(request);
            string cookie = response.Header("Set-Cookie");
            if (cookie != null)
                m_cookie = cookie.Split(';')[0];
            Page page = new Page();
            page.Status = response.Status;
            page.Location = response.Header("Location");
            page.Body = Encoding.UTF8.GetString(response.Body);
            page.Path = request.Path;
            return page;
        }
    }
}
