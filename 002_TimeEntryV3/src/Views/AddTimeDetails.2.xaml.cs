using System;

namespace TimeEntryV3.Views;

public partial class AddTimeDetails : TabbedPage
{
    public AddTimeDetails()
    {
        // This creates the XAML controls and fills the named fields (the tile labels and hidden
        // pickers). The handlers below dereference those fields, so this call must run before any
        // of them can fire.
        InitializeComponent();

    }

    // Project

    private async void TotalHoursProj_Tapped(object sender, TappedEventArgs e)
    {
        // The picker is invisible, so the tile's tap hands focus to it, which opens the platform
        // time dialog. Once the user confirms, the picker's PropertyChanged handler shows the new
        // time on the tile label.
        TimeTotalHoursProj.Focus();
    }

    /// <summary>
    /// Every property change on the picker raises this event, including Focus, IsVisible and layout
    /// changes, so only changes to "Time" update the label.
    /// </summary>
    private void TimeTotalHoursProj_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        // TimePicker.Time is a TimeSpan, so ToString gives invariant "hh:mm:ss" text, e.g.
        // "13:30:00". TryParse reads this as today's date at that time of day.
        string selectedTime = TimeTotalHoursProj.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                // "hh:mm tt" shows a 12-hour clock with a designator, e.g. 13:30:00 becomes "01:30
                // PM" and 08:00:00 becomes "08:00 AM". The designator text comes from the current
                // culture and may be empty in some cultures.
                string formattedTime = time.ToString("hh:mm tt");
                lblTotalHoursProj.Text = formattedTime;
            }
            else
            {
                // Handle invalid time format
                string formattedTime = time.ToString("hh:mm tt");
                lblTotalHoursProj.Text = formattedTime;
            }
        }
    }

    private void RemainingHoursProj_Tapped(object sender, TappedEventArgs e)
    {
        // Opens the hidden remaining-hours picker; the chosen time is shown by
        // TimeRemainingHoursProj_PropertyChanged.
        TimeRemainingHoursProj.Focus();
    }

    private void TimeRemainingHoursProj_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeRemainingHoursProj.Time.ToString();
        if (e.PropertyName == "Time")
        {
            // Unlike total hours, a failed parse leaves the label unchanged.
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblRemainingHoursProj.Text = formattedTime;
            }
        }
    }

    private void ClockinHoursProj_Tapped(object sender, TappedEventArgs e)
    {
        // Opens the hidden clock-in picker for the Project tab.
        TimeClkinHoursProj.Focus();
    }

    private void TimeClkinHoursProj_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeClkinHoursProj.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblClkinHoursProj.Text = formattedTime;
            }
        }
    }

    private void ClockoutHoursProj_Tapped(object sender, TappedEventArgs e)
    {
        // Opens the hidden clock-out picker for the Project tab.
        TimeClkoutHoursProj.Focus();
    }

    private void TimeClkoutHoursProj_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeClkoutHoursProj.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblClkoutHoursProj.Text = formattedTime;
            }
        }
    }

    private void BookedHoursProj_Tapped(object sender, TappedEventArgs e)
    {
        // Opens the hidden booked-hours picker for the Project tab.
        TimeBkdHoursProj.Focus();
    }

    private void TimeBkdHoursProj_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeBkdHoursProj.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblBkdHoursProj.Text = formattedTime;
            }
        }
    }

    // Job

    private async void TotalHoursJob_Tapped(object sender, TappedEventArgs e)
    {
        // Same pattern as the Project tab: the hidden Job picker opens via focus, and its handler
        // formats the result.
        TimeTotalHoursJob.Focus();
    }

    private void TimeTotalHoursJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        // The Time property's TimeSpan text is parsed into a DateTime so it can be formatted as a
        // 12-hour clock, e.g. 17:45:00 becomes "05:45 PM".
        string selectedTime = TimeTotalHoursJob.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblTotalHoursJob.Text = formattedTime;
            }
            else
            {
                // On a failed parse, time is default(DateTime), so this writes "12:00 AM".
                string formattedTime = time.ToString("hh:mm tt");
                lblTotalHoursJob.Text = formattedTime;
            }
        }
    }

    private void RemainingHoursJob_Tapped(object sender, TappedEventArgs e)
    {
        TimeRemainingHoursJob.Focus();
    }

    private void TimeRemainingHoursJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeRemainingHoursJob.Time.ToString();
        if (e.PropertyName == "Time")
        {
            // A failed parse leaves the previous label text in place.
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblRemainingHoursJob.Text = formattedTime;
            }
        }
    }

    private void ClockinHoursJob_Tapped(object sender, TappedEventArgs e)
    {
        TimeClkinHoursJob.Focus();
    }

    private void TimeClkinHoursJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeClkinHoursJob.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblClkinHoursJob.Text = formattedTime;
            }
        }
    }

    private void ClockoutHoursJob_Tapped(object sender, TappedEventArgs e)
    {
        TimeClkoutHoursJob.Focus();
    }

    private void TimeClkoutHoursJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeClkoutHoursJob.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblClkoutHoursJob.Text = formattedTime;
            }
        }
    }

    private void BookedHoursJob_Tapped(object sender, TappedEventArgs e)
    {
        TimeBkdHoursJob.Focus();
    }

    private void TimeBkdHoursJob_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeBkdHoursJob.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblBkdHoursJob.Text = formattedTime;
            }
        }
    }

    // Indirect

    private async void TotalHoursInD_Tapped(object sender, TappedEventArgs e)
    {
        // Indirect tab: focusing the invisible picker opens its time dialog.
        TimeTotalHoursInD.Focus();
    }

    private void TimeTotalHoursInD_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        // TimeSpan text such as "09:15:00" is parsed and then reformatted as "09:15 AM".
        string selectedTime = TimeTotalHoursInD.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblTotalHoursInD.Text = formattedTime;
            }
            else
            {
                // On a failed parse, this falls back to default(DateTime), shown as "12:00 AM".
                string formattedTime = time.ToString("hh:mm tt");
                lblTotalHoursInD.Text = formattedTime;
            }
        }
    }

    private void RemainingHoursInD_Tapped(object sender, TappedEventArgs e)
    {
        TimeRemainingHoursInD.Focus();
    }

    private void TimeRemainingHoursInD_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeRemainingHoursInD.Time.ToString();
        if (e.PropertyName == "Time")
        {
            // A failed parse leaves the label unchanged.
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblRemainingHoursInD.Text = formattedTime;
            }
        }
    }

    private void ClockinHoursInD_Tapped(object sender, TappedEventArgs e)
    {
        TimeClkinHoursInD.Focus();
    }

    private void TimeClkinHoursInD_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeClkinHoursInD.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblClkinHoursInD.Text = formattedTime;
            }
        }
    }

    private void ClockoutHoursInD_Tapped(object sender, TappedEventArgs e)
    {
        TimeClkoutHoursInD.Focus();
    }

    private void TimeClkoutHoursInD_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeClkoutHoursInD.Time.ToString();
        if (e.PropertyName == "Time")
        {
            // Each Indirect handler writes only to its own tab's label. The pickers and labels for
            // the three tabs are separate fields, so the tabs never share values.
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblClkoutHoursInD.Text = formattedTime;
            }
        }
    }

    private void BookedHoursInD_Tapped(object sender, TappedEventArgs e)
    {
        TimeBkdHoursInD.Focus();
    }

    private void TimeBkdHoursInD_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DateTime time;
        string selectedTime = TimeBkdHoursInD.Time.ToString();
        if (e.PropertyName == "Time")
        {
            if (DateTime.TryParse(selectedTime, out time))
            {
                string formattedTime = time.ToString("hh:mm tt");
                lblBkdHoursInD.Text = formattedTime;
            }
        }
    }
}
