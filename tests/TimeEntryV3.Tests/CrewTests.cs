#nullable enable
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SQLite;
using TimeEntryV3.Models;
using Xunit;

/// <summary>
/// Jobs 14-15: crew booking (menu row 6) for the night crew CREW-N (E102, E103, shift 22:00-06:00
/// with lunch 02:00-02:30, so 7:30 paid), dated a week ago; then the refusals on the way.
/// </summary>
[Collection("App")]
public class CrewTests
{
    readonly AppFixture app;

    public CrewTests(AppFixture app) => this.app = app;

    static readonly DateTime Day = DateTime.Today.AddDays(-7);

    static string[] Then(string[] first, params string[] rest) => first.Concat(rest).ToArray();

    /// <summary>The crew picked on CrewBookingPage, "+", and the card's date set on CrewTimeCardPage2.</summary>
    static string[] NewCard(int crew) =>
        new[] { "tap search.png", $"pick PickerList {crew}", "tap add.png", $"date DatePicker {Day:yyyy-MM-dd}" };

    static readonly string[] NightCard = Then(AppFixture.Login, Then(new[] { "pick menu 6" }, NewCard(1)));

    /// <summary>On CrewTimeCardDetailPage: an indirect detail (Training, Normal time) added from in to out.</summary>
    static string[] IndirectDetail(string clockIn, string clockOut) => new[]
    {
        "tap add.png", "pick TbPage 2", $"time TimeClkinHoursInD {clockIn}", $"time TimeClkoutHoursInD {clockOut}",
        "tap #2", "pick PickerList 0", "tap #3", "pick PickerList 0", "tap Save",
    };

    static SQLiteConnection Data(Phone phone) => new SQLiteConnection(Path.Combine(phone.Home, "Documents", "TimeEntry.db"));

    [Fact]
    public void ACrewCardWithItsMembersAndADetailLocksIntoACardForEachMember()
    {
        using var phone = new Phone(app.Api, app.Synced);
        string members = phone.Until("AddCrewTimeCardPage", Then(NightCard, "tap Next"));
        Assert.Contains("E102 - Carl Diaz · switch off · switch on", members);
        Assert.Contains("E103 - Dana Evans · switch off · switch on", members);
        // E102, found by a search and saved, stands down; E103 gets the role Fitter, a higher-duties rate and a TIL code.
        phone.Until("Overtime to time in lieu", "type search carl", "tap Save", "toggle CrewListView[0]", "type search", "pick CrewListView 1", "tap btnRoleSearch",
            "pick PickerList 0", "type #2 12.5", "tap btnTILSearch", "pick PickerList 0", "tap Save");
        // A detail booked across midnight (04:00), then edited to the whole shift less lunch.
        phone.Until("Training · 04:00", Then(new[] { "tap Card Details" }, IndirectDetail("22:00", "02:00")));
        phone.Until($"date dpIn {Day:yyyy-MM-dd}", "pick lsCrewTimeDetails 0");
        phone.Until("Training · 07:30", "time TimeClkoutHoursInD 06:00", "tap Save");
        phone.Until("TimeWeeklyView", "back", "tap Lock", "answer Yes");
        // E103's week, a page back, shows the day's hours.
        string day = Day.ToString("ddd · dd", CultureInfo.InvariantCulture);
        phone.Until($"{day} · 07:30", "pick menu 5", "pick MasterListView 3", "tap Switch", "tap <");
        phone.Quit();

        using var data = Data(phone);
        var card = Assert.Single(data.Table<CrewTimeCard>().ToList());
        Assert.Equal(("CREW-N", Day, "Ready", 0m), (card.CrewCode, card.ClockInDate, card.TimeCardStatus, card.RemainingHours));
        var crew = data.Table<CrewEmployee>().ToList().OrderBy(x => x.EmpID).ToList();
        Assert.Equal(new[] { "E102", "E103" }, crew.Select(x => x.EmpID));
        Assert.True(crew[0].StandDown && crew[0].IsSelected && !crew[1].StandDown);
        Assert.Equal(("FITTER", 12.5m, "TIL-OT"), (crew[1].RoleCode, crew[1].HigherDutiesRate, crew[1].TILCode));
        var cards = data.Table<TimeCard>().ToList().OrderBy(x => x.EmployeeID).ToList();
        Assert.Equal(new[] { "E102", "E103" }, cards.Select(x => x.EmployeeID));
        Assert.All(cards, x => Assert.Equal((Day, "Ready"), (x.ClockInDate, x.TimeCardStatus)));
        Assert.True(cards[0].StandDown);
        Assert.Equal("TIL-OT", cards[1].TILCode);
        var details = data.Table<TimeDetails>().ToList().OrderBy(x => x.EmployeeID).ToList();
        Assert.Equal(cards.Select(x => x.TimeCardID), details.Select(x => x.TimeCardID));
        Assert.All(details, x => Assert.Equal(("IND-TRN", 7.5m), (x.IndirectCode, x.LaborHours)));
        Assert.Equal(("FITTER", 12.5m), (details[1].RoleCd, details[1].HigherDutyRate));
    }

    [Fact]
    public void ACrewCardIsDeletedWithItsDetailsAndMembers()
    {
        using var phone = new Phone(app.Api, app.Synced);
        phone.Until("Training · 04:00", Then(Then(NightCard, "tap Next", "tap Card Details"), IndirectDetail("22:00", "02:00")));
        // 23:00-01:00 lies within 22:00-02:00 on the night card's timeline.
        phone.Until("Time Details overlapping", IndirectDetail("23:00", "01:00"));
        phone.Until("Training · 03:30", Then(new[] { "answer Ok", "back" }, IndirectDetail("02:30", "06:00")));
        // The checked detail is deleted; the other stays.
        string left = phone.Until("lsCrewTimeDetails (1 rows)", "toggle lsCrewTimeDetails[0]", "tap fabBtnDeleteDetail");
        Assert.Contains("Training · 03:30", left);
        phone.Until("lvCrewTimeCards (1 rows)", "back", "back", "back");
        // After a search, the list still follows the cards: the deleted one goes, a new one comes.
        phone.Until("lvCrewTimeCards (0 rows)", "type search night", "type search", "tap lvCrewTimeCards[0]", "answer Yes");
        phone.Until("Workshop crew - ", Then(NewCard(0), "tap Next", "back", "back"));
        phone.Quit();

        using var data = Data(phone);
        var card = Assert.Single(data.Table<CrewTimeCard>().ToList());
        Assert.Equal("CREW-A", card.CrewCode);
        Assert.Empty(data.Table<CrewTimeDetails>().ToList());
        Assert.All(data.Table<CrewEmployee>().ToList(), x => Assert.Equal(card.CrewTimeCardID, x.CrewTimeCardID));
    }

    [Fact]
    public void NoCrewAZeroDurationASecondCardHoursLeftAndAMemberWithACardAreRefused()
    {
        using var phone = new Phone(app.Api, app.Synced);
        phone.Until("Please select the Crew", Then(AppFixture.Login, "pick menu 6", "tap add.png"));
        phone.Until("Duration cannot be zero", Then(Then(new[] { "answer OK" }, NewCard(1)), "time ClockOut 22:00", "tap Next"));
        phone.Until("Time Details are incomplete. 7:30 hrs pending", "answer Ok", "time ClockOut 06:00", "tap Next", "tap Lock");
        // The whole shift booked (20 minutes, then the rest) and locked: E102 and E103 now have cards that day.
        phone.Until("TimeWeeklyView", Then(Then(new[] { "answer Ok", "tap Card Details" }, Then(IndirectDetail("22:00", "22:20"), IndirectDetail("22:20", "06:00"))),
            "back", "tap Lock", "answer Yes"));
        phone.Until("Time Card already exist for the entered date", Then(new[] { "pick menu 6" }, Then(NewCard(1), "tap Next")));
        // CREW-A shares E103.
        string refused = phone.Until("Time Card already exist for the below employees",
            Then(Then(new[] { "answer Ok", "back" }, NewCard(0)), "tap Next", "tap Lock"));
        // The screen shows the alert's line breaks as ⏎: E103 alone is listed.
        Assert.Contains("\"Time Card already exist for the below employees⏎E103 - Dana Evans⏎\"", refused);
        // The locked crew cards go to the server with the members' cards on submit.
        phone.Until("Time Entries submitted Successfully", "answer Ok", "pick menu 3", "tap Submit");
        phone.Quit("answer Ok");

        using var data = Data(phone);
        Assert.Equal(new[] { "E102", "E103" }, data.Table<TimeCard>().ToList().Select(x => x.EmployeeID).OrderBy(x => x));
        using var server = new SQLiteConnection(Path.Combine(app.Api.DataDir, "timeentry-api.db"));
        Assert.NotEqual(0, server.ExecuteScalar<int>("SELECT count(*) FROM CrewTimeCard WHERE CrewCode = 'CREW-N'"));
    }
}
