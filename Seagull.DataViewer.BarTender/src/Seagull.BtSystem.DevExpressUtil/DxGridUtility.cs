// Helpers that read a grid row as an object of a data class.
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.XtraGrid.Views.Grid;

namespace Seagull.BtSystem.DevExpressUtil
{
    public static class DxGridUtility
    {
        /// <summary>
        /// Copies the row's values into the target's properties of the same name and type; false when
        /// the handle names no row.
        /// </summary>
        public static bool GetGridRowAsObject(GridView view, int rowHandle, object target)
        {
            object row = view.GetRow(rowHandle);
            if (row == null)
                return false;

            PropertyDescriptorCollection rowProperties = TypeDescriptor.GetProperties(row);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(target))
            {
                PropertyDescriptor source = rowProperties[property.Name];
                if (!property.IsReadOnly && source != null && property.PropertyType.IsAssignableFrom(source.PropertyType))
                    property.SetValue(target, source.GetValue(row));
            }
            return true;
        }

        /// <summary>
        /// The row as T: the row itself when it is one, else the T whose key is the row's idField value,
        /// read through the row's session. Null when the handle names no row.
        /// </summary>
        public static T GetRowObjectById<T>(GridView view, int rowHandle, string idField) where T : class
        {
            object row = view.GetRow(rowHandle);
            if (row == null || row is T)
                return row as T;

            PropertyDescriptor id = TypeDescriptor.GetProperties(row)[idField];
            XPBaseObject xpRow = row as XPBaseObject;
            if (id == null || xpRow == null || xpRow.Session == null)
                return null;
            return xpRow.Session.GetObjectByKey<T>(id.GetValue(row));
        }
    }
}
