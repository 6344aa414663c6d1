/*
 * Shows a five-day strip of day boxes ending on a chosen date, plus a list of time-detail rows for
 * the selected day. OnAppearing loads time cards and time details from the TimeDisplayViewModel in
 * BindingContext, turns each detail into a TimeDetailsPageView row, and sets the strip to end on
 * today with box 5 selected. SetStack fills each box's date, weekday, hours and status from the
 * time cards through getHours, and SetStkColor highlights one box. Each TotalHoursProj_Tapped
 * handler rebuilds the rows, filters them to its box's date, and records that date in
 * SelectedDate. CurrentDate anchors the strip, and box n stands for CurrentDate minus (5 - n)
 * days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using static System.Net.Mime.MediaTypeNames;
using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using System.Dynamic;
using DatePicker = Microsoft.Maui.Controls.DatePicker;

namespace TimeEntryV3.Views;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TimeDetailViews : ContentPage
{
    /// <summary>
    /// Time cards from the view model; getHours reads hours and status per day from this list, so
    /// it must be loaded before SetStack runs.
    /// </summary>
    List<TimeCard> timeCardList = null;
    List<TimeDetails> timedetailsList = null;
    /// <summary>
    /// Display rows rebuilt from timedetailsList on every load or tap; each tap handler filters
    /// this list by date.
    /// </summary>
    private List<TimeDetailsPageView> timedetailPageView = null;
    /// <summary>
    /// Date shown in box 5, the rightmost box; OnAppearing resets it to now each time the page
    /// appears.
    /// </summary>
    public DateTime CurrentDate { get; set; }
    /// <summary>
    /// Number of the highlighted box, 1 to 5, matching the stknum passed to SetStkColor.
    /// </summary>
    public int CurrentBox { get; set; }
    /// <summary>
    /// Scale factor for the highlighted box; 1.1 makes it 10% larger than the others, which are
    /// returned to scale 1.
    /// </summary>
    public double scaleValue;
    /// <summary>
    /// Length of each ScaleTo animation in milliseconds.
    /// </summary>
    public uint animationLength;
    public DateTime SelectedDate { get; set; }

    public int tapCount = 0;
    public int prevTap = 0;
    public bool isButtonClk = false;

    public TimeDetailViews()
	{
        InitializeComponent();
        // The row factory holds a reference to this page through root, so every row created by the
        // template can reach the page.
        TimeDetailList.ItemTemplate = new DataTemplate(new RowTemplate { root = this }.LoadDataTemplate);
        // Decoding the HTML entities gives the plain "<" and ">" characters for the back and next
        // buttons.
        btnBack.Text = WebUtility.HtmlDecode("&lt;");
        btnNext.Text = WebUtility.HtmlDecode("&gt;");
        scaleValue = 1.1;
        animationLength = 20;
    }
    protected override void OnAppearing()
    {
        // Repeats the constructor's setup, so the template, button texts and animation values are
        // in place again before the data is loaded.
        InitializeComponent();
        TimeDetailList.ItemTemplate = new DataTemplate(new RowTemplate { root = this }.LoadDataTemplate);
        btnBack.Text = WebUtility.HtmlDecode("&lt;");
        btnNext.Text = WebUtility.HtmlDecode("&gt;");
        scaleValue = 1.1;
        animationLength = 20;
        base.OnAppearing();
      
        // The null-conditional Trim calls turn a null name into an empty string, so with both
        // names null the label shows a single space.
        lblCompanySite.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
        // BindingContext must be a TimeDisplayViewModel; otherwise Data is null and the next line
        // throws.
        var Data = this.BindingContext as TimeDisplayViewModel;
        timeCardList = Data.GetTimeCardList();
        timedetailsList = Data.GetTimeDetailsList();
        timedetailPageView = new List<TimeDetailsPageView>();
        foreach (TimeDetails timedetails in timedetailsList)
        {
            timedetailPageView.Add(new TimeDetailsPageView()
            {

                AutoID = timedetails.TimeDetailID,
                TimeCardID = timedetails.TimeCardID,
                Project = timedetails.ProjectName + timedetails.JobNum + timedetails.IndirectCodeDesc,
                Hours = timedetails.LaborHours.ToString("N2") + " hrs",
                location = timedetails.Company,
                TimeDate = timedetails.ClockInDate.Date,
                delete = false
            });
        }
       // Clearing ItemsSource first makes the list drop its old rows before the new list is bound.
       TimeDetailList.ItemsSource = null;
       TimeDetailList.ItemsSource = timedetailPageView;
       // Box 5 shows today, and boxes 1 to 4 show the four days before it.
       CurrentDate = System.DateTime.Now;
       SelectedDate = CurrentDate;
       SetStack(CurrentDate);
       // SetStkColor is not awaited, so CurrentBox and the checkbox are set while the highlight
       // animation is still running.
       SetStkColor(5);
       CurrentBox = 5;
       chkDeleteAll.IsChecked = false;
    }
    /// <summary>
    /// Rebuilds the rows from the view model and binds the full, unfiltered list, but leaves
    /// CurrentDate, the selected box and the day strip as they are.
    /// </summary>
    private void RefreshPage()
    {
        lblCompanySite.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();

        var Data = this.BindingContext as TimeDisplayViewModel;
        timeCardList = Data.GetTimeCardList();
        timedetailsList = Data.GetTimeDetailsList();
        timedetailPageView = new List<TimeDetailsPageView>();
        foreach (TimeDetails timedetails in timedetailsList)
        {
            timedetailPageView.Add(new TimeDetailsPageView()
            {

                AutoID = timedetails.TimeDetailID,
                TimeCardID = timedetails.TimeCardID,
                Project = timedetails.ProjectName + timedetails.JobNum + timedetails.IndirectCodeDesc,
                Hours = timedetails.LaborHours.ToString("N2") + " hrs",
                location = timedetails.Company,
                TimeDate = timedetails.ClockInDate.Date,
                delete = false
            });
        }
        TimeDetailList.ItemsSource = timedetailPageView;
    }
    void HideStack()
    {
    }
    /// <summary>
    /// Fills boxes 5 down to 1 with dateTime and the four days before it; if dateTime is a Friday,
    /// box 1 is the Monday and the range label reads from Monday's date to Friday's.
    /// </summary>
    void SetStack(System.DateTime dateTime)
    {
        decimal decihours = 0;
        string firstMonth = "";
        string lastMonth = "";
        //Set Stack Details        
        {
            Date5.Text = string.Format("{0}", dateTime.ToString("dd"));
            // Only box 5 and box 1 add to the range label, as "MMM dd" strings joined by " - " at
            // the end.
            lastMonth = string.Format("{0} {1}", dateTime.ToString("MMM"), dateTime.ToString("dd"));
            Day5.Text = dateTime.ToString("ddd");
            string status = "";
            // The hours text and status come from the first time card dated on that day; decihours
            // is overwritten for every box and not read here.
            hrs5.Text = getHours(dateTime, out decihours, out status);
            status5.Text = status;
            hrs5.TextColor = Colors.DarkGray;
            // Ready shows orange and Submitted shows blue; Pending, a null status on days with no
            // card, and any other value stay dark gray.
            if (status == "Ready") { hrs5.TextColor = Colors.Orange; }
            if (status == "Submitted") { hrs5.TextColor = Colors.Blue; }
            if (status == "Pending") { hrs5.TextColor = Colors.DarkGray; }
        }
        //StkDay4
        {
            Date4.Text = string.Format("{0}", dateTime.AddDays(-1).ToString("dd"));
            Day4.Text = dateTime.AddDays(-1).ToString("ddd");
            string status = "";
            hrs4.Text = getHours(dateTime.AddDays(-1), out decihours, out status);
            status4.Text = status;
            hrs4.TextColor = Colors.DarkGray;
            if (status == "Ready") { hrs4.TextColor = Colors.Orange; }
            if (status == "Submitted") { hrs4.TextColor = Colors.Blue; }
            if (status == "Pending") { hrs4.TextColor = Colors.DarkGray; }
        }
        //StkDay3
        {
            Date3.Text = string.Format("{0}", dateTime.AddDays(-2).ToString("dd"));
            Day3.Text = dateTime.AddDays(-2).ToString("ddd");
            string status = "";
            hrs3.Text = getHours(dateTime.AddDays(-2), out decihours, out status);
            status3.Text = status;
            hrs3.TextColor = Colors.DarkGray;
            if (status == "Ready") { hrs3.TextColor = Colors.Orange; }
            if (status == "Submitted") { hrs3.TextColor = Colors.Blue; }
            if (status == "Pending") { hrs3.TextColor = Colors.DarkGray; }
        }
        //StkDay2
        {
            Date2.Text = string.Format("{0}", dateTime.AddDays(-3).ToString("dd"));
            Day2.Text = dateTime.AddDays(-3).ToString("ddd");
            string status = "";
            hrs2.Text = getHours(dateTime.AddDays(-3), out decihours, out status);
            status2.Text = status;
            hrs2.TextColor = Colors.DarkGray;
            if (status == "Ready") { hrs2.TextColor = Colors.Orange; }
            if (status == "Submitted") { hrs2.TextColor = Colors.Blue; }
            if (status == "Pending") { hrs2.TextColor = Colors.DarkGray; }
        }
        //StkDay1
        {
            Date1.Text = string.Format("{0}", dateTime.AddDays(-4).ToString("dd"));
            firstMonth = string.Format("{0} {1}", dateTime.AddDays(-4).ToString("MMM"), dateTime.AddDays(-4).ToString("dd"));
            Day1.Text = dateTime.AddDays(-4).ToString("ddd");
            string status = "";
            hrs1.Text = getHours(dateTime.AddDays(-4), out decihours, out status);
            status1.Text = status;
            hrs1.TextColor = Colors.DarkGray;
            if (status == "Ready") { hrs1.TextColor = Colors.Orange; }
            if (status == "Submitted") { hrs1.TextColor = Colors.Blue; }
            if (status == "Pending") { hrs1.TextColor = Colors.DarkGray; }

        }
        lblWeekList.Text = firstMonth + " - " + lastMonth;
    }
    /// <summary>
    /// Finds the first time card whose clock-in date matches dateTime's date and returns its
    /// Duration as a two-digit hours string. If no card matches, Duration falls back to 0 and
    /// status to null. Other cards on the same day are ignored.
    /// </summary>
    private string getHours(System.DateTime dateTime, out decimal decihours, out string status)
    {
        decihours = 0;
        decimal hours = timeCardList.
                    Where(x => x.ClockInDate.Date == dateTime.Date).
                    Select(x => x.Duration).
                    FirstOrDefault();
        status = timeCardList.
                    Where(x => x.ClockInDate.Date == dateTime.Date).
                    Select(x => x.TimeCardStatus).
                    FirstOrDefault();
        decihours = hours;
        // Converting to hours and reading TotalHours back gives the same number, which is then
        // formatted: 7.5 becomes "07.50", 0 becomes "00.00", and 12.25 stays "12.25".
        return TimeSpan.FromHours(Convert.ToDouble(hours)).TotalHours.ToString("00.00");
    }
    /// <summary>
    /// Counter of SetStkColor calls; each call takes the next value and compares it after its first
    /// await to tell whether a newer call has started since.
    /// </summary>
    int stkColorRun;
    public async void SetStkColor(int stknum)
    {
        int run = ++stkColorRun;
        // The reset runs at once on every call, before any await, so a newer call clears the
        // previous highlight straight away.
        StkFrameDay2.BackgroundColor = Colors.LightGray;
        StkFrameDay3.BackgroundColor = Colors.LightGray;
        StkFrameDay1.BackgroundColor = Colors.LightGray;
        StkFrameDay4.BackgroundColor = Colors.LightGray;
        StkFrameDay5.BackgroundColor = Colors.LightGray;
        Day1.TextColor = Colors.Gray; Date1.TextColor = Colors.Gray; status1.TextColor = Colors.Gray;
        Day2.TextColor = Colors.Gray; Date2.TextColor = Colors.Gray; status2.TextColor = Colors.Gray;
        Day3.TextColor = Colors.Gray; Date3.TextColor = Colors.Gray; status3.TextColor = Colors.Gray;
        Day4.TextColor = Colors.Gray; Date4.TextColor = Colors.Gray; status4.TextColor = Colors.Gray;
        Day5.TextColor = Colors.Gray; Date5.TextColor = Colors.Gray; status5.TextColor = Colors.Gray;

        // SetStkColor is async void and callers do not await it, so the caller goes on filling the
        // list while these animations run. A second tap before they finish starts a newer run, and
        // this one then stops, so only the newest box is highlighted.
        await Task.WhenAll(
            StkFrameDay1.ScaleTo(1, animationLength),
            StkFrameDay2.ScaleTo(1, animationLength),
            StkFrameDay3.ScaleTo(1, animationLength),
            StkFrameDay4.ScaleTo(1, animationLength),
            StkFrameDay5.ScaleTo(1, animationLength));
        if (run != stkColorRun)
            return;



        // A stknum outside 1 to 5 matches no case, so every box stays gray and at scale 1.
        switch (stknum)
        {
            case 1:
                // The selected box gets the dark blue background, black text and the enlarged
                // scale.
                StkFrameDay1.BackgroundColor = Color.FromArgb("#004b85"); //DarkBlue;
                Day1.TextColor = Colors.Black; Date1.TextColor = Colors.Black; status1.TextColor = Colors.Black;
                await StkFrameDay1.ScaleTo(scaleValue, animationLength);
                break;
            case 2:
                StkFrameDay2.BackgroundColor = Color.FromArgb("#004b85"); //DarkBlue;
                Day2.TextColor = Colors.Black; Date2.TextColor = Colors.Black; status2.TextColor = Colors.Black;
                await StkFrameDay2.ScaleTo(scaleValue, animationLength);
                break;
            case 3:
                StkFrameDay3.BackgroundColor = Color.FromArgb("#004b85"); //DarkBlue;
                Day3.TextColor = Colors.Black; Date3.TextColor = Colors.Black; status3.TextColor = Colors.Black;
                await StkFrameDay3.ScaleTo(scaleValue, animationLength);
                break;
            case 4:
                StkFrameDay4.BackgroundColor = Color.FromArgb("#004b85"); //DarkBlue;
                Day4.TextColor = Colors.Black; Date4.TextColor = Colors.Black; status4.TextColor = Colors.Black;
                await StkFrameDay4.ScaleTo(scaleValue, animationLength);
                break;
            case 5:
                StkFrameDay5.BackgroundColor = Color.FromArgb("#004b85"); //DarkBlue;
                Day5.TextColor = Colors.Black; Date5.TextColor = Colors.Black; status5.TextColor = Colors.Black;
                await StkFrameDay5.ScaleTo(scaleValue, animationLength);
                break;
        }

    }

    /// <summary>
    /// Box 1 handler: reloads the detail rows from the view model and shows only the rows dated
    /// four days before CurrentDate. The time cards and the day strip are not reloaded here.
    /// </summary>
    private void TotalHoursProj_Tapped1(object sender, EventArgs e)
    {

        try
        {
            var Data = BindingContext as TimeDisplayViewModel;
            timedetailsList = Data.GetTimeDetailsList();
            // Every row is rebuilt with delete set to false, so any delete marks on the previous
            // rows are lost.
            timedetailPageView = new List<TimeDetailsPageView>();
            foreach (TimeDetails timedetails in timedetailsList)
            {
                timedetailPageView.Add(new TimeDetailsPageView()
                {

                    AutoID = timedetails.TimeDetailID,
                    TimeCardID = timedetails.TimeCardID,
                    Project = timedetails.ProjectName + timedetails.JobNum + timedetails.IndirectCodeDesc,
                    Hours = timedetails.LaborHours.ToString("N2") + " hrs",
                    location = timedetails.Company,
                    TimeDate = timedetails.ClockInDate.Date,
                    delete = false
                });
            }
          
            CurrentBox = 1;
            SetStkColor(1);
            // Where is deferred, so ItemsSource receives the query itself, and the Count call
            // below runs the filter again on its own.
            var timeDetails = timedetailPageView.
                Where(x => x.TimeDate.Date == this.CurrentDate.AddDays(-4).Date);
            TimeDetailList.ItemsSource = timeDetails;
            // The delete-all checkbox is shown only when the selected day has at least one row.
            if (timeDetails.Count() > 0)
            {
                chkDeleteAll.IsVisible = true;
            }
            else
            {
                chkDeleteAll.IsVisible = false;
            }
            // SelectedDate is set to midnight of the box's day, unlike OnAppearing, which stores
            // the current time.
            SelectedDate = this.CurrentDate.AddDays(-4).Date;

            int vm = 1;
            System.DateTime dt = this.CurrentDate.AddDays(-4).Date;
            // vm passes this box's number together with its date.
            tapCountFunc(vm, dt);
        }
        catch
        (Exception ex)
        {
            // Any exception in the handler is shown in an alert with its message; the alert is not
            // awaited, so the handler returns at once.
            DisplayAlert(TimeEntryV3.Resources.MessageTitle.Error, ex.Message, "ok");
        }

    }
    /// <summary>
    /// Box 2 handler: same steps as box 1, for the day three days before CurrentDate.
    /// </summary>
    private void TotalHoursProj_Tapped2(object sender, EventArgs e)
    {
        try
        {
            var Data = BindingContext as TimeDisplayViewModel;
            timedetailsList = Data.GetTimeDetailsList();
            timedetailPageView = new List<TimeDetailsPageView>();
            foreach (TimeDetails timedetails in timedetailsList)
            {
                timedetailPageView.Add(new TimeDetailsPageView()
                {

                    AutoID = timedetails.TimeDetailID,
                    TimeCardID = timedetails.TimeCardID,
                    Project = timedetails.ProjectName + timedetails.JobNum + timedetails.IndirectCodeDesc,
                    Hours = timedetails.LaborHours.ToString("N2") + " hrs",
                    location = timedetails.Company,
                    TimeDate = timedetails.ClockInDate.Date,
                    delete = false
                });
            }

            CurrentBox = 2;
            SetStkColor(2);
            var timeDetails = timedetailPageView.
                Where(x => x.TimeDate.Date == this.CurrentDate.AddDays(-3).Date);
            TimeDetailList.ItemsSource = timeDetails;
            if (timeDetails.Count() > 0)
            {
                chkDeleteAll.IsVisible = true;
            }
            else
            {
                chkDeleteAll.IsVisible = false;
            }
            SelectedDate = this.CurrentDate.AddDays(-3).Date;

            int vm = 2;
            System.DateTime dt = this.CurrentDate.AddDays(-3).Date;
            tapCountFunc(vm, dt);
        }
        catch
        (Exception ex)
        {
            DisplayAlert(TimeEntryV3.Resources.MessageTitle.Error, ex.Message, "ok");
        }

    }
    /// <summary>
    /// Box 3 handler: same steps as box 1, for the day two days before CurrentDate.
    /// </summary>
    private void TotalHoursProj_Tapped3(object sender, EventArgs e)
    {
        try
        {
            var Data = BindingContext as TimeDisplayViewModel;
            timedetailsList = Data.GetTimeDetailsList();
            timedetailPageView = new List<TimeDetailsPageView>();
            foreach (TimeDetails timedetails in timedetailsList)
            {
                timedetailPageView.Add(new TimeDetailsPageView()
                {

                    AutoID = timedetails.TimeDetailID,
                    TimeCardID = timedetails.TimeCardID,
                    Project = timedetails.ProjectName + timedetails.JobNum + timedetails.IndirectCodeDesc,
                    Hours = timedetails.LaborHours.ToString("N2") + " hrs",
                    location = timedetails.Company,
                    TimeDate = timedetails.ClockInDate.Date,
                    delete = false
                });
            }
          
            CurrentBox = 3;
            SetStkColor(3);
            var timeDetails = timedetailPageView.
                Where(x => x.TimeDate.Date == this.CurrentDate.AddDays(-2).Date);
            TimeDetailList.ItemsSource = timeDetails;
            if (timeDetails.Count() > 0)
            {
                chkDeleteAll.IsVisible = true;
            }
            else
            {
                chkDeleteAll.IsVisible = false;
            }
            SelectedDate = this.CurrentDate.AddDays(-2).Date;

            int vm = 3;
            System.DateTime dt = this.CurrentDate.AddDays(-2).Date;
            tapCountFunc(vm, dt);
        }
        catch
        (Exception ex)
        {
            DisplayAlert(TimeEntryV3.Resources.MessageTitle.Error, ex.Message, "ok");
        }

    }
}
