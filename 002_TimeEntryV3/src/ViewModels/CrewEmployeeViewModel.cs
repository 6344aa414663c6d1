/*
 * Backs a crew time-card screen. The constructor loads the company's TIL and role codes. The
 * member list is built either from the crew code table for a crew or from the saved crew employee
 * rows of an existing card. Member edits are written back one row at a time or for the whole list.
 * Validation checks the selected members for existing time cards and the crew card's remaining
 * hours. Readying copies the crew card and its detail rows into a time card and time details for
 * each selected member, then marks the crew card Ready. Every lookup loads a whole table through a
 * DatabaseRepositary and filters by Session.Company in memory, so Session must be set before use.
 */
using Microsoft.Maui.Devices;
using System.Runtime.CompilerServices;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels;

public class CrewEmployeeViewModel : BaseViewModel
{
    /// <summary>
    /// Starts true in the constructor. Only GetEmployeeList(int) turns it off, for Submitted or
    /// Ready cards, and that value is handed to every list item it builds.
    /// </summary>
    bool _isEditable;
    public bool IsEditable
    {
        get
        {
            return _isEditable;
        }
        set
        {
            _isEditable = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Key of the crew time card being worked on; `new int()` gives 0. The save, validation and
    /// ready methods all key their rows by it, so it must be set before any of them run.
    /// </summary>
    public int CurrentCrewCardID = new int();
    /// <summary>
    /// Outcome of ValidateReadyTimeCard. IsValidResultPhase carries either "Success" or the message
    /// to show, and every path through that method sets both.
    /// </summary>
    public bool IsValidReady { get; set; }
    public string? IsValidResultPhase { get; set; }
    /// <summary>
    /// Filled by GetEmployeeList(string) with the whole crew code table, unfiltered; the company
    /// and crew filter is applied only to the list built from it.
    /// </summary>
    private List<CrewCode> CrewCodeDB = new List<CrewCode>();
    TimeCard timeEntryTable = new TimeCard();

    /// <summary>
    /// Bound member list. It is always replaced as a whole, so one change notification covers each
    /// reload.
    /// </summary>
    private List<CrewEmployeeListView> _employeeListView;
    public List<CrewEmployeeListView> CrewEmployeeList
    {
        get
        {
            return _employeeListView;
        }
        set
        {
            _employeeListView = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// The row SaveCrewEmployeeDetails writes. Its role, TIL and rate come from the form properties
    /// below, not from the row's own values.
    /// </summary>
    CrewEmployeeListView _selectedEmployeeItem;
    public CrewEmployeeListView SelectedEmployeeItem
    {
        get
        {
            return _selectedEmployeeItem;
        }
        set
        {            
            _selectedEmployeeItem = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Form fields for the selected member's role. FillEmployeeDetails fills them and
    /// SaveCrewEmployeeDetails reads them.
    /// </summary>
    string _selectedRoleCodeID;
    public string SelectedRoleCodeID
    {
        get
        {
            return _selectedRoleCodeID;
        }
        set
        {
            _selectedRoleCodeID = value;
            OnPropertyChanged();
        }
    }

    string _selectedRoleCodeDesc;
    public string SelectedRoleCodeDesc
    {
        get
        {
            return _selectedRoleCodeDesc;
        }
        set
        {
            _selectedRoleCodeDesc = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Form field for the TIL code. SaveCrewEmployeeDetails stores null as an empty string.
    /// </summary>
    string _selectedTILCodeID;
    public string SelectedTILCodeID
    {
        get
        {
            return _selectedTILCodeID;
        }
        set
        {
            _selectedTILCodeID = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Holds the TIL description: FillEmployeeDetails fills it from TILCodeDesc, and the save
    /// writes it back to TILCodeDesc.
    /// </summary>
    string _selectedTILDescID;
    public string SelectedTILDescID
    {
        get
        {
            return _selectedTILDescID;
        }
        set
        {
            _selectedTILDescID = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Kept as text for the entry field. FillEmployeeDetails shows 0 as empty, and the save parses
    /// it back to a decimal.
    /// </summary>
    string _higherDutiesRate;
    public string HigherDutiesRate
    {
        get
        {
            return _higherDutiesRate;
        }
        set
        {
            _higherDutiesRate = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Picker source, filled once in the constructor with the company's TIL codes.
    /// </summary>
    private List<TILCode> _tilListView { get; set; }
    public List<TILCode> TILList
    {
        get { return _tilListView; }
        set
        {
            _tilListView = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Picker source, filled once in the constructor with the company's role codes.
    /// </summary>
    private List<Roles> _roleCodeList { get; set; }
    public List<Roles> RoleCodeList
    {
        get { return _roleCodeList; }
        set
        {
            _roleCodeList = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Pushes the value onto every member's IsSelected, so false clears them all. Nothing is stored
    /// until SaveToggleButton runs, and this flag is not recomputed when single rows change.
    /// </summary>
    private bool _isAllSelected;
    public bool IsAllSelected
    {
        get { return _isAllSelected; }
        set
        {
            _isAllSelected = value;
            if (CrewEmployeeList != null)
            {                
                foreach (CrewEmployeeListView crewEmpViewModel in CrewEmployeeList)
                {
                    crewEmpViewModel.IsSelected = value;
                }
            }

            OnPropertyChanged();            
        }
    }


    List<CrewTimeDetailsListView> _crewTimeDetailsList;
    public List<CrewTimeDetailsListView> CrewTimeDetailsList
    {
        get
        {
            return _crewTimeDetailsList;
        }
        set
        {
            _crewTimeDetailsList = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Both lookups read their whole table and keep only rows whose Company matches
    /// Session.Company. Session.Company must therefore be set before the view model is created.
    /// </summary>
    public CrewEmployeeViewModel()
    {
        //Get TILList
        DatabaseRepositary<TILCode> dbTIL = new DatabaseRepositary<TILCode>();
        var tilListQry = from TL in dbTIL.GetAllContactsData()
                         where TL.Company == Session.Company
                         select TL;

        if (tilListQry != null)
        {
            // ToList runs the filter now, so the bound list is a snapshot taken at construction.
            this.TILList = tilListQry.Cast<TILCode>().ToList();
        }

        //Role Codes
        DatabaseRepositary<Roles> dbRole = new DatabaseRepositary<Roles>();
        var roleQry = from r in dbRole.GetAllContactsData()
                      where r.Company == Session.Company
                      select r;

        if (roleQry != null)
        {
            RoleCodeList = roleQry.Cast<Roles>().ToList();
        }


        // Default for a new or open card. GetEmployeeList(int) may lower it afterwards.
        IsEditable = true;
    }


    /// <summary>
    /// Each read wraps the method in a new Command with no CanExecute, so the command is always
    /// enabled whatever IsEditable says.
    /// </summary>
    public Command SaveCrewEmployeeDetailsCommand
    {
        get
        {
            return new Command(SaveCrewEmployeeDetails);
        }
    }
    /// <summary>
    /// Does nothing when no row is selected. Otherwise it builds a complete CrewEmployee from the
    /// selected row's identity, selection and stand-down, plus the form's role, TIL and rate.
    /// UpdateContact then rewrites the row matched by AutoID, so every column is replaced.
    /// </summary>
    public void SaveCrewEmployeeDetails()
    {
        CrewEmployeeListView selectedEmployee = this._selectedEmployeeItem;
        if(selectedEmployee != null)
        {
            DatabaseRepositary<CrewEmployee> dbCrewEmp = new DatabaseRepositary<CrewEmployee>();
            CrewEmployee crewEmp = new CrewEmployee();

            // AutoID links the write to the stored member row; CrewTimeCardID comes from
            // CurrentCrewCardID, not from the list row.
            crewEmp.AutoID = selectedEmployee.AutoID;
            crewEmp.Company = Session.Company;
            crewEmp.CrewTimeCardID = CurrentCrewCardID;
            crewEmp.EmpID = selectedEmployee.EmpID;
            crewEmp.EmpName = selectedEmployee.EmpName;
            crewEmp.IsSelected = selectedEmployee.IsSelected;

            crewEmp.RoleCode = Convert.ToString(this._selectedRoleCodeID);
            crewEmp.RoleCodeDesc = Convert.ToString(this._selectedRoleCodeDesc);
            crewEmp.StandDown = selectedEmployee.Standown;

            decimal rate = 0.0M;
            // An empty or non-numeric rate leaves rate at 0, so clearing the field stores no
            // higher-duty rate.
            decimal.TryParse(this._higherDutiesRate, out rate);
            crewEmp.HigherDutiesRate = rate;

            // A missing TIL code or description is stored as an empty string rather than null.
            crewEmp.TILCode = (this._selectedTILCodeID != null) ? this._selectedTILCodeID.ToString() : "";
            crewEmp.TILCodeDesc = (this._selectedTILDescID != null) ? this._selectedTILDescID.ToString() : "";                               
                                                                    
            dbCrewEmp.UpdateContact(crewEmp);

        }
    }

    public Command SaveToggleButtonCommand
    {
        get
        {
            return new Command(SaveToggleButton);
        }
    }

    /// <summary>
    /// Rewrites every member in CrewEmployeeList from that row's own values, including role, TIL
    /// and rate. This persists selection and stand-down toggles set in the list or by
    /// IsAllSelected; the form fields are not used here.
    /// </summary>
    public void SaveToggleButton()
    {
        foreach(CrewEmployeeListView selectedEmployee in CrewEmployeeList)
        {
            DatabaseRepositary<CrewEmployee> dbCrewEmp = new DatabaseRepositary<CrewEmployee>();
            CrewEmployee crewEmp = new CrewEmployee();

            crewEmp.AutoID = selectedEmployee.AutoID;
            crewEmp.Company = Session.Company;
            crewEmp.CrewTimeCardID = CurrentCrewCardID;
            crewEmp.EmpID = selectedEmployee.EmpID;
            crewEmp.EmpName = selectedEmployee.EmpName;
            crewEmp.IsSelected = selectedEmployee.IsSelected;

            crewEmp.RoleCode = selectedEmployee.RoleCode;
            crewEmp.RoleCodeDesc = selectedEmployee.RoleCodeDesc;
            crewEmp.StandDown = selectedEmployee.Standown;
            crewEmp.HigherDutiesRate = selectedEmployee.HigherDutiesRate;
                        
            // Null TIL values become empty strings, matching SaveCrewEmployeeDetails.
            crewEmp.TILCode = (selectedEmployee.TILCode != null) ? selectedEmployee.TILCode : "";
            crewEmp.TILCodeDesc = (selectedEmployee.TILCodeDesc != null) ? selectedEmployee.TILCodeDesc : "";

            dbCrewEmp.UpdateContact(crewEmp);
        }
    }


    public Command ValidateReadyTimeCardCommand
    {
        get
        {
            return new Command(ValidateReadyTimeCard);
        }
    }

    /// <summary>
    /// Runs two checks in order. The duplicate check returns early, so its message is never
    /// overwritten by the hour check.
    /// </summary>
    public void ValidateReadyTimeCard()
    {
        //Validate Crew TimeCard
        DatabaseRepositary<CrewTimeCard> dbCTimeCard = new DatabaseRepositary<CrewTimeCard>();
        List<CrewTimeCard> crewTimeCardDB = dbCTimeCard.GetAllContactsData();

        // Looks up the crew card by company and CurrentCrewCardID; its ClockInDate, StandDown,
        // RemainingHours and Duration drive both checks.
        CrewTimeCard crewTimeCardRow = crewTimeCardDB.Where(x => x.Company == Session.Company &&
                                                        x.CrewTimeCardID == this.CurrentCrewCardID).FirstOrDefault();


        DatabaseRepositary<CrewEmployee> dbCrewEmp = new DatabaseRepositary<CrewEmployee>();

        // Only members saved with IsSelected true are checked. An unselected member with an
        // existing card does not block the crew card.
        var crewEmployeeQry = from ce in dbCrewEmp.GetAllContactsData()
                              where ce.Company == Session.Company &&
                                    ce.CrewTimeCardID == this.CurrentCrewCardID &&
                                    ce.IsSelected == true
                              select ce;

        DatabaseRepositary<TimeCard> dbCT = new DatabaseRepositary<TimeCard>();
        List<TimeCard> timeCardDB = dbCT.GetAllContactsData();

        String selectedEmployeeDuplicateTimeCard = String.Empty;

        // Each selected member is matched against all of the company's time cards on the crew
        // card's clock-in date, whatever their status. For example, if members E1 and E2 both
        // already have one, the message lists "E1 - name" and "E2 - name" on separate lines.
        foreach (CrewEmployee emp in crewEmployeeQry)
        {
            var crewEmpTimeCardQry = from c in timeCardDB
                                     where c.Company == Session.Company &&
                                           c.EmployeeID == emp.EmpID &&
                                           c.ClockInDate.Date == crewTimeCardRow.ClockInDate
                                     select c;

            if (crewEmpTimeCardQry.Count() > 0)
            {
                selectedEmployeeDuplicateTimeCard += emp.EmpID + " - " + emp.EmpName + "\n";
            }
        }

        // Any duplicate at all fails validation, and the listed employees are appended to the
        // fixed heading.
        if (selectedEmployeeDuplicateTimeCard != String.Empty)
        {
            IsValidReady = false;
            IsValidResultPhase = "Time Card already exist for the below employees\n" + selectedEmployeeDuplicateTimeCard;
            return;
        }

        //All are filled for regular shift OR atleast onr is filled for stand by
        if ((crewTimeCardRow.StandDown == false && Math.Round((double)crewTimeCardRow.RemainingHours * 60) == 0) ||
            (crewTimeCardRow.StandDown == true && crewTimeCardRow.RemainingHours != crewTimeCardRow.Duration))
        {
            //Validate ready
            IsValidReady = true;
            // A regular card passes only when RemainingHours rounds to zero whole minutes. For
            // example, 0.004 h is 0.24 min and rounds to 0, so it passes; 0.02 h is 1.2 min and
            // rounds to 1, so it fails. A stand-down card passes once RemainingHours differs from
            // Duration, meaning some hours have been allocated to details.
            IsValidResultPhase = "Success";
        }
        else if (crewTimeCardRow.StandDown == false && Math.Round((double)crewTimeCardRow.RemainingHours * 60) != 0)
        {
            // Regular card with at least one whole minute still unallocated.
            IsValidReady = false;
            // RemainingHours is decimal hours; 2.5 becomes 2 h 30 min and shows as "2:30". Minutes
            // are zero-padded, so 2.05 hours shows as "2:03".
            TimeSpan ts = TimeSpan.FromMinutes(Math.Round((double)crewTimeCardRow.RemainingHours * 60));
            string displayTimeFormat = string.Format("{0}:{1:00}", ts.Hours, ts.Minutes);

            IsValidResultPhase = "Time Details are incomplete. " + displayTimeFormat + " hrs pending";
        }
        else if (crewTimeCardRow.StandDown == true && crewTimeCardRow.RemainingHours == crewTimeCardRow.Duration)
        {
            // Stand-down card with nothing allocated, since RemainingHours still equals Duration.
            IsValidReady = false;
            IsValidResultPhase = $"Atleast one detail must be added for Standown";
        }
    }

    public Command ReadyTimeCardCommand
    {
        get
        {
            return new Command(ReadyTimeCard);
        }
    }

    public bool IsCTCSaved { get; set; }
    public string SaveCTCResultPhase { get; set; }
    public string CrewLogMessage { get; set; }

    /// <summary>
    /// Readies the current card. It does not run ValidateReadyTimeCard itself, so callers that want
    /// the checks must run that first.
    /// </summary>
    public void ReadyTimeCard()
    {
        CreateTimeCard(this.CurrentCrewCardID);
    }

    /// <summary>
    /// Loads the crew card, its detail rows and all its member rows. For each selected member it
    /// creates a time card and, if one was created, copies every detail row to it. Members that
    /// already have a card are listed in CrewLogMessage. The crew card is then marked Ready.
    /// </summary>
    private void CreateTimeCard(int crewCardID)
    {
        DatabaseRepositary<CrewTimeDetails> dbCTDetails = new DatabaseRepositary<CrewTimeDetails>();
        // The data is loaded once here. The filter reruns on each enumeration in CreateCTD, but
        // over the same loaded list, so every member receives the same detail rows.
        var crewTimeDetailsQry = from ctd in dbCTDetails.GetAllContactsData()
                                 where ctd.Company == Session.Company &&
                                       ctd.CrewTimeCardID == crewCardID
                                 select ctd;

        DatabaseRepositary<CrewTimeCard> dbCrewTimeCard = new DatabaseRepositary<CrewTimeCard>();
        CrewTimeCard crewTimeCardRow = dbCrewTimeCard.GetAllContactsData().Where(x => x.Company == Session.Company &&
                                                        x.CrewTimeCardID == crewCardID).FirstOrDefault();


        DatabaseRepositary<CrewEmployee> dbCrewEmp = new DatabaseRepositary<CrewEmployee>();
        var crewEmployeeQry = from ce in dbCrewEmp.GetAllContactsData()
                              where ce.Company == Session.Company &&
                                    ce.CrewTimeCardID == crewCardID
                              select ce;

        // Reset so the log lists only this run's duplicates.
        CrewLogMessage = "";

        foreach (CrewEmployee emp in crewEmployeeQry)
        {
            if (emp.IsSelected)
            {
                // CreateCTC returns the new card's key when it inserts, 0 for an existing card and
                // -1 when an exception was caught.
                int timeCardID = CreateCTC(crewTimeCardRow, emp);

                if (timeCardID > 0)
                {
                    CreateCTD(crewTimeDetailsQry, emp, timeCardID, crewTimeCardRow);
                }
                else if (timeCardID < 0)
                {
                    // A member whose card could not be written stops the lock: the error stays in
                    // SaveCTCResultPhase and the crew card is not marked Ready.
                    return;
                }
                else
                {
                    // The first duplicate adds the heading followed by "E1 - name"; later ones are
                    // appended one per line.
                    if (CrewLogMessage == string.Empty)
                    {
                        CrewLogMessage = "Time Card already exist for the below employees\n" + emp.EmpID + " - " + emp.EmpName + "\n";
                    }
                    else
                    {
                        CrewLogMessage = CrewLogMessage + emp.EmpID + " - " + emp.EmpName + "\n";
                    }
                }
            }
        }

        // Reached whenever no member failed with an exception, including when every selected
        // member was a duplicate, so such a crew card still becomes Ready.
        crewTimeCardRow.TimeCardStatus = "Ready";
        dbCrewTimeCard.UpdateContact(crewTimeCardRow);
    }

    /// <summary>
    /// Removes the crew card by its ID, then every detail row and every member row whose Company
    /// and CrewTimeCardID match.
    /// </summary>
    private void DeleteCTC(int crewTimeCardID)
    {
        DatabaseRepositary<CrewTimeCard> dbCTC = new DatabaseRepositary<CrewTimeCard>();
        dbCTC.DeleteContact(crewTimeCardID);

        DatabaseRepositary<CrewTimeDetails> dbCrewTD = new DatabaseRepositary<CrewTimeDetails>();

        List<CrewTimeDetails> crewTDDB = dbCrewTD.GetAllContactsData();

        var ctdQry = from ctd in crewTDDB
                     where ctd.Company == Session.Company &&
                           ctd.CrewTimeCardID == crewTimeCardID
                     select ctd;

        foreach (CrewTimeDetails timedetails in ctdQry)
        {
            dbCrewTD.DeleteContact(timedetails.CrewTimeDetailID);
        }

        DatabaseRepositary<CrewEmployee> dbCrewEmp = new DatabaseRepositary<CrewEmployee>();

        List<CrewEmployee> crewEmployeeDB = dbCrewEmp.GetAllContactsData();

        var crewEmployeeQry = from ce in crewEmployeeDB
                              where ce.Company == Session.Company &&
                                    ce.CrewTimeCardID == crewTimeCardID
                              select ce;

        foreach (CrewEmployee emp in crewEmployeeQry)
        {
            dbCrewEmp.DeleteContact(emp.AutoID);
        }
    }

    /// <summary>
    /// Writes one TimeDetails per crew detail row for one member. Header times come from the crew
    /// card, or from the employee's shift when the member is on stand-down. Job, project and hours
    /// come from the crew detail row, and role and higher-duty rate come from the member.
    /// </summary>
    private void CreateCTD(IEnumerable<CrewTimeDetails> crewTimeDetailsList, 
                            CrewEmployee emp, 
                            int timeCardID, 
                            CrewTimeCard crewTimeCardRow)
    {
        DatabaseRepositary<TimeDetails> dbTD = new DatabaseRepositary<TimeDetails>();

        foreach (CrewTimeDetails crewTD in crewTimeDetailsList)
        {
            TimeDetails td = new TimeDetails();

            td.Company = crewTD.Company;
            td.EmployeeID = emp.EmpID;
            td.TimeCardID = timeCardID;

            //CrewHeader
            td.HeaderClockInDate = crewTimeCardRow.ClockInDate;
            td.HeaderClockInTime = crewTimeCardRow.ClockInTime;
            td.HeaderClockOutTime = crewTimeCardRow.ClockOutTime;
            td.HeaderDuration = crewTimeCardRow.Duration;
            td.HeaderLunchEnd = crewTimeCardRow.LunchEnd;
            td.HeaderLunchStart = crewTimeCardRow.LunchStart;
            td.HeaderLunchStatus = crewTimeCardRow.LunchStatus;
            td.HeaderShift = crewTimeCardRow.Shift;

            td.StandDown = emp.StandDown;
            // The TIL code on details is taken from the crew card, whereas CreateCTC puts the
            // member's own TIL code on the time card.
            td.TILCode = crewTimeCardRow.TILCode ?? "";

            // For stand-down members the header is replaced by the employee's shift, found through
            // Employee.ShiftID. If no shift code row matches, the crew card's header values set
            // above stay.
            if (emp.StandDown) //Get Shift Information
            {
                DatabaseRepositary<Employee> dbEmp = new DatabaseRepositary<Employee>();
                List<Employee> employeeDB = dbEmp.GetAllContactsData();

                var empQry = from e in employeeDB
                             where e.Company == Session.Company &&
                                   e.EmpID == emp.EmpID
                             select e.ShiftID;

                // Yields 0 when the employee row is absent, and the shift lookup then searches for
                // ShiftID 0.
                int ShiftCodeID = empQry.FirstOrDefault();

                DatabaseRepositary<ShiftCode> dbShift = new DatabaseRepositary<ShiftCode>();

                ShiftCode shiftCode = dbShift.GetAllContactsData().Where(x => x.Company == Session.Company &&
                                                        x.ShiftID == ShiftCodeID).FirstOrDefault();
                if (shiftCode != null)
                {
                    td.HeaderClockInTime = Convert.ToDecimal(shiftCode.ClockIn);
                    td.HeaderClockOutTime = Convert.ToDecimal(shiftCode.ClockOut);
                    td.HeaderDuration = Convert.ToDecimal(shiftCode.Length);
                    td.HeaderLunchStatus = shiftCode.LunchStatus;
                    td.HeaderLunchStart = Convert.ToDecimal(shiftCode.LunchStart);
                    td.HeaderLunchEnd = Convert.ToDecimal(shiftCode.LunchEnd);
                    td.HeaderShift = shiftCode.ShiftID;
                }
            }

            //CrewTimeDetails
            td.JobNum = crewTD.JobNum;
            td.JobDesc = crewTD.JobDesc;
            td.AssemblySeq = crewTD.AssemblySeq;
            td.AssemblySeqDesc = crewTD.AssemblySeqDesc;
            td.JobOperSeq = crewTD.JobOperSeq;
            td.JobOperDesc = crewTD.JobOperDesc;
            td.ProjectID = crewTD.ProjectID;
            td.ProjectName = crewTD.ProjectName;
            td.PhaseID = crewTD.PhaseID;
            td.PhaseName = crewTD.PhaseName;
            td.ProjectOperSeq = crewTD.ProjectOperSeq;
            td.ProjectOperSeqDesc = crewTD.ProjectOperSeqDesc;
            // Only role and higher-duty rate vary per member; everything else is copied from the
            // shared crew detail row.
            td.RoleCd = emp.RoleCode;
            td.RoleCdDesc = emp.RoleCodeDesc;
            td.IndirectCode = crewTD.IndirectCode;
            td.IndirectCodeDesc = crewTD.IndirectCodeDesc;
            td.TimeType = crewTD.TimeType;
            td.TimeTypeDesc = crewTD.TimeTypeDesc;
            td.ClockInDate = crewTD.ClockInDate;
            td.ClockInTime = crewTD.ClockInTime;
            td.ClockOutTime = crewTD.ClockOutTime;
            td.LaborHours = crewTD.LaborHours;
            td.PayrollDate = crewTD.PayrollDate;
            td.LaborType = crewTD.LaborType;
            td.LaborTypePseudo = crewTD.LaborTypePseudo;
            td.HigherDutyRate = emp.HigherDutiesRate;

            // A missing labor note is stored as an empty string.
            td.LaborNote = (crewTD.LaborNote != null) ? crewTD.LaborNote : "";
            td.DeviceUniqueID = Session.DeviceUniqueID;
            td.CreatedBy = Session.UserID;
            td.ModifiedBy = Session.UserID ?? "";
            // Created and modified stamps keep only the date; the time of day is dropped.
            td.CreatedDate = DateTime.Now.Date;
            td.ModifiedDate = DateTime.Now.Date;

            dbTD.InsertContact(td);
        }

    }

    /// <summary>
    /// Builds the member's TimeCard from the crew card header and the member's TIL and stand-down
    /// values. For stand-down members the shift replaces the header times. It then inserts the card
    /// unless one exists. IsCTCSaved and SaveCTCResultPhase are overwritten on each call, so after
    /// the CreateTimeCard loop they reflect the last member handled.
    /// </summary>
    private int CreateCTC(CrewTimeCard crewTimeCardRow, CrewEmployee emp)
    {
        TimeCard timeCard = new TimeCard();

        try
        {
            timeCard.Company = crewTimeCardRow.Company;
            timeCard.EmployeeID = emp.EmpID;
            timeCard.TimeCardType = crewTimeCardRow.TimeCardType;
            timeCard.ClockInDate = crewTimeCardRow.ClockInDate;
            timeCard.ClockInTime = crewTimeCardRow.ClockInTime;
            timeCard.ClockOutTime = crewTimeCardRow.ClockOutTime;
            timeCard.Duration = crewTimeCardRow.Duration;
            timeCard.PayrollDate = crewTimeCardRow.PayrollDate;
            timeCard.LunchStatus = crewTimeCardRow.LunchStatus;
            timeCard.LunchStart = crewTimeCardRow.LunchStart;
            timeCard.LunchEnd = crewTimeCardRow.LunchEnd;
            timeCard.RemainingHours = crewTimeCardRow.RemainingHours;
            // TIL code and description come from the member row, not from the crew card.
            timeCard.TILCode = Convert.ToString(emp.TILCode) ?? "";
            timeCard.TILCodeDesc = Convert.ToString(emp.TILCodeDesc) ?? "";
            timeCard.StandDown = emp.StandDown;
            timeCard.Shift = crewTimeCardRow.Shift;

            // Same shift override as in CreateCTD; without a matching shift code the crew card's
            // times stay.
            if (emp.StandDown)
            {
                DatabaseRepositary<Employee> dbEmp = new DatabaseRepositary<Employee>();
                List<Employee> employeeDB = dbEmp.GetAllContactsData();

                var empQry = from e in employeeDB
                            where e.Company == Session.Company &&
                                  e.EmpID == emp.EmpID
                             select e.ShiftID;

                int ShiftCodeID = empQry.FirstOrDefault();

                DatabaseRepositary<ShiftCode> dbShift = new DatabaseRepositary<ShiftCode>();

                ShiftCode shiftCode = dbShift.GetAllContactsData().Where(x => x.Company == Session.Company &&
                                                        x.ShiftID == ShiftCodeID).FirstOrDefault();

                if (shiftCode != null)
                {
                    timeCard.ClockInTime = Convert.ToDecimal(shiftCode.ClockIn);
                    timeCard.ClockOutTime = Convert.ToDecimal(shiftCode.ClockOut);
                    timeCard.Duration = Convert.ToDecimal(shiftCode.Length);
                    timeCard.LunchStatus = shiftCode.LunchStatus;
                    timeCard.LunchStart = Convert.ToDecimal(shiftCode.LunchStart);
                    timeCard.LunchEnd = Convert.ToDecimal(shiftCode.LunchEnd);
                    timeCard.Shift = shiftCode.ShiftID;
                }
            }

            // Member cards are created directly with status Ready.
            timeCard.TimeCardStatus = "Ready";
            timeCard.DeviceUniqueID = Session.DeviceUniqueID;
            timeCard.CreatedBy = Session.UserID;
            timeCard.ModifiedBy = Session.UserID ?? "";
            timeCard.CreatedDate = DateTime.Now.Date;
            timeCard.ModifiedDate = DateTime.Now.Date;

            DatabaseRepositary<TimeCard> dbTC = new DatabaseRepositary<TimeCard>();

            // Same rule as ValidateReadyTimeCard: any of the company's time cards for this
            // employee on the crew card's clock-in date counts. The check runs before the insert,
            // so a duplicate member gets no card and no details.
            int timeCardDuplicate = dbTC.GetAllContactsData().Where(x => x.Company == Session.Company &&
                                                    x.EmployeeID == emp.EmpID &&
                                                    x.ClockInDate.Date == crewTimeCardRow.ClockInDate).Count();

            if (timeCardDuplicate > 0)
            {
                IsCTCSaved = false;
                SaveCTCResultPhase = "Time Card already exist for the below employees\n";
                return 0;
            }

            dbTC.InsertContact(timeCard);

            IsCTCSaved = true;
            SaveCTCResultPhase = "Success";
        }
        catch (Exception ex)
        {
            // The exception message goes to SaveCTCResultPhase, and -1 makes CreateTimeCard stop
            // before marking the crew card Ready.
            IsCTCSaved = false;
            SaveCTCResultPhase = ex.Message;
            return -1;
        }

        // On success TimeCardID holds the key assigned by the insert; a duplicate returns 0 and an
        // exception -1, which the caller tells apart.
        return timeCard.TimeCardID;
    }


    /// <summary>
    /// Builds the list for a crew from the crew code table, taking every member of crewID in the
    /// company with selection off. Nothing is read from or written to the crew employee table here.
    /// </summary>
    public void GetEmployeeList(string crewID)
    {
        DatabaseRepositary<CrewCode> dbCrewCode = new DatabaseRepositary<CrewCode>();
        CrewCodeDB = dbCrewCode.GetAllContactsData();

        if (CrewCodeDB != null)
        {
            List<CrewEmployeeListView> employeeList = new List<CrewEmployeeListView>();
            var employeeListView = CrewCodeDB.Where(x => x.Company == Session.Company &&
                                                        x.CrewID == crewID).ToList();
            foreach (CrewCode row in employeeListView)
            {
                employeeList.Add(new CrewEmployeeListView(crewID,
                                                            row.EmpID, 
                                                            row.EmpName,                                                            
                                                            false));
            }

            // Replacing the list raises one change notification for the grid.
            CrewEmployeeList = employeeList;
        }
    }

    /// <summary>
    /// Builds the list for a saved crew card from its member rows. IsEditable is lowered first for
    /// Submitted or Ready cards so each row is created read-only. Only the false case is set here,
    /// and a missing card leaves IsEditable unchanged.
    /// </summary>
    public void GetEmployeeList(int currentTimeCardID)
    {
        DatabaseRepositary<CrewTimeCard> dbCTC = new DatabaseRepositary<CrewTimeCard>();
        CrewTimeCard crewTimeCard = dbCTC.GetAllContactsData().Where(x => x.Company == Session.Company &&
                                                    x.CrewTimeCardID == currentTimeCardID).FirstOrDefault();
        if(crewTimeCard != null)
        {
            if(crewTimeCard.TimeCardStatus == "Submitted" || crewTimeCard.TimeCardStatus == "Ready")
            {
                this.IsEditable = false;
            }
        }

        DatabaseRepositary<CrewEmployee> dbCrewEmp = new DatabaseRepositary<CrewEmployee>();
        List<CrewEmployee> crewEmpList = dbCrewEmp.GetAllContactsData();

        if(crewEmpList != null)
        {
            List<CrewEmployeeListView> employeeList = new List<CrewEmployeeListView>();
            // Member rows are matched by company and card key, so rows of other crew cards are
            // excluded.
            var employeeListView = crewEmpList.Where(x => x.Company == Session.Company &&
                                                         x.CrewTimeCardID == currentTimeCardID).ToList();
            foreach (var row in employeeListView)
            {
                employeeList.Add(new CrewEmployeeListView(row.AutoID,
                                                            row.EmpID,
                                                            row.EmpName,
                                                            row.StandDown,
                                                            row.RoleCode,
                                                            row.RoleCodeDesc,
                                                            row.HigherDutiesRate,
                                                            row.TILCode,
                                                            row.TILCodeDesc,
                                                            row.IsSelected,
                                                            this.IsEditable));
            }

            CrewEmployeeList = employeeList;
        }        
    }

    /// <summary>
    /// Copies a row into the form fields that SaveCrewEmployeeDetails reads. A rate above zero is
    /// shown as text, for example 12.5 becomes "12.5"; zero or less shows an empty field, which
    /// saves back as 0.
    /// </summary>
    public void FillEmployeeDetails(CrewEmployeeListView crewEmployeeListView)
    {
        this.SelectedRoleCodeID = crewEmployeeListView.RoleCode;
        this.SelectedRoleCodeDesc = crewEmployeeListView.RoleCodeDesc;
        this.SelectedTILCodeID = crewEmployeeListView.TILCode;
        this.SelectedTILDescID = crewEmployeeListView.TILCodeDesc;
        this.HigherDutiesRate = crewEmployeeListView.HigherDutiesRate > 0 ? Convert.ToString(crewEmployeeListView.HigherDutiesRate) : "";
    }

    public void SelectCrewEmployee()
    {

    }
}
