/*
 * A time-card editing page for a crew that works through a CrewTimeCardViewModel taken from
 * BindingContext; every handler assumes that cast succeeds. The argument constructor puts the crew
 * selection into the view model and loads the card for a date. Changes to the clock-in, clock-out
 * and lunch pickers or the lunch switches recompute the view model's Duration through SetDuration
 * and GetDuration. The Manual and Shift radio buttons are kept exclusive and set TimeCardType.
 * Save validates, then saves, then opens AddCrewTimeCardPage, reading each result flag right after
 * its command runs.
 */
namespace TimeEntryV3.Views.Crew_Functionality;

using TimeEntryV3.Models;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;
using Microsoft.Maui.Graphics;

public partial class CrewTimeCardPage2 : ContentPage
{
    public static bool radshift;
    public static bool radmanual;
    public bool IsCrewMode = false;


    /// <summary>
    /// Sets up the labels and colours and checks Manual by default, but loads no card data.
    /// </summary>
    public CrewTimeCardPage2()
    {
        InitializeComponent();

        Color labelColor = Color.FromArgb("#333333");

        this.BackgroundColor = Color.FromArgb("#f3f3f3");  //here new_form color 

        ImgLocation.Source = "LocationPin.png";
        lblCompanyName.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();

        lblCompanyName.TextColor = labelColor;
        radManual.FindByName<Label>("radManualLabel").Text = "Manual";
        radManual.TextColor = labelColor;
        radShift.FindByName<Label>("radShiftLabel").Text = "Shift";
        radShift.TextColor = labelColor;
        lblLunch.Text = "Lunch";

        lblLunch.TextColor = Color.FromArgb("#333333");


        radManual.IsChecked = true;
    }

    /// <summary>
    /// Does the same setup as the parameterless constructor, then loads the card for the given date
    /// and crew.
    /// </summary>
    public CrewTimeCardPage2(DateTime date, string selectedCrewID, string selectedCrewDesc, bool isAddMode = false)
    {
        InitializeComponent();

        Color labelColor = Color.FromArgb("#333333");

        this.BackgroundColor = Color.FromArgb("#f3f3f3");  //here new_form color 

        ImgLocation.Source = "LocationPin.png";
        lblCompanyName.Text = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();

        lblCompanyName.TextColor = labelColor;
        radManual.FindByName<Label>("radManualLabel").Text = "Manual";
        radManual.TextColor = labelColor;
        radShift.FindByName<Label>("radShiftLabel").Text = "Shift";
        radShift.TextColor = labelColor;
        lblLunch.Text = "Lunch";

        lblLunch.TextColor = Color.FromArgb("#333333");


        radManual.IsChecked = true;

        // The crew ID, description and add-mode flag are set before GetTimeCardCommand runs, so
        // they are in place when the load happens.
        var model = this.BindingContext as CrewTimeCardViewModel;
        model.SelectedCrewID = selectedCrewID;
        model.SelectedCrewDesc = selectedCrewDesc;
        model.IsAddMode = isAddMode;

        model.GetTimeCardCommand.Execute(date);
    }

    /// <summary>
    /// Recomputes the remaining hours for the current card each time the page is shown, not only
    /// when it is first built.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        var model = this.BindingContext as CrewTimeCardViewModel;
        model.GetRemainingHoursCard(model.CurrentCrewTimeCardID);
    }

    #region Button Functions
    private void Button_Clicked(object sender, EventArgs e)
    {
    }

    private void Button_Clicked_1(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Tapping the date area moves focus to the hidden DatePicker.
    /// </summary>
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
    /// Only a change to the picker's Time property recomputes the duration; other property changes
    /// on the picker are ignored.
    /// </summary>
    private void ClockIn_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            SetDuration();
        }
    }

    /// <summary>
    /// Returns the worked time from start to end, minus the lunch interval when hasLunchIterval is
    /// true, never below zero and never above the shift span.
    /// </summary>
    private TimeSpan GetDuration(TimeSpan startTime, TimeSpan endTime, TimeSpan startInterval, TimeSpan endInterval, bool hasLunchIterval)
    {
        TimeSpan _result = TimeSpan.FromHours(0);

        // For an overnight shift, the shift is moved so it starts at zero, and the lunch times are
        // shifted by the same amount with wrap-around. For example, 22:00–06:00 with lunch
        // 02:00–02:30 becomes 0–8h with lunch 4h–4.5h.
        if (endTime < startTime)
        {
            endTime = TimeSpan.FromHours(24) + (endTime - startTime);
            startInterval = (startInterval - startTime) < TimeSpan.FromHours(0) ? TimeSpan.FromHours(24) + (startInterval - startTime) : (startInterval - startTime);
            endInterval = (endInterval - startTime) < TimeSpan.FromHours(0) ? TimeSpan.FromHours(24) + (endInterval - startTime) : (endInterval - startTime);
            startTime = startTime - startTime;
        }

        // If start equals end after this shift, the result stays zero.
        if (startTime < endTime)
        {
            if (hasLunchIterval)
            {
                // If lunch ends before it starts, the lunch interval is ignored and the whole span
                // counts.
                if (endInterval < startInterval)
                {
                    _result = endTime - startTime;
                }
                else
                {
                    // Continuing the overnight example, 4h before lunch plus 8h − 4.5h = 3.5h
                    // after gives 7.5h.
                    var hoursBeforeLunch = startInterval - startTime;
                    var hoursAfterLunch = endTime - endInterval;
                    // A lunch that falls outside the shift gives a negative part, which is clamped
                    // to zero. For a shift of 8–12 with lunch 13–14, the part after lunch is −2h
                    // and becomes 0.
                    hoursBeforeLunch = hoursBeforeLunch.TotalHours > 0 ? hoursBeforeLunch : TimeSpan.FromHours(0);
                    hoursAfterLunch = hoursAfterLunch.TotalHours > 0 ? hoursAfterLunch : TimeSpan.FromHours(0);
                    _result = hoursBeforeLunch + hoursAfterLunch;
                }
            }
            else
            {
                _result = endTime - startTime;
            }
        }

        // Caps the result at the shift length. In the 8–12 case, the 5h before lunch is cut back
        // to 4h.
        if (_result.TotalHours > (endTime - startTime).TotalHours)
        {
            _result = endTime - startTime;
        }

        if (_result.TotalHours < 0)
        {
            _result = TimeSpan.FromHours(0);
        }
        return _result;
    }

    /// <summary>
    /// Reads the four times and the lunch flag from the view model and writes the result back to
    /// Duration, which every time-picker and switch handler relies on.
    /// </summary>
    private void SetDuration()
    {
        var model = this.BindingContext as CrewTimeCardViewModel;
        model.Duration = GetDuration(model.ClockInTime, model.ClockOutTime, model.LunchStartTime, model.LunchEndTime, model.LunchStatus);
    }

    private void ClockOut_Tapped(object sender, EventArgs e)
    {
        ClockOut.Focus();
    }

    private void ClockOut_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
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

    private void LStartTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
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

    private void LEndTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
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

    private void ClockDuration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    private void radShift_Focused(object sender, FocusEventArgs e)
    {
    }

    private void radManual_Focused(object sender, FocusEventArgs e)
    {
    }


    #endregion

    /// <summary>
    /// When Shift becomes checked while Manual is still checked, this unchecks Manual and sets the
    /// type to Shift.
    /// </summary>
    private void radShift_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var model = this.BindingContext as CrewTimeCardViewModel;
        if (e.PropertyName.ToString() == "IsChecked" && radManual.IsChecked == true && radShift.IsChecked == true)
        {
            radManual.IsChecked = false;
            model.TimeCardType = "Shift";
        }
        // SelectShiftCommand runs on every IsChecked change that leaves Shift checked, even when
        // Manual was not checked before.
        if (e.PropertyName.ToString() == "IsChecked" && radShift.IsChecked == true)
        {
            model.SelectShiftCommand.Execute(null);
        }
    }

    /// <summary>
    /// This mirrors the Shift handler for the other direction; no command runs when Manual is
    /// chosen.
    /// </summary>
    private void radManual_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var model = this.BindingContext as CrewTimeCardViewModel;
        if (e.PropertyName.ToString() == "IsChecked" && radShift.IsChecked == true && radManual.IsChecked == true)
        {
            radShift.IsChecked = false;
            model.TimeCardType = "Manual";
        }
    }

    /// <summary>
    /// Each command's result flag is read as soon as Execute returns. The save runs only if
    /// validation passed, and navigation to the crew entry page happens only after a successful
    /// save.
    /// </summary>
    private void ToolbarItem_Activated(object sender, EventArgs e)
    {
        var model = this.BindingContext as CrewTimeCardViewModel;

        model.ValidateTimeCardCommand.Execute(null);

        if (!model.IsValidTimeCard)
        {
            DisplayAlert(MessageTitle.Warning, model.TimeCardResultPhase, "Ok");
        }
        else
        {
            model.SaveTimeCardCommand.Execute(null);
            if (!model.IsTCSaved)
            {
                DisplayAlert(MessageTitle.Information, model.SaveTCResultPhase, "Ok");
            }
            else
            {
                // Passes the crew and the current card ID so the next page works on the card just
                // saved.
                Navigation.PushAsync(new AddCrewTimeCardPage(model.SelectedCrewID, model.CurrentCrewTimeCardID));
            }
        }

    }

    /// <summary>
    /// Toggling lunch on or off changes whether GetDuration subtracts the lunch interval, so the
    /// duration is recomputed.
    /// </summary>
    private void Switch_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "IsToggled")
            SetDuration();
    }

    /// <summary>
    /// Deletion is attempted only when the card is editable; otherwise the tap does nothing.
    /// </summary>
    private void Button_Clicked_3(object sender, EventArgs e)
    {
        var model = this.BindingContext as CrewTimeCardViewModel;
        if (model.IsEditable)
        {
            model.DeleteTimeCardCommand.Execute(null);

            if (!model.IsTCDelete)
            {
                DisplayAlert(MessageTitle.Warning, model.DeleteTCResultPhase, "Ok");
            }
            else
            {
                //return to previous page
                Navigation.PopAsync();
            }
        }
    }

    /// <summary>
    /// This handles the second switch the same way as the first: a toggle recomputes the duration.
    /// </summary>
    private void Switch_PropertyChanged_1(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "IsToggled")
            SetDuration();
    }
}
