/*
 * Code-behind for a MAUI page that adds or edits a time card, with most of its state held in a
 * TimeCardViewModel taken from the page's BindingContext. The data constructor fills that model
 * and runs its load command, and toolbar and button handlers then run its validate, save, submit,
 * recall and delete commands. Each command reads back result flags and messages from the model to
 * decide between showing an alert and leaving the page. Changes to the clock-in, clock-out and
 * lunch pickers and to the switches all go through SetDuration, which writes a computed worked
 * duration back into the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Views;

namespace TimeEntryV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTimeCardPageNew2 : ContentPage
    {
        public static bool radshift;
        public static bool radmanual;
        public bool IsCrewMode;
        public bool HasShift;

        /// <summary>
        /// Styles the page and checks Manual by default but never touches the view model, so no
        /// time card is loaded on this path.
        /// </summary>
        public AddTimeCardPageNew2()
        {
            InitializeComponent();
            Color tintColor = Color.FromArgb("#333333");
            BackgroundColor = Color.FromArgb("#f3f3f3");
            ImgLocation.Source = "LocationPin.png";
            lblCompanyName.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
            lblCompanyName.TextColor = tintColor;
            // The radio labels are looked up by name inside each radio control's own XAML scope,
            // so a rename there gives null here and the next Text assignment throws.
            Label manualLabel = radManual.FindByName<Label>("radManualLabel");
            Label shiftLabel = radShift.FindByName<Label>("radShiftLabel");
            manualLabel.Text = "Manual";
            radManual.TextColor = tintColor;
            shiftLabel.Text = "Shift";
            radShift.TextColor = tintColor;
            lblLunch.Text = "Lunch";
            lblLunch.TextColor = Color.FromArgb("#333333");
            radManual.IsChecked = true;
        }

        /// <summary>
        /// Sets up the same styling as the parameterless constructor, then loads the card for the
        /// given date. Crew ID and employee list are passed straight into the model and are only
        /// meaningful when crew mode is on.
        /// </summary>
        public AddTimeCardPageNew2(DateTime date, bool _IsCrewMode = false, string selectedCrewID = "", List<CrewEmployeeListView> selectedEmployeeList = null)
        {
            InitializeComponent();
            Color tintColor = Color.FromArgb("#333333");
            BackgroundColor = Color.FromArgb("#f3f3f3");
            ImgLocation.Source = "LocationPin.png";
            lblCompanyName.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
            lblCompanyName.TextColor = tintColor;
            Label manualLabel = radManual.FindByName<Label>("radManualLabel");
            Label shiftLabel = radShift.FindByName<Label>("radShiftLabel");
            manualLabel.Text = "Manual";
            radManual.TextColor = tintColor;
            shiftLabel.Text = "Shift";
            radShift.TextColor = tintColor;
            lblLunch.Text = "Lunch";
            lblLunch.TextColor = Color.FromArgb("#333333");
            radManual.IsChecked = true;
            // BindingContext must already be a TimeCardViewModel once InitializeComponent returns;
            // with the as cast any other type gives null and the next line throws.
            TimeCardViewModel timeCardViewModel = BindingContext as TimeCardViewModel;
            // The crew settings are assigned before GetTimeCardCommand runs so that the load sees
            // them.
            timeCardViewModel.IsCrewMode = _IsCrewMode;
            timeCardViewModel.SelectedCrewID = selectedCrewID;
            timeCardViewModel.EmployeeList = selectedEmployeeList;
            timeCardViewModel.GetTimeCardCommand.Execute(date);
            // HasShift and CanRecall are read right after the load command, so they reflect the
            // card just fetched.
            HasShift = timeCardViewModel.HasShift;
            if (timeCardViewModel.CanRecall)
            {
                toolbarReady.Text = "Recall";
            }
            else
            {
                toolbarReady.Text = "Ready";
            }
            // Only crew mode enables the date picker here; otherwise it keeps whatever state the
            // XAML gives it.
            if (_IsCrewMode)
            {
                Title = "Add Time Card (Crew)";
                DatePicker.IsEnabled = true;
            }
            else
            {
                Title = "Add Time Card";
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
        }

        private void DatePic_Tapped(object sender, EventArgs e)
        {
            DatePicker.Focus();
        }

        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            lblCalender.IsVisible = true;
        }

        private void ClockIn_Tapped(object sender, EventArgs e)
        {
            ClockIn.Focus();
        }

        /// <summary>
        /// Only a change to the picker's Time property triggers a recalculation; other property
        /// notifications are ignored.
        /// </summary>
        private void ClockIn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                SetDuration();
            }
        }

        /// <summary>
        /// Computes worked time between clock-in and clock-out minus the lunch break. Example with
        /// no midnight crossing: 08:00 to 17:00 with lunch 12:00 to 13:00 gives 4h before lunch
        /// plus 4h after, 8h.
        /// </summary>
        private TimeSpan GetDuration(TimeSpan startTime, TimeSpan endTime, TimeSpan startInterval, TimeSpan endInterval, bool hasLunchIterval)
        {
            TimeSpan timeDiff = TimeSpan.FromHours(0.0);
            // A clock-out earlier than clock-in is taken as crossing midnight: every time is
            // shifted so clock-in becomes zero. Example 22:00 to 06:00, lunch 01:00 to 01:30: end
            // becomes 8h, lunch 3h to 3.5h, start 0, giving 3h plus 4.5h, 7.5h.
            if (endTime < startTime)
            {
                endTime = TimeSpan.FromHours(24.0) + (endTime - startTime);
                startInterval = ((startInterval - startTime < TimeSpan.FromHours(0.0)) ? (TimeSpan.FromHours(24.0) + (startInterval - startTime)) : (startInterval - startTime));
                endInterval = ((endInterval - startTime < TimeSpan.FromHours(0.0)) ? (TimeSpan.FromHours(24.0) + (endInterval - startTime)) : (endInterval - startTime));
                startTime -= startTime;
            }
            if (startTime < endTime)
            {
                if (hasLunchIterval)
                {
                    // A lunch that ends before it starts is ignored and the full span is counted,
                    // e.g. lunch 13:00 to 12:00 on an 08:00 to 17:00 day gives 9h.
                    if (endInterval < startInterval)
                    {
                        timeDiff = endTime - startTime;
                    }
                    else
                    {
                        TimeSpan timeDiffPart1 = startInterval - startTime;
                        TimeSpan timeDiffPart2 = endTime - endInterval;
                        // Each part is floored at zero, so a lunch wholly outside the shift leaves
                        // one part negative and dropped. For 08:00 to 17:00 with lunch 18:00 to
                        // 19:00 this gives 10h + 0h.
                        timeDiff = ((timeDiffPart1.TotalHours > 0.0) ? timeDiffPart1 : TimeSpan.FromHours(0.0)) + ((timeDiffPart2.TotalHours > 0.0) ? timeDiffPart2 : TimeSpan.FromHours(0.0));
                    }
                }
                else
                {
                    timeDiff = endTime - startTime;
                }
            }
            // Caps the result at the shift length, which brings the 10h case above back to 9h.
            // Equal start and end skip both branches and return zero.
            if (timeDiff.TotalHours > (endTime - startTime).TotalHours)
            {
                timeDiff = endTime - startTime;
            }
            if (timeDiff.TotalHours < 0.0)
            {
                timeDiff = TimeSpan.FromHours(0.0);
            }
            return timeDiff;
        }

        /// <summary>
        /// Reads all inputs from the view model and writes Duration back. LunchStatus decides
        /// whether the lunch times count at all.
        /// </summary>
        private void SetDuration()
        {
            TimeCardViewModel timeCardViewModel = BindingContext as TimeCardViewModel;
            timeCardViewModel.Duration = GetDuration(timeCardViewModel.ClockInTime, timeCardViewModel.ClockOutTime, timeCardViewModel.LunchStartTime, timeCardViewModel.LunchEndTime, timeCardViewModel.LunchStatus);
        }

        private void ClockOut_Tapped(object sender, EventArgs e)
        {
            ClockOut.Focus();
        }

        private void ClockOut_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                SetDuration();
            }
        }

        private void LStartTime_Tapped(object sender, EventArgs e)
        {
            LStartTime.Focus();
        }

        private void LStartTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                SetDuration();
            }
        }

        private void LEndTime_Tapped(object sender, EventArgs e)
        {
            LEndTime.Focus();
        }

        private void LEndTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                SetDuration();
            }
        }

        private void EntryCalender_Focused(object sender, FocusEventArgs e)
        {
            DatePicker.Focus();
        }

        private void EntryClkin_Focused(object sender, FocusEventArgs e)
        {
            ClockIn.Focus();
        }

        private void EntryClkout_Focused(object sender, FocusEventArgs e)
        {
            ClockOut.Focus();
        }

        private void ClockDuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void radShift_Focused(object sender, FocusEventArgs e)
        {
        }

        private void radManual_Focused(object sender, FocusEventArgs e)
        {
        }

        /// <summary>
        /// Acts only on notifications named Checked. When both radios end up checked it clears
        /// Manual and sets the type to Shift; clearing Manual raises its own handler, which then
        /// finds Manual unchecked and does nothing.
        /// </summary>
        private void radShift_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Checked" && radManual.IsChecked && radShift.IsChecked)
            {
                radManual.IsChecked = false;
                (BindingContext as TimeCardViewModel).TimeCardType = "Shift";
            }
            // SelectShiftCommand runs on every Checked notification while Shift is checked, not
            // only when both were checked.
            if (e.PropertyName.ToString() == "Checked" && radShift.IsChecked)
            {
                (BindingContext as TimeCardViewModel).SelectShiftCommand.Execute(null);
            }
        }

        /// <summary>
        /// Mirror of the Shift handler for Manual, without a command call.
        /// </summary>
        private void radManual_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Checked" && radShift.IsChecked && radManual.IsChecked)
            {
                radShift.IsChecked = false;
                (BindingContext as TimeCardViewModel).TimeCardType = "Manual";
            }
        }

        /// <summary>
        /// Save flow, active only while the card is editable: validate, then save. Outside crew
        /// mode the page closes on a successful save and otherwise shows the save message; in crew
        /// mode the crew result message is shown and the page stays open.
        /// </summary>
        private void ToolbarItem_Activated(object sender, EventArgs e)
        {
            TimeCardViewModel timeCardViewModel = BindingContext as TimeCardViewModel;
            if (timeCardViewModel.IsEditable)
            {
                timeCardViewModel.ValidateTimeCardCommand.Execute(null);
                if (!timeCardViewModel.IsValidTimeCard)
                {
                    DisplayAlert(MessageTitle.Warning, timeCardViewModel.TimeCardResultPhase, "Ok");
                }
                else
                {
                    timeCardViewModel.SaveTimeCardCommand.Execute(null);
                    if (!timeCardViewModel.IsCrewMode)
                    {
                        if (!timeCardViewModel.IsTCSaved)
                        {
                            DisplayAlert(MessageTitle.Information, timeCardViewModel.SaveTCResultPhase, "Ok");
                        }
                        else
                        {
                            Navigation.PopAsync();
                        }
                    }
                    else
                    {
                        DisplayAlert(MessageTitle.Warning, timeCardViewModel.SaveTCCrewResultPhase, "Ok");
                    }
                }
            }
        }

        /// <summary>
        /// Submits an editable card after validation, closing the page only on a non-crew success.
        /// A card that is not editable but can be recalled is recalled instead, and the page closes
        /// without checking any result.
        /// </summary>
        private void ToolbarItem_Activated_1(object sender, EventArgs e)
        {
            TimeCardViewModel timeCardViewModel = BindingContext as TimeCardViewModel;
            if (timeCardViewModel.IsEditable)
            {
                timeCardViewModel.ValidateSubmitCommand.Execute(null);
                if (!timeCardViewModel.IsValidSubmit)
                {
                    DisplayAlert(MessageTitle.Warning, timeCardViewModel.ValidSubmitResultPhase, "Ok");
                    return;
                }
                timeCardViewModel.SubmitTimeCardCommand.Execute(null);
                if (!timeCardViewModel.IsCrewMode)
                {
                    if (!timeCardViewModel.IsTCSubmit)
                    {
                        DisplayAlert(MessageTitle.Warning, timeCardViewModel.SubmitTCResultPhase, "Ok");
                        return;
                    }
                    Navigation.PopAsync();
                }
                else
                {
                    DisplayAlert(MessageTitle.Information, timeCardViewModel.SubmitTCCrewResultPhase, "Ok");
                }
            }
            else if (timeCardViewModel.CanRecall)
            {
                timeCardViewModel.RecallTimeCardCommand.Execute(null);
                Navigation.PopAsync();
            }
        }

        private void Button_Clicked_2(object sender, EventArgs e)
        {
            // Passes this page's own view model instance, so the search page and this page work on
            // the same object.
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeCardViewModel, "TIL Code"));
        }

        /// <summary>
        /// Switch toggles change what GetDuration counts, so the duration is recomputed on
        /// IsToggled.
        /// </summary>
        private void Switch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "IsToggled")
            {
                SetDuration();
            }
        }

        /// <summary>
        /// Delete flow for an editable card. The page closes after a successful delete, and in crew
        /// mode it closes without checking IsTCDelete.
        /// </summary>
        private void Button_Clicked_3(object sender, EventArgs e)
        {
            TimeCardViewModel timeCardViewModel = BindingContext as TimeCardViewModel;
            if (timeCardViewModel.IsEditable)
            {
                timeCardViewModel.DeleteTimeCardCommand.Execute(null);
                if (!timeCardViewModel.IsCrewMode && !timeCardViewModel.IsTCDelete)
                {
                    DisplayAlert(MessageTitle.Warning, timeCardViewModel.DeleteTCResultPhase, "Ok");
                }
                else
                {
                    Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Same recalculation as the other switch handler, for a second switch.
        /// </summary>
        private void Switch_PropertyChanged_1(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "IsToggled")
            {
                SetDuration();
            }
        }
    }
}
