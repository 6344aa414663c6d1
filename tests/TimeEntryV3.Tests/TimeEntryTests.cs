/*
 * Drives an employee's weekly view, time cards and time details through the phone host and checks
 * the printed screens, with one fresh process per test. Run copies the synced storage, logs in,
 * sends the test's commands, quits and returns the whole transcript. After cuts out the screen
 * that followed the nth echo of a command, and Box builds a regex for a day's box label. NewCard
 * and Indirect are reusable command sequences that save yesterday's card and book an indirect
 * detail. Assertions count command echoes, so adding a command shifts every later nth index.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>
/// Jobs 8-10: an employee's own weekly view, time card and time details, from a synced phone
/// (FLS309's first site; E100's shift is 07:00-15:30 with lunch 12:00-12:30, eight hours paid).
/// Each test books on its own copy of the phone, on yesterday's box (#6; today's is #7).
/// </summary>
[Collection("App")]
public class TimeEntryTests
{
    readonly AppFixture app;

    public TimeEntryTests(AppFixture app) => this.app = app;

    /// <summary>
    /// Computed once for the class, so every test uses the same day; box #6 shows it and box #7
    /// shows today.
    /// </summary>
    static readonly DateTime Yesterday = DateTime.Today.AddDays(-1);

    /// <summary>Logs in, runs the commands and quits; returns all that the phone printed.</summary>
    string Run(params string[] commands)
    {
        // Each test works on its own copy of the synced storage, so one test's bookings never
        // reach another; disposing kills the process and deletes the copy.
        using var phone = new Phone(app.Api, app.Synced);
        return phone.Quit(AppFixture.Login.Concat(commands).ToArray());
    }

    /// <summary>The screen printed after the nth sending of the command.</summary>
    static string After(string shown, string command, int nth = 1)
    {
        // Starts at -1 so the first search begins at offset 0, and each later search starts one
        // past the previous echo; if a search fails, at stays -1, the loop stops and the assertion
        // reports it.
        int at = -1;
        for (int i = 0; i < nth && (i == 0 || at >= 0); i++)
            at = shown.IndexOf($"> {command}\n", at + 1, StringComparison.Ordinal);
        Assert.True(at >= 0, $"\"{command}\" was not sent {nth} time(s):\n{shown}");
        // The screen runs from the echo up to the next command's echo, or to the end of the
        // transcript after the last command.
        int end = shown.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
        return shown.Substring(at, (end < 0 ? shown.Length : end) - at);
    }

    /// <summary>
    /// A regex for the box's quoted label: any text, then the two-digit day of month and the hours,
    /// e.g. Box(6, a 3rd, "08:00") matches stacklayout #6 "... · 03 · 08:00".
    /// </summary>
    static string Box(int box, DateTime day, string hours) => $@"stacklayout #{box} ""[^""]* · {day:dd} · {hours}""";

    // Weekly view: the yesterday box opens the day's card (first tap selects, second opens).
    static readonly string[] NewCard = { "tap #6", "tap #6", "tap Save" };

    /// <summary>
    /// Opens a new detail from #10 on tab 2, sets its times, picks row code of the #2 list and row
    /// 0 of the #4 list, then saves; later lists show code 0 as Training and code 1 as Meeting.
    /// </summary>
    static string[] Indirect(string clockIn, string clockOut, int code = 0) => new[] {
        "tap #10", "pick TbPage 2", $"time TimeClkinHoursInD {clockIn}", $"time TimeClkoutHoursInD {clockOut}",
        "tap #2", $"pick PickerList {code}", "tap #4", "pick PickerList 0", "tap Save" };

    [Fact]
    public void TheWeekShowsEachDaysHoursAndPagesBackNoFurtherThanToday()
    {
        string shown = Run(NewCard.Concat(new[] { "tap #1", "tap #2" }).ToArray());
        string start = After(shown, "tap BtnLogin");
        Assert.Contains("label \"Fieldline Services Main Depot\"", start);
        // The first weekly view comes with the login's screen and covers today and the four days
        // before it.
        Assert.Contains($"label \"{DateTime.Today.AddDays(-4):MMM dd} - {DateTime.Today:MMM dd}\"", start);
        // The strip ends today: there is nothing after it to page to.
        Assert.Contains("button #2 \">\" (disabled)", start);
        // The new card is filled from the shift: 07:00 to 15:30 is 8.5 hours, and less the
        // 30-minute lunch that gives 08:00.
        Assert.Matches(@"date DatePicker " + Yesterday.ToString("yyyy-MM-dd") + @"[\s\S]*time ClockIn 07:00[\s\S]*time ClockOut 15:30[\s\S]*time ClockDuration 08:00",
            After(shown, "tap #6", 2));
        string saved = After(shown, "tap Save");
        Assert.Matches(Box(6, Yesterday, "08:00"), saved);
        Assert.Matches(Box(7, DateTime.Today, "00:00"), saved);
        // Paging back moves the strip five days earlier, and ">" is enabled again because today
        // now lies ahead.
        string back = After(shown, "tap #1");
        Assert.Contains($"label \"{DateTime.Today.AddDays(-9):MMM dd} - {DateTime.Today.AddDays(-5):MMM dd}\"", back);
        Assert.Contains("button #2 \">\"\n", back);
        string next = After(shown, "tap #2");
        Assert.Matches(Box(6, Yesterday, "08:00"), next);
        Assert.Contains("button #2 \">\" (disabled)", next);
    }

    [Fact]
    public void TheWeeklyViewWarnsOnceWhenNoSyncIsDone()
    {
        using var phone = new Phone(app.Api, app.Registered);
        string shown = phone.Quit(AppFixture.Login.Concat(new[] { "answer Ok", "tap #6" }).ToArray());
        // The warning comes with the first weekly view; once it is answered Ok, the later tap on
        // #6 raises no alert.
        Assert.Matches(@"── TimeWeeklyView[\s\S]*! alert ""Warning"": ""Synchronization process is not done yet. Please sync now.""",
            After(shown, "tap BtnLogin"));
        Assert.DoesNotContain("! alert", After(shown, "tap #6"));
    }

    [Fact]
    public void ACardWithItsTilCodeIsMadeReadyOnceBookedAndRecalled()
    {
        // A card saved with row 0 of the #4 list as its TIL code but no details is refused Ready;
        // after a detail books the whole shift, Ready succeeds.
        string shown = Run(new[] { "tap #6", "tap #6", "tap #4", "pick PickerList 0", "tap Save",
                "tap #6", "tap Ready", "answer Ok", "back" }
            // One detail for the whole shift books its eight paid hours, the lunch left out.
            .Concat(Indirect("07:00", "15:30"))
            .Concat(new[] { "tap #6", "tap Ready", "tap #6", "tap Recall", "tap #6" }).ToArray());
        // Nothing is booked yet, so all eight paid hours are pending.
        Assert.Contains("Time Details are incomplete. 8:00 hrs pending", After(shown, "tap Ready"));
        Assert.Contains("[0] checkbox off · Training · 08:00", After(shown, "tap Save", 2));
        // The fifth #6 tap, after Ready, shows a read-only card whose toolbar offers Recall; the
        // sixth, after Recall, offers Ready again.
        string ready = After(shown, "tap #6", 5);
        Assert.Contains("toolbar toolbarReady \"Recall\"", ready);
        Assert.Contains("entry txtTILCodeDesc = \"Overtime to time in lieu\"", ready);
        Assert.Contains("time ClockIn 07:00 (disabled)", ready);
        Assert.Contains("toolbar toolbarReady \"Ready\"", After(shown, "tap #6", 6));
    }

    [Fact]
    public void ADetailOnAProjectIsListedUnderItsDayAndTakenFromTheCardsRemainingHours()
    {
        // A project detail from 07:00 to 11:00 with the #2, #3, #4 and #6 lists set; then today's
        // box, then yesterday's box, whose row is opened and its clock-out moved to 12:30.
        string shown = Run(NewCard.Concat(new[] { "tap #10",
                "time TimeClkinHoursProj 07:00", "time TimeClkoutHoursProj 11:00",
                "tap #2", "pick PickerList 0", "tap #3", "pick PickerList 0", "tap #4", "pick PickerList 0", "tap #6", "pick PickerList 0",
                "tap Save", "tap #7", "tap #6", "pick #9 0", "time TimeClkoutHoursProj 12:30", "tap Save", "tap #6" }).ToArray());
        // The detail takes its date from the card, and the date cannot be changed.
        Assert.Contains($"date dpPrj {Yesterday:yyyy-MM-dd} (disabled)", After(shown, "tap #10"));
        Assert.Contains("[0] checkbox off · PRJ-1001 - Depot Upgrade · 04:00", After(shown, "tap Save", 2));
        // Each box lists its own day's details.
        Assert.Contains("list #9 (0 rows)", After(shown, "tap #7"));
        Assert.Contains("[0] checkbox off · PRJ-1001 - Depot Upgrade · 04:00", After(shown, "tap #6", 4));
        // The row opens on its own tab, date and values.
        Assert.Matches(@"tabs TbPage: 0 Project\*[\s\S]*date dpPrj " + Yesterday.ToString("yyyy-MM-dd") +
            @"[\s\S]*time TimeBkdHoursProj 04:00[\s\S]*entry txtPhaseName = ""PH10 - Design""", After(shown, "pick #9 0"));
        // 07:00-12:30 books five hours: the card's lunch is not booked.
        Assert.Contains("[0] checkbox off · PRJ-1001 - Depot Upgrade · 05:00", After(shown, "tap Save", 3));
        // Eight paid hours less the five booked leave 03:00.
        Assert.Contains("time ClockRemaining 03:00", After(shown, "tap #6", 5));
    }

    [Fact]
    public void CheckedDetailsAreDeletedOnlyFromAPendingCard()
    {
        // Books 07:00-12:00 and then 12:30-15:30 with code 1, tries to delete a row while the card
        // is Ready, then recalls the card, deletes one row and finally the rest after toggling #8.
        string shown = Run(NewCard.Concat(Indirect("07:00", "12:00")).Concat(Indirect("12:30", "15:30", 1))
            .Concat(new[] { "tap #6", "tap Ready", "toggle #9[0]", "tap #10",
                "tap #6", "tap Recall", "toggle #9[0]", "tap #10", "toggle #8", "tap #10", "tap #6" }).ToArray());
        // The second detail's save: 12:30 to 15:30 is three hours.
        Assert.Contains("[1] checkbox off · Meeting · 03:00", After(shown, "tap Save", 3));
        // A Ready card keeps its details.
        Assert.Contains("button #10 [delete.png]", After(shown, "toggle #9[0]"));
        // The third #10 tap, on the Ready card, deletes nothing.
        Assert.Contains("list #9 (2 rows)", After(shown, "tap #10", 3));
        string one = After(shown, "tap #10", 4);
        Assert.Matches(@"list #9 \(1 rows\)\s+\[0\] checkbox off · Meeting · 03:00", one);
        Assert.Contains("button #10 [add.png]", one);
        Assert.Contains("button #10 [delete.png]", After(shown, "toggle #8"));
        Assert.Contains("list #9 (0 rows)", After(shown, "tap #10", 5));
        // With no details left, all eight hours remain.
        Assert.Contains("time ClockRemaining 08:00", After(shown, "tap #6", 5));
    }

    [Fact]
    public void ACardRefusesZeroDurationAndAShorterDurationThanItsDetailsAndIsKeptOneADay()
    {
        // Saves in order: 1 zero duration, 2 back to 15:30, 3 the reopened card at 14:30, 4 the
        // detail, 5 the 12:00 clock-out, 6 today's card.
        string shown = Run(new[] { "tap #6", "tap #6", "time ClockOut 07:00", "tap Save", "answer Ok", "time ClockOut 15:30", "tap Save",
                // The day's card is opened again, so saving it changes it and makes no second card.
                "tap #6", "time ClockOut 14:30", "tap Save" }
            .Concat(Indirect("07:00", "14:30"))
            .Concat(new[] { "tap #6", "time ClockOut 12:00", "tap Save", "answer Ok", "back", "tap #6", "tap Delete", "answer Ok", "back",
                // A card with no details is deleted.
                "tap #7", "tap #7", "tap Save", "tap #7", "tap Delete" }).ToArray());
        Assert.Contains("! alert \"Warning\": \"Duration cannot be zero\"", After(shown, "tap Save"));
        Assert.Matches(Box(6, Yesterday, "08:00"), After(shown, "tap Save", 2));
        // 07:00 to 14:30 is 7.5 hours, and less lunch that is 07:00.
        Assert.Matches(Box(6, Yesterday, "07:00"), After(shown, "tap Save", 3));
        // A 12:00 clock-out leaves five hours, fewer than the seven booked by the 07:00-14:30
        // detail.
        Assert.Contains("Unable to Save. Time Details booked hours is greater than Duration hours", After(shown, "tap Save", 5));
        Assert.Contains("Unable to Delete. Time Details booked under the Time Card.", After(shown, "tap Delete"));
        Assert.Matches(Box(7, DateTime.Today, "08:00"), After(shown, "tap Save", 6));
        string deleted = After(shown, "tap Delete", 2);
        Assert.Matches(Box(7, DateTime.Today, "00:00"), deleted);
        Assert.Matches(Box(6, Yesterday, "07:00"), deleted);
    }

    [Fact]
    public void ADetailNeedsHoursWithinWhatRemainsNoOverlapAndEachTabsFields()
    {
        // After the two-hour project detail, six hours remain; a job detail from 09:00 to 16:30 is
        // 7.5 hours, less lunch seven, so it is too much, and 09:00-10:00 then fits.
        string shown = Run(NewCard.Concat(new[] { "tap #10", "tap Save", "answer Ok",
                "time TimeClkinHoursProj 07:00", "time TimeClkoutHoursProj 09:00",
                "tap Save", "answer Ok", "tap #2", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #3", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #4", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #6", "pick PickerList 0", "tap Save",
                "tap #10", "pick TbPage 1", "time TimeClkinHoursJob 08:00", "time TimeClkoutHoursJob 10:00",
                "tap Save", "answer Ok", "time TimeClkinHoursJob 09:00", "time TimeClkoutHoursJob 16:30",
                "tap Save", "answer Ok", "time TimeClkoutHoursJob 10:00",
                "tap Save", "answer Ok", "tap #2", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #3", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #4", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #6", "pick PickerList 0", "tap Save",
                "tap #10", "pick TbPage 2", "time TimeClkinHoursInD 10:00", "time TimeClkoutHoursInD 11:00",
                "tap Save", "answer Ok", "tap #2", "pick PickerList 0",
                "tap Save", "answer Ok", "tap #4", "pick PickerList 0", "tap Save" }).ToArray());
        // Entry i is checked on the screen after Save number i + 2, because the first Save is
        // NewCard's; null means the save went through and the weekly view came back.
        string?[] refusals = {
            "Booked hours cannot be zero",
            "Project ID Cannot be empty", "Phase ID Cannot be empty", "Phase Operation Cannot be empty", "Time Type Cannot be empty", null,
            // Against the 07:00-09:00 detail, then more than the six hours left, then the job tab's fields.
            "Time Details overlapping", "Booked hours exceeds Time Card Duration",
            "Job ID Cannot be empty", "Job Asm Cannot be empty", "Job Operation Cannot be empty", "Time Type Cannot be empty", null,
            "Indirect Code Cannot be empty", "Time Type Cannot be empty", null };
        for (int i = 0; i < refusals.Length; i++)
        {
            string screen = After(shown, "tap Save", i + 2);
            if (refusals[i] != null) Assert.Contains($"! alert \"Warning\": \"{refusals[i]}\"", screen);
            else Assert.Contains("── TimeWeeklyView", screen);
        }
        // The last Save is number refusals.Length + 1, and it lists the project, job and indirect
        // details in the order they were saved.
        Assert.Matches(@"\[0\] checkbox off · PRJ-1001 - Depot Upgrade · 02:00\s+\[1\] checkbox off · JOB-5001 · 01:00\s+\[2\] checkbox off · Training · 01:00",
            After(shown, "tap Save", refusals.Length + 1));
    }

    [Fact]
    public void CardsKeepTheirMinutesDetailsCrossMidnightOnANightCardAndTimeTypesFollowTheRole()
    {
        // The week opened from Home; E100's detail first as Crew Leader, then as Fitter; then E103's night card (22:00-06:00).
        string shown = Run(new[] { "pick menu 4", "tap View Time Detail", "tap #6", "tap #6",
                "time ClockIn 07:20", "time ClockOut 15:20", "tap Save", "tap #6", "back",
                "tap #10", "pick TbPage 2", "time TimeClkinHoursInD 07:20", "time TimeClkoutHoursInD 07:40", "tap #2", "pick PickerList 0",
                "tap #4", "back", "tap #3", "pick PickerList 1", "tap #4", "pick PickerList 0", "tap Save",
                "pick menu 5", "pick MasterListView 3", "tap Switch", "tap View Time Detail" }
            .Concat(NewCard).Concat(Indirect("22:00", "02:00")).Concat(Indirect("23:00", "01:00")).ToArray());
        // Reached from Home's menu, the card page sits three pages deep in the navigation.
        Assert.Contains("── AddTimeCardPageNew2 \"Add Time Card\"  (MasterDetailPage1 › navigation 3 deep)", After(shown, "tap #6", 2));
        Assert.Matches(@"time ClockIn 07:20[\s\S]*time ClockOut 15:20", After(shown, "tap #6", 3));
        // The first role is offered two time types; after row 1 of the #3 list is picked, only
        // Normal time is offered.
        Assert.Matches(@"list PickerList \(2 rows\)\s+\[0\] Normal time\s+\[1\] Overtime x1.5", After(shown, "tap #4"));
        Assert.Matches(@"list PickerList \(1 rows\)\s+\[0\] Normal time\n", After(shown, "tap #4", 2));
        // Minutes are kept: 07:20 to 07:40 books 00:20.
        Assert.Contains("[0] checkbox off · Training · 00:20", After(shown, "tap Save", 2));
        // 22:00 to 02:00 crosses midnight and books four hours; the 23:00-01:00 detail then
        // overlaps it.
        Assert.Contains("[0] checkbox off · Training · 04:00", After(shown, "tap Save", 4));
        Assert.Contains("! alert \"Warning\": \"Time Details overlapping\"", After(shown, "tap Save", 5));
    }

    [Fact]
    public void HoursLeftOnACardAreCountedToTheMinute()
    {
        // A 07:00-07:30 card booked 25 then 5 minutes (one more is refused); today's 07:00-15:30 booked one minute short.
        string shown = Run(new[] { "tap #6", "tap #6", "time ClockOut 07:30", "tap Save" }
            .Concat(Indirect("07:00", "07:25")).Concat(Indirect("07:25", "07:31")).Concat(new[] { "answer Ok", "back" })
            .Concat(Indirect("07:25", "07:30")).Concat(new[] { "tap #6", "tap Ready" })
            .Concat(new[] { "tap #7", "tap #7", "tap Save" }).Concat(Indirect("07:00", "07:20")).Concat(Indirect("07:20", "15:29"))
            .Concat(new[] { "tap #7", "tap Ready" }).ToArray());
        // The 07:00-07:30 card has no lunch inside it, so it lasts 30 minutes, and 25 booked
        // minutes plus 6 more is one minute too many.
        Assert.Contains("! alert \"Warning\": \"Booked hours exceeds Time Card Duration\"", After(shown, "tap Save", 3));
        Assert.Contains("[1] checkbox off · Training · 00:05", After(shown, "tap Save", 4));
        // The lookahead allows no alert anywhere after the weekly view, because 25 plus 5 minutes
        // fill the card exactly.
        Assert.Matches(@"^> tap Ready\n── TimeWeeklyView(?![\s\S]*! alert)", After(shown, "tap Ready"));
        // Today's 07:00-15:30 card pays eight hours; 20 minutes plus 07:20-15:29 less lunch (7:39)
        // book 7:59, one minute short.
        Assert.Contains("! alert \"Warning\": \"Time Details are incomplete. 0:01 hrs pending\"", After(shown, "tap Ready", 2));
    }
}
