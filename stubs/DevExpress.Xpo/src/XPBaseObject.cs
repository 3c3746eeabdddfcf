// Replacement for the XPO persistent object base: remembers the session it was read through.
namespace DevExpress.Xpo
{
    public abstract class XPBaseObject
    {
        private Session m_session;

        protected XPBaseObject()
        {
        }

        protected XPBaseObject(Session session)
        {
            m_session = session;
        }

        public Session Session
        {
            get { return m_session; }
            internal set { m_session = value; }
        }
    }
}
