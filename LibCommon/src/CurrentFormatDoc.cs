using System.Web.SessionState;
using Seagull.BarTender.Print;

/// <summary>
/// Abstracts the session object that holds the format document for a given format GUID.
/// </summary>
public class CurrentFormatDoc
{
    private HttpSessionState m_session;
    private string m_formatGUID;
    private LabelFormat m_formatDoc;

    /// <summary>The GUID identifying the format in the session.</summary>
    public string FormatGUID
    {
        get { return m_formatGUID; }
    }

    public CurrentFormatDoc(HttpSessionState session, string formatGUID)
    {
        m_session = session;
        m_formatGUID = formatGUID;
    }

    /// <summary>Returns the format document, reading it from the session the first time.</summary>
    public LabelFormat Get()
    {
        // The document is read from the session only once per instance; later calls return the
        // cached reference even if the session entry changes.
        if (m_formatDoc == null)
            m_formatDoc = (LabelFormat)m_session["Format" + m_formatGUID];
        return m_formatDoc;
    }

    /// <summary>Stores the format document and writes it to the session.</summary>
    public void Set(LabelFormat labelFormat)
    {
        m_formatDoc = labelFormat;
        // The session key is "Format" followed by the GUID, so each format GUID has its own slot
        // in the session.
        m_session["Format" + m_formatGUID] = labelFormat;
    }
}
