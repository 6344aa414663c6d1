/*
 * Edits one crew's time card for one date: it loads or starts a card, fills its clock and lunch
 * times from a shift, saves it, and deletes, submits or recalls it. GetTimeCard loads the card for
 * the selected crew and date into the private timeEntryTable record and copies its values into the
 * bound properties. Later commands act on that same record. A record whose CrewTimeCardID is zero
 * counts as not yet stored, and SaveTimeCard inserts it instead of updating it. Each save also
 * recalculates the booked hours of the card's detail rows with GetDuration and adds the crew's
 * employees to the card. Commands report their outcome through the Is… flag and …ResultPhase
 * message pairs.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TimeEntryV3.Models;
using Microsoft.Maui.Controls;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels;

public class CrewTimeCardViewModel : BaseViewModel
{
    /// <summary>
    /// A new view model starts as an editable manual card dated today, with TIL codes loaded for
    /// the session company.
    /// </summary>
    public CrewTimeCardViewModel()
    {
        TimeCardType = "Manual";
        IsEditable = true;
        TimeCardDate = DateTime.Today;
        // The TIL list is read once, here, so it reflects the Session.Company in effect when the
        // view model is built.
        TILList = GetTILCodeList();
    }

    private List<TILCode> _TILList;

    public List<TILCode> TILList
    {
        get => _TILList;
        set
        {
            _TILList = value;
            OnPropertyChanged(nameof(TILList));
        }
    }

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
    public string _selectedTILCodeID;

    public string _selectedTILDescID;

    public bool _standDown;

    /// <summary>
    /// Every crew lookup (saving, loading, shift defaults, crew employees) filters on this ID
    /// together with Session.Company.
    /// </summary>
    public string SelectedCrewID { get; set; }
    public string SelectedCrewDesc { get; set; }
    public List<CrewEmployeeListView> EmployeeList { get; set; }

    /// <summary>
    /// These outcome flags and messages raise no change notification; each command sets its pair,
    /// starting with the flag false, and they are read back after the command has run.
    /// </summary>
    public bool IsValidTimeCard { get; set; }
    public string TimeCardResultPhase { get; set; }
    public bool IsTCSaved { get; set; }
    public string SaveTCResultPhase { get; set; }
    public bool IsTCCrewSaved { get; set; }
    public string SaveTCCrewResultPhase { get; set; }

    public bool IsValidSubmit { get; set; }
    public string ValidSubmitResultPhase { get; set; }
    public bool IsTCSubmit { get; set; }
    public string SubmitTCResultPhase { get; set; }
    public bool IsTCRecall { get; set; }
    public string RecallTCResultPhase { get; set; }
    public bool IsTCDelete { get; set; }
    public string DeleteTCResultPhase { get; set; }

    public bool IsTCCrewSubmit { get; set; }
    public string SubmitTCCrewResultPhase { get; set; }

    public string TimeCardType
    {
        get => _timeCardType; set
        {
            _timeCardType = value;
            OnPropertyChanged(nameof(TimeCardType));
        }
    }

    /// <summary>
    /// The clock fields are locked on a card that is not editable and on a stand-down card, whose
    /// times StandDown fills from the shift when it is turned on.
    /// </summary>
    public bool IsClockEditable
    {
        get
        {
            // The getter recomputes the value from IsEditable and StandDown on every read, so a
            // value written through the setter is replaced the next time it is read. The setter
            // mainly serves to raise the change notification.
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
        get => _selectedTILCodeID; set
        {
            _selectedTILCodeID = value;
            OnPropertyChanged(nameof(SelectedTILCodeID));
        }
    }
    public string SelectedTILDescID
    {
        get => _selectedTILDescID; set
        {
            _selectedTILDescID = value;
            OnPropertyChanged(nameof(SelectedTILDescID));
        }
    }

    public bool StandDown
    {
        get => _standDown; set
        {
            // Only a false-to-true change counts as turning stand down on, so setting true again
            // on a card already in stand down does not reload the shift times.
            bool turnedOn = value && !_standDown;
            _standDown = value;
            OnPropertyChanged(nameof(StandDown));
            // Turning stand down on for an editable card loads the shift times; IsClockEditable is
            // raised so the view reads it again, which locks the clock fields.
            if (turnedOn && IsEditable)
                SelectShift();
            OnPropertyChanged(nameof(IsClockEditable));
        }
    }

    /// <summary>
    /// The card record that the commands work on. GetTimeCard and GetRemainingHoursCard replace it,
    /// and SaveTimeCard copies the bound values into it before writing it.
    /// </summary>
    CrewTimeCard timeEntryTable = new();
    /// <summary>
    /// Set after each successful save and used as the card key when crew employees are added.
    /// </summary>
    public int CurrentCrewTimeCardID;
    /// <summary>
    /// When set, GetTimeCard ignores an existing card for the date and starts a blank one.
    /// </summary>
    public bool IsAddMode;

    /// <summary>
    /// Each command property builds a new Command every time it is read.
    /// </summary>
    public Command ValidateTimeCardCommand => new(ValidateTimeCard);
    /// <summary>
    /// Checks only that Duration is positive. For example, a shift where clock in equals clock out
    /// gives GetDuration a zero result, which fails here.
    /// </summary>
    void ValidateTimeCard()
    {
        if (Convert.ToDecimal(_duration.TotalHours) <= 0)
        {
            IsValidTimeCard = false;
            TimeCardResultPhase = "Duration cannot be zero";
        }
        else
        {
            IsValidTimeCard = true;
            TimeCardResultPhase = "Success";
        }
    }

    public Command SaveTimeCardCommand => new(SaveTimeCard);
    /// <summary>
    /// Copies the bound values into the card record, then updates it if it has an ID or inserts it
    /// otherwise. Any rule violation sets the message and returns before anything is written. An
    /// exception sets the message to the exception text. After a successful write, the crew's
    /// employees are attached to the card.
    /// </summary>
    void SaveTimeCard()
    {
        IsTCSaved = false;
        try
        {
            timeEntryTable.Company = Session.Company;
            timeEntryTable.CrewCode = SelectedCrewID;
            timeEntryTable.CrewDescription = SelectedCrewDesc;
            timeEntryTable.TimeCardType = _timeCardType;
            timeEntryTable.ClockInDate = _timeCardDate;
            // Times are stored as decimal hours, e.g. 07:20 becomes 7.3333…, and GetTimeCard turns
            // them back into whole minutes.
            timeEntryTable.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
            timeEntryTable.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
            timeEntryTable.Duration = Convert.ToDecimal(_duration.TotalHours);
            timeEntryTable.PayrollDate = _timeCardDate;
            timeEntryTable.LunchStatus = _lunchStatus;
            timeEntryTable.LunchStart = Convert.ToDecimal(_lunchStartTime.TotalHours);
            timeEntryTable.LunchEnd = Convert.ToDecimal(_lunchEndTime.TotalHours);
            // Remaining hours start at the full duration. The update branch then subtracts the
            // hours already booked in detail rows.
            timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours);
            timeEntryTable.TILCode = _selectedTILCodeID != null ? _selectedTILCodeID.ToString() : "";
            timeEntryTable.TILCodeDesc = _selectedTILDescID != null ? _selectedTILDescID.ToString() : "";

            timeEntryTable.StandDown = Convert.ToBoolean(_standDown);

            DatabaseRepositary<CrewTimeCard> database = new();

            if (timeEntryTable.CrewTimeCardID != 0)
            {
                DatabaseRepositary<CrewTimeDetails> dbTimeDet = new();
                List<CrewTimeDetails> TimeDetData = dbTimeDet.GetAllContactsData();
                if (TimeDetData != null)
                {
                    // Booked hours are the sum of LaborHours over every detail row that points at
                    // this card. At this point these are the values stored before this save
                    // recalculates them further down.
                    decimal bookedHours = TimeDetData.Where(x => x.CrewTimeCardID == timeEntryTable.CrewTimeCardID).Select(x => x.LaborHours).Sum();
                    timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;
                }
                // Remaining hours are compared in whole minutes. For example, a duration of 8 with
                // 8.25 booked gives -15 minutes, so the save is refused. Stand-down cards skip
                // this check.
                if (!timeEntryTable.StandDown && Math.Round((double)timeEntryTable.RemainingHours * 60) < 0)
                {
                    IsTCSaved = false;
                    SaveTCResultPhase = "Unable to Save. Time Details booked hours is greater than Duration hours";
                    return;
                }

                DatabaseRepositary<CrewTimeCard> database1 = new();
                List<CrewTimeCard> TimeCardData = database1.GetAllContactsData();
                // Another card for the same company and crew on the same calendar day blocks the
                // save. The card being edited matches itself, so the ID comparison lets it
                // through.
                var cardOnDate = TimeCardData.Where(x => x.Company == Session.Company && x.CrewCode == SelectedCrewID
                       && x.ClockInDate.Date == _timeCardDate.Date).FirstOrDefault();
                if (cardOnDate != null && cardOnDate.CrewTimeCardID != timeEntryTable.CrewTimeCardID)
                {
                    IsTCSaved = false;
                    SaveTCResultPhase = "Time Card already exist for the entered date";
                    return;
                }
                var timecard = TimeCardData.Where(x => x.Company == Session.Company && x.CrewCode == SelectedCrewID
                         && x.CrewTimeCardID == timeEntryTable.CrewTimeCardID).FirstOrDefault();
                // A card whose date differs from the stored row can only move to a new date while
                // no detail rows reference it.
                if (timecard != null && timecard.ClockInDate != timeEntryTable.ClockInDate && TimeDetData.Where(x => x.CrewTimeCardID == timeEntryTable.CrewTimeCardID).Count() > 0)
                {
                    IsTCSaved = false;
                    SaveTCResultPhase = "Unable to Change Date. Time Details are already created";
                    return;
                }

                timeEntryTable.ModifiedBy = (!String.IsNullOrEmpty(Session.UserID) ? Session.UserID : "");
                timeEntryTable.ModifiedDate = DateTime.Now;
                // The card is written first so its new lunch window and duration are stored before
                // the detail rows are recalculated against them.
                database.UpdateContact(timeEntryTable);

                if (TimeDetData != null)
                {
                    foreach (var timeDet in TimeDetData.Where(x => x.CrewTimeCardID == timeEntryTable.CrewTimeCardID))
                    {
                        // Each detail's hours are recomputed from its own clock times, rounded to
                        // minutes, minus the card's lunch window when the card has lunch. This
                        // keeps detail hours in step after the lunch times change.
                        TimeSpan timeDiff = GetDuration(TimeSpan.FromMinutes(Math.Round((double)timeDet.ClockInTime * 60)), TimeSpan.FromMinutes(Math.Round((double)timeDet.ClockOutTime * 60)), TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.LunchStart * 60)), TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.LunchEnd * 60)), timeEntryTable.LunchStatus);
                        timeDet.LaborHours = (decimal)timeDiff.TotalHours;
                        dbTimeDet.UpdateContact(timeDet);
                    }
                }

                // The details are read again so that remaining hours reflect the recalculated
                // LaborHours. The card is then written a second time with that value.
                TimeDetData = dbTimeDet.GetAllContactsData();
                if (TimeDetData != null)
                {
                    decimal bookedHours = TimeDetData.Where(x => x.CrewTimeCardID == timeEntryTable.CrewTimeCardID).Select(x => x.LaborHours).Sum();
                    timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;
                    database.UpdateContact(timeEntryTable);
                }
            }
            else
            {
                DatabaseRepositary<CrewTimeDetails> dbTimeDet = new();
                List<CrewTimeDetails> TimeDetData = dbTimeDet.GetAllContactsData();
                if (TimeDetData != null)
                {
                    decimal bookedHours = TimeDetData.Where(x => x.CrewTimeCardID == timeEntryTable.CrewTimeCardID).Select(x => x.LaborHours).Sum();
                    timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours) - bookedHours;
                }
                timeEntryTable.RemainingHours = Convert.ToDecimal(_duration.TotalHours);

                timeEntryTable.CreatedBy = Session.UserID;
                timeEntryTable.CreatedDate = DateTime.Now;
                // A new card starts as Pending, the status GetTimeCard treats as editable.
                timeEntryTable.TimeCardStatus = "Pending";
                DatabaseRepositary<CrewTimeCard> db = new();
                // The duplicate check compares calendar dates only, so a second card for the same
                // crew on the same day is refused whatever the time part holds.
                int count = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewCode == SelectedCrewID
                        && x.ClockInDate.Date == _timeCardDate.Date).Count();
                if (count > 0)
                {
                    IsTCSaved = false;
                    SaveTCResultPhase = "Time Card already exist for the entered date";
                    return;
                }
                database.InsertContact(timeEntryTable);
            }
            CurrentCrewTimeCardID = timeEntryTable.CrewTimeCardID;
            // This runs for both inserts and updates. CreateCrewTimeEmployees skips employees
            // already attached, so repeated saves do not add them again.
            CreateCrewTimeEmployees();
            IsTCSaved = true;
            SaveTCResultPhase = "Success";
        }
        catch (Exception ex)
        {
            IsTCSaved = false;
            SaveTCResultPhase = ex.Message;
        }
    }

    /// <summary>
    /// Attaches each employee of the selected crew to the current card. Each one starts selected,
    /// with no stand down, no TIL code and a higher duties rate of zero, and takes its role
    /// description from the Roles table. FirstOrDefault on AutoID yields 0 when no row matches, and
    /// only then is the employee inserted.
    /// </summary>
    void CreateCrewTimeEmployees()
    {
        DatabaseRepositary<CrewCode> dbCrewmaster = new();
        var crewEmployeesList = dbCrewmaster.GetAllContactsData()
            .Where(x => x.Company == Session.Company && x.CrewID == SelectedCrewID);
        DatabaseRepositary<CrewEmployee> dbCrewEmployee = new();
        List<CrewEmployee> existingCrewEmployees = dbCrewEmployee.GetAllContactsData();
        DatabaseRepositary<Roles> dbRoles = new();
        // The role table is loaded once, before the loop, and searched for each employee. A role
        // code with no match leaves RoleCodeDesc null.
        List<Roles> roleTable = dbRoles.GetAllContactsData();
        foreach (var crewEmployeeItem in crewEmployeesList)
        {
            CrewEmployee crewEmployee = new CrewEmployee();
            crewEmployee.Company = Session.Company;
            crewEmployee.CrewTimeCardID = CurrentCrewTimeCardID;
            crewEmployee.EmpID = crewEmployeeItem.EmpID;
            crewEmployee.EmpName = crewEmployeeItem.EmpName;
            crewEmployee.HigherDutiesRate = 0;
            crewEmployee.RoleCode = crewEmployeeItem.RoleCd;
            string? RoleCdDesc = roleTable.Where(x => x.Company == Session.Company && x.RoleCode == crewEmployeeItem.RoleCd)
                .Select(x => x.Description).FirstOrDefault();
            crewEmployee.RoleCodeDesc = RoleCdDesc;
            crewEmployee.StandDown = false;
            crewEmployee.TILCode = "";
            crewEmployee.TILCodeDesc = "";
            crewEmployee.IsSelected = true;
            if ((existingCrewEmployees.Where(x => x.Company == Session.Company && x.CrewTimeCardID == CurrentCrewTimeCardID && x.EmpID == crewEmployee.EmpID).Select(x => x.AutoID).FirstOrDefault()) == 0)
            {
                dbCrewEmployee.InsertContact(crewEmployee);
            }
        }
    }

    public Command DeleteTimeCardCommand => new(DeleteTimeCard);
    /// <summary>
    /// Deletion needs a stored card with no detail rows. Otherwise the card stays and the message
    /// says why.
    /// </summary>
    void DeleteTimeCard()
    {
        IsTCDelete = false;
        try
        {
            // A crew card is deleted from the CrewTimeCard table, where its ID belongs.
            DatabaseRepositary<CrewTimeCard> cardRepository = new();

            // An ID of zero means the card was never stored or loaded, so there is no row to
            // delete.
            if (timeEntryTable.CrewTimeCardID != 0)
            {
                var count = 0;
                DatabaseRepositary<CrewTimeDetails> dbTimeDet = new();
                List<CrewTimeDetails> TimeDetData = dbTimeDet.GetAllContactsData();
                if (TimeDetData != null)
                {
                    count = TimeDetData.Where(x => x.CrewTimeCardID == timeEntryTable.CrewTimeCardID).Count();
                }
                if (count > 0)
                {
                    IsTCDelete = false;
                    DeleteTCResultPhase = "Unable to Delete. Time Details booked under the Time Card.";
                }
                else
                {
                    cardRepository.DeleteContact(timeEntryTable.CrewTimeCardID);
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
        catch (Exception ex)
        {
            IsTCDelete = false;
            DeleteTCResultPhase = ex.Message;
        }
    }

    public Command ValidateSubmitCommand => new(ValidateSubmit);
    /// <summary>
    /// A normal card can be submitted only when booked detail hours equal its duration to the minute. A
    /// stand-down card only needs at least one detail, which it has when remaining hours differ
    /// from duration.
    /// </summary>
    void ValidateSubmit()
    {
        if (!timeEntryTable.StandDown)
        {
            // RemainingHours here is the value from the last save or GetRemainingHoursCard, not
            // from the bound Remaining property.
            if (Math.Round((double)timeEntryTable.RemainingHours * 60) != 0)
            {
                IsValidSubmit = false;
                // Pending hours are shown as hours and minutes, e.g. 1.5 shows as 1:30. Minutes
                // are zero-padded, so 1.05 shows as 1:03.
                TimeSpan tt = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.RemainingHours * 60));
                string answer = string.Format("{0}:{1:00}",
                        tt.Hours,
                        tt.Minutes);
                ValidSubmitResultPhase = "Time Details are incomplete. " + answer + " hrs pending";
            }
            else
            {
                IsValidSubmit = true;
                ValidSubmitResultPhase = "Success";
            }
        }
        else if (timeEntryTable.RemainingHours == timeEntryTable.Duration)
        {
            IsValidSubmit = false;
            ValidSubmitResultPhase = "Atleast one detail must be added for Standown";
        }
        else
        {
            IsValidSubmit = true;
            ValidSubmitResultPhase = "Success";
        }
    }

    public Command SubmitTimeCardCommand => new(SubmitTimeCard);
    /// <summary>
    /// Only changes the status of a stored card to Ready. This method does not check the detail
    /// hours; ValidateSubmit holds that rule.
    /// </summary>
    void SubmitTimeCard()
    {
        IsTCSubmit = false;
        try
        {
            DatabaseRepositary<CrewTimeCard> database = new();

            if (timeEntryTable.CrewTimeCardID != 0)
            {
                // Ready is one of the two statuses that GetTimeCard loads as locked and the one
                // that allows recall.
                timeEntryTable.TimeCardStatus = "Ready";
                database.UpdateContact(timeEntryTable);
                IsTCSubmit = true;
                SubmitTCResultPhase = "Success";
            }
            else
            {
                IsTCSubmit = false;
                SubmitTCResultPhase = "Card cannot be submitted";
            }
        }
        catch (Exception ex)
        {
            IsTCSubmit = false;
            SubmitTCResultPhase = ex.Message;
        }
    }

    public Command RecallTimeCardCommand => new(RecallTimeCard);
    /// <summary>
    /// Moves a stored card back to Pending, which GetTimeCard loads as editable again, so a Ready
    /// card can be changed after recall.
    /// </summary>
    void RecallTimeCard()
    {
        IsTCRecall = false;
        try
        {
            DatabaseRepositary<CrewTimeCard> database = new();
            if (timeEntryTable.CrewTimeCardID != 0)
            {
                timeEntryTable.TimeCardStatus = "Pending";
                database.UpdateContact(timeEntryTable);
                IsTCRecall = true;
                RecallTCResultPhase = "Success";
            }
            else
            {
                IsTCRecall = false;
                RecallTCResultPhase = "Card cannot be Recalled";
            }
        }
        catch (Exception ex)
        {
            IsTCRecall = false;
            RecallTCResultPhase = ex.Message;
        }
    }

    void RecallTimeCardCrew()
    {
    }

    public Command SelectShiftCommand => new(SelectShift);
    /// <summary>
    /// Fills the clock and lunch times from the shift of the signed-in employee (Session.EmpID),
    /// not from the crew's shift. Setting the properties through their setters raises change
    /// notifications for each one.
    /// </summary>
    void SelectShift()
    {
        DatabaseRepositary<Employee> db = new();
        List<Employee> EmployeeData = db.GetAllContactsData();
        // With no matching employee, ShiftID falls back to 0, and the fields change only if a
        // shift with ID 0 exists for the company.
        int ShiftCodeID = EmployeeData.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID).Select(x => x.ShiftID).FirstOrDefault();
        DatabaseRepositary<ShiftCode> dbShift = new();
        var SiftCode = dbShift.GetAllContactsData().Where(x => x.Company == Session.Company && x.ShiftID == ShiftCodeID).FirstOrDefault();
        if (SiftCode != null)
        {
            ClockInTime = TimeSpan.FromHours(SiftCode.ClockIn);
            ClockOutTime = TimeSpan.FromHours(SiftCode.ClockOut);
            Duration = TimeSpan.FromHours(SiftCode.Length);
            LunchStatus = SiftCode.LunchStatus;
            LunchStartTime = TimeSpan.FromHours(SiftCode.LunchStart);
            LunchEndTime = TimeSpan.FromHours(SiftCode.LunchEnd);
            // Duration is first set to the stored shift length and then replaced by the paid hours
            // less lunch. For example, 07:00 to 15:30 with lunch 12:00 to 12:30 gives 8 hours.
            Duration = GetDuration(ClockInTime, ClockOutTime, LunchStartTime, LunchEndTime, LunchStatus);

            // The shift ID is recorded on the card record only, not on any bound property.
            timeEntryTable.Shift = ShiftCodeID;
        }
    }

    /// <summary>
    /// Fills times from the selected crew's shift. Unlike SelectShift, Duration keeps the stored
    /// shift length and is not reduced by lunch. The crew is matched by company and ID.
    /// </summary>
    void SelectCrewShift()
    {
        DatabaseRepositary<CrewCode> db = new();
        List<CrewCode> CrewData = db.GetAllContactsData();
        // With no matching crew, the shift code falls back to 0 and the same shift lookup applies.
        int ShiftCodeID = CrewData.Where(x => x.Company == Session.Company && x.CrewID == SelectedCrewID).Select(x => x.ShiftCode).FirstOrDefault();
        DatabaseRepositary<ShiftCode> dbShift = new();
        var SiftCode = dbShift.GetAllContactsData().Where(x => x.Company == Session.Company && x.ShiftID == ShiftCodeID).FirstOrDefault();

        if (SiftCode != null)
        {
            ClockInTime = TimeSpan.FromHours(SiftCode.ClockIn);
            ClockOutTime = TimeSpan.FromHours(SiftCode.ClockOut);
            Duration = TimeSpan.FromHours(SiftCode.Length);
            LunchStatus = SiftCode.LunchStatus;
            LunchStartTime = TimeSpan.FromHours(SiftCode.LunchStart);
            LunchEndTime = TimeSpan.FromHours(SiftCode.LunchEnd);
            timeEntryTable.Shift = ShiftCodeID;
        }
    }

    /// <summary>
    /// Paid hours between clock in and clock out, less the lunch window when hasLunchIterval is
    /// set. When clock out is earlier than clock in the shift crosses midnight: all four times are
    /// shifted so clock in becomes zero. Example: 22:00 to 06:00 with lunch 02:00 to 02:30 becomes
    /// 0 to 8 with lunch 4 to 4.5, giving 7.5 hours. The crew detail page books a detail's hours
    /// with it too, so they match what this save recalculates.
    /// </summary>
    internal static TimeSpan GetDuration(TimeSpan startTime, TimeSpan endTime, TimeSpan startInterval, TimeSpan endInterval, bool hasLunchIterval)
    {

        TimeSpan ts = TimeSpan.FromHours(0);
        // The wrap only happens when clock out is strictly earlier than clock in; equal times are
        // left as they are.
        if (endTime < startTime)
        {
            endTime = TimeSpan.FromHours(24) + (endTime - startTime);
            startInterval = startInterval - startTime <
            TimeSpan.FromHours(0) ? TimeSpan.FromHours(24) +
            (startInterval - startTime) : startInterval - startTime;
            endInterval = endInterval - startTime <
            TimeSpan.FromHours(0) ? TimeSpan.FromHours(24) +
            (endInterval - startTime) : endInterval - startTime;
            startTime = startTime - startTime;
        }
        // When clock in equals clock out, ts keeps its starting zero and the method returns zero.
        if (startTime < endTime)
        {
            if (hasLunchIterval)
            {
                // A lunch end earlier than lunch start is not deducted, and the whole span is
                // paid.
                if (endInterval < startInterval)
                {
                    ts = endTime - startTime;
                }
                else
                {
                    // The paid time is the part before lunch plus the part after it, each floored
                    // at zero. For example, a shift from 08:00 to 16:00 with lunch from 07:00 to
                    // 09:00 gives 0 + 7 = 7 hours.
                    TimeSpan ts1 = startInterval - startTime;
                    TimeSpan ts2 = endTime - endInterval;
                    ts = (ts1.TotalHours > 0 ? ts1 :
                            TimeSpan.FromHours(0))
                            + (ts2.TotalHours > 0 ? ts2 :
                            TimeSpan.FromHours(0));
                }
            }
            else
            {
                ts = endTime - startTime;
            }
        }
        // A lunch window wholly outside the shift can make the sum exceed the span. For example,
        // 08:00 to 16:00 with lunch 17:00 to 18:00 gives 9 + 0, which is capped here to 8.
        if (ts.TotalHours > (endTime - startTime).TotalHours)
        {
            ts = endTime - startTime;
        }
        if (ts.TotalHours < 0)
        {
            ts = TimeSpan.FromHours(0);
        }

        return ts;
    }

    public Command GetTimeCardCommand => new Command<DateTime>(GetTimeCard);
    /// <summary>
    /// Loads the card for the selected crew on the given date, or starts a new one with the crew's
    /// shift times when none exists or IsAddMode is set.
    /// </summary>
    void GetTimeCard(DateTime date)
    {
        DatabaseRepositary<CrewTimeCard> dbTimeCard = new();
        // This lookup compares the full DateTime, time part included, unlike the calendar-day
        // checks in SaveTimeCard.
        CrewTimeCard? timeCard = (dbTimeCard.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewCode == SelectedCrewID
                && x.ClockInDate == date).FirstOrDefault());
        if (timeCard != null && !IsAddMode)
        {
            timeEntryTable = timeCard;
            _timeCardType = timeEntryTable.TimeCardType;
            OnPropertyChanged(nameof(TimeCardType));
            // Only the type "Shift" sets shift mode; every other stored type, including null, is
            // shown as manual.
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

            // Submitted and Ready cards are read-only. CanRecall is true only for Ready, so a
            // Submitted card cannot be recalled from here.
            if (timeEntryTable.TimeCardStatus == "Submitted" || timeEntryTable.TimeCardStatus == "Ready")
            {
                IsEditable = false;
                IsClockEditable = false;
                CanRecall = timeEntryTable.TimeCardStatus == "Ready";
            }
            else
            {
                IsEditable = true;
                IsClockEditable = true;
                CanRecall = false;
            }

            // Backing fields are written directly with explicit notifications. Loading stand down
            // this way avoids the StandDown setter, which would otherwise overwrite the stored
            // times with shift times.
            _timeCardDate = timeEntryTable.ClockInDate;
            OnPropertyChanged(nameof(TimeCardDate));
            // Stored decimal hours are rounded to whole minutes. For example, 7.3333 hours becomes
            // 440 minutes, which is 07:20.
            _clockInTime = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.ClockInTime * 60));
            OnPropertyChanged(nameof(ClockInTime));
            _clockOutTime = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.ClockOutTime * 60));
            OnPropertyChanged(nameof(ClockOutTime));
            _duration = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.Duration * 60));
            OnPropertyChanged(nameof(Duration));
            // Negative remaining hours are shown as zero.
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
            _standDown = timeEntryTable.StandDown;
            OnPropertyChanged(nameof(StandDown));
            // IsClockEditable depends on StandDown, so it is raised again once stand down is
            // loaded.
            OnPropertyChanged(nameof(IsClockEditable));
            _selectedTILCodeID = timeEntryTable.TILCode;
            OnPropertyChanged(nameof(SelectedTILCodeID));
            _selectedTILDescID = (timeEntryTable.TILCodeDesc != null ? timeEntryTable.TILCodeDesc : "");
            OnPropertyChanged(nameof(SelectedTILDescID));
        }
        else
        {
            // A fresh record with ID zero makes the next save insert. Fields that SelectCrewShift
            // does not set keep the values shown before.
            timeEntryTable = new();
            _timeCardDate = date;
            OnPropertyChanged(nameof(TimeCardDate));
            SelectCrewShift();
        }
    }

    /// <summary>
    /// Reloads a card by ID, for the session company only, and makes it the working record. This
    /// refreshes its remaining hours after detail rows have changed.
    /// </summary>
    public void GetRemainingHoursCard(int crewTimeCardID)
    {
        DatabaseRepositary<CrewTimeCard> dbTimeCard = new();
        var timeCard = (dbTimeCard.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewTimeCardID == crewTimeCardID
               ).FirstOrDefault());
        if (timeCard != null)
        {
            timeEntryTable = timeCard;
            // A negative remaining value leaves Remaining as it was, while GetTimeCard shows it as
            // zero.
            if (timeEntryTable.RemainingHours >= 0)
            {
                _remaining = TimeSpan.FromMinutes(Math.Round((double)timeEntryTable.RemainingHours * 60));
                OnPropertyChanged(nameof(Remaining));
            }
        }
    }

    /// <summary>
    /// Returns every TIL code stored for the session company, in the order the repository returns
    /// them.
    /// </summary>
    List<TILCode> GetTILCodeList()
    {
        DatabaseRepositary<TILCode> db = new();
        return db.GetAllContactsData().Where(x => x.Company == Session.Company).Cast<TILCode>().ToList();
    }
}
