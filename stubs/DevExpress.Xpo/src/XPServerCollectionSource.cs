// Replacement for the XPO server-mode source: the objects of one class that fit a fixed filter,
// read through a session when a grid first asks for the list.
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    public class XPServerCollectionSource : IListSource
    {
        private readonly Session m_session;
        private readonly Type m_objectType;
        private readonly CriteriaOperator m_fixedFilter;
        private IList m_list;

        public XPServerCollectionSource(Session session, Type objectType)
            : this(session, objectType, null)
        {
        }

        public XPServerCollectionSource(Session session, Type objectType, CriteriaOperator fixedFilterCriteria)
        {
            m_session = session;
            m_objectType = objectType;
            m_fixedFilter = fixedFilterCriteria;
        }

        public Session Session
        {
            get { return m_session; }
        }

        public Type ObjectType
        {
            get { return m_objectType; }
        }

        public CriteriaOperator FixedFilterCriteria
        {
            get { return m_fixedFilter; }
        }

        public bool ContainsListCollection
        {
            get { return false; }
        }

        public IList GetList()
        {
            if (m_list == null)
                m_list = m_session.GetObjects(m_objectType, m_fixedFilter);
            return m_list;
        }
    }
}
