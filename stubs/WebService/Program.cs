// Stands in for the app's web service (http://service-host.example:140/Service.svc/web/...) and the
// device-licence server (http://service.example/, always refuses): a web server on 127.0.0.1 reached
// through http_proxy. It runs each posted WSData call on an in-memory store seeded from seed.json and
// answers {"Result": {"<return table><i>": [rows]}} as a JSON string, a refusal as status 400 + message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebService;

public static class Program
{
    // Port: first argument, else SERVICE_PORT, else 5140.
    public static void Main(string[] args)
    {
        string varPort = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVICE_PORT");
        int intPort = string.IsNullOrEmpty(varPort) ? 5140 : int.Parse(varPort);
        var app = Start(intPort);
        Console.WriteLine("Service replacement on http://127.0.0.1:" + intPort + " (use it as http_proxy)");
        app.WaitForShutdown();
    }

    // The store of the server started last (tests read what the app saved).
    public static Store Current { get; private set; }

    // Starts the server on 127.0.0.1:intPort with a fresh store and returns it running.
    public static WebApplication Start(int intPort)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + intPort);
        var app = builder.Build();
        var store = Current = new Store();
        app.Run(store.SubHandle);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}

// A refusal; its message goes back to the app, which shows it in its banner.
public class RefusedException : Exception
{
    public RefusedException(string varMessage) : base(varMessage) { }
}

// One WSData call: Params (inputs, return table, columns, function), ClassProperty and posted tables.
public class Call
{
    public int Index;
    public List<string> Inputs = new List<string>();
    public string ReturnTable, ReturnColumns, Function;
    public JObject Prop = new JObject();
    public Dictionary<string, JArray> Tables = new Dictionary<string, JArray>();

    public string ClassName => (string)Prop["PropClassName"];
    public string LoginID => (string)Prop["PropcharLoginUserID"];
    public string Password => (string)Prop["PropcharLoginUserPassword"];
    public int DocStatus => (int?)Prop["PropintDocStatusNow"] ?? 0;
    public string SearchKey => (string)Prop["PropvarSearchKey"] ?? "";
    public int PageNo => (int?)Prop["PropintCurrentPageNo"] ?? 0;
    public int CountPerPage => (int?)Prop["PropintCountPerPage"] ?? 0;
    public string Input(int i) => Inputs.Count > i ? Inputs[i] ?? "" : "";
    public JObject Row(string varTable) => Tables.TryGetValue(varTable, out var a) && a.Count > 0 ? (JObject)a[0] : new JObject();

    // A posted field, looked up in every posted table.
    public JToken Field(string varName) => Tables.Values.SelectMany(a => a.OfType<JObject>())
        .Select(o => o[varName]).FirstOrDefault(t => t != null && t.Type != JTokenType.Null);
}

public class Store
{
    readonly Dictionary<string, List<JObject>> T = new Dictionary<string, List<JObject>>();
    readonly Dictionary<string, Func<Call, JArray>> Service, Licence;
    readonly Random rnd = new Random();

    public Store()
    {
        using (var s = typeof(Store).Assembly.GetManifestResourceStream("seed.json"))
            foreach (var p in JObject.Parse(new StreamReader(s).ReadToEnd()).Properties())
                T[p.Name] = p.Value.Children<JObject>().ToList();
        foreach (var t in new[] { "Asks", "Matches", "Messages", "Notifications" }) T[t] = new List<JObject>();

        Service = new Dictionary<string, Func<Call, JArray>>
        {
            ["MeteorLibrary.clsComboBoxSource.SubRetrieveDataSource"] = FntComboSource,
            ["Undi509Class.clsUserUndi.IsUserIDFoundSelect"] = c => Rows(new JObject { ["objValue"] = FntUser((string)c.Field("charUserID")) != null }),
            ["Undi509Class.clsUserUndi.SubForRegisterSave"] = FntDeviceRegister,
            ["MeteorLibrary.clsUser.SubUserByIDAndPasswordSelect"] = FntLogin,
            ["MeteorGeneral.clsMasUser.SubForEmailPwdLoginSelect"] = FntLogin,
            ["MeteorLibrary.clsObjectMaster.SubAllAccessRightKeySelect"] = FntAccessRight,
            ["MeteorGeneral.clsMasUser.SubForRegisterSave"] = FntRegister,
            ["MeteorGeneral.clsMasUser.SubForgotMobilePassword"] = FntForgotPassword,
            ["MeteorGeneral.clsMasUser.SubMobileCodeVerification"] = c => FntKey(FntCheckCode(c.Input(0), c.Input(1))),
            ["MeteorGeneral.clsMasUser.SubResetPasswordUpdateSelect"] = FntResetPassword,
            ["MeteorGeneral.clsMasUser.SubForPersonalInfoUpdate"] = FntPersonalInfo,
            ["MeteorGeneral.clsMasUser.SubForUserPasswordUpdate"] = FntPasswordUpdate,
            ["MeteorGeneral.clsMasUser.Notification.FntSave"] = FntNotification,
            ["MeteorLibrary.clsLanguage.SubSearchSelect"] = c => Rows(T["Language"].ToArray()),
            ["MeteorGeneral.clsMasCtrl.SubSearchSelect"] = c => Rows(T["RefControl"].Where(r => FntLike((string)r["varKeys"], c.SearchKey)).ToArray()),
            ["MeteorGeneral.clsTheme.SubSearchSelect"] = c => Rows(T["Theme"].Where(r => FntLike((string)r["varThemeNm"], c.SearchKey)).ToArray()),
            ["MeteorGeneral.clsTheme.Details.SubSearchSelect"] = c => Rows(T["ThemeDetails"].Where(r => c.Field("intThemeID") == null || N(r, "intThemeID") == FntLong(c.Field("intThemeID"))).ToArray()),
            ["MeteorLibrary.clsCom.SubSearchByIDSelect"] = FntCompany,
            ["MeteorGeneral.clsCMSContent.SubForGenerateHTMLSelect"] = FntCmsContent,
            ["MeteorGeneral.clsDynRep.SubDirectRetrieveData"] = FntDynamicReport,
            ["UNDI509Class.clsAsk.SubSearchByUserIDSelect"] = FntAskSearch,
            ["UNDI509Class.clsAsk.FntSave"] = FntAskSave,
            ["UNDI509Class.clsMatch.SubSearchByUserIDSelect"] = FntMatchSearch,
            ["UNDI509Class.clsMatch.SubForAgreeUpdate"] = c => FntMatchUpdate(c, true),
            ["UNDI509Class.clsMatch.SubForRejectUpdate"] = c => FntMatchUpdate(c, false),
            ["UNDI509Class.clsMessage.FntSave"] = FntMessageSave,
            ["UNDI509Class.clsMessage.SubByMatchNoSelect"] = FntMessageSearch,
        };
        // The device-licence server knows no device and takes no registration.
        Licence = new Dictionary<string, Func<Call, JArray>>
        {
            ["MeteorLibrary.clsDeviceLicense.FntIsDeviceExists"] = c => Rows(new JObject { ["objValue"] = false }),
            ["MeteorLibrary.clsDeviceLicense.FntIsDeviceApproved"] = c => Rows(new JObject { ["objValue"] = false }),
            ["MeteorLibrary.clsDeviceLicense.SubByDeviceIDSelect"] = c => Rows(),
            ["MeteorLibrary.clsDeviceLicense.FntSave"] = c => throw new RefusedException("Device registration refused: the licence server accepts no new device."),
        };
    }

    // A copy of a table's rows.
    public JObject[] FntRows(string varTable)
    {
        lock (T) return T[varTable].Select(r => (JObject)r.DeepClone()).ToArray();
    }

    #region Request
    public async Task SubHandle(HttpContext ctx)
    {
        // A GET is the app's reachability check (ModLibPublic.FntIsInternetAvailable).
        if (ctx.Request.Method != "POST")
        {
            await ctx.Response.WriteAsync("Service.svc");
            return;
        }
        string varBody = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        var handlers = ctx.Request.Host.Host == "service.example" ? Licence : Service;
        int intStatus = 200;
        string varReply;
        try
        {
            var jResult = new JObject();
            lock (T)
            {
                foreach (var c in FntParse(JObject.Parse(varBody)))
                {
                    if (!handlers.TryGetValue(c.ClassName + "." + c.Function, out var fn))
                        throw new RefusedException("Unknown function " + c.ClassName + "." + c.Function + " on " + ctx.Request.Host);
                    jResult[(c.ReturnTable ?? "") + (c.Index > 0 ? c.Index.ToString() : "")] = FntProject(fn(c), c.ReturnColumns);
                }
            }
            varReply = new JObject { ["Result"] = jResult }.ToString(Formatting.None);
        }
        catch (RefusedException ex) { intStatus = 400; varReply = ex.Message; }
        catch (Exception ex) { intStatus = 500; varReply = ex.Message; }
        ctx.Response.StatusCode = intStatus;
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(JsonConvert.SerializeObject(varReply));
    }

    // Splits WSData into calls; entries after the first call carry its index as a suffix.
    static List<Call> FntParse(JObject jRoot)
    {
        var entries = jRoot["WSData"].Children<JObject>().SelectMany(o => o.Properties()).ToList();
        var calls = entries.Where(p => Regex.IsMatch(p.Name, @"^Params\d*$"))
            .Select(p => new Call { Index = p.Name == "Params" ? 0 : int.Parse(p.Name.Substring(6)) }).ToList();
        foreach (var p in entries)
        {
            var m = Regex.Match(p.Name, @"^(.*?)(\d*)$");
            var c = calls.FirstOrDefault(x => m.Groups[2].Value != "" && x.Index.ToString() == m.Groups[2].Value);
            string varName = c == null ? p.Name : m.Groups[1].Value;
            c = c ?? calls.First(x => x.Index == 0);
            if (varName == "Params")
                foreach (JObject e in p.Value)
                    switch ((string)e["intTypeID"])
                    {
                        case "1": c.Inputs.Add((string)e["objValue"]); break;
                        case "2": c.ReturnTable = (string)e["objValue"]; break;
                        case "3": c.ReturnColumns = (string)e["objValue"]; break;
                        case "5": c.Function = (string)e["objValue"]; break;
                    }
            else if (varName == "ClassProperty") c.Prop = (JObject)p.Value[0];
            else c.Tables[varName] = (JArray)p.Value;
        }
        return calls;
    }

    // Keeps the columns the caller asked for (all when none), and intRecordCount.
    static JArray FntProject(JArray rows, string varColumns)
    {
        if (string.IsNullOrEmpty(varColumns)) return rows;
        var names = varColumns.Split(',').Select(x => x.Trim()).Append("intRecordCount").ToList();
        return new JArray(rows.OfType<JObject>().Select(r => new JObject(r.Properties().Where(p => names.Contains(p.Name)))));
    }

    static JArray FntKey(JObject o, string f = "intUserID") => Rows(new JObject { [f] = o[f] });
    static JArray Rows(params JObject[] rows) => new JArray(rows.Select(r => r.DeepClone()));

    // One page (1-based; 0 rows per page means all); the first row carries intRecordCount.
    static JArray FntPage(IEnumerable<JObject> rows, Call c)
    {
        var all = rows.ToList();
        int n = c.CountPerPage, p = Math.Max(1, c.PageNo);
        var page = Rows((n > 0 ? all.Skip((p - 1) * n).Take(n) : all).ToArray());
        if (page.Count > 0) page[0]["intRecordCount"] = all.Count;
        return page;
    }

    static long N(JToken o, string f) => FntLong(o[f]);
    static long FntLong(JToken t) => t == null || t.Type == JTokenType.Null || (string)t == "" ? 0 : (long)Math.Round((double)t);
    static bool FntLike(string varValue, string varPattern) => varPattern == "" ||
        Regex.IsMatch(varValue ?? "", "^" + Regex.Escape(varPattern).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
    int FntNextID(string varTable, string varKey) => (int)T[varTable].Select(r => FntLong(r[varKey])).DefaultIfEmpty(0).Max() + 1;
    #endregion

    #region Accounts
    JObject FntUser(string varID) => string.IsNullOrEmpty(varID) ? null
        : T["Users"].FirstOrDefault(u => (string)u["charUserID"] == varID || (string)u["charEmail"] == varID);
    JObject FntUserByNo(JToken intUserID) => T["Users"].FirstOrDefault(u => N(u, "intUserID") == FntLong(intUserID))
        ?? throw new RefusedException("User not found.");

    JObject FntCheckLogin(string varID, string varPassword)
    {
        var u = FntUser(varID);
        if (u == null || (string)u["charPassword"] != (varPassword ?? ""))
            throw new RefusedException("Invalid user ID or password.");
        return u;
    }

    // The user named in ClassProperty; every carpool call runs as this user.
    JObject FntLoginUser(Call c) => FntCheckLogin(c.LoginID, c.Password);
    long FntLoginNo(Call c) => N(FntLoginUser(c), "intUserID");

    static JObject FntPublic(JObject u)
    {
        var r = (JObject)u.DeepClone();
        r.Remove("charPassword");
        r.Remove("varResetPasswordToken");
        return r;
    }

    JObject FntAddUser(string varUserID, string varPassword, string varUserNm)
    {
        if (string.IsNullOrEmpty(varUserID)) throw new RefusedException("User ID is required.");
        if (string.IsNullOrEmpty(varPassword)) throw new RefusedException("Password is required.");
        if (FntUser(varUserID) != null) throw new RefusedException(varUserID + " is already registered.");
        var u = new JObject
        {
            ["intUserID"] = FntNextID("Users", "intUserID"), ["charUserID"] = varUserID, ["charEmail"] = varUserID,
            ["charPassword"] = varPassword, ["varUserNm"] = varUserNm, ["charStatus"] = "A", ["charGender"] = "", ["charMobilePhone"] = "",
        };
        T["Users"].Add(u);
        return u;
    }

    // The device's own account: its ID is the device ID, which also serves as its email.
    JArray FntDeviceRegister(Call c)
    {
        string varID = (string)c.Field("charUserID");
        var u = FntAddUser(varID, (string)c.Field("charPassword"), varID);
        return FntKey(u);
    }

    JArray FntRegister(Call c)
    {
        var r = c.Row("InsertUpdate");
        string varEmail = (string)r["charEmail"] ?? "";
        if (!varEmail.Contains("@")) throw new RefusedException("A valid email is required.");
        if (r["charPasswordCfm"] != null && (string)r["charPasswordCfm"] != (string)r["charPassword"])
            throw new RefusedException("The passwords do not match.");
        if (r["blnIsReadRegTerm"] != null && !(bool)r["blnIsReadRegTerm"])
            throw new RefusedException("Please read and accept the terms and conditions.");
        var u = FntAddUser(varEmail, (string)r["charPassword"], (string)r["varUserNm"] ?? varEmail);
        foreach (var f in new[] { "charGender", "charMobilePhone" }) u[f] = r[f] ?? "";
        return FntKey(u);
    }

    JArray FntLogin(Call c) =>
        Rows(FntPublic(FntCheckLogin((string)(c.Field("charUserID") ?? c.Field("charEmail")), (string)c.Field("charPassword"))));

    JArray FntAccessRight(Call c)
    {
        string charStatus = (string)FntLoginUser(c)["charStatus"];
        return Rows(T["AccessRight"].Select(r => new JObject
        { ["varKeys"] = r["varKeys"], ["blnHaveAR"] = ((string)r["charStatus"]).Contains(charStatus) }).ToArray());
    }

    // Sends a verification code; the server's console stands in for the email.
    JArray FntForgotPassword(Call c)
    {
        string varEmail = c.Input(0) != "" ? c.Input(0) : (string)c.Field("charEmail");
        var u = FntUser(varEmail) ?? throw new RefusedException("This email is not registered.");
        u["varResetPasswordToken"] = rnd.Next(0, 1000000).ToString("000000");
        Console.WriteLine("Mail to " + u["charEmail"] + ": your verification code is " + u["varResetPasswordToken"]);
        return Rows(new JObject { ["intUserID"] = u["intUserID"], ["charEmail"] = u["charEmail"] });
    }

    JObject FntCheckCode(JToken intUserID, string varCode)
    {
        var u = FntUserByNo(intUserID);
        if (u["varResetPasswordToken"] == null || (string)u["varResetPasswordToken"] != varCode)
            throw new RefusedException("Invalid verification code.");
        return u;
    }

    JArray FntResetPassword(Call c)
    {
        var r = c.Row("InsertUpdate");
        var u = FntCheckCode(r["intUserIDChangePassword"], (string)r["varResetPasswordToken"]);
        if (string.IsNullOrEmpty((string)r["charPassword"]) || (string)r["charPassword"] != (string)r["charPasswordCfm"])
            throw new RefusedException("The new passwords are empty or do not match.");
        u["charPassword"] = r["charPassword"];
        u.Remove("varResetPasswordToken");
        return FntKey(u);
    }

    JArray FntPersonalInfo(Call c)
    {
        var u = FntUserByNo(c.Input(0));
        var r = c.Row("InsertUpdate");
        foreach (var f in new[] { "varUserNm", "charMobilePhone", "charGender", "charICNo", "intStateID", "intCountryID", "charPostCode", "varCity" })
            if (r[f] != null) u[f] = r[f];
        return Rows(FntPublic(u));
    }

    JArray FntPasswordUpdate(Call c)
    {
        var u = FntUserByNo(c.Field("intUserID"));
        string varPassword = (string)c.Field("charPassword");
        if (string.IsNullOrEmpty(varPassword)) throw new RefusedException("Password is required.");
        u["charPassword"] = varPassword;
        return FntKey(u);
    }

    // Push subscription of a device: one row per registration ID.
    JArray FntNotification(Call c)
    {
        var r = c.Row("InsertUpdate_Notification");
        var n = T["Notifications"].FirstOrDefault(x => (string)x["varRegIDS"] == (string)r["varRegIDS"]);
        if (n == null) T["Notifications"].Add(n = new JObject { ["intUserNotificationID"] = FntNextID("Notifications", "intUserNotificationID") });
        n.Merge(r);
        return FntKey(n, "intUserNotificationID");
    }
    #endregion

    #region General info
    JArray FntComboSource(Call c)
    {
        // Inputs: cache flag, table, filter "1 = 1[ AND field = value...]", ...
        if (!c.Input(1).StartsWith("Adm_") || !T.TryGetValue(c.Input(1), out var rows))
            throw new RefusedException("Unknown data source " + c.Input(1) + ".");
        var filters = c.Input(2).Split(" AND ").Skip(1).Select(f => f.Split('=', 2)).ToList();
        return Rows(rows.Where(r => filters.All(f => (string)r[f[0].Trim()] == f[1].Trim().Trim('\''))).ToArray());
    }

    // The company by ID; ID 0 is the service's own company.
    JArray FntCompany(Call c) => Rows(T["Company"].Where(r => FntLong(c.Input(0)) == 0 || N(r, "intCompanyID") == FntLong(c.Input(0))).Take(1).ToArray());

    JArray FntCmsContent(Call c) => Rows(T["CMSContent"].FirstOrDefault(r => N(r, "intCMSCntID") == FntLong(c.Field("intCMSCntID")))
        ?? throw new RefusedException("Content not found."));

    // Inputs: procedure and table name; the rows of that reference table, none for another name.
    JArray FntDynamicReport(Call c) => FntPage(c.Input(1).StartsWith("Adm_") && T.TryGetValue(c.Input(1), out var rows) ? rows : new List<JObject>(), c);
    #endregion

    #region Carpool
    JArray FntAskSearch(Call c)
    {
        long intUserID = FntLoginNo(c);
        return Rows(T["Asks"].Where(a => N(a, "intUserID") == intUserID).OrderByDescending(a => N(a, "intAskNo")).ToArray());
    }

    // Status 2 creates the user's ask, 3 updates it if intTimeStamp is still the stored one; then matches it.
    JArray FntAskSave(Call c)
    {
        var u = FntLoginUser(c);
        var r = c.Row("InsertUpdate");
        JObject a;
        if (c.DocStatus == 2)
            T["Asks"].Add(a = new JObject { ["intAskNo"] = FntNextID("Asks", "intAskNo"), ["intUserID"] = u["intUserID"], ["intTimeStamp"] = 0 });
        else if (c.DocStatus == 3)
        {
            a = T["Asks"].FirstOrDefault(x => N(x, "intAskNo") == N(r, "intAskNo") && N(x, "intUserID") == N(u, "intUserID"))
                ?? throw new RefusedException("Info not found.");
            if (N(a, "intTimeStamp") != N(r, "intTimeStamp"))
                throw new RefusedException("This info was changed meanwhile; reload it and save again.");
        }
        else throw new RefusedException("Unknown document status " + c.DocStatus + ".");
        a["blnIsDriver"] = r["blnIsDriver"] != null && (bool)r["blnIsDriver"];
        foreach (var f in new[] { "intFromCountry", "intFromPostCode", "intToPostCode", "intTotalGuest" }) a[f] = FntLong(r[f]);
        a["dtDepartDate"] = r["dtDepartDate"] == null ? DateTime.Today : ((DateTime)r["dtDepartDate"]).Date;
        a["intTimeStamp"] = N(a, "intTimeStamp") + 1;
        SubMatch(a);
        return Rows(new JObject { ["intAskNo"] = a["intAskNo"], ["intTimeStamp"] = a["intTimeStamp"] });
    }

    JObject FntAsk(JToken intAskNo) => T["Asks"].First(a => N(a, "intAskNo") == FntLong(intAskNo));

    // A driver's and a passenger's ask on the same date, from the same country and postcode to the same postcode.
    static bool FntFits(JObject d, JObject g) => (bool)d["blnIsDriver"] && !(bool)g["blnIsDriver"]
        && (DateTime)d["dtDepartDate"] == (DateTime)g["dtDepartDate"]
        && new[] { "intFromCountry", "intFromPostCode", "intToPostCode" }.All(f => FntLong(d[f]) == FntLong(g[f]));

    static bool FntIsOpen(JObject m) => (string)m["varStatusDesc"] != "Success" && (string)m["varStatusDesc"] != "Reject";

    // Drops the ask's open matches that no longer fit, then matches it within each driver's capacity.
    void SubMatch(JObject a)
    {
        var matches = T["Matches"];
        long intAskNo = N(a, "intAskNo");
        matches.RemoveAll(m => (N(m, "intDriverAskNo") == intAskNo || N(m, "intGuestAskNo") == intAskNo)
            && FntIsOpen(m) && !FntFits(FntAsk(m["intDriverAskNo"]), FntAsk(m["intGuestAskNo"])));
        foreach (var o in T["Asks"].Where(x => N(x, "intUserID") != N(a, "intUserID")).OrderBy(x => N(x, "intAskNo")).ToList())
        {
            JObject d = (bool)a["blnIsDriver"] ? a : o, g = (bool)a["blnIsDriver"] ? o : a;
            long intD = N(d, "intAskNo"), intG = N(g, "intAskNo");
            int intSeats = matches.Count(m => N(m, "intDriverAskNo") == intD && (string)m["varStatusDesc"] != "Reject");
            if (FntFits(d, g) && intSeats < N(d, "intTotalGuest")
                && !matches.Any(m => N(m, "intDriverAskNo") == intD && N(m, "intGuestAskNo") == intG))
                matches.Add(new JObject
                {
                    ["intMatchNo"] = FntNextID("Matches", "intMatchNo"), ["intDriverAskNo"] = intD, ["intGuestAskNo"] = intG,
                    ["intDriverUserID"] = d["intUserID"], ["intGuestUserID"] = g["intUserID"],
                    ["blnDriverAgree"] = false, ["blnGuestAgree"] = false, ["varStatusDesc"] = "Pending",
                });
        }
    }

    // The match and whether the login user is its driver; refused when the user is not in it.
    (JObject, bool) FntMyMatch(Call c, long intUserID)
    {
        var m = T["Matches"].FirstOrDefault(x => N(x, "intMatchNo") == FntLong(c.Field("intMatchNo")));
        if (m == null || (N(m, "intDriverUserID") != intUserID && N(m, "intGuestUserID") != intUserID)) throw new RefusedException("Match not found.");
        return (m, N(m, "intDriverUserID") == intUserID);
    }

    JArray FntMatchSearch(Call c)
    {
        long intUserID = FntLoginNo(c);
        var f = c.Row("SearchProperty");
        var statuses = new Dictionary<string, string> { ["blnPending"] = "Pending", ["blnSuccess"] = "Success", ["blnWaitForAccept"] = "Wait For Accept", ["blnReject"] = "Reject" }
            .Where(s => f[s.Key] != null && (bool)f[s.Key]).Select(s => s.Value).ToList();
        var rows = new List<JObject>();
        foreach (var m in T["Matches"].Where(x => N(x, "intDriverUserID") == intUserID || N(x, "intGuestUserID") == intUserID).OrderByDescending(x => N(x, "intMatchNo")))
        {
            var o = FntAsk(m[N(m, "intDriverUserID") == intUserID ? "intGuestAskNo" : "intDriverAskNo"]);
            if (statuses.Count > 0 && !statuses.Contains((string)m["varStatusDesc"])) continue;
            var row = new JObject
            {
                ["intMatchNo"] = m["intMatchNo"], ["intOppNo"] = o["intAskNo"],
                ["varFromCountryNm"] = T["Adm_CountryTbl"].Where(x => N(x, "lngValueMember") == N(o, "intFromCountry")).Select(x => x["strDisplayMember"]).FirstOrDefault() ?? "",
                ["intOppFromPostCode"] = o["intFromPostCode"], ["dtOppDepartDate"] = o["dtDepartDate"], ["intOppToPostCode"] = o["intToPostCode"],
                ["varStatusDesc"] = m["varStatusDesc"],
                ["blnNewMessage"] = T["Messages"].Any(x => N(x, "intMatchNo") == N(m, "intMatchNo") && N(x, "intUserID") != intUserID && !(bool)x["blnRead"]),
            };
            if (c.SearchKey == "" || row.Properties().Any(p => p.Name != "intMatchNo" && ((string)p.Value ?? "").IndexOf(c.SearchKey, StringComparison.OrdinalIgnoreCase) >= 0))
                rows.Add(row);
        }
        return FntPage(rows, c);
    }

    // Agree: Wait For Accept until both sides agree, then Success. Reject: Reject.
    JArray FntMatchUpdate(Call c, bool blnAgree)
    {
        var (m, blnIsDriver) = FntMyMatch(c, FntLoginNo(c));
        if ((string)m["varStatusDesc"] == "Reject") throw new RefusedException("This match was already rejected.");
        if (blnAgree)
        {
            m[blnIsDriver ? "blnDriverAgree" : "blnGuestAgree"] = true;
            m["varStatusDesc"] = (bool)m["blnDriverAgree"] && (bool)m["blnGuestAgree"] ? "Success" : "Wait For Accept";
        }
        else m["varStatusDesc"] = "Reject";
        return Rows(new JObject { ["intMatchNo"] = m["intMatchNo"], ["varStatusDesc"] = m["varStatusDesc"] });
    }

    JArray FntMessageSave(Call c)
    {
        var u = FntLoginUser(c);
        var (m, _) = FntMyMatch(c, N(u, "intUserID"));
        var n = new JObject
        {
            ["intMessageNo"] = FntNextID("Messages", "intMessageNo"), ["intMatchNo"] = m["intMatchNo"], ["intUserID"] = u["intUserID"],
            ["varMessage"] = (string)c.Field("varMessage") ?? "", ["dtCreatedDate"] = DateTime.Now, ["blnRead"] = false,
        };
        T["Messages"].Add(n);
        return FntKey(n, "intMessageNo");
    }

    // The match's messages, newest first, paged; reading marks the opponent's ones read.
    JArray FntMessageSearch(Call c)
    {
        long intUserID = FntLoginNo(c);
        var (m, _) = FntMyMatch(c, intUserID);
        var rows = new List<JObject>();
        foreach (var x in T["Messages"].Where(x => N(x, "intMatchNo") == N(m, "intMatchNo")).OrderByDescending(x => N(x, "intMessageNo")))
        {
            bool blnIsHost = N(x, "intUserID") == intUserID;
            if (!blnIsHost) x["blnRead"] = true;
            rows.Add(new JObject
            {
                ["intMessageNo"] = x["intMessageNo"], ["blnIsHost"] = blnIsHost, ["varCode"] = blnIsHost ? "You" : "Opponent",
                ["dtCreatedDate"] = x["dtCreatedDate"], ["varMessage"] = x["varMessage"],
            });
        }
        return FntPage(rows, c);
    }
    #endregion
}
