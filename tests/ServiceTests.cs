using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using R = System.Threading.Tasks.Task<System.Collections.ObjectModel.ObservableCollection<Newtonsoft.Json.Linq.JArray>>;

namespace Tests;

// One service replacement for the whole collection, reached through HttpClient.DefaultProxy.
public class ServiceFixture
{
    public ServiceFixture()
    {
        AppSession.UseService();
        ModLibVariable.ServiceUrl = "http://service-host.example:140/";
    }
}

[CollectionDefinition("Service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

// Posts one row under a table name, as a listing control does.
class Posted : InterListing
{
    public Posted(string table, JObject jRow) { JsonPostDataTableName = table; ItemSourceJSon = new JArray(jRow); }
    public JArray ItemSourceJSon { get; set; }
    public string JsonPostDataTableName { get; set; }
    public void SubUpdateItem(int i, bool b, params View[] v) { }
    public Layout<View> Header => null;
    public System.Collections.Generic.List<View> SortedChildren => null;
    public Task SubScrollToTop(Element e) => Task.CompletedTask;
}

[Collection("Service")]
public class ServiceTests
{
    const string UserUndi = "Undi509Class.clsUserUndi", Ask = "UNDI509Class.clsAsk", Match = "UNDI509Class.clsMatch",
        Message = "UNDI509Class.clsMessage", Licence = "MeteorLibrary.clsDeviceLicense";
    static int intRoute = 1000;
    static ObservableCollection<T> OC<T>(T a) => new ObservableCollection<T> { a };
    static ObservableCollection<T> OC<T>(T a, T b) => new ObservableCollection<T> { a, b };

    static R Ws(string cls, string fn, string table, JObject row = null,
        string user = null, int status = 0, string cols = null, int page = 0, int count = 0,
        string posted = "InsertUpdate", string url = "") =>
        ModLibPublic.FntGeneralRetrieveData(null, new clsCustomizeCTS(), url, ModLibVariable.EnmRetrieveDataBehaviour.Online,
            OC<string>(null), OC(table), OC(cols), OC<string>(null), OC(fn), OC(cls), OC(user), OC("pw"),
            OC(status), OC<string>(null), OC(page), OC(count), null,
            row == null ? null : OC<InterListing[]>(new InterListing[] { new Posted(posted, row) }));

    static async Task<bool> FntFound(string id) =>
        (await Ws(UserUndi, "IsUserIDFoundSelect", "ReturnValue", new JObject { ["charUserID"] = id }, posted: "SearchProperty"))[0]
        .SelectToken("[?(@.objValue == true)]") != null;

    static async Task<string> FntNewUser() { string id = Guid.NewGuid().ToString("N"); await FntRegister(id, "pw"); return id; }

    static async Task<long> FntSaveAsk(string user, bool driver, int route, int seats = 0) =>
        (long)(await Ws(Ask, "FntSave", "InsertUpdate", new JObject
        {
            ["blnIsDriver"] = driver, ["intTotalGuest"] = seats, ["dtDepartDate"] = new DateTime(2030, 5, 8), ["intFromCountry"] = 1,
            ["intFromPostCode"] = route, ["intToPostCode"] = 40000,
        }, user, 2))[0][0]["intAskNo"];

    static R FntRegister(string id, string pwd) => Ws(UserUndi, "SubForRegisterSave", "InsertUpdate",
        new JObject { ["charUserID"] = id, ["charPassword"] = pwd }, status: 2, posted: "SearchProperty");

    static R FntMatches(string user, string filter = null) =>
        Ws(Match, "SubSearchByUserIDSelect", "SearchProperty", filter == null ? null : new JObject { [filter] = true },
            user, page: 1, count: 20, posted: "SearchProperty");

    [Fact]
    public async Task DeviceAccountIsCreatedThenFound()
    {
        string id = Guid.NewGuid().ToString("N");
        Assert.False(await FntFound(id));
        await FntRegister(id, "UNDI509");
        Assert.True(await FntFound(id));
    }

    [Fact]
    public async Task LoginWithAccessRightsSucceedsAndWrongPasswordIsRefused()
    {
        // Two calls in one request, as ModGenPub.FntTryUserLogin sends them.
        R Login(string pwd) => ModLibPublic.FntGeneralRetrieveData(null, new clsCustomizeCTS(), "",
            ModLibVariable.EnmRetrieveDataBehaviour.Online, OC("true", null), OC("InsertUpdate", "SearchProperty"), OC(null, "blnHaveAR,varKeys"),
            OC<string>(null, null), OC("SubUserByIDAndPasswordSelect", "SubAllAccessRightKeySelect"), OC("MeteorLibrary.clsUser", "MeteorLibrary.clsObjectMaster"),
            OC(null, "admin@undi509.example"), OC(null, pwd), OC(0, 0), OC<string>(null, null), OC(0, 0), OC(0, 0), null,
            OC(new InterListing[] { new Posted("SearchProperty", new JObject { ["charUserID"] = "admin@undi509.example", ["charPassword"] = pwd }) }, null));

        var r = await Login("admin509");
        Assert.Equal(1, (int)r[0][0]["intUserID"]);
        Assert.Equal("Z", (string)r[0][0]["charStatus"]);
        Assert.Null(r[0][0]["charPassword"]);
        Assert.True((bool)r[1].Single(x => (string)x["varKeys"] == "frmDemo")["blnHaveAR"]);
        var ex = await Assert.ThrowsAsync<Exception>(() => Login("wrong"));
        Assert.Equal("Invalid user ID or password.", ex.Message);
    }

    [Fact]
    public async Task AskIsSavedThenReadBackAndAStaleUpdateIsRefused()
    {
        string user = await FntNewUser();
        long intAskNo = await FntSaveAsk(user, true, Interlocked.Increment(ref intRoute), 3);
        var r = (await Ws(Ask, "SubSearchByUserIDSelect", "InsertUpdate", null, user,
            cols: "intAskNo,blnIsDriver,intTotalGuest,dtDepartDate,intTimeStamp"))[0];
        Assert.Equal(intAskNo, (long)r.Single()["intAskNo"]);
        Assert.True((bool)r[0]["blnIsDriver"]);
        Assert.Equal(3, (int)r[0]["intTotalGuest"]);
        Assert.Equal(new DateTime(2030, 5, 8), (DateTime)r[0]["dtDepartDate"]);
        Assert.Null(r[0]["intFromPostCode"]);
        var upd = new JObject { ["intAskNo"] = intAskNo, ["intTimeStamp"] = r[0]["intTimeStamp"], ["blnIsDriver"] = false, ["intTotalGuest"] = 0 };
        await Ws(Ask, "FntSave", "InsertUpdate", upd, user, 3);
        Assert.False((bool)(await Ws(Ask, "SubSearchByUserIDSelect", "InsertUpdate", null, user))[0][0]["blnIsDriver"]);
        await Assert.ThrowsAsync<Exception>(() => Ws(Ask, "FntSave", "InsertUpdate", upd, user, 3));
    }

    static async Task<(string, string, long, long)> FntMatch()
    {
        int route = Interlocked.Increment(ref intRoute);
        string drv = await FntNewUser(), gst = await FntNewUser();
        long drvAsk = await FntSaveAsk(drv, true, route, 1);
        await FntSaveAsk(gst, false, route);
        // The driver has one seat, so a second passenger on the same route finds no match.
        string gst2 = await FntNewUser();
        await FntSaveAsk(gst2, false, route);
        Assert.Empty((await FntMatches(gst2))[0]);
        return (drv, gst, drvAsk, (long)(await FntMatches(gst))[0].Single()["intMatchNo"]);
    }

    [Fact]
    public async Task MatchingAsksMakeAMatchThatAgreeChanges()
    {
        var (drv, gst, drvAsk, intMatchNo) = await FntMatch();
        var row = (await FntMatches(gst))[0].Single();
        Assert.Equal(drvAsk, (long)row["intOppNo"]);
        Assert.Equal("Malaysia", (string)row["varFromCountryNm"]);
        Assert.Equal("Pending", (string)row["varStatusDesc"]);

        var jm = new JObject { ["intMatchNo"] = intMatchNo };
        await Ws(Match, "SubForAgreeUpdate", "InsertUpdate", jm, drv, 2);
        Assert.Equal("Wait For Accept", (string)(await FntMatches(gst))[0][0]["varStatusDesc"]);
        await Ws(Match, "SubForAgreeUpdate", "InsertUpdate", jm, gst, 2);
        Assert.Equal("Success", (string)(await FntMatches(drv, "blnSuccess"))[0].Single()["varStatusDesc"]);
        Assert.Empty((await FntMatches(drv, "blnReject"))[0]);
    }

    [Fact]
    public async Task MessagesAreSavedThenReadBackPaged()
    {
        var (drv, gst, _, intMatchNo) = await FntMatch();
        foreach (var text in new[] { "m1", "m2", "m3" })
            await Ws(Message, "FntSave", "InsertUpdate", new JObject { ["intMatchNo"] = intMatchNo, ["varMessage"] = text }, drv, 2);
        Assert.True((bool)(await FntMatches(gst))[0][0]["blnNewMessage"]);

        R Page(int page) => Ws(Message, "SubByMatchNoSelect", "SearchProperty",
            new JObject { ["intMatchNo"] = intMatchNo }, gst, page: page, count: 2, posted: "SearchProperty");
        var p1 = (await Page(1))[0];
        Assert.Equal(new[] { "m3", "m2" }, p1.Select(x => (string)x["varMessage"]));
        Assert.Equal(3, (int)p1[0]["intRecordCount"]);
        Assert.Equal("Opponent", (string)p1[0]["varCode"]);
        Assert.Equal("m1", (string)(await Page(2))[0].Single()["varMessage"]);
        Assert.False((bool)(await FntMatches(gst))[0][0]["blnNewMessage"]);
    }

    [Fact]
    public async Task LicenceServerRefuses()
    {
        string url = ModLibVariable.GalrelioServiceUrl;
        var r = await Ws(Licence, "FntIsDeviceExists", "ReturnValue", new JObject { ["varDeviceID"] = "d1" },
            posted: "SearchProperty", url: url);
        Assert.Null(r[0].SelectToken("[?(@.objValue == true)]"));
        var ex = await Assert.ThrowsAsync<Exception>(() => Ws(Licence, "FntSave", "InsertUpdate",
            new JObject { ["varDeviceID"] = "d1", ["varContactNo"] = "123" }, status: 2, url: url));
        Assert.Contains("refused", ex.Message);
    }
}
