/*
 * Checks the clsDatabase offline store against its SQLite file. Each test seeds rows under a fresh
 * random type name, so no two calls or runs share rows. The tests then drive SubProcessData with
 * INSERT, SELECT, COUNT and DELETE and compare the intNo values read back from each row's JSON.
 * One test goes through ModLibPublic's offline retrieve instead and deletes its OfflineData
 * entries afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Class.Droid;
using Xamarin.Forms;
using Xunit;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace Tests
{
    // The offline store (clsDatabase) on the app's own InterSQLite: the SQLite file in the personal folder.
    public class OfflineStoreTests
    {
        // Rows (intNo, charGrp): (1,x) (2,x) (3,y) (4,x) (5,y), under a type of their own.
        private static (clsDatabase, string) Store()
        {
            Forms.Init(null, null);
            var db = new clsDatabase();
            // A Guid-based type name keeps these five rows apart from the rows of every other call
            // in the same file.
            string strType = "T" + Guid.NewGuid().ToString("N");
            // charGrp is y where i is divisible by 3 or equals 5, so rows 3 and 5 are y and rows
            // 1, 2 and 4 are x.
            foreach (var i in Enumerable.Range(1, 5))
                db.SubProcessData(EnmQueryType.INSERT, strType, new JObject { ["intNo"] = i, ["charGrp"] = i % 3 == 0 || i == 5 ? "y" : "x", ["varNm"] = "n" + i }.ToString());
            return (db, strType);
        }

        /// <summary>
        /// Reads intNo out of each model's JSON payload in list order, so the assertions check both
        /// which rows came back and their order.
        /// </summary>
        private static int[] Nos(System.Collections.Generic.List<clsGeneralDBModel> lst) =>
            lst.Select(m => (int)JObject.Parse(m.varJsonData)["intNo"]).ToArray();

        [Fact]
        public void InsertsPagesCountsAndDeletesInTheAppsSQLiteFile()
        {
            var (db, strType) = Store();
            string strHome = Environment.GetEnvironmentVariable("HOME");
            // Exactly one file with the store's database name must exist under HOME, so the rows
            // went to the app's own file.
            Assert.Single(Directory.GetFiles(strHome, clsInterSQLite.varDatabaseFileName, SearchOption.AllDirectories));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Nos(db.SubProcessData(EnmQueryType.SELECT, strType, null)));
            // Pages are one-based: with two rows per page, page 1 holds rows 1 and 2 and page 2
            // holds rows 3 and 4.
            Assert.Equal(new[] { 3, 4 }, Nos(db.SubProcessData(EnmQueryType.SELECT, strType, null, intCurrentPage: 2, intCountPerPage: 2)));
            var ocGrp = new ObservableCollection<string> { "charGrp" };
            // COUNT returns one model whose payload is the count as text; rows 1, 2 and 4 are x,
            // giving "3".
            Assert.Equal("3", db.SubProcessData(EnmQueryType.COUNT, strType, null, ocGrp, new ObservableCollection<object> { "x" })[0].varJsonData);
            db.SubProcessData(EnmQueryType.DELETE, strType, null, ocGrp, new ObservableCollection<object> { "y" });
            Assert.Equal(new[] { 1, 2, 4 }, Nos(db.SubProcessData(EnmQueryType.SELECT, strType, null)));
            // With no filter, DELETE removes every row of the type.
            db.SubProcessData(EnmQueryType.DELETE, strType, null);
            Assert.Empty(db.SubProcessData(EnmQueryType.SELECT, strType, null));
        }

        // An offline retrieve filters each entry by the fields of its own container, the second entry's too.
        [Fact]
        public async Task OfflineRetrieveFiltersTheSecondEntry()
        {
            Forms.Init(null, null);
            string strClass = "C" + Guid.NewGuid().ToString("N");
            foreach (var strGrp in new[] { "x", "y" })
                SQLiteDatabase.SubProcessData(EnmQueryType.INSERT, "OfflineData", new JObject { ["varOfflineNm"] = strClass + ".F", ["charGrp"] = strGrp, ["intRecordCount"] = 0 }.ToString());
            // The panel's text box ties the offline field charGrp to the value y, and only the
            // second entry is given this panel.
            var pnl = new CustomizeXPanel { JsonPostDataTableName = "Tbl", Children = { new CustomizeXTextBox { OffLineDatabaseFieldName = "charGrp", FillControlValue = "y" } } };
            try
            {
                // Both entries read the same table. The first entry has no layouts, so only the
                // second should be narrowed to the y row.
                var oc = await ModLibPublic.FntGeneralRetrieveData(null, new clsCustomizeCTS(), "", EnmRetrieveDataBehaviour.Offline, new() { "", "" }, new() { "Tbl", "Tbl" }
                    , new() { "", "" }, new() { null, null }, new() { "E", "F" }, new() { strClass, strClass }, new() { null, null }, new() { null, null }, new() { 0, 0 }
                    , new() { null, null }, new() { 0, 0 }, new() { 0, 0 }, new() { new Layout<View>[0], new Layout<View>[] { pnl } });
                Assert.Equal(new[] { "y" }, oc[1].Select(j => (string)j["charGrp"]).ToArray());
            }
            finally { ModLibPublic.SubDeleteOfflineData(strClass, "F"); }
        }

        // Without the OrStart/OrEnd brackets the OR would reach rows of the other group and other types.
        [Theory]
        [InlineData(new[] { EnmOffLineCondition.And, EnmOffLineCondition.And, EnmOffLineCondition.And }, new[] { 1 }, 1)]
        [InlineData(new[] { EnmOffLineCondition.And, EnmOffLineCondition.OrStart, EnmOffLineCondition.OrEnd }, new[] { 1, 4 }, 4)]
        [InlineData(new[] { EnmOffLineCondition.And, EnmOffLineCondition.OrStart, EnmOffLineCondition.OrEnd }, new[] { 1 }, 3)]
        public void SelectsWithFieldFilters(EnmOffLineCondition[] arrCondition, int[] arrExpected, int intOther)
        {
            var (db, strType) = Store();
            // Seeds an identical set under another type, so a filter that escaped its own type
            // would pull in those rows too.
            Store();
            // The filters are charGrp = x, intNo = 1 and intNo = intOther. With OrStart/OrEnd and
            // intOther 4 this reads x and (1 or 4), giving rows 1 and 4. With intOther 3, row 3
            // meets the OR but is y, so only row 1 remains.
            var lst = db.SubProcessData(EnmQueryType.SELECT, strType, null, new ObservableCollection<string> { "charGrp", "intNo", "intNo" },
                new ObservableCollection<object> { "x", 1, intOther }, new ObservableCollection<EnmOffLineCondition>(arrCondition));
            Assert.Equal(arrExpected, Nos(lst));
        }
    }
}
