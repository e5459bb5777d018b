using System;
using System.IO;
using Xamarin.Forms;
using SQLite.Net;

[assembly: Dependency(typeof(PROJECT2010XF.Class.Droid.clsInterSQLite))]
namespace PROJECT2010XF.Class.Droid
{
    /// <summary>
    /// Android side of InterSQLite: the app's database file in the personal folder.
    /// </summary>
    public class clsInterSQLite : MeteorLibraryPL.Interface.InterSQLite
    {
        public const string varDatabaseFileName = "MeteorSQLite.db3";

        /// <summary>
        /// The personal folder is made when missing: an empty path would put the file in the
        /// working folder.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            var varPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), varDatabaseFileName);
            return new SQLiteConnection(varPath);
        }
    }
}
