using System;

namespace LanleTia.Controls.BreadCrumbControl
{
    /// <summary>
    /// The folder path of the crumb that was clicked.
    /// </summary>
    public class BreadCrumbEventArgs : EventArgs
    {
        public BreadCrumbEventArgs(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
