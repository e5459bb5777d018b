// Stand-in for the SQLite.Net package (SQLite.Net-PCL), which no registry serves: the members that
// clsDatabase and InterSQLite use, handed on to sqlite-net-pcl.
using System;
using System.Linq;
using System.Reflection;

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute { }
}

namespace SQLite.Net
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string varDatabasePath) : base(varDatabasePath) { }

        /// <summary>
        /// Creates the table of T's public properties; sqlite-net-pcl reads only its own key
        /// attributes, so the SQLite.Net ones are turned into the column definition here.
        /// </summary>
        public new int CreateTable<T>()
        {
            var lstColumns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p =>
                "\"" + p.Name + "\" " + (p.PropertyType == typeof(string) ? "varchar" : p.PropertyType == typeof(double) ? "float" : "integer")
                + (p.GetCustomAttribute<Attributes.PrimaryKeyAttribute>() != null ? " primary key" : "")
                + (p.GetCustomAttribute<Attributes.AutoIncrementAttribute>() != null ? " autoincrement" : ""));
            return Execute("CREATE TABLE IF NOT EXISTS \"" + typeof(T).Name + "\" (" + string.Join(", ", lstColumns) + ")");
        }
    }
}
