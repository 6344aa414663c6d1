using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;
using static TimeEntryV3.Models.GlobalVar;
using static TimeEntryV3.Models.GlobalFunction;

namespace TimeEntryV3.Views
{
    public partial class TimeDetailViews : ContentPage
    {
        /// <summary>
        /// Code-behind for the week detail page: the view model receives the named controls
        /// directly, so renaming any x:Name in the XAML breaks this constructor.
        /// </summary>
        public TimeDetailViews()
        {
            InitializeComponent();
            // Replaces the TimeDisplayViewModel that the XAML BindingContext element already
            // created, so the instance given the control references is the one the handlers cast
            // to.
            BindingContext = new TimeDisplayViewModel(
                    fabMinus: fabBtnDeleteDetail,
                    fabPlus: fabBtnAddDetail,
                    StkDay1: StkDay1,
                    StkDay2: StkDay2,
                    StkDay3: StkDay3,
                    StkDay4: StkDay4,
                    StkDay5: StkDay5,
                    StkFrameDay1: StkFrameDay1,
                    StkFrameDay2: StkFrameDay2,
                    StkFrameDay3: StkFrameDay3,
                    StkFrameDay4: StkFrameDay4,
                    StkFrameDay5: StkFrameDay5,
                    Day1:Day1,
                    Day2:Day2,
                    Day3:Day3,
                    Day4:Day4,
                    Day5:Day5,
                    Date1:Date1,
                    Date2:Date2,
                    Date3:Date3,
                    Date4:Date4,
                    Date5:Date5,
                    hrs1:hrs1,
                    hrs2:hrs2,
                    hrs3:hrs3,
                    hrs4:hrs4,
                    hrs5:hrs5,
                    status1:status1,
                    status2:status2,
                    status3:status3,
                    status4:status4,
                    status5:status5);
        }

        private async void fabBtnAddFrame_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new TimeEntryAddViewModal());
        }

        private async void fabBtnAddDetail_Clicked(object sender, EventArgs e)
        {
            var temp = BindingContext as TimeDisplayViewModel;
            // A zero reference number means no timesheet is selected, so the page goes back to the
            // page recorded before this one instead of opening the add modal.
            if(AppSettings.TimesheetRefNum == 0)
            {
                await DisplayAlert("EPIC Time Entry", "Please Scan the QRCode to Continue...!", "Okay");
                AppSettings.ActivePage = AppSettings.PreviousActivePage;
                this.Navigation.PopAsync();
            }
            else
            {
                // Recorded before the modal opens so the add modal can tell which page launched
                // it.
                AppSettings.ActivePage = (int)AppSettings.Pages.TimeDetailViews;
                await Navigation.PushModalAsync(new TimeEntryAddViewModal());
            }
        }

        private void fabBtnDeleteFrame_Clicked(object sender, EventArgs e)
        {

        }

        private void fabBtnDeleteDetail_Clicked(object sender, EventArgs e)
        {

        }

        private async void ToolbarItemSave_Clicked(object sender, EventArgs e)
        {
            var proceed = await DisplayAlert("EPIC Time Entry", "Do you want to Save/Submit the Time Entry?", "Yes", "No");
            if (proceed)
            {
                ProgressBarVisibility(true);
                var temp = BindingContext as TimeDisplayViewModel;
                // Saves with Pending status; the local save below uses the same call with
                // LocalSaved.
                var obj = await temp.pTimeMain(DBAction.Post, TSStatus.Pending);
                await DisplayAlert("EPIC Time Entry", "Successfully Saved Time Entry", "Okay");
                ProgressBarVisibility(false);
            }
        }

        private void TotalHoursProj_Tapped1(object sender, TappedEventArgs e)
        {
            // Day 2's visibility stands for the collapsed or expanded state, so a tap on day 1
            // toggles the other four days together.
            var expandView = StkDay2.IsVisible;
            StkDay2.IsVisible = StkDay3.IsVisible = StkDay4.IsVisible = StkDay5.IsVisible = !expandView;
            if(expandView)
            {
                StkFrameDay1.IsVisible = !expandView;
            }
            else
            {
                StkFrameDay1.IsVisible = false;
            }
        }

        private async void ToolbarItemSaveLocal_Clicked(object sender, EventArgs e)
        {
            var proceed = await DisplayAlert("EPIC Time Entry", "Do you want to Save Time Entry locally?", "Yes", "No");
            if (proceed)
            {
                ProgressBarVisibility(true);
                var temp = BindingContext as TimeDisplayViewModel;
                var obj = await temp.pTimeMain(DBAction.Post, TSStatus.LocalSaved);
                await DisplayAlert("EPIC Time Entry", "Successfully Saved Time Entry Locally", "Okay");
                ProgressBarVisibility(false);
            }
        }

        [Obsolete]
        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            if(AppSettings.LocalDB == null)
                AppSettings.LocalDB = new DBConnection();
            Task<List<PConEmpBasic_Result_DB>> localResult = AppSettings.LocalDB.PConEmpBasic_Get("");
            PConEmpBasic_Result_DB[] serverResult = await HMAPI.PConEmpBasic_Get("");
            int updateCounter = 0;
            foreach (var rs in serverResult)
            {
                // localResult is awaited through .Result inside the loop; the local query was
                // started before the server call so both run at once.
                var match = localResult.Result.Where(o => o.Company == rs.Company &&
                            o.EmpID == rs.EmpID);
                if (match.Any())
                {
                    var temp = match.FirstOrDefault();
                    // A server row is written locally only when one of the four TS settings
                    // differs; other changed fields on an existing row are not copied.
                    if (temp.TSFuture != rs.TSFuture ||
                        temp.TSFutureDtl != rs.TSFutureDtl ||
                        temp.TSFutureDtl2 != rs.TSFutureDtl2 ||
                        temp.TSValidateToPMHrs != rs.TSValidateToPMHrs)
                    {
                        // Rows saved from the server are tagged "local" before the local post,
                        // both for changed rows and for rows missing locally.
                        rs.CWatkDataCompId = "local";
                        await AppSettings.LocalDB.PConEmpBasic_Post(rs);
                        updateCounter++;
                    }
                }
                else
                {
                    rs.CWatkDataCompId = "local";
                    await AppSettings.LocalDB.PConEmpBasic_Post(rs);
                    updateCounter++;
                }
            }
            // With no local changes, leaving is allowed only when today is on or after the working
            // date; with changes, the page always returns to the calendar.
            if (updateCounter == 0)
            {
                // CompareTo >= 0 means today is the working date or later, e.g. today Sep 28 with
                // working date Sep 24 passes, working date Sep 30 does not.
                if (DateTime.Now.Date.CompareTo(AppSettings.WorkingDate.Date) >= 0)
                {
                    // Cleared only on this path, not when settings were updated.
                    AppSettings.TimeEntryServerLoad = false;
                    AppSettings.ActivePage = (int)AppSettings.Pages.CalendarHome;
                    this.Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Time Entry", "Unable to SKIP for future timesheet.", "Okay");
                }
            }
            else
            {
                AppSettings.ActivePage = (int)AppSettings.Pages.CalendarHome;
                this.Navigation.PopAsync();
            }
        }

        private async void btnNext_Clicked(object sender, EventArgs e)
        {
            lblWeekList.Text = "";
            var temp = BindingContext as TimeDisplayViewModel;
            var sel = Picker_WeekList.SelectedIndex;
            // A negative index means no week was picked in the picker.
            if (sel < 0)
            {
                await DisplayAlert("Time Entry", "Please Select Week to Continue", "Okay");
            }
            else
            {
                await temp.pTimeSheetUpdate(DBAction.Get, sel);
            }
        }

        private void Picker_WeekList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var temp = BindingContext as TimeDisplayViewModel;
            // Picking a week resets the delete selection before the week's dates load.
            temp.ChangeDelete = false;
            var sel = Picker_WeekList.SelectedIndex;
            if (sel >= 0)
            {
                // Working date, reference number and label all come from the same Weeks entry, so
                // they stay in step for the chosen week.
                AppSettings.WorkingDate = temp.Weeks[sel].EndDate;
                AppSettings.TimesheetRefNum = temp.Weeks[sel].TimesheetRefNum;
                // Week titles hold a line break; it is shown on one line joined by ": ".
                lblWeekList.Text = temp.Weeks[sel].WeekTitle.Replace("\r\n", ": ");
                temp.pGetMapListForDates(AppSettings.WorkingDate);
            }
        }       

        private void TotalHoursProj_Tapped2(object sender, TappedEventArgs e)
        {
            // Day 1 is the reference here because day 2 is the one being tapped; the other
            // handlers use day 2.
            var expandView = StkDay1.IsVisible;
            StkDay1.IsVisible = StkDay3.IsVisible = StkDay4.IsVisible = StkDay5.IsVisible = !expandView;
            if (expandView)
            {
                StkFrameDay2.IsVisible = !expandView;
            }
            else
            {
                StkFrameDay2.IsVisible = false;
            }
        }

        private void TotalHoursProj_Tapped3(object sender, TappedEventArgs e)
        {
            var expandView = StkDay2.IsVisible;
            StkDay1.IsVisible = StkDay2.IsVisible = StkDay4.IsVisible = StkDay5.IsVisible = !expandView;
            if (expandView)
            {
                StkFrameDay3.IsVisible = !expandView;
            }
            else
            {
                StkFrameDay3.IsVisible = false;
            }
        }

        private void TotalHoursProj_Tapped4(object sender, TappedEventArgs e)
        {
            var expandView = StkDay2.IsVisible;
            StkDay1.IsVisible = StkDay2.IsVisible = StkDay3.IsVisible = StkDay5.IsVisible = !expandView;
            if (expandView)
            {
                StkFrameDay4.IsVisible = !expandView;
            }
            else
            {
                StkFrameDay4.IsVisible = false;
            }
        }

        private void TotalHoursProj_Tapped5(object sender, TappedEventArgs e)
        {
            var expandView = StkDay2.IsVisible;
            StkDay1.IsVisible = StkDay2.IsVisible = StkDay3.IsVisible = StkDay4.IsVisible = !expandView;
            if (expandView)
            {
                StkFrameDay5.IsVisible = !expandView;
            }
            else
            {
                StkFrameDay5.IsVisible = false;
            }

        }

       

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            var proceed = await DisplayAlert("EPIC Time Entry", "Do you want to Delete the Timesheet?", "Yes", "No");
            if (proceed)
            {
                ProgressBarVisibility(true);
                var temp = BindingContext as TimeDisplayViewModel;
                // The deletion is awaited before the success alert and before the week strip
                // reloads.
                var obj = await temp.TTimeSheetHead_DeleteForYear();
                await DisplayAlert("EPIC Time Entry", "Timesheet has been Deleted!", "Okay");
                temp.ChangeDelete = false;
                // Reloads the strip from the first remaining timesheet head's week end date.
                temp.pGetMapListForDates(temp.TSHeads.FirstOrDefault().WkEndDate);
                ProgressBarVisibility(false);
            }
        }

        private void chkDeleteAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {

        }

        private void TimeDetailList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The selection is kept in GlobalVar so other pages can read the chosen entry's
                // date and reference number.
                EntryDM data = (EntryDM)e.SelectedItem;
                // SelectedItem is null when the selection is cleared, so only a real row updates
                // the globals.
                if(data != null)
                {
                    GlobalVar.CurrentDate = data.EntryDate;
                    GlobalVar.TimeSheetRefNum = data.TimesheetRefNum;
                }
            }
            catch (Exception ex) { }
        }

        private async void ToolbarItemNavigate_Clicked(object sender, EventArgs e)
        {
            // Leaves for the calendar only after the user confirms; nothing is saved on this path.
            var proceed = await DisplayAlert("EPIC Time Entry", "Do you want to go back to Calendar View?", "Yes", "No");
            if (proceed)
            {
                AppSettings.ActivePage = (int)AppSettings.Pages.CalendarHome;
                this.Navigation.PopAsync();
            }
        }
    }
}
