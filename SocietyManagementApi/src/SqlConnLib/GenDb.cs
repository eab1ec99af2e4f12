using System;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Data.SqlClient;

namespace SqlConnLib
{
    /// <summary>
    /// This is base class for database operations for all generic type of database
    /// like sql server , mysql , postgres etc 
    /// </summary>
    public class GenDb
    {
        // this method returns a object of type T from a datarow
        public T RowToObject<T>(DataRow dr)
        {
            Type oType = typeof(T);
            Object oObject = Activator.CreateInstance(oType);
            RowToObject(dr, oObject);

            return (T)oObject;
        }

        // this method initializes any object with a datarow
        private void RowToObject(DataRow dr, Object obj)
        {
            DataTable dt = dr.Table;
            Type oType = obj.GetType();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                FieldInfo field= oType.GetField(dt.Columns[i].ColumnName);
                if (field != null)
                    field.SetValue(obj, dr.IsNull(i) ? null : dr[i]);
            }     
        }
    }
}
