// A window handle handed in by a host program, usable as the owner of a dialog.
using System;
using System.Windows.Forms;

namespace Seagull.Framework.Utility
{
    public class Win32Handle : IWin32Window
    {
        private IntPtr m_handle;

        public Win32Handle(IntPtr handle)
        {
            m_handle = handle;
        }

        public IntPtr Handle
        {
            get { return m_handle; }
        }
    }
}
