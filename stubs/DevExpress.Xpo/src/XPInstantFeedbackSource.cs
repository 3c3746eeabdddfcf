// Replacement for the XPO instant-feedback source: the objects of one class, read through a session
// when a grid first asks for the list (here at once rather than in the background).
using System;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.Xpo
{
    public class XPInstantFeedbackSource : IListSource
    {
        private readonly Session m_session;
        private readonly Type m_objectType;
        private IList m_list;

        public XPInstantFeedbackSource(Session session, Type objectType)
        {
            m_session = session;
            m_objectType = objectType;
        }

        public Type ObjectType
        {
            get { return m_objectType; }
        }

        public bool ContainsListCollection
        {
            get { return false; }
        }

        public IList GetList()
        {
            if (m_list == null)
                m_list = m_session.GetObjects(m_objectType, null);
            return m_list;
        }
    }
}
