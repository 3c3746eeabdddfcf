// Wraps a native window handle as an owner window for WinForms dialogs.
using System;
using System.Windows.Forms;

namespace Seagull.Framework.Utility
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr m_handle;

        public WindowWrapper(IntPtr handle)
        {
            m_handle = handle;
        }

        public IntPtr Handle
        {
            get { return m_handle; }
        }
    }
}
