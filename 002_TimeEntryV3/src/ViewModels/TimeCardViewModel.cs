/*
 * Holds one employee's time card for a chosen date in bindable properties, or applies the same
 * entered values to every selected member of a crew, and stores the result through repositories as
 * TimeCard rows with linked TimeDetails rows. GetTimeCard fills the shared timeEntryTable field
 * and the properties from the stored card, or starts a new card from the employee's shift; the
 * save, delete, submit and recall commands then act on that same field, so a date is loaded before
 * any of them runs for a single card. Times are TimeSpan values in the UI and decimal hours in the
 * rows: saving converts through TotalHours, and loading rounds back to whole minutes. Validate,
 * save, delete, submit and recall report their outcomes through pairs of flag and message
 * properties such as IsTCSaved and SaveTCResultPhase. GetDuration works out paid time between
 * clock in and clock out, allows for shifts that pass midnight and removes lunch.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;
namespace TimeEntryV3.ViewModels
{
    public class TimeCardViewModel : BaseViewModel
    {
        /// <summary>
        /// The card being edited. It is replaced by the stored row on load, by a new TimeCard when
        /// no row exists, and once per member inside SaveCrewTimeCard, so after a crew save it
        /// holds the last member's card. A nonzero TimeCardID marks a stored card, and save,
        /// delete, submit and recall use it to choose between updating, inserting or refusing.
        /// </summary>
        private TimeCard timeEntryTable = new TimeCard();
        private List<TILCode> _TILList;
        private string _timeCardType;
        private bool _isClockEditable;
        private bool _isEditable;
        private bool _canRecall;
        private bool _isShift;
        private bool _isManual;
        private DateTime _timeCardDate;
        private TimeSpan _clockInTime;
        private TimeSpan _clockOutTime;
        private TimeSpan _duration;
        private TimeSpan _remaining;
        private bool _lunchStatus;
        private TimeSpan _lunchStartTime;
        private TimeSpan _lunchEndTime;
        private TILCode _TILCode;
        /// <summary>
        /// These three backing fields are written directly by GetTimeCard, and the stand-down field
        /// is written that way so that loading a card does not run the StandDown setter.
        /// </summary>
        public string _selectedTILCodeID;
        public string _selectedTILDescID;
        public bool _standDown;

        /// <summary>
        /// A fresh instance is a Manual, editable card dated today, with the TIL list for the
        /// session company already loaded. timeEntryTable is an empty card with TimeCardID zero
        /// until GetTimeCard runs.
        /// </summary>
        public TimeCardViewModel()
        {
            TimeCardType = "Manual";
            IsEditable = true;
            TimeCardDate = DateTime.Today;
            this.TILList = GetTILCodeList();
        }

        public List<TILCode> TILList
        {
            get => _TILList;
            set
            {
                _TILList = value;
                OnPropertyChanged(nameof(TILList));
            }
        }

        /// <summary>
        /// Set to true when SelectShift finds a shift or when a stored card loads; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool HasShift { get; set; }

        /// <summary>
        /// Each command property reads this flag when it is fetched and returns a new Command, so
        /// the single or crew method is chosen by the value at that moment.
        /// </summary>
        public bool IsCrewMode { get; set; }

        /// <summary>
        /// SelectCrewShift uses this ID to look up the crew's shift code for the session company.
        /// </summary>
        public string SelectedCrewID { get; set; }

        /// <summary>
        /// Crew save and crew submit walk this list and act only on entries whose IsSelected is
        /// true.
        /// </summary>
        public List<CrewEmployeeListView>? EmployeeList { get; set; }

        /// <summary>
        /// These result flags and phrases are plain auto-properties that raise no change
        /// notification, so a caller reads them after running the matching command instead of
        /// binding to them.
        /// </summary>
        public bool IsValidTimeCard { get; set; }

        public string? TimeCardResultPhase { get; set; }

        public bool IsTCSaved { get; set; }

        public string? SaveTCResultPhase { get; set; }

        public bool IsTCCrewSaved { get; set; }

        public string? SaveTCCrewResultPhase { get; set; }

        public bool IsValidSubmit { get; set; }

        public string? ValidSubmitResultPhase { get; set; }

        public bool IsTCSubmit { get; set; }

        public string? SubmitTCResultPhase { get; set; }

        public bool IsTCRecall { get; set; }

        public string? RecallTCResultPhase { get; set; }

        public bool IsTCDelete { get; set; }

        public string? DeleteTCResultPhase { get; set; }

        public bool IsTCCrewSubmit { get; set; }

        public string? SubmitTCCrewResultPhase { get; set; }

        /// <summary>
        /// On load, a stored type of "Shift" sets IsShift, and any other value sets IsManual; on
        /// save the value is copied to the card unchanged.
        /// </summary>
        public string TimeCardType
        {
            get => _timeCardType;
            set
            {
                _timeCardType = value;
                OnPropertyChanged(nameof(TimeCardType));
            }
        }

        /// <summary>
        /// The clock fields are locked on a card that is not editable and on a stand-down card,
        /// whose times StandDown fills from the employee's shift when it is turned on. The getter
        /// ignores any value set through the setter.
        /// </summary>
        public bool IsClockEditable
        {
            get
            {
                if (!IsEditable)
                    _isClockEditable = false;
                else if (StandDown)
                {
                    _isClockEditable = false;
                }
                else
                    _isClockEditable = true;

                return _isClockEditable;
            }
            set
            {
                _isClockEditable = value;
                OnPropertyChanged(nameof(IsClockEditable));
            }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        public bool CanRecall
        {
            get => _canRecall;
            set
            {
                _canRecall = value;
                OnPropertyChanged(nameof(CanRecall));
            }
        }

        public bool IsShift
        {
            get => _isShift;
            set
            {
                _isShift = value;
                OnPropertyChanged(nameof(IsShift));
            }
        }
        
        public bool IsManual
        {
            get => _isManual;
            set
            {
                _isManual = value;
                OnPropertyChanged(nameof(IsManual));
            }
        }

        public DateTime TimeCardDate
        {
            get => _timeCardDate;
            set
            {
                _timeCardDate = value;
                OnPropertyChanged(nameof(TimeCardDate));
            }
        }

        public TimeSpan ClockInTime
        {
            get => _clockInTime;
            set
            {
                _clockInTime = value;
                OnPropertyChanged(nameof(ClockInTime));
            }
        }

        public TimeSpan ClockOutTime
        {
            get => _clockOutTime;
            set
            {
                _clockOutTime = value;
                OnPropertyChanged(nameof(ClockOutTime));
            }
        }

        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                _duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }

        public TimeSpan Remaining
        {
            get => _remaining;
            set
            {
                _remaining = value;
                OnPropertyChanged(nameof(Remaining));
            }
        }

        public bool LunchStatus
        {
            get => _lunchStatus;
            set
            {
                _lunchStatus = value;
                OnPropertyChanged(nameof(LunchStatus));
            }
        }

        public TimeSpan LunchStartTime
        {
            get => _lunchStartTime;
            set
            {
                _lunchStartTime = value;
                OnPropertyChanged(nameof(LunchStartTime));
            }
        }

        public TimeSpan LunchEndTime
        {
            get => _lunchEndTime;
            set
            {
                _lunchEndTime = value;
                OnPropertyChanged(nameof(LunchEndTime));
            }
        }

        public TILCode TILCode
        {
            get => _TILCode;
            set
            {
                _TILCode = value;
                OnPropertyChanged(nameof(TILCode));
            }
        }

        public string SelectedTILCodeID
        {
            get => _selectedTILCodeID;
            set
            {
                _selectedTILCodeID = value;
                OnPropertyChanged(nameof(SelectedTILCodeID));
            }
        }

        public string SelectedTILDescID
        {
            get => _selectedTILDescID;
            set
            {
                _selectedTILDescID = value;
                OnPropertyChanged(nameof(SelectedTILDescID));
            }
        }

        public bool StandDown
        {
            get => _standDown;
            set
            {
                // Only a change from off to on counts. For example, setting true while the card is
                // already stand-down does not reload the shift and overwrite edited times.
                bool turnedOn = value && !_standDown;
                _standDown = value;
                OnPropertyChanged(nameof(StandDown));
                // Turning stand down on for an editable card loads the shift times; raising
                // IsClockEditable makes the UI read the getter again, which locks the clock fields.
                if (turnedOn && IsEditable)
                    SelectShift();
                // This is raised on every set, including turning stand-down off, so the clock
                // fields unlock again through the same getter.
                OnPropertyChanged(nameof(IsClockEditable));
            }
        }

        #region Validate Time Card Methods

        /// <summary>
        /// Every read builds a new Command around the same method.
        /// </summary>
        public Command ValidateTimeCardCommand
        {
            get => new Command(ValidateTimeCard);
        }

        void ValidateTimeCard()
        {
            // Duration is checked as decimal hours, so zero or anything below it fails.
            // GetDuration returns zero when lunch covers the whole shift, so such a card stops
            // here.
            if (Convert.ToDecimal(_duration.TotalHours) <= 0)
            {
                IsValidTimeCard = false;
                TimeCardResultPhase = "Duration cannot be zero";
                return;
            }

            IsValidTimeCard = true;
            TimeCardResultPhase = "Success";
        }

        #endregion

        #region Save Time Card Methods

        /// <summary>
        /// A card with IsCrewMode set goes to SaveCrewTimeCard, which builds its own card per
        /// member instead of saving timeEntryTable.
        /// </summary>
        public Command SaveTimeCardCommand
        {
            get
            {
                if (IsCrewMode)
                    return new Command(SaveCrewTimeCard);
                else 
                return new Command(SaveTimeCard);
            }
        }

        /// <summary>
        /// The UI values are copied onto timeEntryTable first. A stored card is then updated, its
        /// details are rewritten to match the new header and its remaining hours are recomputed. A
        /// new card is inserted only if the employee has no card for that date yet. The outcome
        /// lands in IsTCSaved and SaveTCResultPhase.
        /// </summary>
        void SaveTimeCard()
        {
            IsTCSaved = false;
            try
            {
                timeEntryTable.Company = Session.Company;
                timeEntryTable.EmployeeID = Session.EmpID;
                timeEntryTable.TimeCardType = _timeCardType;
                timeEntryTable.ClockInDate = _timeCardDate;
                // TotalHours turns the picker time into decimal hours, so 07:30 is stored as 7.5.
                timeEntryTable.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
                timeEntryTable.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
                timeEntryTable.Duration = Convert.ToDecimal(_duration.TotalHours);
                timeEntryTable.PayrollDate = _timeCardDate;
                timeEntryTable.LunchStatus = _lunchStatus;
                timeEntryTable.LunchStart = Convert.ToDecimal(_lunchStartTime.TotalHours);
                timeEntryTable.LunchEnd = Convert.ToDecimal(_lunchEndTime.TotalHours);
                timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours);
                // A missing TIL selection is stored as an empty string instead of null.
                timeEntryTable.TILCode = _selectedTILCodeID != null ? _selectedTILCodeID.ToString() : "";
                timeEntryTable.TILCodeDesc = _selectedTILDescID != null ? _selectedTILDescID.ToString() : "";
                timeEntryTable.StandDown = Convert.ToBoolean(_standDown);

                TimeCardRepository dataServices = new TimeCardRepository();

                if (timeEntryTable.TimeCardID != 0)
                {
                    DatabaseRepositary<TimeDetails> timeDetailsRepo = new DatabaseRepositary<TimeDetails>();
                    List<TimeDetails> timeDetails = timeDetailsRepo.GetAllContactsData();

                    if (timeDetails != null)
                    {
                        // Booked hours are the sum of LaborHours over this card's details as they
                        // stand now, before they are recomputed against the new header below.
                        decimal bookedHours = timeDetails.Where(x => x.TimeCardID == timeEntryTable.TimeCardID).Select(x => x.LaborHours).Sum();
                        timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;
                    }

                    // Remaining time is rounded to whole minutes before the sign test. For
                    // example, an 8-hour card with 8.25 hours booked gives -15 minutes and is
                    // refused. Stand-down cards skip this test, so they can be saved with negative
                    // remaining hours.
                    if (timeEntryTable.StandDown == false && Math.Round((double)timeEntryTable.RemainingHours * 60) < 0)
                    {
                        IsTCSaved = false;
                        SaveTCResultPhase = "Unable to Save. Time Details booked hours is greater than Duration hours";
                        return;
                    }

                    timeEntryTable.ModifiedBy = Session.UserID ?? "";
                    timeEntryTable.ModifiedDate = System.DateTime.Now;
                    // The header is written before the details so that the copies made into each
                    // detail match what is stored.
                    dataServices.UpdateContact(timeEntryTable);

                    if (timeDetails != null)
                    {
                        foreach (TimeDetails timeDetail in timeDetails.Where(x => x.TimeCardID == timeEntryTable.TimeCardID))
                        {
                            // Each detail's labor hours are recomputed from its own times, rounded
                            // to minutes, with the card's lunch. For example, a detail from 7.0 to
                            // 12.0 with lunch 11.5 to 12.0 turned on gives 4.5 hours plus 0 after
                            // lunch, so 4.5 hours.
                            TimeSpan timeDiff = GetDuration(TimeSpan.FromMinutes(Math.Round((double)timeDetail.ClockInTime * 60)), TimeSpan.FromMinutes(Math.Round((double)timeDetail.ClockOutTime * 60)), TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.LunchStart * 60)), TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.LunchEnd * 60))
                                                           , timeEntryTable.LunchStatus);
                            timeDetail.LaborHours = (decimal)timeDiff.TotalHours;
                            // Header values are copied onto every detail of the card, so details
                            // always carry the card's current clock, lunch, shift, stand-down and
                            // TIL code.
                            timeDetail.HeaderClockInDate = timeEntryTable.ClockInDate;
                            timeDetail.HeaderClockInTime = timeEntryTable.ClockInTime;
                            timeDetail.HeaderClockOutTime = timeEntryTable.ClockOutTime;
                            timeDetail.HeaderDuration = timeEntryTable.Duration;
                            timeDetail.HeaderLunchEnd = timeEntryTable.LunchEnd;
                            timeDetail.HeaderLunchStart = timeEntryTable.LunchStart;
                            timeDetail.HeaderLunchStatus = timeEntryTable.LunchStatus;
                            timeDetail.HeaderShift = timeEntryTable.Shift;
                            timeDetail.StandDown = timeEntryTable.StandDown;
                            timeDetail.TILCode = timeEntryTable.TILCode ?? "";
                            timeDetailsRepo.UpdateContact(timeDetail);
                        }
                    }

                    // The details are read again after their update so that remaining hours
                    // reflect the recomputed labor hours, and the card is saved a second time with
                    // that figure.
                    timeDetails = timeDetailsRepo.GetAllContactsData();

                    if (timeDetails != null)
                    {
                        decimal bookedHours = timeDetails.Where(x => x.TimeCardID == timeEntryTable.TimeCardID).Select(x => x.LaborHours).Sum();
                        timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;
                        dataServices.UpdateContact(timeEntryTable);
                    }
                }
                 else
                {
                    DatabaseRepositary<TimeDetails> timeDetailsRepo = new DatabaseRepositary<TimeDetails>();
                    List<TimeDetails> timeDetails = timeDetailsRepo.GetAllContactsData();

                    if (timeDetails != null)
                    {
                        decimal bookedHours = timeDetails.Where(x => x.TimeCardID == timeEntryTable.TimeCardID).Select(x => x.LaborHours).Sum();
                        timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;

                    }
                    // A new card starts with its whole duration remaining, and ValidateSubmit
                    // later requires booked details to bring that down to zero.
                    timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours);
                    timeEntryTable.DeviceUniqueID = Session.DeviceUniqueID;
                    timeEntryTable.CreatedBy = Session.UserID;
                    timeEntryTable.CreatedDate = System.DateTime.Now;
                    // New cards start as Pending. Submit moves a card to Ready and recall moves it
                    // back, and GetTimeCard locks editing on Ready or Submitted.
                    timeEntryTable.TimeCardStatus = "Pending";
                    DatabaseRepositary<TimeCard> time = new DatabaseRepositary<TimeCard>();

                    // Only one card is allowed per company, employee and calendar day. The Date
                    // comparison ignores time of day, and a match returns with a message without
                    // inserting.
                    if (time.GetAllContactsData().Where(x =>
                            x.Company == Session.Company &&
                            x.EmployeeID == Session.EmpID &&
                            x.ClockInDate.Date == _timeCardDate.Date).Count() > 0)
                    {
                        IsTCSaved = false;
                        SaveTCResultPhase = "Time Card already exist for the entered date";
                        return;
                    }

                    dataServices.InsertContact(timeEntryTable);
                }

                IsTCSaved = true;
                SaveTCResultPhase = "Success";

            }
            catch (Exception e)
            {
                // Any exception from the repositories becomes the result phrase, and the card
                // counts as not saved.
                IsTCSaved = false;
                SaveTCResultPhase = e.Message;
            }
        }

        /// <summary>
        /// Each selected member gets a fresh card built from the shared entered values. Identity,
        /// creator and status are taken from any card that member already has on that date, cards
        /// in Ready or Submitted are skipped, and the rest are updated or inserted. Skips and
        /// failures are counted into the summary phrase.
        /// </summary>
        void SaveCrewTimeCard()
        {
            DatabaseRepositary<CrewCode> crewRepo = new DatabaseRepositary<CrewCode>();
            crewRepo.GetAllContactsData();

            // count counts selected members. countNotUpdated counts those skipped or failed, so 3
            // selected with one Ready card gives "2 of 3".
            int count = 0;
            int countNotUpdated = 0;
            string failed = "";
            foreach (CrewEmployeeListView emp in EmployeeList)
            {
                var empCode = emp.EmpID;
                if (emp.IsSelected)
                {
                    count++;
                    IsTCCrewSaved = false;
                    try
                    {

                        // A new TimeCard per member keeps values set for one member, such as
                        // TimeCardID, from carrying over to the next.
                        timeEntryTable = new TimeCard();
                        timeEntryTable.Company = Session.Company;
                        timeEntryTable.EmployeeID = empCode;
                        timeEntryTable.TimeCardType = _timeCardType;
                        timeEntryTable.ClockInDate = _timeCardDate;
                        timeEntryTable.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
                        timeEntryTable.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
                        timeEntryTable.Duration = Convert.ToDecimal(_duration.TotalHours);
                        timeEntryTable.PayrollDate = _timeCardDate;
                        timeEntryTable.LunchStatus = _lunchStatus;
                        timeEntryTable.LunchStart = Convert.ToDecimal(_lunchStartTime.TotalHours);
                        timeEntryTable.LunchEnd = Convert.ToDecimal(_lunchEndTime.TotalHours);
                        timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours);
                        timeEntryTable.TILCode = _selectedTILCodeID != null ? _selectedTILCodeID.ToString() : "";
                        timeEntryTable.TILCodeDesc = _selectedTILDescID != null ? _selectedTILDescID.ToString() : "";
                        timeEntryTable.StandDown = Convert.ToBoolean(_standDown);

                        DatabaseRepositary<TimeCard> time = new DatabaseRepositary<TimeCard>();
                        var timeCards = time.GetAllContactsData();
                        // The same company, employee and day filter is used twice, once to count
                        // and once to fetch the first match whose identity is reused.
                        var timeCardCount = timeCards.Where(x =>
                                                   x.Company == Session.Company &&
                                                   x.EmployeeID == empCode &&
                                                   x.ClockInDate.Date == _timeCardDate.Date).Select(x => x.TimeCardID).Count();
                        if (timeCardCount > 0)
                        {
                            var timeCard = timeCards.Where(x =>
                                              x.Company == Session.Company &&
                                              x.EmployeeID == empCode &&
                                              x.ClockInDate.Date == _timeCardDate.Date).FirstOrDefault();
                            // The stored card's ID, device, creator and status are kept, while
                            // every time and TIL value comes from the crew entry, so the update
                            // overwrites that member's times.
                            timeEntryTable.DeviceUniqueID = timeCard.DeviceUniqueID;
                            timeEntryTable.TimeCardID = timeCard.TimeCardID;
                            timeEntryTable.CreatedBy = timeCard.CreatedBy;
                            timeEntryTable.CreatedDate = timeCard.CreatedDate;
                            timeEntryTable.TimeCardStatus = timeCard.TimeCardStatus;
                        }
                        // Cards already marked Ready or Submitted are left as they are and counted
                        // as not updated.
                        if (timeEntryTable.TimeCardStatus == "Ready" || timeEntryTable.TimeCardStatus == "Submitted")
                        {
                            countNotUpdated++;
                            continue;
                        }
                        var dataServices = new TimeCardRepository();
                        // On this crew update path, the member's details keep their stored labor
                        // hours and header copies.
                        if (timeEntryTable.TimeCardID != 0)
                        {

                            // A crew update sets remaining hours to the full duration less the
                            // details already booked on the card.
                            decimal bookedHours = new DatabaseRepositary<TimeDetails>().GetAllContactsData().Where(x => x.TimeCardID == timeEntryTable.TimeCardID).Select(x => x.LaborHours).Sum();
                            timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;
                            timeEntryTable.ModifiedBy = Session.UserID ?? "";
                            timeEntryTable.ModifiedDate = System.DateTime.Now;
                            dataServices.UpdateContact(timeEntryTable);
                        }
                        else
                        {
                            DatabaseRepositary<TimeDetails> timeDetailsRepo = new DatabaseRepositary<TimeDetails>();
                            List<TimeDetails> timeDetails = timeDetailsRepo.GetAllContactsData();

                            if (timeDetails != null)
                            {
                                decimal bookedHours = timeDetails.Where(x => x.TimeCardID == timeEntryTable.TimeCardID).Select(x => x.LaborHours).Sum();
                                timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;

                            }

                            timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours);
                            timeEntryTable.DeviceUniqueID = Session.DeviceUniqueID;
                            timeEntryTable.CreatedBy = Session.UserID;
                            timeEntryTable.CreatedDate = System.DateTime.Now;
                            timeEntryTable.TimeCardStatus = "Pending";

                            // This is reached only when a matching card exists but its stored
                            // TimeCardID is zero. Such a member is counted as not updated instead
                            // of getting a second card for the date.
                            if (timeCardCount > 0)
                            {
                                countNotUpdated++;
                                continue;

                            }
                            dataServices.InsertContact(timeEntryTable);
                        }

                    }
                    catch (Exception e)
                    {
                        // A failure is recorded for that member only, and the loop goes on with
                        // the next selected employee.
                        IsTCCrewSaved = false;
                        SaveTCCrewResultPhase = e.Message;
                        countNotUpdated++;
                        failed += Environment.NewLine + empCode + ": " + e.Message;
                    }
                }

            }
            // The count reports selected minus skipped or failed; each failure's message follows it.
            SaveTCCrewResultPhase = ((count - countNotUpdated) + " of " + count.ToString() + " Time Card updated succesfully") + failed;
        }
        #endregion

        #region Delete Time Card Methods

        /// <summary>
        /// DeleteTimeCardCrew, chosen in crew mode, has an empty body.
        /// </summary>
        public Command DeleteTimeCardCommand
        {
            get
            {
                if(IsCrewMode)
                    return new Command(DeleteTimeCardCrew);
                else
                return new Command(DeleteTimeCard);
            }
        }

        /// <summary>
        /// Only a stored card with no details under it is deleted, by its TimeCardID. An unsaved
        /// card, or one with details, sets a refusal phrase instead.
        /// </summary>
        void DeleteTimeCard()
        {
            IsTCDelete = false;
            try
            {
                TimeCardRepository dataServices = new TimeCardRepository();

                if (timeEntryTable.TimeCardID != 0)
                {
                    int recordsCount = 0;

                    DatabaseRepositary<TimeDetails> timeDetailsRepo = new DatabaseRepositary<TimeDetails>();
                    List<TimeDetails> timeDetails = timeDetailsRepo.GetAllContactsData();

                    if (timeDetails != null)
                    {
                        recordsCount = timeDetails.Where(x => x.TimeCardID == timeEntryTable.TimeCardID).Count();
                    }

                    // Any detail row with this card's ID blocks deletion, even one with zero labor
                    // hours.
                    if (recordsCount > 0)
                    {
                        IsTCDelete = false;
                        DeleteTCResultPhase = "Unable to Delete. Time Details booked under the Time Card.";
                    }
                    else
                    {
                        dataServices.DeleteContact(timeEntryTable.TimeCardID);

                        IsTCDelete = true;
                        DeleteTCResultPhase = "Success";
                    }
                }
                else
                {
                    IsTCDelete = false;
                    DeleteTCResultPhase = "Card cannot be Deleted";
                }
            }
            catch (Exception e)
            {
                IsTCDelete = false;
                DeleteTCResultPhase = e.Message;
            }
        }

        void DeleteTimeCardCrew()
        {
            
        }
        #endregion

        #region Submit Time Card Methods

        public Command ValidateSubmitCommand
        {
            get => new Command(ValidateSubmit);
        }

        /// <summary>
        /// For a single card, submit needs the booked details to use up every hour to the minute. For a
        /// stand-down card, at least some hours must be booked, which shows up as remaining hours
        /// differing from duration. Crew mode always passes here, and each card is checked in
        /// SubmitTimeCardCrew instead.
        /// </summary>
        void ValidateSubmit()
        {
            if(IsCrewMode == false)
            {
                if (timeEntryTable.StandDown == false)
                {
                    // Rounding to minutes lets tiny decimal leftovers pass. For example, 0.004
                    // remaining hours is 0.24 minutes, which rounds to 0 and is accepted.
                    if (Math.Round((double)timeEntryTable.RemainingHours * 60) != 0)
                    {
                        IsValidSubmit = false;
                        // Remaining hours are turned into hours and minutes for the message.
                        // Minutes are zero-padded, so 1.5 hours shows as "1:30" and 1.05 hours
                        // as "1:03".
                        TimeSpan timeSpent = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.RemainingHours * 60));
                        string timeSpentString = string.Format("{0}:{1:00}", timeSpent.Hours, timeSpent.Minutes);
                        ValidSubmitResultPhase = "Time Details are incomplete. " + timeSpentString + " hrs pending";
                        return;
                    }
                }
                else
                {
                    if (timeEntryTable.RemainingHours == timeEntryTable.Duration)
                    {
                        IsValidSubmit = false;
                        ValidSubmitResultPhase = "Atleast one detail must be added for Standown";
                        return;
                    }
                }
            }
           
            IsValidSubmit = true;
            ValidSubmitResultPhase = "Success";
        }

        public Command SubmitTimeCardCommand
        {
            get
            {
                if (IsCrewMode)
                    return new Command(SubmitTimeCardCrew);
                else
                return new Command(SubmitTimeCard);
            }
        }

        /// <summary>
        /// This only changes a stored card's status to Ready; the remaining-hours rule sits in
        /// ValidateSubmit, which must run first for that rule to apply.
        /// </summary>
        void SubmitTimeCard()
        {
            IsTCSubmit = false;
            try
            {
                TimeCardRepository dataServices = new TimeCardRepository();

                if (timeEntryTable.TimeCardID != 0)
                {
                    // Ready makes GetTimeCard load the card read-only with recall allowed;
                    // Submitted also locks it, but without recall.
                    timeEntryTable.TimeCardStatus = "Ready";
                    dataServices.UpdateContact(timeEntryTable);
                    IsTCSubmit = true;
                    SubmitTCResultPhase = "Success";
                }
                else
                {
                    IsTCSubmit = false;
                    SubmitTCResultPhase = "Card cannot be submitted"; 
                }
                    
            }
            catch (Exception e)
            {
                IsTCSubmit = false;
                SubmitTCResultPhase = e.Message;
            }
        }

        /// <summary>
        /// Each selected member's card for the date is looked up and marked Ready if it passes the
        /// remaining-minutes rule. Stand-down cards are marked Ready without any booked-hours
        /// check. IsTCCrewSubmit ends true whenever the loop finishes, and the counts in the phrase
        /// show how many actually went through.
        /// </summary>
        void SubmitTimeCardCrew()
        {
            IsTCCrewSubmit = false;
            int countSelected = 0;
            int countNotSubmitted = 0;
            try
            {
                foreach (CrewEmployeeListView emp in EmployeeList)
                {
                    if (emp.IsSelected)
                    {
                        countSelected++;
                        TimeCardRepository dataServices = new TimeCardRepository();
                        DatabaseRepositary<TimeCard> time = new DatabaseRepositary<TimeCard>();
                        // This matches only when the stored ClockInDate equals midnight of the
                        // chosen day.
                        var timeCard = time.GetAllContactsData().Where(x =>
                                                   x.Company == Session.Company &&
                                                   x.EmployeeID == emp.EmpID &&
                                                   x.ClockInDate == _timeCardDate.Date).FirstOrDefault();
                        if (timeCard != null)
                        {
                            // Same rule as ValidateSubmit for non-stand-down cards. Failures are
                            // counted, and the last message is replaced by the summary below.
                            // Selected members without a card are counted as not submitted.
                            if (timeCard.StandDown == false && Math.Round((double)timeCard.RemainingHours * 60) != 0)
                            {
                                IsTCCrewSubmit = false;
                                countNotSubmitted++;
                                TimeSpan timeSpent = TimeSpan.FromMinutes(Math.Round((double)timeCard.RemainingHours * 60));
                                string timeSpentString = string.Format("{0}:{1:00}", timeSpent.Hours, timeSpent.Minutes);
                                SubmitTCCrewResultPhase = "Time Details are incomplete. " + timeSpentString + " hrs pending";
                            }
                            else
                            {
                                timeCard.TimeCardStatus = "Ready";
                                dataServices.UpdateContact(timeCard);
                            }
                        }
                        else
                        {
                            countNotSubmitted++;
                        }
                    }

                }
                IsTCCrewSubmit = true;
                // For example, 4 selected members, one with no card and one with 0:45 pending,
                // give "2 of 4".
                SubmitTCCrewResultPhase = (countSelected - countNotSubmitted) + " of " + countSelected.ToString() + " Time Card submitted succesfully";
            }
            catch (Exception e)
            {
                IsTCCrewSubmit = false;
                SubmitTCCrewResultPhase = e.Message;
            }
        }
        #endregion

        #region Recall Time Card Methods

        public Command RecallTimeCardCommand
        {
            get
            {
                if(IsCrewMode)
                    return new Command(RecallTimeCardCrew);
                else
                return new Command(RecallTimeCard);
            }
        }

        /// <summary>
        /// A stored card goes back to Pending, so GetTimeCard loads it as editable again; an
        /// unsaved card is refused.
        /// </summary>
        void RecallTimeCard()
        {
            IsTCRecall = false;
            try
            {
                TimeCardRepository dataServices = new TimeCardRepository();

                if (timeEntryTable.TimeCardID != 0)
                {
                    timeEntryTable.TimeCardStatus = "Pending";
                    dataServices.UpdateContact(timeEntryTable);
                    IsTCRecall = true;
                    RecallTCResultPhase = "Success";
                }
                else
                {
                    IsTCRecall = false;
                    RecallTCResultPhase = "Card cannot be Recalled";

                }
            }
            catch (Exception e)
            {
                IsTCRecall = false;
                RecallTCResultPhase = e.Message;
            }
        }

        void RecallTimeCardCrew()
        {
            
        }
        #endregion

        public Command SelectShiftCommand
        {
            get => new Command(SelectShift);
        }

        /// <summary>
        /// The session employee's ShiftID is found, then the matching shift for the session
        /// company, and its times are loaded into the UI properties through their setters. If the
        /// employee is not found, the ID falls back to 0 and is looked up like any other ID. If no
        /// shift matches, no property changes.
        /// </summary>
        void SelectShift()
        {
            DatabaseRepositary<Employee> employeeRepo = new DatabaseRepositary<Employee>();
            List<Employee> employees = employeeRepo.GetAllContactsData();
            int ShiftCodeID = employees.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID).Select(x => x.ShiftID).FirstOrDefault();

            DatabaseRepositary<ShiftCode> shiftRepo = new DatabaseRepositary<ShiftCode>();
            ShiftCode shiftCode = shiftRepo.GetAllContactsData()
                                .Where(x => x.Company == Session.Company && x.ShiftID == ShiftCodeID).FirstOrDefault();
            if (shiftCode != null)
            {
                // Shift times are decimal hours, so a ClockIn of 7.5 becomes 07:30.
                ClockInTime = TimeSpan.FromHours(shiftCode.ClockIn);
                ClockOutTime = TimeSpan.FromHours(shiftCode.ClockOut);
                // This raw shift length is replaced below by paid time net of lunch.
                Duration = TimeSpan.FromHours(shiftCode.Length);
                LunchStatus = shiftCode.LunchStatus;
                LunchStartTime = TimeSpan.FromHours(shiftCode.LunchStart);
                LunchEndTime = TimeSpan.FromHours(shiftCode.LunchEnd);

                // For example, 7:00 to 15:30 with lunch 12:00 to 12:30 turned on gives 5 hours
                // plus 3 hours, so 8 hours.
                Duration = GetDuration(ClockInTime, ClockOutTime, LunchStartTime, LunchEndTime, LunchStatus);

                // The shift ID is kept on the card, and SaveTimeCard later copies it into each
                // detail's HeaderShift.
                timeEntryTable.Shift = ShiftCodeID;

                HasShift = true;
            }
        }
        /// <summary>
        /// This does the same lookup through the selected crew's ShiftCode, but leaves Duration at
        /// the raw shift Length with lunch included and does not set timeEntryTable.Shift.
        /// </summary>
        void SelectCrewShift()
        {
            DatabaseRepositary<CrewCode> crewRepo = new DatabaseRepositary<CrewCode>();
            List<CrewCode> crew = crewRepo.GetAllContactsData();
            int ShiftCodeID = crew.Where(x => x.Company == Session.Company && x.CrewID == SelectedCrewID).Select(x => x.ShiftCode).FirstOrDefault();

            DatabaseRepositary<ShiftCode> shiftRepo = new DatabaseRepositary<ShiftCode>();
            ShiftCode shiftCode = shiftRepo.GetAllContactsData()
                                .Where(x => x.Company == Session.Company && x.ShiftID == ShiftCodeID).FirstOrDefault();
            if (shiftCode != null)
            {
                ClockInTime = TimeSpan.FromHours(shiftCode.ClockIn);
                ClockOutTime = TimeSpan.FromHours(shiftCode.ClockOut);
                Duration = TimeSpan.FromHours(shiftCode.Length);
                LunchStatus = shiftCode.LunchStatus;
                LunchStartTime = TimeSpan.FromHours(shiftCode.LunchStart);
                LunchEndTime = TimeSpan.FromHours(shiftCode.LunchEnd);

            }
        }

        /// <summary>
        /// Paid time between start and end, less the lunch interval when hasLunchIterval is true. A
        /// shift that passes midnight is first moved so that it starts at zero. For example, 22:00
        /// to 06:00 with lunch 02:00 to 02:30 becomes 0 to 8 hours with lunch 4 to 4.5, which gives
        /// 4 hours plus 3.5 hours, so 7.5 hours.
        /// </summary>
        public static TimeSpan GetDuration(TimeSpan startTime, TimeSpan endTime, TimeSpan startInterval, TimeSpan endInterval, bool hasLunchIterval)
        {
            TimeSpan timeDiff = TimeSpan.FromHours(0);

            // When an interval time falls before the start, 24 hours are added to its offset so
            // that it lands after midnight on the moved timeline.
            if (endTime < startTime)
            {
                endTime = (TimeSpan.FromHours(24) + (endTime - startTime));
                startInterval = startInterval - startTime < TimeSpan.FromHours(0) ? TimeSpan.FromHours(24) + (startInterval - startTime) : startInterval - startTime;
                endInterval = endInterval - startTime < TimeSpan.FromHours(0) ? TimeSpan.FromHours(24) + (endInterval - startTime) : endInterval - startTime;
                startTime = startTime - startTime;
            }

            // Equal start and end give zero, not 24 hours.
            if (startTime < endTime)
            {
                if (hasLunchIterval == true)
                {
                    // A lunch that ends before it starts is ignored, and the whole span counts.
                    if (endInterval < startInterval)
                    {
                        timeDiff = endTime - startTime;
                    }
                    else
                    {

                        TimeSpan timeDiffPart1 = startInterval - startTime;
                        TimeSpan timeDiffPart2 = endTime - endInterval;

                        // Either side of lunch that comes out negative counts as zero. For
                        // example, shift 7 to 15 with lunch 16 to 17 gives 9 hours plus 0.
                        timeDiff = (timeDiffPart1.TotalHours > 0 ? timeDiffPart1 : TimeSpan.FromHours(0)) + (timeDiffPart2.TotalHours > 0 ? timeDiffPart2 : TimeSpan.FromHours(0));
                    }
                }
                else
                {
                    timeDiff = endTime - startTime;
                }
            }

            // The result never exceeds the span itself, so the 9 hours in the example above is cut
            // back to 8.
            if (timeDiff.TotalHours > (endTime - startTime).TotalHours)
            {
                timeDiff = endTime - startTime;
            }

            if (timeDiff.TotalHours < 0)
            {
                timeDiff = TimeSpan.FromHours(0);
            }

            return timeDiff;
        }

        #region  Select TimeCard Methods

        public Command GetTimeCardCommand
        {
            get => new Command<DateTime>(GetTimeCard);
        }

        /// <summary>
        /// In single mode, the session employee's card for the date is loaded: editability comes
        /// from its status, and each value is written to its backing field and then announced. When
        /// there is no card, a new card with the shift's defaults is started. In crew mode, only
        /// the date and the crew's shift times are set; no card is loaded, and timeEntryTable is
        /// left as it was.
        /// </summary>
        void GetTimeCard(DateTime date)
        {
            if (IsCrewMode == false)
            {
                DatabaseRepositary<TimeCard> time = new DatabaseRepositary<TimeCard>();
                // The date is compared exactly, so the stored ClockInDate must carry the same time
                // of day as the date passed in.
                TimeCard timeCard = time.GetAllContactsData().Where(x =>
                                                   x.Company == Session.Company &&
                                                   x.EmployeeID == Session.EmpID &&
                                                   x.ClockInDate == date).FirstOrDefault();

                if (timeCard != null)
                {
                    timeEntryTable = timeCard;
                    _timeCardType = timeEntryTable.TimeCardType;
                    OnPropertyChanged(nameof(TimeCardType));

                    if (timeEntryTable.TimeCardType == "Shift")
                    {
                        IsManual = false;
                        IsShift = true;
                    }
                    else
                    {
                        IsManual = true;
                        IsShift = false;
                    }

                    if (timeEntryTable.TimeCardStatus == "Submitted" || timeEntryTable.TimeCardStatus == "Ready")
                    {
                        IsEditable = false;
                        // This only raises the change; the getter works out the value again from
                        // IsEditable and StandDown.
                        IsClockEditable = false;

                        CanRecall = timeEntryTable.TimeCardStatus == "Ready";
                    }
                    else
                    {
                        IsEditable = true;
                        IsClockEditable = true;
                        CanRecall = false;
                    }

                    _timeCardDate = timeEntryTable.ClockInDate;
                    OnPropertyChanged(nameof(TimeCardDate));

                    // Stored decimal hours are rounded to whole minutes, so 7.4999 hours is
                    // 449.994 minutes, which becomes 450 minutes, or 07:30.
                    _clockInTime = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.ClockInTime * 60));
                    OnPropertyChanged(nameof(ClockInTime));

                    _clockOutTime = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.ClockOutTime * 60));
                    OnPropertyChanged(nameof(ClockOutTime));

                    _duration = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.Duration * 60));
                    OnPropertyChanged(nameof(Duration));

                    // A negative remaining value, possible on stand-down cards, is shown as zero.
                    if (timeEntryTable.RemainingHours >= 0)
                    {
                        _remaining = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.RemainingHours * 60));
                        OnPropertyChanged(nameof(Remaining));
                    }
                    else
                    {
                        _remaining = TimeSpan.Zero;
                        OnPropertyChanged(nameof(Remaining));
                    }

                    _lunchStatus = timeEntryTable.LunchStatus;
                    OnPropertyChanged(nameof(LunchStatus));

                    _lunchStartTime = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.LunchStart * 60));
                    OnPropertyChanged(nameof(LunchStartTime));

                    _lunchEndTime = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.LunchEnd * 60));
                    OnPropertyChanged(nameof(LunchEndTime));

                    // The backing field is written directly so that loading a stand-down card does
                    // not run SelectShift and replace the stored times with the shift's times.
                    _standDown = timeEntryTable.StandDown;
                    OnPropertyChanged(nameof(StandDown));

                    _selectedTILCodeID = timeEntryTable.TILCode ?? "";
                    OnPropertyChanged(nameof(SelectedTILCodeID));

                    _selectedTILDescID = timeEntryTable.TILCodeDesc ?? "";
                    OnPropertyChanged(nameof(SelectedTILDescID));
                    HasShift = true;

                }
                else
                {
                    // The new card has TimeCardID zero, so the next save inserts it. SelectShift
                    // then fills the clock fields when the employee has a matching shift.
                    timeEntryTable = new TimeCard();
                    _timeCardDate = date;
                    OnPropertyChanged(nameof(TimeCardDate));
                    SelectShift();
                }
            }
            else
            {
                _timeCardDate = date;
                OnPropertyChanged(nameof(TimeCardDate));
                SelectCrewShift();
            }
           
        }

        #endregion

        /// <summary>
        /// Only TIL codes whose Company matches the session company are returned, read once by the
        /// constructor.
        /// </summary>
        private List<TILCode> GetTILCodeList()
        {
            DatabaseRepositary<TILCode> TILCodeRepo = new DatabaseRepositary<TILCode>();
            List<TILCode> tilCodes = TILCodeRepo.GetAllContactsData();

            return tilCodes.Where(x => x.Company == Session.Company).Cast<TILCode>().ToList();
        }
    }
}
