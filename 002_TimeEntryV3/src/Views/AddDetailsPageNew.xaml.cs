/*
 * Keeps three tabs of hour figures in step on a tabbed page. Each tab has its own time pickers and
 * matching labels for total, remaining, clock-in, clock-out and booked hours. Tapping a figure
 * moves focus to its picker, and each picker's change handler writes the chosen time back into its
 * label as hh:mm. The clock-in and clock-out handlers also derive booked as clock-out minus
 * clock-in, then remaining as total minus booked, and write both into labels and pickers. The tabs
 * share no state; each runs the same steps on its own controls.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.Models;

namespace TimeEntryV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDetailsPageNew : TabbedPage
    {
        /// <summary>
        /// Sets only the label texts, not the pickers: on every tab, total and remaining show 08:00
        /// and the other three show 00:00. The pickers keep whatever Time the markup gives them, so
        /// a label can differ from its picker until that picker reports a Time change.
        /// </summary>
        public AddDetailsPageNew()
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
        /// Tapping the figure only moves focus to its picker; the label is rewritten later, when
        /// the picker's Time handler runs.
        /// </summary>
        private void TotalHoursProj_Tapped(object sender, EventArgs e)
        {
            TimeTotalHoursProj.Focus();
        }

        /// <summary>
        /// Only the label follows a new total. Remaining is not recomputed here and uses the new
        /// total the next time clock-in or clock-out changes.
        /// </summary>
        private void TimeTotalHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler is raised for every property the picker reports, so this check limits
            // the work to changes of Time.
            if (e.PropertyName.ToString() == "Time")
            {
                // Time is nullable, so a picker with no time sets the label text to null. The
                // hh\:mm format escapes the colon and pads both parts, e.g. 7 hours 5 minutes
                // shows as 07:05.
                lblTotalHoursProj.Text = TimeTotalHoursProj.Time?.ToString(@"hh\:mm");
            }
        }

        private void RemainingHoursProj_Tapped(object sender, EventArgs e)
        {
            TimeRemainingHoursProj.Focus();
        }

        private void TimeRemainingHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblRemainingHoursProj.Text = TimeRemainingHoursProj.Time?.ToString(@"hh\:mm");
            }
        }

        private void ClockinHoursProj_Tapped(object sender, EventArgs e)
        {
            TimeClkinHoursProj.Focus();
        }

        private void TimeClkinHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClkinHoursProj.Text = TimeClkinHoursProj.Time?.ToString(@"hh\:mm");

                // Booked is recalculated only when clock-out is not earlier than clock-in.
                // Otherwise the previous booked value stays. For example, clock-in 02:00 and
                // clock-out 10:30 give 08:30.
                if (TimeClkoutHoursProj.Time >= TimeClkinHoursProj.Time)
                {
                    // The comparison and the subtraction are on nullable times. If either picker
                    // has no time, the check above is false and this block is skipped.
                    lblBkdHoursProj.Text = (TimeClkoutHoursProj.Time - TimeClkinHoursProj.Time)?.ToString(@"hh\:mm");
                    // The booked picker is written as well as its label, because the remaining
                    // step below reads the picker's Time, not the label text.
                    TimeBkdHoursProj.Time = TimeClkoutHoursProj.Time - TimeClkinHoursProj.Time;
                }

                // This runs after booked so it sees the value just computed, or the old booked
                // value if that step was skipped. With total 08:00 and booked 04:15, remaining
                // becomes 03:45. With booked 08:30 the result would be negative, so remaining
                // keeps its previous value.
                if (TimeTotalHoursProj.Time >= TimeBkdHoursProj.Time)
                {
                    lblRemainingHoursProj.Text = (TimeTotalHoursProj.Time - TimeBkdHoursProj.Time)?.ToString(@"hh\:mm");
                    TimeRemainingHoursProj.Time = TimeTotalHoursProj.Time - TimeBkdHoursProj.Time;
                }
            }
        }

        private void ClockoutHoursProj_Tapped(object sender, EventArgs e)
        {
            TimeClkoutHoursProj.Focus();
        }

        private void TimeClkoutHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClkoutHoursProj.Text = TimeClkoutHoursProj.Time?.ToString(@"hh\:mm");

                // These are the same steps as the clock-in handler, so a change to either end
                // gives the same booked and remaining. With clock-in 09:00, moving clock-out to
                // 08:00 skips this block and booked keeps its last value.
                if (TimeClkoutHoursProj.Time >= TimeClkinHoursProj.Time)
                {
                    lblBkdHoursProj.Text = (TimeClkoutHoursProj.Time - TimeClkinHoursProj.Time)?.ToString(@"hh\:mm");
                    TimeBkdHoursProj.Time = TimeClkoutHoursProj.Time - TimeClkinHoursProj.Time;
                }

                if (TimeTotalHoursProj.Time >= TimeBkdHoursProj.Time)
                {
                    lblRemainingHoursProj.Text = (TimeTotalHoursProj.Time - TimeBkdHoursProj.Time)?.ToString(@"hh\:mm");
                    TimeRemainingHoursProj.Time = TimeTotalHoursProj.Time - TimeBkdHoursProj.Time;
                }
            }
        }

        private void BookedHoursProj_Tapped(object sender, EventArgs e)
        {
            TimeBkdHoursProj.Focus();
        }

        /// <summary>
        /// Unlike the other handlers, this one does not filter on the property name. It reformats
        /// the current Time into the label on any reported change of the booked picker.
        /// </summary>
        private void TimeBkdHoursProj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lblBkdHoursProj.Text = TimeBkdHoursProj.Time?.ToString(@"hh\:mm");
        }


        /// <summary>
        /// The job tab repeats the project tab's handlers one for one on its own controls, so a
        /// change to the calculation has to be made in each copy to keep the tabs alike.
        /// </summary>
        private void TotalHoursJob_Tapped(object sender, EventArgs e)
        {
            TimeTotalHoursJob.Focus();
        }

        private void TimeTotalHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                // The job total label follows its picker only; remaining on this tab waits for the
                // next clock-in or clock-out change.
                lblTotalHoursJob.Text = TimeTotalHoursJob.Time?.ToString(@"hh\:mm");
            }
        }

        private void RemainingHoursJob_Tapped(object sender, EventArgs e)
        {
            TimeRemainingHoursJob.Focus();
        }

        private void TimeRemainingHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblRemainingHoursJob.Text = TimeRemainingHoursJob.Time?.ToString(@"hh\:mm");
            }
        }

        private void ClockinHoursJob_Tapped(object sender, EventArgs e)
        {
            TimeClkinHoursJob.Focus();
        }

        /// <summary>
        /// This is the job tab's copy of the project clock-in logic. Booked is clock-out minus
        /// clock-in only when clock-out is not earlier. Remaining is total minus booked only when
        /// that is not negative.
        /// </summary>
        private void TimeClkinHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClkinHoursJob.Text = TimeClkinHoursJob.Time?.ToString(@"hh\:mm");

                // With clock-in 13:00 and clock-out 12:00 the check fails, so the booked label and
                // picker both keep their earlier values.
                if (TimeClkoutHoursJob.Time >= TimeClkinHoursJob.Time)
                {
                    lblBkdHoursJob.Text = (TimeClkoutHoursJob.Time - TimeClkinHoursJob.Time)?.ToString(@"hh\:mm");
                    TimeBkdHoursJob.Time = TimeClkoutHoursJob.Time - TimeClkinHoursJob.Time;
                }

                // This reads the booked picker after the step above may have updated it. For
                // example, total 08:00 and booked 06:00 give remaining 02:00.
                if (TimeTotalHoursJob.Time >= TimeBkdHoursJob.Time)
                {
                    lblRemainingHoursJob.Text = (TimeTotalHoursJob.Time - TimeBkdHoursJob.Time)?.ToString(@"hh\:mm");
                    TimeRemainingHoursJob.Time = TimeTotalHoursJob.Time - TimeBkdHoursJob.Time;
                }
            }
        }

        private void ClockoutHoursJob_Tapped(object sender, EventArgs e)
        {
            TimeClkoutHoursJob.Focus();
        }

        private void TimeClkoutHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClkoutHoursJob.Text = TimeClkoutHoursJob.Time?.ToString(@"hh\:mm");

                // A new clock-out is compared with the current clock-in. Clock-in 08:00 and
                // clock-out 16:45 give booked 08:45, which is more than an 08:00 total, so
                // remaining is left as it was.
                if (TimeClkoutHoursJob.Time >= TimeClkinHoursJob.Time)
                {
                    lblBkdHoursJob.Text = (TimeClkoutHoursJob.Time - TimeClkinHoursJob.Time)?.ToString(@"hh\:mm");
                    TimeBkdHoursJob.Time = TimeClkoutHoursJob.Time - TimeClkinHoursJob.Time;
                }

                if (TimeTotalHoursJob.Time >= TimeBkdHoursJob.Time)
                {
                    lblRemainingHoursJob.Text = (TimeTotalHoursJob.Time - TimeBkdHoursJob.Time)?.ToString(@"hh\:mm");
                    TimeRemainingHoursJob.Time = TimeTotalHoursJob.Time - TimeBkdHoursJob.Time;
                }
            }
        }

        private void BookedHoursJob_Tapped(object sender, EventArgs e)
        {
            TimeBkdHoursJob.Focus();
        }

        /// <summary>
        /// This handler has no property-name check either, so any reported change of the booked
        /// picker rewrites the label from its current Time.
        /// </summary>
        private void TimeBkdHoursJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lblBkdHoursJob.Text = TimeBkdHoursJob.Time?.ToString(@"hh\:mm");
        }


        /// <summary>
        /// The third tab follows the same pattern on controls ending in InD, and its figures do not
        /// depend on the other two tabs.
        /// </summary>
        private void TotalHoursInD_Tapped(object sender, EventArgs e)
        {
            TimeTotalHoursInD.Focus();
        }

        private void TimeTotalHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                // A new total only updates this label. Remaining is not recalculated until a clock
                // picker on this tab changes.
                lblTotalHoursInD.Text = TimeTotalHoursInD.Time?.ToString(@"hh\:mm");
            }
        }

        private void RemainingHoursInD_Tapped(object sender, EventArgs e)
        {
            TimeRemainingHoursInD.Focus();
        }

        private void TimeRemainingHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblRemainingHoursInD.Text = TimeRemainingHoursInD.Time?.ToString(@"hh\:mm");
            }
        }

        private void ClockinHoursInD_Tapped(object sender, EventArgs e)
        {
            TimeClkinHoursInD.Focus();
        }

        private void TimeClkinHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClkinHoursInD.Text = TimeClkinHoursInD.Time?.ToString(@"hh\:mm");

                // When clock-out equals clock-in, booked becomes 00:00 and remaining becomes the
                // full total on the next step.
                if (TimeClkoutHoursInD.Time >= TimeClkinHoursInD.Time)
                {
                    lblBkdHoursInD.Text = (TimeClkoutHoursInD.Time - TimeClkinHoursInD.Time)?.ToString(@"hh\:mm");
                    TimeBkdHoursInD.Time = TimeClkoutHoursInD.Time - TimeClkinHoursInD.Time;
                }

                // If total has no time, the comparison is false and remaining keeps its previous
                // value.
                if (TimeTotalHoursInD.Time >= TimeBkdHoursInD.Time)
                {
                    lblRemainingHoursInD.Text = (TimeTotalHoursInD.Time - TimeBkdHoursInD.Time)?.ToString(@"hh\:mm");
                    TimeRemainingHoursInD.Time = TimeTotalHoursInD.Time - TimeBkdHoursInD.Time;
                }
            }
        }

        private void ClockoutHoursInD_Tapped(object sender, EventArgs e)
        {
            TimeClkoutHoursInD.Focus();
        }

        private void TimeClkoutHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClkoutHoursInD.Text = TimeClkoutHoursInD.Time?.ToString(@"hh\:mm");

                // Clock-out 17:30 with clock-in 09:15 gives booked 08:15. Against an 08:00 total,
                // remaining is then not updated.
                if (TimeClkoutHoursInD.Time >= TimeClkinHoursInD.Time)
                {
                    lblBkdHoursInD.Text = (TimeClkoutHoursInD.Time - TimeClkinHoursInD.Time)?.ToString(@"hh\:mm");
                    TimeBkdHoursInD.Time = TimeClkoutHoursInD.Time - TimeClkinHoursInD.Time;
                }

                if (TimeTotalHoursInD.Time >= TimeBkdHoursInD.Time)
                {
                    lblRemainingHoursInD.Text = (TimeTotalHoursInD.Time - TimeBkdHoursInD.Time)?.ToString(@"hh\:mm");
                    TimeRemainingHoursInD.Time = TimeTotalHoursInD.Time - TimeBkdHoursInD.Time;
                }
            }
        }

        private void BookedHoursInD_Tapped(object sender, EventArgs e)
        {
            TimeBkdHoursInD.Focus();
        }

        /// <summary>
        /// The label is refreshed on any property change of the booked picker, including the one
        /// caused when the clock handlers write its Time.
        /// </summary>
        private void TimeBkdHoursInD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lblBkdHoursInD.Text = TimeBkdHoursInD.Time?.ToString(@"hh\:mm");
        }

    }
}
