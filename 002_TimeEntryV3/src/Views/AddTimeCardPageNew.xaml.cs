/*
 * Code-behind for a page that enters a time card: the constructor fills and styles the labels from
 * today's date, and the event handlers keep those labels in step with picker controls. Each tap
 * handler focuses its matching picker (DatePicker, ClockIn, ClockOut, LStartTime, LEndTime) so the
 * user can choose a value. The matching change handler then writes the chosen value back into its
 * label, so each label shows its picker's current value.
 */
using System;
using System.Diagnostics.Contracts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Views;
using static Microsoft.Maui.Controls.VisualElement;



namespace TimeEntryV3.Views;

public partial class AddTimeCardPageNew : ContentPage
{
    public AddTimeCardPageNew()
    {
        // Must run before any other line here, because it creates the named controls such as
        // lblCalender that the rest of the constructor uses.
        InitializeComponent();
        Color labelColor = Color.FromArgb("#333333");       
        // Uses the same format string as DatePicker_DateSelected, so the label looks the same
        // before and after the user picks a date.
        lblCalender.Text = DateTime.Today.ToString("dddd-dd MMMM yyy");
        // DateTime.Today is midnight, so with the 12-hour "hh" this shows "12:00" until a time is
        // picked.
        lblClockIn.Text = DateTime.Today.ToString("hh:mm");
        lblClockOut.Text = DateTime.Today.ToString("hh:mm");      
        lblLStartTime.Text = DateTime.Today.ToString("hh:mm");
        lblLEndTime.Text = DateTime.Today.ToString("hh:mm");
        this.BackgroundColor = Color.FromArgb("#f5f4fc");
        
        lblTimeCard.Text = "Add Time Card";
        lblTimeCard.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        lblTimeCard.TextColor = Colors.White;
        lblTimeCard.BackgroundColor = Color.FromArgb("#004b85");
       
        
        ImgLocation.Source = "LocationPin.png";
        lblCompanyName.Text = "Logged in Company and site names";
        lblCompanyName.TextColor = labelColor;
        
         
        
        // FindByName searches radManual's name scope. If no label with that name is found, reading
        // .Text throws a NullReferenceException.
        radManual.FindByName<Label>("radManualLabel").Text = "Manual";        
        radManual.TextColor = labelColor;
        
        radShift.FindByName<Label>("radShiftLabel").Text = "Shift";        
        radShift.TextColor = labelColor;
        
        ImgCalender.Source = "calendar.png";
        lblCalender.TextColor = Colors.Blue;
        
        ImgClkin.Source = "clkin.png";
        lblClockIn.TextColor = Colors.Blue;
        
        ImgClkout.Source = "clkout.png";
        lblClockOut.TextColor = Colors.Blue;        
        ImgDuration.Source = "duration.png";
        
        lblLunch.Text = "  Lunch";
        lblLunch.TextColor = Color.FromArgb("#333333"); 
        lblLunch.TextColor = Colors.Blue;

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
        // The null-conditional on Date leaves the label text null when no date is set.
        lblCalender.Text  =DatePicker.Date ?.ToString("dddd-dd MMMM yyy");
    }

    private void ClockIn_Tapped(object sender, EventArgs e)
    {
        ClockIn.Focus();
    }

    private void ClockIn_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // PropertyChanged fires for many properties, so only a change to Time rewrites the label.
        // TimeSpan.ToString uses the "hh:mm:ss" form, so 9:30 shows as "09:30:00".
        if (e.PropertyName.ToString() == "Time")
        {
            lblClockIn.Text  =  ClockIn.Time.ToString();
        }
    }

    private void ClockOut_Tapped(object sender, EventArgs e)
    {
        ClockOut.Focus();
    }

    private void ClockOut_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            lblClockOut.Text = ClockOut.Time.ToString();             
        }
    }

    private void LStartTime_Tapped(object sender, EventArgs e)
    {
        LStartTime.Focus();
    }

    private void LStartTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // With no property-name check, this rewrites the label on every property change, not just
        // changes to Time.
        lblLStartTime.Text = LStartTime.Time.ToString();         
    }

    private void LEndTime_Tapped(object sender, EventArgs e)
    {
        LEndTime.Focus();
    }

    private void LEndTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        lblLEndTime.Text = LEndTime.Time.ToString();        
    }
}
