/*
 * Keeps a three-tab time entry page's hour labels in step with its time pickers, with one
 * identical set of five label/picker pairs (total, remaining, clock-in, clock-out, booked) per
 * tab: Proj, Job and InD. Tapping a label focuses its picker. When a picker's Time changes, its
 * label is rewritten as hh:mm. A clock-in or clock-out change on a tab also derives booked =
 * clock-out − clock-in and then remaining = total − booked, writing both the labels and the
 * pickers of that same tab. No state is shared between tabs.
 */
using System;
using System.ComponentModel;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TimeEntryV3.Views;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AddTimeDetails : TabbedPage
{
	/// <summary>
	/// Only label text is set here, to starting values of 08:00 for total and remaining and 00:00
	/// for the rest; picker Time values are not touched, so a label keeps this text until its
	/// picker's Time change handler rewrites it.
	/// </summary>
	public AddTimeDetails()
	{
		InitializeComponent();

        lblTotalHoursProj.Text = "08:00";
        lblRemainingHoursProj.Text = "08:00";
        lblClkinHoursProj.Text = "00:00";
        lblClkoutHoursProj.Text = "00:00";
        lblBkdHoursProj.Text = "00:00";

        lblTotalHoursJob.Text = "08:00";
        lblRemainingHoursJob.Text = "08:00";
        lblClkinHoursJob.Text = "00:00";
        lblClkoutHoursJob.Text = "00:00";
        lblBkdHoursJob.Text = "00:00";

        lblTotalHoursInD.Text = "08:00";
        lblRemainingHoursInD.Text = "08:00";
        lblClkinHoursInD.Text = "00:00";
        lblClkoutHoursInD.Text = "00:00";
        lblBkdHoursInD.Text = "00:00";
    }

    /// <summary>
    /// Each tap handler only moves focus to the picker paired with the tapped label, so the label
    /// acts as the visible entry point for editing that value.
    /// </summary>
    private void TotalHoursProj_Tapped(object sender, EventArgs e)
    {
        TimeTotalHoursProj.Focus();
    }

    private void RemainingHoursProj_Tapped(object sender, EventArgs e)
    {
        TimeRemainingHoursProj.Focus();
    }

    private void ClockinHoursProj_Tapped(object sender, EventArgs e)
    {
        TimeClkinHoursProj.Focus();
    }

    private void ClockoutHoursProj_Tapped(object sender, EventArgs e)
    {
        TimeClkoutHoursProj.Focus();
    }
    private void BookedHoursProj_Tapped(object sender, EventArgs e)
    {
        TimeBkdHoursProj.Focus();
    }

    private void TotalHoursJob_Tapped(object sender, EventArgs e)
    {
        TimeTotalHoursJob.Focus();
    }

    private void RemainingHoursJob_Tapped(object sender, EventArgs e)
    {
        TimeRemainingHoursJob.Focus();
    }

    private void ClockinHoursJob_Tapped(object sender, EventArgs e)
    {
        TimeClkinHoursJob.Focus();
    }

    private void ClockoutHoursJob_Tapped(object sender, EventArgs e)
    {
        TimeClkoutHoursJob.Focus();
    }

    private void BookedHoursJob_Tapped(object sender, EventArgs e)
    {
        TimeBkdHoursJob.Focus();
    }
    private void TotalHoursInD_Tapped(object sender, EventArgs e)
    {
        TimeTotalHoursInD.Focus();
    }

    private void RemainingHoursInD_Tapped(object sender, EventArgs e)
    {
        TimeRemainingHoursInD.Focus();
    }

    private void ClockinHoursInD_Tapped(object sender, EventArgs e)
    {
        TimeClkinHoursInD.Focus();
    }

    private void ClockoutHoursInD_Tapped(object sender, EventArgs e)
    {
        TimeClkoutHoursInD.Focus();
    }

    private void BookedHoursInD_Tapped(object sender, EventArgs e)
    {
        TimeBkdHoursInD.Focus();
    }
    /// <summary>
    /// Filters on the "Time" property name so the other property notifications a picker raises do
    /// not rewrite the label; total and remaining changes only refresh their own label and do not
    /// recompute anything.
    /// </summary>
    private void TimeTotalHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            // Time is a nullable TimeSpan, so a null Time gives null label text through the ?.
            // operator; the hh format shows only the hours component, so any whole days in the
            // span are not displayed.
            this.lblTotalHoursProj.Text = this.TimeTotalHoursProj.Time?.ToString(@"hh\:mm");
        }
    }
    private void TimeRemainingHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblRemainingHoursProj.Text = this.TimeRemainingHoursProj.Time?.ToString(@"hh\:mm");
        }
    }
    /// <summary>
    /// Recomputes booked before remaining so remaining uses the booked value just written; e.g.
    /// clock-in 09:00 and clock-out 13:30 give booked 04:30, and with total 08:00, remaining
    /// becomes 03:30.
    /// </summary>
    private void TimeClkinHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblClkinHoursProj.Text = this.TimeClkinHoursProj.Time?.ToString(@"hh\:mm");
            // Lifted comparison on nullable TimeSpans is false when either side is null, and when
            // clock-out is earlier than clock-in; booked then keeps its previous value and is not
            // made negative.
            if (this.TimeClkoutHoursProj.Time >= this.TimeClkinHoursProj.Time)
            {
                this.lblBkdHoursProj.Text = (this.TimeClkoutHoursProj.Time - this.TimeClkinHoursProj.Time)?.ToString(@"hh\:mm");
                // Writing the booked picker's Time also raises its PropertyChanged, so its own
                // handler may set the same label text again.
                this.TimeBkdHoursProj.Time = this.TimeClkoutHoursProj.Time - this.TimeClkinHoursProj.Time;
            }
            // Runs even when the booked step above was skipped, so remaining can be computed from
            // an earlier booked value; when booked exceeds total, e.g. total 08:00 and booked
            // 09:15, remaining is left unchanged.
            if (this.TimeTotalHoursProj.Time >= this.TimeBkdHoursProj.Time)
            {
                this.lblRemainingHoursProj.Text = (this.TimeTotalHoursProj.Time - this.TimeBkdHoursProj.Time)?.ToString(@"hh\:mm");
                this.TimeRemainingHoursProj.Time = this.TimeTotalHoursProj.Time - this.TimeBkdHoursProj.Time;
            }
        }
    }
    /// <summary>
    /// Same two-step derivation as the clock-in handler, so either end of the interval being edited
    /// keeps booked and remaining current; with clock-in 08:00 and clock-out moved to 17:00, booked
    /// is 09:00, which exceeds a total of 08:00, so remaining is not updated.
    /// </summary>
    private void TimeClkoutHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblClkoutHoursProj.Text = this.TimeClkoutHoursProj.Time?.ToString(@"hh\:mm");
            if (this.TimeClkoutHoursProj.Time >= this.TimeClkinHoursProj.Time)
            {
                this.lblBkdHoursProj.Text = (this.TimeClkoutHoursProj.Time - this.TimeClkinHoursProj.Time)?.ToString(@"hh\:mm");
                this.TimeBkdHoursProj.Time = this.TimeClkoutHoursProj.Time - this.TimeClkinHoursProj.Time;
            }
            if (this.TimeTotalHoursProj.Time >= this.TimeBkdHoursProj.Time)
            {
                this.lblRemainingHoursProj.Text = (this.TimeTotalHoursProj.Time - this.TimeBkdHoursProj.Time)?.ToString(@"hh\:mm");
                this.TimeRemainingHoursProj.Time = this.TimeTotalHoursProj.Time - this.TimeBkdHoursProj.Time;
            }
        }
    }
    /// <summary>
    /// Unlike the other handlers this one checks no property name, so any property notification
    /// from the booked picker rewrites its label from the current Time.
    /// </summary>
    private void TimeBkdHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        this.lblBkdHoursProj.Text = this.TimeBkdHoursProj.Time?.ToString(@"hh\:mm");
    }
    /// <summary>
    /// Job tab copy of the total handler: only its own label follows the picker, and remaining is
    /// not recalculated from the new total.
    /// </summary>
    private void TimeTotalHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblTotalHoursJob.Text = this.TimeTotalHoursJob.Time?.ToString(@"hh\:mm");
        }
    }
    private void TimeRemainingHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblRemainingHoursJob.Text = this.TimeRemainingHoursJob.Time?.ToString(@"hh\:mm");
        }
    }
    /// <summary>
    /// Job tab copy of the clock-in derivation: booked from clock-out minus clock-in when clock-out
    /// is not earlier, then remaining from total minus booked when total is not smaller, both
    /// written to the Job labels and pickers.
    /// </summary>
    private void TimeClkinHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblClkinHoursJob.Text = this.TimeClkinHoursJob.Time?.ToString(@"hh\:mm");
            if (this.TimeClkoutHoursJob.Time >= this.TimeClkinHoursJob.Time)
            {
                this.lblBkdHoursJob.Text = (this.TimeClkoutHoursJob.Time - this.TimeClkinHoursJob.Time)?.ToString(@"hh\:mm");
                this.TimeBkdHoursJob.Time = this.TimeClkoutHoursJob.Time - this.TimeClkinHoursJob.Time;
            }
            if (this.TimeTotalHoursJob.Time >= this.TimeBkdHoursJob.Time)
            {
                this.lblRemainingHoursJob.Text = (this.TimeTotalHoursJob.Time - this.TimeBkdHoursJob.Time)?.ToString(@"hh\:mm");
                this.TimeRemainingHoursJob.Time = this.TimeTotalHoursJob.Time - this.TimeBkdHoursJob.Time;
            }
        }
    }
    /// <summary>
    /// Job tab copy of the clock-out derivation, keeping the same booked-then-remaining order so
    /// remaining sees the freshly written booked value.
    /// </summary>
    private void TimeClkoutHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblClkoutHoursJob.Text = this.TimeClkoutHoursJob.Time?.ToString(@"hh\:mm");
            if (this.TimeClkoutHoursJob.Time >= this.TimeClkinHoursJob.Time)
            {
                this.lblBkdHoursJob.Text = (this.TimeClkoutHoursJob.Time - this.TimeClkinHoursJob.Time)?.ToString(@"hh\:mm");
                this.TimeBkdHoursJob.Time = this.TimeClkoutHoursJob.Time - this.TimeClkinHoursJob.Time;
            }
            if (this.TimeTotalHoursJob.Time >= this.TimeBkdHoursJob.Time)
            {
                this.lblRemainingHoursJob.Text = (this.TimeTotalHoursJob.Time - this.TimeBkdHoursJob.Time)?.ToString(@"hh\:mm");
                this.TimeRemainingHoursJob.Time = this.TimeTotalHoursJob.Time - this.TimeBkdHoursJob.Time;
            }
        }
    }
    /// <summary>
    /// Job tab booked handler; it also runs without a property name check, so every notification
    /// from that picker refreshes the label.
    /// </summary>
    private void TimeBkdHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        this.lblBkdHoursJob.Text = this.TimeBkdHoursJob.Time?.ToString(@"hh\:mm");
    }
    /// <summary>
    /// InD tab copy of the total handler: it only reformats its own label and triggers no
    /// recalculation.
    /// </summary>
    private void TimeTotalHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblTotalHoursInD.Text = this.TimeTotalHoursInD.Time?.ToString(@"hh\:mm");
        }
    }
    private void TimeRemainingHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.ToString() == "Time")
        {
            this.lblRemainingHoursInD.Text = this.TimeRemainingHoursInD.Time?.ToString(@"hh\:mm");
        }
    }
    /// <summary>
    /// InD tab copy of the clock-in derivation; the null and ordering rules are the same, so a null
    /// clock-out leaves booked and, through it, remaining as they were.
    /// </summary>
    private void TimeClkinHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName.ToString() == "Time")
        {
            this.lblClkinHoursInD.Text = this.TimeClkinHoursInD.Time?.ToString(@"hh\:mm");
            if (this.TimeClkoutHoursInD.Time >= this.TimeClkinHoursInD.Time)
            {
                this.lblBkdHoursInD.Text = (this.TimeClkoutHoursInD.Time - this.TimeClkinHoursInD.Time)?.ToString(@"hh\:mm");
                this.TimeBkdHoursInD.Time = this.TimeClkoutHoursInD.Time - this.TimeClkinHoursInD.Time;
            }
            if (this.TimeTotalHoursInD.Time >= this.TimeBkdHoursInD.Time)
            {
                this.lblRemainingHoursInD.Text = (this.TimeTotalHoursInD.Time - this.TimeBkdHoursInD.Time)?.ToString(@"hh\:mm");
                this.TimeRemainingHoursInD.Time = this.TimeTotalHoursInD.Time - this.TimeBkdHoursInD.Time;
            }
        }
    }
    /// <summary>
    /// InD tab copy of the clock-out derivation; e.g. clock-in 07:45 and clock-out 12:00 give
    /// booked 04:15, and with total 08:00, remaining is 03:45.
    /// </summary>
    private void TimeClkoutHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName.ToString() == "Time")
        {
            this.lblClkoutHoursInD.Text = this.TimeClkoutHoursInD.Time?.ToString(@"hh\:mm");
            if (this.TimeClkoutHoursInD.Time >= this.TimeClkinHoursInD.Time)
            {
                this.lblBkdHoursInD.Text = (this.TimeClkoutHoursInD.Time - this.TimeClkinHoursInD.Time)?.ToString(@"hh\:mm");
                this.TimeBkdHoursInD.Time = this.TimeClkoutHoursInD.Time - this.TimeClkinHoursInD.Time;
            }
            if (this.TimeTotalHoursInD.Time >= this.TimeBkdHoursInD.Time)
            {
                this.lblRemainingHoursInD.Text = (this.TimeTotalHoursInD.Time - this.TimeBkdHoursInD.Time)?.ToString(@"hh\:mm");
                this.TimeRemainingHoursInD.Time = this.TimeTotalHoursInD.Time - this.TimeBkdHoursInD.Time;
            }
        }
    }
    /// <summary>
    /// InD tab booked handler, again without a property name filter, so any notification from that
    /// picker rewrites the label.
    /// </summary>
    private void TimeBkdHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        this.lblBkdHoursInD.Text = this.TimeBkdHoursInD.Time?.ToString(@"hh\:mm");
    }
}
