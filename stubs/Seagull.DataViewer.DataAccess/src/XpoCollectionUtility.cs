// Stand-in for the viewer's XPO helpers: collections and objects read through the viewer's connection.
using System;
using System.Collections;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Seagull.XpoDataAccess;

namespace Seagull.DataViewer.DataAccess
{
    public static class XpoCollectionUtility
    {
        public static XPServerCollectionSource CreateServerCollection(Type objectType, CriteriaOperator criteria)
        {
            return new XPServerCollectionSource(XpoDatabaseConnection.Instance.Session, objectType, criteria);
        }

        public static IList GetIList(XPServerCollectionSource source)
        {
            return source.GetList();
        }

        public static T GetObjectByKey<T>(int key) where T : class
        {
            return XpoDatabaseConnection.Instance.Session.GetObjectByKey<T>(key);
        }
    }
}
