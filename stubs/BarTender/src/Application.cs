// Stand-in for the label engine's COM automation (the BarTender type library): the engine
// application. The stand-in runs in process; XML scripts go to the same interpreter as the SDK
// stand-in's XML script task (Seagull.BarTender.Print).
using System;
using Seagull.BarTender.Print;

namespace BarTender
{
    public enum BtSaveOptions
    {
        btDoNotSaveChanges = 0
    }

    public enum BtXMLSourceType
    {
        btXMLScriptString = 0
    }

    /// <summary>The messages of an automation call.</summary>
    public class Messages
    {
        private readonly Seagull.BarTender.Print.Messages m_messages;

        internal Messages(Seagull.BarTender.Print.Messages messages)
        {
            m_messages = messages;
        }

        public int Count
        {
            get { return m_messages.Count; }
        }
    }

    public class Application
    {
        private Engine m_engine = new Engine(new EngineSettings());
        private readonly object m_lock = new object();

        public Application()
        {
        }

        /// <summary>The engine's build number; throws once the application has quit.</summary>
        public int BuildNumber
        {
            get
            {
                CheckRunning();
                return StandInSettings.BuildNumber;
            }
        }

        /// <summary>Runs an XML script and returns its response XML.</summary>
        public string XMLScript(string script, BtXMLSourceType sourceType, out Messages messages)
        {
            lock (m_lock)
            {
                CheckRunning();
                Seagull.BarTender.Print.Messages result = new Seagull.BarTender.Print.Messages();
                bool ok;
                string response = XmlScriptRunner.Run(m_engine, script, result, true, out ok);
                messages = new Messages(result);
                return response;
            }
        }

        /// <summary>Closes the engine; the open formats are dropped unsaved.</summary>
        public void Quit(BtSaveOptions saveOptions)
        {
            lock (m_lock)
            {
                CheckRunning();
                m_engine.Documents.CloseAll();
                m_engine = null;
            }
        }

        private void CheckRunning()
        {
            if (m_engine == null)
                throw new InvalidOperationException("The label engine has quit.");
        }
    }
}
