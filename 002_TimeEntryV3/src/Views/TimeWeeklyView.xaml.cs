/*
 * Drives a strip of five day boxes above a list of time details for the selected day. Box 5 stands
 * for the view model's CurrentDate and box n for CurrentDate minus 5−n days. A tap sets
 * SelectedDate and CurrentBox, refilters through FilterList, re-highlights with SetStkColor and
 * leaves delete mode through ClearDeleteButton. Back and Next shift CurrentDate and SelectedDate
 * together by five days, between 25 days ago and today, and rebuild the boxes with SetStack. Row
 * check boxes and a select-all box swap the floating buttons between adding a detail and deleting
 * the marked rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;
using Application = Microsoft.Maui.Controls.Application;
namespace TimeEntryV3.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TimeWeeklyView : ContentPage
{
    /// <summary>
    /// Scale the highlighted day box grows to; the constructor sets 1.1, so the chosen box is drawn
    /// 10% larger.
    /// </summary>
    public double scaleValue;
    /// <summary>
    /// Duration in milliseconds of each ScaleTo in SetStkColor; the constructor sets 20.
    /// </summary>
    public uint animationLength;
    public TimeWeeklyView()
	{
        InitializeComponent();
        btnBack.Text = "<";
        btnNext.Text = ">";
        // The strip starts on today, so there is nothing after it to page to: an enabled Next
        // would move the selected day past today while the boxes stay put.
        btnNext.IsEnabled = false;
        scaleValue = 1.1;
        animationLength = 20;
        // Box 5 is the box for CurrentDate, so the strip opens with its last box highlighted.
        SetStkColor(5);

        // Whole days since the last sync, truncated: a gap of 2 days 23 hours counts as 2 and
        // raises no warning.
        var OutSyncDays = (DateTime.Now - Session.LastSyncDate).Days;
        // Gaps above this threshold are reported as "sync not done yet" instead of as a day count.
        // Gaps of 3 days up to the threshold get the day-count warning, and 0 to 2 days get no
        // alert. The warning waits for OnAppearing: an alert raised here is dropped, because the
        // page is navigated to (MasterDetailPage1 sets it as its Detail) before it has a window.
        if (OutSyncDays > 11000)
        {
            syncWarning = "Synchronization process is not done yet. Please sync now.";
        }
        else if (OutSyncDays > 2)
        {
            syncWarning = "Its been " + OutSyncDays + " days ever since last synced. Please sync now.";
        }
    }

    /// <summary>
    /// Pending last-sync warning; null means nothing is left to show.
    /// </summary>
    string syncWarning;


    /// <summary>
    /// Time of the previous back press in milliseconds; it starts at 0, so the first press always
    /// counts as the first of a pair.
    /// </summary>
    long lastPress;
    protected override bool OnBackButtonPressed()
    {
        // Milliseconds since DateTime's epoch, in the same unit as lastPress.
        long currentTicks = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        // A press more than 5000 ms after the previous one only shows the toast and returns true,
        // which consumes it. A second press within 5 s goes to the base handler. Example: presses
        // at t and t+3000 reach the base; presses at t and t+6000 both show the toast.
        if (currentTicks - lastPress > 5000)
        {
            DependencyService.Get<IToast>().Show("Press back again to exit");
            lastPress = currentTicks;
            return true;
        }
        else
        {
            return base.OnBackButtonPressed();
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        var context = BindingContext as TimeWeeklyViewModel;
        // A null CompanyName or SiteName concatenates as empty, leaving the separating space and
        // the other name.
        context.CompanySiteName = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
        // Refilters on every appearance, including returns from the pages this one pushes.
        context.FilterList();
        ClearDeleteButton();
        // The last-sync warning is shown once, the first time the page appears.
        if (syncWarning != null)
        {
            DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, syncWarning, "Ok");
            syncWarning = null;
        }
    }
    /// <summary>
    /// Box 1 is four days before CurrentDate: with CurrentDate on day D, SelectedDate becomes D−4
    /// at midnight. The other box handlers differ only in the offset and box number, down to box 5
    /// at D itself.
    /// </summary>
    private void TotalHoursProj_Tapped1(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        context.SelectedDate = context.CurrentDate.AddDays(-4).Date;
        context.CurrentBox = 1;
        context.FilterList();
        SetStkColor(1);
        ClearDeleteButton();
        tapCountFunc(1, context.SelectedDate.Date);
    }
    private void TotalHoursProj_Tapped2(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        context.SelectedDate = context.CurrentDate.AddDays(-3).Date;
        context.CurrentBox = 2;
        context.FilterList();
        SetStkColor(2);
        ClearDeleteButton();
        tapCountFunc(2, context.SelectedDate.Date);
    }

    private void TotalHoursProj_Tapped3(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        context.SelectedDate = context.CurrentDate.AddDays(-2).Date;
        context.CurrentBox = 3;
        context.FilterList();
        SetStkColor(3);
        ClearDeleteButton();
        tapCountFunc(3, context.SelectedDate.Date);
    }
    private void TotalHoursProj_Tapped4(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        context.SelectedDate = context.CurrentDate.AddDays(-1).Date;
        context.CurrentBox = 4;
        context.FilterList();
        SetStkColor(4);
        ClearDeleteButton();
        tapCountFunc(4, context.SelectedDate.Date);

    }

    private void TotalHoursProj_Tapped5(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        context.SelectedDate = context.CurrentDate.Date;
        context.CurrentBox = 5;
        context.FilterList();
        SetStkColor(5);
        ClearDeleteButton();
        tapCountFunc(5, context.SelectedDate.Date);
    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        // The strip moves first; the clamp below may then pull it back.
        context.CurrentDate = context.CurrentDate.AddDays(-5);
        if (this.btnBack.IsEnabled)
        {
            // SelectedDate moves by the same five days, so the selection stays on the same box
            // number and CurrentBox needs no change.
            context.SelectedDate = context.SelectedDate.AddDays(-5);
            context.FilterList();
            ClearDeleteButton();
        }
        // Stops at 25 days back. Starting from today, five presses give −5, −10, −15, −20 and −25;
        // the fifth pins CurrentDate to 25 days ago and disables Back.
        if (context.CurrentDate.Date <= DateTime.Now.AddDays(-25).Date)
        {
            context.CurrentDate = DateTime.Now.AddDays(-25);
            btnBack.IsEnabled = false;
        }

        // SetStack rebuilds the five boxes from the new CurrentDate; any move back leaves room to
        // go forward, so Next is enabled.
        context.SetStack(context.CurrentDate);
        btnNext.IsEnabled = true;

    }
    private void btnNext_Clicked(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        context.CurrentDate = context.CurrentDate.AddDays(5);
        if (this.btnNext.IsEnabled)
        {
            context.SelectedDate = context.SelectedDate.AddDays(5);
            context.FilterList();
            ClearDeleteButton();
        }

        // Reaching or passing today pins CurrentDate to now and disables Next, so the strip shows
        // no day after today. From −25 days, five presses reach today.
        if (context.CurrentDate.Date >= DateTime.Now.Date)
        {
            context.CurrentDate=DateTime.Now;
            btnNext.IsEnabled = false;
        }
        context.SetStack(context.CurrentDate);
        btnBack.IsEnabled = true;
    }

    /// <summary>
    /// Leaves delete mode: unticks select-all and shows the add buttons in place of the delete
    /// buttons. When the box was ticked, unticking raises chkDeleteAll_CheckedChanged, which clears
    /// every row's delete flag.
    /// </summary>
    public void ClearDeleteButton()
    {
        chkDeleteAll.IsChecked = false;
        fabBtnDeleteDetail.IsVisible = false;
        fabBtnAddDetail.IsVisible = true;
        fabBtnAddFrame.IsVisible = true;
        fabBtnDeleteFrame.IsVisible = false;
    }
    /// <summary>
    /// Counter identifying the latest SetStkColor call; each call increments it, and only the call
    /// whose number still matches after the shrink does the highlight.
    /// </summary>
    int stkColorRun;
    /// <summary>
    /// Greys all five boxes, then gives box stknum the #004b85 background and black text and scales
    /// it to scaleValue. A stknum outside 1 to 5 leaves every box grey.
    /// </summary>
    public async void SetStkColor(int stknum)
    {
            // Taken before the first await, so the number identifies this call when it resumes.
            int run = ++stkColorRun;
            StkFrameDay2.BackgroundColor = Colors.LightGray;
            StkFrameDay3.BackgroundColor = Colors.LightGray;
            StkFrameDay1.BackgroundColor = Colors.LightGray;
            StkFrameDay4.BackgroundColor = Colors.LightGray;
            StkFrameDay5.BackgroundColor = Colors.LightGray;

            Day1.TextColor = Colors.Gray;
            Date1.TextColor = Colors.Gray;
            status1.TextColor = Colors.Gray;
            Day2.TextColor = Colors.Gray;
            Date2.TextColor = Colors.Gray;
            status2.TextColor = Colors.Gray;
            Day3.TextColor = Colors.Gray;
            Date3.TextColor = Colors.Gray;
            status3.TextColor = Colors.Gray;
            Day4.TextColor = Colors.Gray;
            Date4.TextColor = Colors.Gray;
            status4.TextColor = Colors.Gray;
            Day5.TextColor = Colors.Gray;
            Date5.TextColor = Colors.Gray;
            status5.TextColor = Colors.Gray;

            // Every box first shrinks back to scale 1 over animationLength ms. Only then is the chosen
            // one enlarged, so exactly one box ends up enlarged.
            await Task.WhenAll(
                StkFrameDay1.ScaleTo(1, animationLength),
                StkFrameDay2.ScaleTo(1, animationLength),
                StkFrameDay3.ScaleTo(1, animationLength),
                StkFrameDay4.ScaleTo(1, animationLength),
                StkFrameDay5.ScaleTo(1, animationLength));
            // A tap on another box while this run waited started a newer run, which highlights.
            if (run != stkColorRun)
                return;
        switch (stknum)
        {
            case 1:
                StkFrameDay1.BackgroundColor = Color.FromArgb("#004b85");
                Day1.TextColor = Colors.Black;
                Date1.TextColor = Colors.Black;
                status1.TextColor = Colors.Black;
                await StkFrameDay1.ScaleTo(scaleValue, animationLength);
                break;
            case 2:
                StkFrameDay2.BackgroundColor = Color.FromArgb("#004b85");
                Day2.TextColor = Colors.Black;
                Date2.TextColor = Colors.Black;
                status2.TextColor = Colors.Black;
                await StkFrameDay2.ScaleTo(scaleValue, animationLength);
                break;
            case 3:
                StkFrameDay3.BackgroundColor = Color.FromArgb("#004b85");
                Day3.TextColor = Colors.Black;
                Date3.TextColor = Colors.Black;
                status3.TextColor = Colors.Black;
                await StkFrameDay3.ScaleTo(scaleValue, animationLength);
                break;
            case 4:
                StkFrameDay4.BackgroundColor = Color.FromArgb("#004b85");
                Day4.TextColor = Colors.Black;
                Date4.TextColor = Colors.Black;
                status4.TextColor = Colors.Black;
                await StkFrameDay4.ScaleTo(scaleValue, animationLength);
                break;
            case 5:
                StkFrameDay5.BackgroundColor = Color.FromArgb("#004b85");
                Day5.TextColor = Colors.Black;
                Date5.TextColor = Colors.Black;
                status5.TextColor = Colors.Black;
                await StkFrameDay5.ScaleTo(scaleValue, animationLength);
                break;
        }

    }
    /// <summary>
    /// ItemSelected is also raised with a null item when the selection is cleared; that case is
    /// ignored.
    /// </summary>
    private void TimeDetailList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem == null)
            return;
        var selitems = e.SelectedItem as TimeWeeklyPageView;
        // Opens the detail page for the tapped row, identified by its AutoID.
        Navigation.PushAsync(new AddDetailsPageNew2(selitems.AutoID));
    }
    private void fabBtnAddDetail_Clicked(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        var TimeCardList = context.GetTimeCardList();
        // First card matching the session's company, employee and the selected date;
        // FirstOrDefault yields 0 when none matches, which is read as no card.
        int timeCardID = TimeCardList.Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID && x.ClockInDate.Date == context.SelectedDate.Date).Select(x => x.TimeCardID).FirstOrDefault();
        if (timeCardID != 0)
        {
            // Status and remaining hours come from the same first matching card, through the same
            // filter.
            var tcStatus = TimeCardList.Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID && x.ClockInDate.Date == context.SelectedDate.Date).Select(x => x.TimeCardStatus).FirstOrDefault();
            decimal remainingHours = TimeCardList.Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID && x.ClockInDate.Date == context.SelectedDate.Date).Select(x => x.RemainingHours).FirstOrDefault();

            // A card that is Ready or Submitted takes no new details; any other status opens the
            // add page with the date, card ID and remaining hours.
            if (tcStatus == "Ready" || tcStatus == "Submitted")
            {
                DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "Time Card Already Submitted", "Ok");
            }
            else
            {
                Navigation.PushAsync(new AddDetailsPageNew2(context.SelectedDate, timeCardID, remainingHours, false, "", null));
            }

        }
        else
        {
            DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "Time Card is not available on this date", "Ok");
        }
    }

    /// <summary>
    /// Handler for a row's check box: e.Value picks the branch, while the counts read every row's
    /// delete flag.
    /// </summary>
    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var RecItems = TimeDetailList.ItemsSource.Cast<TimeWeeklyPageView>().ToList();
        if (e.Value == true)
        {
            fabBtnAddDetail.IsVisible = false;
            fabBtnDeleteDetail.IsVisible = true;
            fabBtnAddFrame.IsVisible = false;
            fabBtnDeleteFrame.IsVisible = true;

            // Counts unmarked rows. Zero means every row is marked, so select-all is ticked to
            // match, which raises chkDeleteAll_CheckedChanged and marks all rows again.
            int allchk = 0;
            if (RecItems != null)
            {
                foreach (var data in RecItems)
                {
                    if (data.delete == false)
                    {
                        allchk = allchk + 1;
                    }
                }
            }
            if (allchk == 0)
            {
                chkDeleteAll.IsChecked = true;
            }
        }
        if (e.Value == false)
        {
            // Counts rows still marked, and delete mode ends when none are left. Example: with two
            // marked rows, unticking one leaves a count of 1, and the delete buttons stay.
            int alluncheck = 0;
            if (RecItems != null)
            {
                foreach (var data in RecItems)
                {
                    if (data.delete == true)
                    {
                        alluncheck = alluncheck + 1;
                    }
                }
            }
            if (alluncheck == 0)
            {
                chkDeleteAll.IsChecked = false;
                fabBtnDeleteDetail.IsVisible = false;
                fabBtnAddDetail.IsVisible = true;
                fabBtnAddFrame.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Select-all: sets every row's delete flag to the box's value and swaps the floating buttons
    /// to match.
    /// </summary>
    private void chkDeleteAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        var RecItems = TimeDetailList.ItemsSource.Cast<TimeWeeklyPageView>().ToList();
        if (RecItems != null)
        {
            if (e.Value == true)
            {
                fabBtnAddDetail.IsVisible = false;
                fabBtnDeleteDetail.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = true;
                fabBtnAddFrame.IsVisible = false;

                foreach (var data in RecItems)
                {
                    data.delete = true;
                }
            }
            else
            {
                fabBtnDeleteDetail.IsVisible = false;
                fabBtnAddDetail.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = false;
                fabBtnAddFrame.IsVisible = true;

                foreach (var data in RecItems)
                {
                    data.delete = false;
                }
            }
        }
        // Hands the list with its updated flags back to the view model as TimeDetailsSource.
        context.TimeDetailsSource = RecItems;
    }

    private void fabBtnDeleteDetail_Clicked(object sender, EventArgs e)
    {
        var context = BindingContext as TimeWeeklyViewModel;
        // AutoIDs of the marked rows; three rows with two marked give a list of two IDs.
        List<int> DetailIdList = TimeDetailList.ItemsSource.Cast<TimeWeeklyPageView>().ToList().Where(x => x.delete == true).Select(x => x.AutoID).ToList();
        context.DeleteTimeDetailsCommand.Execute(DetailIdList);
        // Refilters after running the delete command, then clears the view model's Delete flag and
        // restores the add buttons.
        context.FilterList();
        context.Delete = false;
        fabBtnDeleteDetail.IsVisible = false;
        fabBtnAddDetail.IsVisible = true;
        fabBtnDeleteFrame.IsVisible = false;
        fabBtnAddFrame.IsVisible = true;
    }
}
