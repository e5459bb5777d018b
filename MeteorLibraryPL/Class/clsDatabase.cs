/*
 * Stores every kind of offline record in one SQLite table, where each row holds JSON text tagged
 * by charType. It builds parameterised SQL to select, count, insert, update and delete these rows.
 * FntGenerateQuery picks the statement from the query type. It then appends WHERE tests from
 * FntRetrieveConditionQuery, which match field and value pairs as LIKE patterns against the raw
 * JSON text. It returns the SQL together with its ordered argument list, and SubProcessData runs
 * that list under a lock. Every method that touches the connection locks on one static object
 * shared by all instances.
 */
using MeteorLibraryPL.Public;
using SQLite.Net;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace MeteorLibraryPL.Class
{
    public class clsDatabase
    {
        /// <summary>
        /// Static, so every clsDatabase instance, including the one ModLibVariable.SQLiteDatabase
        /// creates, serialises its work on the connection through the same lock.
        /// </summary>
        private static object locker = new object();
        private SQLiteConnection database;

        public clsDatabase()
        {
            // The connection comes from the platform implementation of InterSQLite registered with
            // Xamarin.Forms DependencyService. CreateTable then makes sure the clsGeneralDBModel
            // table exists before any query runs.
            database = DependencyService.Get<MeteorLibraryPL.Interface.InterSQLite>().GetConnection();
            database.CreateTable<clsGeneralDBModel>();
        }

        #region Count
        public int Count(string charType)
        {
            lock (locker)
            {
                // Fetches every row of the given type and counts them in memory instead of using
                // SQL COUNT; the result is 0 when no row matches.
                return (from m in database.Query<clsGeneralDBModel>("SELECT * FROM clsGeneralDBModel WHERE charType = ?", charType) select m).Count();
            }
        }

        #endregion

        #region SubDelete
        public void SubDeleteWithPrimaryKey(int intRunningNo)
        {
            lock (locker)
            {
                var varQ = "";
                // intRunningNo is an int, so it is written straight into the statement text rather
                // than passed as a parameter.
                varQ = "DELETE FROM clsGeneralDBModel WHERE intRunningNo = " + intRunningNo;
                // Query runs the DELETE; the list it returns is discarded.
                database.Query<clsGeneralDBModel>(varQ);
            }
        }
        #endregion

        #region Process Data
        public List<clsGeneralDBModel> SubProcessData(ModLibVariable.EnmQueryType enmQueryTypePass, string charType, string varJSonData = null, ObservableCollection<string> varFieldNms = null, ObservableCollection<object> varValues = null, ObservableCollection<ModLibVariable.EnmOffLineCondition> enmCondition = null, int intCurrentPage = 0, int intCountPerPage = 0)
        {
            lock (locker)
            {
                // The statement and its arguments are built inside the lock, and the argument list
                // becomes an array in the order of the ? placeholders.
                var kvQuery = FntGenerateQuery(enmQueryTypePass, charType, varJSonData, varFieldNms, varValues, enmCondition, intCurrentPage, intCountPerPage);
                return database.Query<clsGeneralDBModel>(kvQuery.Key, kvQuery.Value.ToArray());
            }
        }

        #endregion

        #region FntGenerateQuery

        /// <summary>
        /// Returns the SQL text as Key and the arguments as Value, appending placeholders and
        /// arguments in the same order; it never touches the connection. blnOnlyConditionPart
        /// affects only DELETE and INSERT, while UPDATE, SELECT and COUNT ignore it.
        /// </summary>
        public KeyValuePair<string, List<object>> FntGenerateQuery(ModLibVariable.EnmQueryType enmQueryTypePass, string charType, string varJSonData, ObservableCollection<string> varFieldNms = null, ObservableCollection<object> varValues = null, ObservableCollection<ModLibVariable.EnmOffLineCondition> enmCondition = null, int intCurrentPage = 0, int intCountPerPage = 0, bool blnOnlyConditionPart = false)
        {
            string varQuery = "";
            List<object> lstArgs = new List<object>();
            var jArr_UserInfo = ModLibVariable.UserInfo;

            switch (enmQueryTypePass)
            {
                case ModLibVariable.EnmQueryType.DELETE:

                    // With blnOnlyConditionPart the result is just the condition text, which
                    // starts with a joining word such as AND, and no charType argument is added.
                    if (!blnOnlyConditionPart)
                    {
                        varQuery = "DELETE FROM clsGeneralDBModel WHERE charType = ?";
                        lstArgs.Add(charType);
                    }

                    var kvConQ_D = FntRetrieveConditionQuery(varFieldNms, varValues, enmCondition);

                    varQuery = varQuery + kvConQ_D.Key;

                    lstArgs.AddRange(kvConQ_D.Value);

                    break;

                case ModLibVariable.EnmQueryType.INSERT:

                    // The creator ID is the first UserInfo entry's intUserID parsed from its text,
                    // or 0 when UserInfo is null.
                    var intCreatedByI = (jArr_UserInfo != null ? Int32.Parse(jArr_UserInfo[0]["intUserID"].ToString()) : 0);

                    if (!blnOnlyConditionPart)
                    {
                        // With blnOnlyConditionPart only the (?,?,?) tuple and its three arguments
                        // are returned.
                        varQuery = "INSERT INTO clsGeneralDBModel ( [varJsonData], [intCreatedBy], [charType]) VALUES ";
                    }

                    varQuery = varQuery + "(?,?,?)";
                    lstArgs.AddRange(new object[] { varJSonData, intCreatedByI, charType });
                    break;

                case ModLibVariable.EnmQueryType.UPDATE:

                    // Arguments go in as varJSonData, then charType, then the condition values,
                    // matching the placeholder order of SET, WHERE and the appended tests.
                    varQuery = "UPDATE clsGeneralDBModel SET [varJsonData] = ? WHERE charType = ?";

                    lstArgs.Add(varJSonData);
                    lstArgs.Add(charType);

                    var kvConQ_U = FntRetrieveConditionQuery(varFieldNms, varValues, enmCondition);

                    varQuery = varQuery + kvConQ_U.Key;

                    lstArgs.AddRange(kvConQ_U.Value);

                    break;

                case ModLibVariable.EnmQueryType.SELECT:

                    varQuery = "SELECT * FROM clsGeneralDBModel WHERE charType = ?";

                    lstArgs.Add(charType);

                    var kvConQ_S = FntRetrieveConditionQuery(varFieldNms, varValues, enmCondition);

                    varQuery = varQuery + kvConQ_S.Key;

                    lstArgs.AddRange(kvConQ_S.Value);

                    // Paging is added only when both values are positive. Page 3 with 20 per page
                    // gives LIMIT 40, 20, an offset of (3 - 1) * 20 rows.
                    if (intCountPerPage > 0 && intCurrentPage > 0)
                    {
                        varQuery = varQuery + " LIMIT " + ((intCurrentPage - 1) * intCountPerPage) + ", " + intCountPerPage;
                    }
                    break;

                case ModLibVariable.EnmQueryType.COUNT:

                    // The count is aliased varJsonData so the single result column carries the
                    // name of a clsGeneralDBModel property.
                    varQuery = "SELECT COUNT(*) AS varJsonData FROM clsGeneralDBModel WHERE charType = ?";

                    lstArgs.Add(charType);

                    var kvConQ_C = FntRetrieveConditionQuery(varFieldNms, varValues, enmCondition);

                    varQuery = varQuery + kvConQ_C.Key;

                    lstArgs.AddRange(kvConQ_C.Value);

                    break;
            }

            return new KeyValuePair<string, List<object>>(varQuery, lstArgs);
        }
        #endregion

        #region SubRunStaticQuery
        /// <summary>
        /// Runs the caller's SQL text with its arguments through Execute under the shared lock and
        /// returns nothing.
        /// </summary>
        public void SubRunStaticQuery(KeyValuePair<string, object[]> kvQuery)
        {
            lock (locker)
            {
                database.Execute(kvQuery.Key, kvQuery.Value);
            }
        }

        #endregion

        #region FntRetrieveConditionQuery

        /// <summary>
        /// Turns parallel lists of field names, values and join conditions into LIKE tests against
        /// the raw JSON text. No test is built when varFieldNms is null or its count differs from
        /// that of varValues. enmCondition, when given, is read at the same positions.
        /// </summary>
        private KeyValuePair<string, List<object>> FntRetrieveConditionQuery(ObservableCollection<string> varFieldNms = null, ObservableCollection<object> varValues = null, ObservableCollection<ModLibVariable.EnmOffLineCondition> enmCondition = null)
        {
            var varQuery = "";
            var varFirstText = "";
            var varLastText = "";

            List<object> lstArgs = new List<object>();

            if (varFieldNms != null && (varFieldNms).Count == (varValues).Count)
            {
                for (int i = 0; i < (varFieldNms).Count; i++)
                {
                    // A null enmCondition joins every test with AND. Or and OrEnd give OR, OrStart
                    // gives "AND (", and NA gives no joining word. OrEnd also closes with ")". For
                    // fields a, b and c with OrStart, Or and OrEnd the text is " AND (
                    // [varJsonData] LIKE ? OR [varJsonData] LIKE ? OR [varJsonData] LIKE ?)".
                    varFirstText = enmCondition == null || enmCondition[i] == ModLibVariable.EnmOffLineCondition.And ? "AND" : enmCondition[i] == ModLibVariable.EnmOffLineCondition.Or
                        || enmCondition[i] == ModLibVariable.EnmOffLineCondition.OrEnd ? "OR"
                        : enmCondition[i] == ModLibVariable.EnmOffLineCondition.OrStart ? "AND (" : "";

                    varLastText = enmCondition != null && enmCondition[i] == ModLibVariable.EnmOffLineCondition.OrEnd ? ")" : "";

                    var varType = varValues[i] != null ? varValues[i].GetType().FullName : "";

                    // Int16, Int32, Int64, Decimal and Double values are matched unquoted. A field
                    // intAge with 5 gives the pattern %"intAge": 5,% so the number must be
                    // followed directly by a comma in the stored JSON.
                    if (varType == "System.Int16" || varType == "System.Int32" || varType == "System.Int64" || varType == "System.Decimal" || varType == "System.Double")
                    {
                        varQuery = varQuery + " " + varFirstText + " [varJsonData] LIKE ?" + varLastText;
                        lstArgs.Add("%\"" + varFieldNms[i] + "\": " + varValues[i] + ",%");
                    }
                    else if (varValues[i] != null && varValues[i].ToString() != "")
                    {
                        // Any other non-null value with non-empty text is matched quoted: field
                        // charName with abc gives %"charName": "abc"%. Null and empty values add
                        // no test.
                        varQuery = varQuery + " " + varFirstText + " [varJsonData] LIKE ?" + varLastText;
                        lstArgs.Add("%\"" + varFieldNms[i] + "\": \"" + varValues[i].ToString() + "\"%");
                    }
                }
            }

            return new KeyValuePair<string, List<object>>(varQuery, lstArgs);
        }

        #endregion
    }

    /// <summary>
    /// Row shape of the single table. intRunningNo is the auto-numbered key used by
    /// SubDeleteWithPrimaryKey. varJsonData is the JSON payload that the conditions search with
    /// LIKE. intCreatedBy is the creating user's ID, and charType is the record kind that the
    /// queries filter on.
    /// </summary>
    public class clsGeneralDBModel
    {
        [PrimaryKey, AutoIncrement]
        public int intRunningNo { get; set; }
        public string varJsonData { get; set; }
        public int intCreatedBy { get; set; }
        public string charType { get; set; }
    }
}
