using TimeEntryV3.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using TimeEntryV3.Resources;

namespace TimeEntryV3.Views
{
    public partial class AddDetailsPageNew2 : TabbedPage
    {
        /// <summary>
        /// An existing detail, loaded by its TimeDetailID; the page opens on the tab of its kind.
        /// </summary>
        public AddDetailsPageNew2(int timeDetailID)
        {
            InitializeComponent();
            SetCompanySite();
            // The view model is the one the XAML sets as BindingContext; it loads the pick lists
            // when built.
            TimeDetailsViewModel timeDetailsViewModel = BindingContext as TimeDetailsViewModel;
            timeDetailsViewModel.GetTimeDetailsCommand.Execute(timeDetailID);
            // The save copies the card header read here into the detail.
            timeDetailsViewModel.FillHeaderValues();
            // The loaded clock times set the booked hours before the card's lunch was read.
            SetBookedHours();
            CurrentPage = Children[timeDetailsViewModel.TimeDetailType];
        }

        /// <summary>
        /// A new detail on the time card timeCardID, dated date; remainingHours are the card's
        /// remaining hours, shown as zero when the card is overbooked.
        /// </summary>
        public AddDetailsPageNew2(DateTime date, int timeCardID, decimal remainingHours, bool _IsCrewMode, string selectedCrewID, List<CrewEmployeeListView> selectedEmployeeList)
        {
            InitializeComponent();
            SetCompanySite();
            TimeDetailsViewModel timeDetailsViewModel = BindingContext as TimeDetailsViewModel;
            timeDetailsViewModel.IsCrewMode = _IsCrewMode;
            timeDetailsViewModel.SelectedCrewID = selectedCrewID;
            timeDetailsViewModel.EmployeeList = selectedEmployeeList;
            timeDetailsViewModel.TimeCardID = timeCardID;
            timeDetailsViewModel.ClockInDate = date;
            timeDetailsViewModel.RemainingHours = remainingHours >= 0 ? TimeSpan.FromMinutes(Math.Round((double)remainingHours * 60)) : TimeSpan.FromHours(0);
            timeDetailsViewModel.FillHeaderValues();
        }

        private void SetCompanySite()
        {
            lblpCompanySite.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
            lbljCompanySite.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
            lbliCompanySite.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
        }

        /// <summary>
        /// Booked hours are clock-out less clock-in, read from the view model that the in and out
        /// pickers of every tab are bound to, less the card's lunch (read by FillHeaderValues) as
        /// the card's save recalculates each detail's labour hours: an out time before the in time
        /// runs past midnight. Equal times book nothing, which ValidateTimeDetails refuses as zero.
        /// </summary>
        private void SetBookedHours()
        {
            TimeDetailsViewModel timeDetailsViewModel = BindingContext as TimeDetailsViewModel;
            timeDetailsViewModel.BookedHours = TimeCardViewModel.GetDuration(timeDetailsViewModel.ClockInTime, timeDetailsViewModel.ClockOutTime,
                TimeSpan.FromMinutes(Math.Round((double)timeDetailsViewModel.HeaderLunchStart * 60)), TimeSpan.FromMinutes(Math.Round((double)timeDetailsViewModel.HeaderLunchEnd * 60)), timeDetailsViewModel.HeaderLunchStatus);
        }

        private void TimeClkinHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                SetBookedHours();
            }
        }

        private void TimeClkoutHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                SetBookedHours();
            }
        }

        /// <summary>
        /// The booked pickers are disabled and bound to BookedHours, which the clock handlers set;
        /// nothing is computed from them.
        /// </summary>
        private void TimeBkdHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void TimeClkinHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                SetBookedHours();
            }
        }

        private void TimeClkoutHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                SetBookedHours();
            }
        }

        private void TimeBkdHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void TimeClkinHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                SetBookedHours();
            }
        }

        private void TimeClkoutHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                SetBookedHours();
            }
        }

        private void TimeBkdHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The open tab's title ("Project", "Job" or "Indirect") is the page name that the view
        /// model's validate and save commands switch on. A refusal keeps the page open with the
        /// reason; a saved detail closes it.
        /// </summary>
        private async void ToolbarItem_Activated(object sender, EventArgs e)
        {
            TimeDetailsViewModel timeDetailsViewModel = BindingContext as TimeDetailsViewModel;
            try
            {
                string pageName = CurrentPage.Title;
                timeDetailsViewModel.ValidateTimeDetailCommand.Execute(pageName);
                if (!timeDetailsViewModel.IsValidTimeDetails)
                {
                    await DisplayAlert(MessageTitle.Warning, timeDetailsViewModel.TimeDetailsResultPhase, "Ok");
                    return;
                }
                timeDetailsViewModel.SaveTimeDetailsCommand.Execute(pageName);
                // In crew mode the page stays open and shows the crew result message.
                if (!timeDetailsViewModel.IsCrewMode)
                {
                    if (!timeDetailsViewModel.IsTDSaved)
                    {
                        await DisplayAlert(MessageTitle.Information, timeDetailsViewModel.SaveTDResultPhase, "Ok");
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    await DisplayAlert(MessageTitle.Warning, timeDetailsViewModel.SaveTDCrewResultPhase, "Ok");
                }
            }
            catch (Exception ex)
            {
                // A failure keeps the page open and is reported.
                await DisplayAlert(MessageTitle.Warning, ex.Message, "OK");
            }
        }

        /// <summary>
        /// Each handler opens the same search page; the string tells it which list to search.
        /// BindingContext is passed with an "as" cast, so anything other than a
        /// TimeDetailsViewModel reaches the page as null.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Project"));
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Phase"));
        }

        private void Button_Clicked_2(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Phase Operation"));
        }

        private void Button_Clicked_3(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Job"));
        }

        private void Button_Clicked_4(object sender, EventArgs e)
        {
            
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Job Assembly"));
        }

        private void Button_Clicked_5(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Job Operation"));
        }

        private void Button_Clicked_6(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Role Code"));
        }
        private void Button_Clicked_7(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Time Type"));
        }
        private void Button_Clicked_8(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Indirect Type"));
        }
    }

}
