// Stand-in for the label engine's XML script interpreter (placeholder until the commands are read).
using System;
using System.Xml;

namespace Seagull.BarTender.Print
{
    internal static class XmlScriptRunner
    {
        public static string Run(Engine engine, string script, Messages messages, bool closeFormats, out bool ok)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(script);
            ok = true;
            return "<Response />";
        }
    }
}
