// Replacement for the XPO session: reads persistent objects from a database through an ADO.NET
// provider. A class's table is its [Persistent] name (a parenthesised SELECT is read as a derived
// table), else its name; each writable property takes the column of its [Persistent] name or its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    public class Session
    {
        private readonly DbProviderFactory m_factory;
        private readonly string m_connectionString;

        public Session(DbProviderFactory factory, string connectionString)
        {
            m_factory = factory;
            m_connectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return m_connectionString; }
        }

        /// <summary>
        /// Each call queries the database again and builds new objects. Unlike an XPO session there
        /// is no object cache, so two reads of one key give two instances.
        /// </summary>
        public T GetObjectByKey<T>(object key) where T : class
        {
            return GetObjectByKey(typeof(T), key) as T;
        }

        public object GetObjectByKey(Type classType, object key)
        {
            foreach (PropertyInfo property in classType.GetProperties())
            {
                if (Attribute.IsDefined(property, typeof(KeyAttribute)))
                {
                    IList found = GetObjects(classType, CriteriaOperator.FromTerm(property.Name, key));
                    return found.Count > 0 ? found[0] : null;
                }
            }
            throw new InvalidOperationException(classType.Name + " has no key property.");
        }

        /// <summary>
        /// The objects of the class that fit the criteria (all of them when it is null), in key order.
        /// </summary>
        public IList GetObjects(Type classType, CriteriaOperator criteria)
        {
            List<object> result = new List<object>();
            using (DbConnection connection = m_factory.CreateConnection())
            {
                connection.ConnectionString = m_connectionString;
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    string sql = "SELECT * FROM " + TableOf(classType) + " t";
                    if (criteria != null && criteria.Terms.Count > 0)
                        sql += " WHERE " + criteria.ToSql(command, delegate(string name) { return "t." + ColumnOf(classType, name); });
                    string key = KeyColumnOf(classType);
                    if (key != null)
                        sql += " ORDER BY t." + key;
                    command.CommandText = sql;
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            result.Add(Load(classType, reader));
                    }
                }
            }
            return result;
        }

        private object Load(Type classType, IDataRecord record)
        {
            object obj = Activator.CreateInstance(classType);
            XPBaseObject xpObject = obj as XPBaseObject;
            if (xpObject != null)
                xpObject.Session = this;

            Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < record.FieldCount; i++)
                ordinals[record.GetName(i)] = i;

            foreach (PropertyInfo property in classType.GetProperties())
            {
                int ordinal;
                if (!property.CanWrite || !ordinals.TryGetValue(ColumnOf(classType, property.Name), out ordinal) ||
                    record.IsDBNull(ordinal))
                    continue;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = record.GetValue(ordinal);
                if (type == typeof(bool) && !(value is bool))
                    value = Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                else if (type.IsEnum)
                    value = Enum.ToObject(type, value);
                else
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                property.SetValue(obj, value, null);
            }
            return obj;
        }

        private static string TableOf(Type classType)
        {
            PersistentAttribute persistent = (PersistentAttribute)Attribute.GetCustomAttribute(classType, typeof(PersistentAttribute));
            return persistent != null ? persistent.MapTo : classType.Name;
        }

        private static string ColumnOf(Type classType, string propertyName)
        {
            PropertyInfo property = classType.GetProperty(propertyName);
            if (property == null)
                return propertyName;
            PersistentAttribute persistent = (PersistentAttribute)Attribute.GetCustomAttribute(property, typeof(PersistentAttribute));
            return persistent != null ? persistent.MapTo : propertyName;
        }

        private static string KeyColumnOf(Type classType)
        {
            foreach (PropertyInfo property in classType.GetProperties())
            {
                if (Attribute.IsDefined(property, typeof(KeyAttribute)))
                    return ColumnOf(classType, property.Name);
            }
            return null;
        }
    }
}
