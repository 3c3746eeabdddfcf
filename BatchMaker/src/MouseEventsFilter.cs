using System;
using System.Windows.Forms;

namespace BatchMaker
{
    /// <summary>
    /// Hands the application's messages to the main form's filter, which holds back mouse input to
    /// a library document that may not be changed.
    /// </summary>
    internal class MouseEventsFilter : IMessageFilter
    {
        private readonly MainForm m_form;

        public MouseEventsFilter(MainForm form)
        {
            m_form = form;
        }

        public bool PreFilterMessage(ref Message m)
        {
            return m_form.PreFilterMessage(ref m);
        }
    }
}
