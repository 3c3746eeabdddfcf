using System;
using System.Drawing;

namespace BatchMaker
{
    /// <summary>
    /// An entry of the format list: a label format's print command and its cached thumbnail.
    /// </summary>
    public class CommandItem
    {
        private string m_fileName;
        private XmlScriptCommandPrint m_printCommand;
        private Image m_thumbnail;

        public CommandItem(string fileName, XmlScriptCommandPrint printCommand)
        {
            m_fileName = fileName;
            m_printCommand = printCommand;
        }

        /// <summary>The label format's path, as stored in the batch file.</summary>
        public string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        public XmlScriptCommandPrint PrintCommand
        {
            get { return m_printCommand; }
        }

        /// <summary>The preview last generated for the format, or null.</summary>
        public Image Thumbnail
        {
            get { return m_thumbnail; }
            set { m_thumbnail = value; }
        }

        /// <summary>The text of the list entry: the label format's path.</summary>
        public override string ToString()
        {
            return m_fileName ?? String.Empty;
        }
    }
}
