/*
 * Code-behind for a MAUI page that enters one time card. It copies date and time picker values
 * into display labels and recomputes a duration label whenever clock-in or clock-out changes.
 * Loading, validation, saving and shift selection are handed to the TimeCardViewModel set as
 * BindingContext. Tap handlers focus the matching picker so it opens. Saving runs the validate
 * command before the save command, then reads the view model's result flags to choose which alert
 * to show.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using TimeEntryV3.ViewModels;


namespace TimeEntryV3.Views
{
    public partial class AddTimeCard : ContentPage
    {
        /// <summary>
        /// DateTime.Today is midnight, so each "hh:mm" label starts as "12:00" because "hh" is the
        /// 12-hour clock.
        /// </summary>
        public AddTimeCard()
        {
            InitializeComponent();

            DatePicker.Date = DateTime.Today;
            lblCalender.Text = DateTime.Today.ToString("dddd-dd MMMM yyy");
            lblClockIn.Text = DateTime.Today.ToString("hh:mm");
            lblClockOut.Text = DateTime.Today.ToString("hh:mm");
            lblLStartTime.Text = DateTime.Today.ToString("hh:mm");
            lblLEndTime.Text = DateTime.Today.ToString("hh:mm");
        }

        /// <summary>
        /// Unlike the default constructor, this one does not set DatePicker.Date; it loads the card
        /// for the given date through GetTimeCardCommand. BindingContext must already be a
        /// TimeCardViewModel after InitializeComponent, or the as-cast gives null and the call
        /// throws NullReferenceException.
        /// </summary>
        public AddTimeCard(DateTime date)
        {
            InitializeComponent();
            lblCalender.Text = DateTime.Today.ToString("dddd-dd MMMM yyy");
            lblClockIn.Text = DateTime.Today.ToString("hh:mm");
            lblClockOut.Text = DateTime.Today.ToString("hh:mm");
            lblLStartTime.Text = DateTime.Today.ToString("hh:mm");
            lblLEndTime.Text = DateTime.Today.ToString("hh:mm");

            (BindingContext as TimeCardViewModel).GetTimeCardCommand.Execute(date);
        }

        private void Button_Clicked_1(System.Object sender, System.EventArgs e) { }


        void DatePic_Tapped(System.Object sender, System.EventArgs e) => DatePicker.Focus();
        /// <summary>
        /// DatePicker.Date is nullable here, so with no date the label text becomes null instead of
        /// throwing.
        /// </summary>
        void DatePicker_DateSelected(System.Object sender, Microsoft.Maui.Controls.DateChangedEventArgs e) => lblCalender.Text = DatePicker.Date?.ToString("dddd-dd MMMM yyy");


        void ClockIn_Tapped(System.Object sender, System.EventArgs e) => ClockIn.Focus();

        /// <summary>
        /// PropertyChanged fires for every picker property, so the label changes only on "Time",
        /// but the duration is recomputed on every change.
        /// </summary>
        void ClockIn_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClockIn.Text = ClockIn.Time.ToString();
            }
            setDuration();
        }
        void setDuration()
        {
            // TimePicker.Time is a TimeSpan within one day, so a clock-out before clock-in crosses
            // midnight, e.g. 08:00 to 17:30 shows 9.50 and 22:00 to 06:00 shows 8.00.
            // Lunch times are not subtracted here.
            double totalHours = (ClockOut.Time - ClockIn.Time).Value.TotalHours;
            if (totalHours < 0) totalHours += 24;
            lblDuration.Text = totalHours.ToString("N2");

        }

        void ClockOut_Tapped(System.Object sender, System.EventArgs e) => ClockOut.Focus();

        void ClockOut_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToString() == "Time")
            {
                lblClockOut.Text = ClockOut.Time.ToString();
            }
            setDuration();

        }





        void LStartTime_Tapped(System.Object sender, System.EventArgs e) => LStartTime.Focus();

        /// <summary>
        /// This updates on any property change, and lunch times do not feed into setDuration.
        /// </summary>
        void LStartTime_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e) => lblLStartTime.Text = LStartTime.Time.ToString();




        void LEndTime_Tapped(System.Object sender, System.EventArgs e) { LEndTime.Focus(); }

        void LEndTime_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e) { lblLEndTime.Text = LEndTime.Time.ToString(); }


        /// <summary>
        /// Saving is attempted only when validation sets IsValidTimeCard, and nothing is shown when
        /// it is false. After the save, IsTCSaved picks the alert, and SaveTCResultPhase supplies
        /// the error text.
        /// </summary>
        private void btnSave_Clicked(System.Object sender, System.EventArgs e)
        {
            TimeCardViewModel TCVM = (TimeCardViewModel)(BindingContext);
            TCVM.ValidateTimeCardCommand.Execute(null);
            if (TCVM.IsValidTimeCard)
            {
                TCVM.SaveTimeCardCommand.Execute(null);
                if (TCVM.IsTCSaved)
                    DisplayAlert(TimeEntryV3.Resources.MessageTitle.Information, "Time Entry Submitted succesfully", "Great!!");
                else
                    DisplayAlert(TimeEntryV3.Resources.MessageTitle.Error, TCVM.SaveTCResultPhase, "Oh!!");

            }

        }

        private void btnDelete_Clicked(System.Object sender, System.EventArgs e){ }

        /// <summary>
        /// Only the item whose text is exactly "Shift" triggers SelectShiftCommand. The
        /// null-forgiving operator assumes the sender is always a Picker.
        /// </summary>
        private void Picker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker? picker = sender as Picker;
            var selection = Convert.ToString(picker!.SelectedItem);
            if (selection == "Shift")
            {
                TimeCardViewModel TCVM = (TimeCardViewModel)(BindingContext);
                TCVM.SelectShiftCommand.Execute(null);
            }
        }
    }
}
