using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using SQLite;
using TimeEntryV3.Models;
using Xunit;

/// <summary>
/// Jobs 5, 6, 7 and 11 from the flyout menu: sync masters, switch company, switch employee,
/// submit; then sync's refusals.
/// </summary>
[Collection("App")]
public class MenuTests
{
    readonly AppFixture app;

    public MenuTests(AppFixture app) => this.app = app;

    static HttpClient Client()
    {
        var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{ApiServer.UserName}:{ApiServer.Password}")));
        return http;
    }

    /// <summary>The API stand-in's rows of one controller.</summary>
    JsonArray Records(string controller)
    {
        using var http = Client();
        return (JsonArray)JsonNode.Parse(http.GetStringAsync($"{app.Api.BaseUrl}/{ApiServer.BaseAPI}/api/{controller}/GetAllRecords").Result)!;
    }

    /// <summary>
    /// An API stand-in of its own where anna's registration is active and one controller's table
    /// refuses what is read from or written to it (400).
    /// </summary>
    static ApiServer Refusing(string controller)
    {
        var api = new ApiServer();
        using (var http = Client())
            http.PostAsync($"{api.BaseUrl}/{ApiServer.BaseAPI}/api/RegisterUser/AddRecords", new StringContent(
                $"{{\"UserID\":\"{AppFixture.User}\",\"Status\":true}}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        using var store = new SQLiteConnection(Path.Combine(api.DataDir, "timeentry-api.db"));
        store.Execute($"DROP TABLE IF EXISTS {controller}");
        store.Execute($"CREATE TABLE {controller} (Refused TEXT NOT NULL)");
        return api;
    }

    [Fact]
    public void MastersChosenOneByOneAreSyncedForEveryCompanyOfTheUserAndLogged()
    {
        using var phone = new Phone(app.Api, app.Registered);
        // The weekly view's "Synchronization process is not done yet" warning comes first.
        phone.Until("TimeWeeklyView", AppFixture.Login);
        phone.Until("Sync process sucessfully completed", "answer Ok", "pick menu 2", "toggle #3[0]", "toggle #3[1]", "tap Sync Masters");
        string log = phone.Until("SyncLog", "answer OK", "tap View Log");
        // One row a master chosen, newest first; anna's employees are E100, E101-E103 (FLS309) and
        // B200, B201 (BRG120); Company Site counts its 3 sites and the 4 UserCompanyList rows.
        Assert.Contains("list #1 (2 rows)", log);
        Assert.Matches(@"\[0\] Employee · .* · Success 6 of 6 records synced\.", log);
        Assert.Matches(@"\[1\] Company Site · .* · Success 7 of 7 records synced\.", log);
        Assert.Contains(Records("ActivityLog"), a => (string?)a["UserID"] == AppFixture.User
            && (string?)a["ContentType"] == "Company Site,Employee" && (string?)a["ActivityStatus"] == "Process Completed");
    }

    [Fact]
    public void SwitchingCompanySetsItsSiteAndItsEmployee()
    {
        using var phone = new Phone(app.Api, app.Synced);
        phone.Until("TimeWeeklyView", AppFixture.Login);
        Assert.Matches(@"\[0\] Fieldline Services - Main Depot\s+\[1\] Fieldline Services - River Yard\s+\[2\] Bridgeford Works - North Yard",
            phone.Until("SwitchCompanyPage", "pick menu 1"));
        Assert.Contains("label \"Bridgeford Works North Yard\"", phone.Until("TimeWeeklyView", "pick MasterListView 2", "tap Switch"));
        // The base employee is now BRG120's B200, whose TimeAccess lists B201.
        string employees = phone.Until("SwitchEmployeePage", "pick menu 5");
        Assert.Contains("list MasterListView (2 rows)", employees);
        Assert.Contains("[1] B201 - Eli Fox", employees);
    }

    [Fact]
    public void SwitchingEmployeeShowsTheirCards()
    {
        using var phone = new Phone(app.Api, app.Synced);
        phone.Until("TimeWeeklyView", AppFixture.Login);
        Assert.Matches(@"\[0\] - Me -\s+\[1\] E101 - Ben Cole\s+\[2\] E102 - Carl Diaz\s+\[3\] E103 - Dana Evans",
            phone.Until("SwitchEmployeePage", "pick menu 5"));
        Assert.Matches(@"list MasterListView \(1 rows\)\s+\[0\] E103 - Dana Evans\s", phone.Until("SwitchEmployeePage", "type search dana"));
        // Dana gets a card (on a day three pages back, which no other test uses); Me has none there.
        phone.Until("AddTimeCardPageNew2", "pick MasterListView 0", "tap Switch", "tap <", "tap <", "tap <", "tap #3", "tap #3");
        Assert.Matches(@"tap stacklayout #3 ""\w+ · \d+ · (?!00:00)\d\d:\d\d""", phone.Until("TimeWeeklyView", "tap Save"));
        string shown = phone.Quit("pick menu 5", "pick MasterListView 0", "tap Switch", "tap <", "tap <", "tap <");
        Assert.Matches(@"tap stacklayout #3 ""\w+ · \d+ · 00:00""", shown.Substring(shown.LastIndexOf("> tap <")));
    }

    [Fact]
    public void SubmitPostsTheReadyCardsWithTheirDetailsOnce()
    {
        using var phone = new Phone(app.Api, app.Synced);
        phone.Until("TimeWeeklyView", AppFixture.Login);
        // A card for Me on a day five pages back, booked in full to an indirect code, made Ready.
        string card = phone.Until("AddTimeCardPageNew2", "tap <", "tap <", "tap <", "tap <", "tap <", "tap #3", "tap #3");
        string date = Regex.Match(card, @"date DatePicker (\d{4}-\d\d-\d\d)").Groups[1].Value;
        phone.Until("TimeWeeklyView", "tap Save");
        phone.Until("Select Time Type", "tap add.png", "pick TbPage 2", "time TimeClkinHoursInD 07:00", "time TimeClkoutHoursInD 15:30",
            "tap #2", "pick PickerList 0", "tap #4");
        phone.Until("TimeWeeklyView", "pick PickerList 0", "tap Save");
        phone.Until("Time Entries submitted Successfully", "tap #3", "tap Ready", "pick menu 3", "tap Submit");
        // Marked Submitted, the card is not posted again by a second submit.
        phone.Until("Time Entries submitted Successfully", "answer Ok", "pick menu 3", "tap Submit");
        phone.Quit("answer Ok");

        var cards = Records("TimeCard").Where(c => (string?)c["EmployeeID"] == "E100" && ((string?)c["ClockInDate"])!.StartsWith(date)).ToList();
        var ids = cards.Select(c => (int)c["TimeCardID"]!).ToList();
        Assert.Single(cards);
        Assert.Contains(Records("TimeDetails"), d => (string?)d["EmployeeID"] == "E100" && ((string?)d["ClockInDate"])!.StartsWith(date)
            && (string?)d["IndirectCode"] == "IND-TRN" && (decimal)d["LaborHours"]! == 8 && ids.Contains((int)d["TimeCardID"]!));
        Assert.Contains(Records("ActivityLog"), a => (string?)a["UserID"] == AppFixture.User
            && (string?)a["ActivityType"] == "Submit" && (string?)a["ContentType"] == "TimeDetails");
    }

    [Fact]
    public void ASubmitThatTheServerRefusesShowsWhyAndLeavesTheCardReady()
    {
        using var api = Refusing("TimeDetails");
        using var phone = new Phone(api, app.Synced);
        phone.Until("TimeWeeklyView", AppFixture.Login);
        phone.Until("400 (Bad Request)", "tap #6", "tap #6", "tap Save", "tap add.png", "pick TbPage 2",
            "time TimeClkinHoursInD 07:00", "time TimeClkoutHoursInD 15:30", "tap #2", "pick PickerList 0", "tap #4", "pick PickerList 0",
            "tap Save", "tap #6", "tap Ready", "pick menu 3", "tap Submit");
        phone.Quit("answer Ok");

        using var data = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "TimeEntry.db"));
        Assert.Equal("Ready", Assert.Single(data.Table<TimeCard>().ToList()).TimeCardStatus);
    }

    [Fact]
    public void SyncIsRefusedWithNothingChosenAndForAnInactiveUser()
    {
        using (var phone = new Phone(app.Api, app.Registered))
        {
            phone.Until("TimeWeeklyView", AppFixture.Login);
            phone.Until("Please select masters before synchronization", "answer Ok", "pick menu 2", "tap Sync Masters");
        }
        // carl.diaz@example.com may register this phone, but his RegisterUser row is inactive:
        // nothing is synced or logged.
        using (var phone = new Phone(app.Api))
        {
            phone.Until("RegisterOTPPage", "wait 3", "type EmailID carl.diaz@example.com", "tap BtnRegister");
            string code = Phone.LastCode(app.Api);
            phone.Until("RegisterPINPage", code.Select((digit, i) => $"type OTP{i + 1} {digit}").Append("tap BtnTest").ToArray());
            phone.Until("LoginPage", "type nPIN1 1", "type nPIN2 2", "type nPIN3 3", "type nPIN4 4",
                "type cPIN1 1", "type cPIN2 2", "type cPIN3 3", "type cPIN4 4", "tap BtnConfirm");
            phone.Until("TimeWeeklyView", AppFixture.Login.Skip(1).ToArray());
            phone.Until("This user is not authorized to Sync Data, Please contact the Admin", "answer Ok", "pick menu 2", "toggle #2", "tap Sync Masters");
            Assert.Contains("list #1 (0 rows)", phone.Until("SyncLog", "answer Ok", "tap View Log"));
        }
        // A master that the server refuses to send is logged as failed, and the phone keeps its rows.
        using (var api = Refusing("Employee"))
        using (var phone = new Phone(api, app.Synced))
        {
            phone.Until("TimeWeeklyView", AppFixture.Login);
            phone.Until("Sync Process completed with error", "pick menu 2", "toggle #3[1]", "tap Sync Masters");
            Assert.Matches(@"\[0\] Employee · .* · Failed\. 400 \(Bad Request\)", phone.Until("SyncLog", "answer Ok", "tap View Log"));
            phone.Quit();
            using var data = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "TimeEntry.db"));
            Assert.Equal(6, data.Table<Employee>().Count());
        }
    }
}
