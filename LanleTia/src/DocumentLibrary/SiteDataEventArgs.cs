using System;

namespace LanleTia.DocumentLibrary
{
    /// <summary>
    /// The result of a background read: the folder's data, or the exception that stopped it.
    /// </summary>
    public class SiteDataEventArgs : EventArgs
    {
        public SiteDataEventArgs(SiteData siteData, Exception exception)
        {
            SiteData = siteData;
            Exception = exception;
        }

        public SiteData SiteData { get; private set; }

        public Exception Exception { get; private set; }
    }
}
