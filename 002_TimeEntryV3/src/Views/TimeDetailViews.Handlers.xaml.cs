/*
 * Handles taps and clicks on a page that lists time details for one day at a time. A day-box tap
 * rebuilds the rows from the view model and filters them to one date. The back and next buttons
 * shift a five-day window and replay the active box. Checkboxes switch the page between add mode
 * and delete mode. The handlers share the page fields CurrentBox, CurrentDate, SelectedDate,
 * timedetailPageView and isButtonClk. Box taps set CurrentBox and SelectedDate, which the add
 * button and setCurrentDay read later, and the buttons set isButtonClk so their replay is not
 * counted as a tap.
 */
using Newtonsoft.Json;
using TimeEntryV3.Models;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;

namespace TimeEntryV3.Views;

public partial class TimeDetailViews
{
    /// <summary>
    /// Box 4 shows the day before CurrentDate. Each tap rebuilds timedetailPageView from scratch,
    /// so every delete flag starts false again.
    /// </summary>
    private void TotalHoursProj_Tapped4(object sender, EventArgs e)
    {
        try
        {
            var vm = BindingContext as TimeDisplayViewModel;
            timedetailsList = vm.GetTimeDetailsList();
            timedetailPageView = new List<TimeDetailsPageView>();
            foreach (var item in timedetailsList)
            {
                // Project joins the three parts with no separator. Hours uses two decimals, so 7.5
                // labour hours becomes "7.50 hrs".
                timedetailPageView.Add(new TimeDetailsPageView
                {
                    AutoID = item.TimeDetailID,
                    TimeCardID = item.TimeCardID,
                    Project = item.ProjectName + item.JobNum + item.IndirectCodeDesc,
                    Hours = item.LaborHours.ToString("N2") + " hrs",
                    location = item.Company,
                    TimeDate = item.ClockInDate.Date,
                    delete = false
                });
            }
            CurrentBox = 4;
            SetStkColor(CurrentBox);
            // Rows are matched by calendar date only. The query is deferred, so Count and the list
            // view each enumerate it.
            var timedetails =
                timedetailPageView.Where(x => x.TimeDate.Date == CurrentDate.AddDays(-1).Date);
            TimeDetailList.ItemsSource = timedetails;
            if (timedetails.Count() > 0)
                chkDeleteAll.IsVisible = true;
            else
                chkDeleteAll.IsVisible = false;
            // SelectedDate is set before tapCountFunc runs, and fabBtnAddDetail_Clicked later uses
            // it to find the day's time card.
            SelectedDate = CurrentDate.AddDays(-1).Date;
            tapCountFunc(CurrentBox, CurrentDate.AddDays(-1).Date);
        }
        catch (Exception ex)
        {
            // A null view model or a failure inside the loop lands here and is shown as an alert
            // rather than thrown.
            DisplayAlert(MessageTitle.Error, ex.Message, "ok");
        }
    }
    /// <summary>
    /// Box 5 shows CurrentDate itself and otherwise follows the same steps as box 4.
    /// </summary>
    private void TotalHoursProj_Tapped5(object sender, EventArgs e)
    {
        try
        {
            var vm = BindingContext as TimeDisplayViewModel;
            timedetailsList = vm.GetTimeDetailsList();
            timedetailPageView = new List<TimeDetailsPageView>();
            foreach (var item in timedetailsList)
            {
                timedetailPageView.Add(new TimeDetailsPageView
                { 
                    AutoID=item.TimeDetailID,
                    TimeCardID=item.TimeCardID,
                    Project=item.ProjectName + item.JobNum + item.IndirectCodeDesc,
                    Hours= item.LaborHours.ToString("N2")+" hrs",
                    location=item.Company,
                    TimeDate= item.ClockInDate.Date,
                    delete=false
                });
            }
            CurrentBox = 5;
            SetStkColor(CurrentBox);
            var timedetails =
                timedetailPageView.Where(x => x.TimeDate.Date == CurrentDate.Date);
            TimeDetailList.ItemsSource = timedetails;
            if (timedetails.Count() > 0)
                chkDeleteAll.IsVisible = true;
            else
                chkDeleteAll.IsVisible = false;
            SelectedDate = CurrentDate.Date;
            tapCountFunc(CurrentBox, CurrentDate.Date);
        }
        catch (Exception ex)
        {
            DisplayAlert(MessageTitle.Error, ex.Message, "ok");
        }
    }
    /// <summary>
    /// Writes fixed weekday and date labels into the five header boxes, whatever CurrentDate holds.
    /// </summary>
    private void Next_Tapped(object sender, EventArgs e)
    {
        Day1.Text = "Tue";
        Day2.Text = "wed";
        Day3.Text = "Thu";
        Day4.Text = "fri";
        Day5.Text = "sat";
        Date1.Text = "Sep 25";
        Date2.Text = "Sep 26";
        Date3.Text = "Sep 27";
        Date4.Text = "Sep 28";
        Date5.Text = "Sep 29";


    }

    /// <summary>
    /// Replays the handler of the active box so the list follows a new CurrentDate. Any value
    /// outside 1 to 5 falls back to box 5.
    /// </summary>
    private void setCurrentDay(object sender, EventArgs e)
    {
        switch (CurrentBox)
        {
                case 1:
                    TotalHoursProj_Tapped1(sender, e);
                    break;
                case 2:
                    TotalHoursProj_Tapped2(sender, e);
                    break;
                case 3:
                    TotalHoursProj_Tapped3(sender, e);
                    break;
                case 4:
                    TotalHoursProj_Tapped4(sender, e);
                    break;
                case 5:
                    TotalHoursProj_Tapped5(sender, e);
                    break;
                default:
                    TotalHoursProj_Tapped5(sender, e);
                    break;
            }
    }

    private void btnBack_Clicked(object sender, EventArgs e)
    {
        // For example, if today is the 20th and CurrentDate is the 12th, stepping back gives the
        // 7th. That is on or before the 10th, so CurrentDate becomes now minus ten days and back
        // is disabled.
        CurrentDate = CurrentDate.AddDays(-5);
        DateTime dt = CurrentDate.Date;
        if (dt <= DateTime.Now.AddDays(-10).Date)
        {
            CurrentDate = DateTime.Now.AddDays(-10);
            btnBack.IsEnabled = false;
        }
        SetStack(CurrentDate);
        btnNext.IsEnabled = true;
        // Set before the replay so tapCountFunc skips counting this call; tapCountFunc then clears
        // it.
        isButtonClk = true;
        setCurrentDay(sender, e);
    }

    private void btnNext_Clicked(object sender, EventArgs e)
    {
        // For example, if today is the 20th and CurrentDate is the 17th, stepping forward gives
        // the 22nd. That is clamped to now, and next is disabled.
        CurrentDate = CurrentDate.AddDays(5);
        if (CurrentDate.Date >= DateTime.Now.Date)
        {
            CurrentDate = DateTime.Now;
            btnNext.IsEnabled = false;
        }
        SetStack(CurrentDate);
        btnBack.IsEnabled = true;
        isButtonClk = true;
        setCurrentDay(sender, e);
    }

    private void TimeDetailList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem == null)
            return;
        // Opens the detail editor for the chosen row by its TimeDetailID.
        int autoid = (e.SelectedItem as TimeDetailsPageView).AutoID;
        Navigation.PushAsync(new AddDetailsPageNew2(autoid));
    }

    private void fabBtnAddDetail_Clicked(object sender, EventArgs e)
    {
        // FirstOrDefault yields 0 when no time card has that clock-in date, and 0 is read as no
        // card. Each of the three queries takes the first match in list order.
        int SelectedTimeCardID = timeCardList.Where(x => x.ClockInDate.Date == SelectedDate.Date)
            .Select(x => x.TimeCardID).FirstOrDefault();
        if (SelectedTimeCardID != 0)
        {
            string status = timeCardList.Where(x => x.ClockInDate.Date == SelectedDate.Date).Select(x => x.TimeCardStatus)
                .FirstOrDefault();
            decimal remainingHours = timeCardList.Where(x => x.ClockInDate.Date == SelectedDate.Date)
                .Select(x => x.RemainingHours).FirstOrDefault();
            // Adding is allowed for any status other than Ready or Submitted, including a null
            // status.
            if (status != "Ready" && status != "Submitted")
                Navigation.PushAsync(new AddDetailsPageNew2(SelectedDate, SelectedTimeCardID, remainingHours, false,
                    "", (List<CrewEmployeeListView>)null));
            else
                DisplayAlert(MessageTitle.Warning, "Time Card Already Submitted", "Ok");
        }
        else
        {
            DisplayAlert(MessageTitle.Warning, "Time Card is not available on this date", "Ok");
        }
    }
    
    /// <summary>
    /// Row checkbox handler. Checking a row enters delete mode, and once no row is left unflagged
    /// it ticks chkDeleteAll. Unchecking leaves delete mode only when no row is still flagged.
    /// </summary>
    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // Copies the rows now shown, which are the same objects held in timedetailPageView.
        var timedetails = TimeDetailList.ItemsSource.Cast<TimeDetailsPageView>().ToList();
        if (e.Value)
        {
            fabBtnAddDetail.IsVisible = false;
            fabBtnDeleteDetail.IsVisible = true;
            fabBtnAddFrame.IsVisible = false;
            fabBtnDeleteFrame.IsVisible = true;
            int selectCount = 0;
            if (timedetails != null)
            {
                foreach (var item in timedetails)
                {
                    if (item.delete == false)
                        selectCount = selectCount + 1;
                }
            }
            // Ticking chkDeleteAll raises its own handler, which flags every shown row.
            if (selectCount == 0)
                chkDeleteAll.IsChecked = true;
        }
        else
        {
            int selectCount = 0;
            if (timedetails != null)
            {
                foreach (var item in timedetails)
                {
                    if (item.delete == true)
                        selectCount = selectCount + 1;
                }
            }
            if (selectCount == 0)
            {
                // Unticking chkDeleteAll raises its handler, which clears every flag and restores
                // add mode.
                chkDeleteAll.IsChecked = false;
                fabBtnDeleteDetail.IsVisible = false;
                fabBtnAddDetail.IsVisible = true;
                fabBtnAddFrame.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = false;
            }
        }
    }
    /// <summary>
    /// Select-all handler: sets or clears the delete flag on every shown row and swaps the add and
    /// delete buttons to match.
    /// </summary>
    private void chkDeleteAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var timedetails = TimeDetailList.ItemsSource.Cast<TimeDetailsPageView>().ToList(); ;
        if (timedetails != null)
        {
            if (e.Value)
            {
                fabBtnAddDetail.IsVisible = false;
                fabBtnDeleteDetail.IsVisible = true;
                fabBtnAddFrame.IsVisible = false;
                fabBtnDeleteFrame.IsVisible = true;
                foreach (var item in timedetails)
                {
                    item.delete = true;
                }
            }
            else
            {
                fabBtnDeleteDetail.IsVisible = false;
                fabBtnAddDetail.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = false;
                fabBtnAddFrame.IsVisible = true;
                foreach (var item in timedetails)
                {
                    item.delete = false;
                }
            }
        }
        // Gives the list view a new collection of the same rows so it redraws them with the
        // changed flags.
        TimeDetailList.ItemsSource=timedetails;
    }

    private void fabBtnDeleteDetail_Clicked(object sender, EventArgs e)
    {
        var vm = BindingContext as TimeDisplayViewModel;
        // Reads flags from the full list. The filtered rows are those same objects, so flags set
        // through the view are found here.
        var selectedids = timedetailPageView.Where(x => x.delete == true).Select(x => x.AutoID).ToList();
        // The view model receives only the TimeDetailIDs of the flagged rows.
        vm.DeleteTimeDetailsCommand.Execute(selectedids);
        RefreshPage();
        fabBtnDeleteDetail.IsVisible = false;
        fabBtnAddDetail.IsVisible = true;
        fabBtnDeleteFrame.IsVisible = false;
        fabBtnAddFrame.IsVisible = true;        
    }

    /// <summary>
    /// Detects a repeat tap on a day box. The count jumps to 2 whenever the box tapped matches
    /// prevTap, and there is no time limit. For example, tapping box 3 after box 5 ends with
    /// tapCount 0 and prevTap 3. Tapping box 3 again goes 0→1→2 and opens the add-time-card page
    /// for dt.
    /// </summary>
    public void tapCountFunc(int currentTap, DateTime dt)
    {
        // Button replays skip counting entirely and leave prevTap unchanged.
        if (!isButtonClk)
        {
            if (tapCount == 0)
            {
                tapCount++;
            }
            if (tapCount == 1)
            {
                if (prevTap == currentTap)
                {
                    tapCount++;
                }
                else
                {
                    tapCount = 0;
                }  
            }
            // Recorded before the threshold check, so the next call compares against this box.
            prevTap = currentTap;
            if (tapCount >= 2)
            {
                tapCount = 0;
                if (Session.Company != null && Session.Company != string.Empty)
                {
                    // The page is pushed only when this page is alone on the navigation stack, so
                    // repeated taps cannot stack copies.
                    if (Navigation.NavigationStack.Count == 1)
                    {
                        Navigation.PushAsync(new AddTimeCardPageNew2(dt.Date, false, "", (List<CrewEmployeeListView>)null));
                    }
                }
                else
                {
                    // Without a selected company the repeat tap only warns, and tapCount has
                    // already been reset.
                    DisplayAlert(MessageTitle.Warning, "Please select the Company - Site", "ok");
                }
            }
        }
        // Cleared on every call so only the one replay that follows a button click is skipped.
        isButtonClk = false;
    }
}
