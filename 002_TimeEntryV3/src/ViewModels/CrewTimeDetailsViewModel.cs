/*
 * Lets a user enter, edit and delete labour-time entries against a crew time card, for one
 * employee or for each selected member of a crew. The constructor loads reference lists for the
 * session company. Picker selections then narrow them in cascades: project to phase to phase
 * operation, job to assembly to job operation, and role to time type. Editing starts with
 * GetTimeDetails, which loads a stored entry into timeDetailsRow and into the bound properties.
 * ValidateTimeDetailCommand and SaveTimeDetailsCommand take the page name "Project", "Job" or
 * "Indirect", which decides the fields that are checked and written. Each save and delete writes
 * the entry rows and then recomputes the card's RemainingHours as Duration minus the sum of
 * LaborHours on that card. The UI holds times as TimeSpan values, while stored rows hold them as
 * decimal hours.
 */
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels;

/// <summary>
/// Holds one entry under edit, the card header values, the picker lists with their selections, and
/// the crew employee list used by a crew save. The validate and save commands report their outcome
/// through the plain result properties below rather than by return values.
/// </summary>
public class CrewTimeDetailsViewModel : BaseViewModel
{
    #region Global Variables
    /// <summary>
    /// The row that a single save writes. A fresh row has CrewTimeDetailID 0, so it is inserted.
    /// GetTimeDetails replaces it with the stored record, so the next save updates that record
    /// instead. A crew save replaces it with a new row for each selected employee, so afterwards it
    /// holds the last employee's row.
    /// </summary>
    private TimeEntryV3.Models.CrewTimeDetails timeDetailsRow = new TimeEntryV3.Models.CrewTimeDetails();
    /// <summary>
    /// Separate from the TimeCardID property and its field _timeCardID, which are what the header
    /// lookup, validation and the Fill methods read.
    /// </summary>
    public int CrewTimeCardID = 0;
    private List<CrewTimeDetailsListView> _crewTimeDetailsList;
    private string _companySiteName;
    private bool _isEnabled;
    private bool _delete;
    /// <summary>
    /// Card the entry belongs to. It is set through TimeCardID or by GetTimeDetails, and it must be
    /// set before FillHeaderValues, ValidateTimeDetails or a single save, since all of them look
    /// the card up by this ID.
    /// </summary>
    private int _timeCardID;
    private bool _isEditable;
    private string _jobNum;
    private int _assemblySeq;
    private int _jobOperSeq;
    private string _projectID;
    private string _phaseID;
    private int _phaseOprSeq;
    /// <summary>
    /// Backs LabourHours; the Fill methods take LaborHours from _bookedHours, not from this field.
    /// </summary>
    private Decimal _labourHours;
    private string _indirectCode;
    private string _remarks;
    private string _timeType;
    private DateTime _clockInDate;
    /// <summary>
    /// Clock-in, clock-out and booked values are TimeSpans for the pickers. The Fill methods turn
    /// them into decimal hours, so 06:45 is stored as 6.75.
    /// </summary>
    private TimeSpan _clockInTime;
    private TimeSpan _clockOutTime;
    private TimeSpan _bookedHours;
    private TimeSpan _remaining;
    private DateTime _payrollDate;
    private string _LaborType;
    private string _LaborTypePseudo;
    private string _RoleCode;
    private string _HigherDutiesRate;
    #endregion

    #region Properties

    /// <summary>
    /// IsEnabled follows this list: it is true only when the list holds at least one row, and it is
    /// false for null or empty. A card with two entries enables it, and a card with none disables
    /// it.
    /// </summary>
    public List<CrewTimeDetailsListView> CrewTimeDetailsList
    {
        get => _crewTimeDetailsList;
        set
        {
            _crewTimeDetailsList = value;
            if (value != null)
            {
                if (value.Count() > 0)
                {
                    IsEnabled = true;
                }
                else
                {
                    IsEnabled = false;
                }
            }
            else
            {
                IsEnabled = false;
            }
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Read each time SaveTimeDetailsCommand is read, so it must be set before the binding fetches
    /// that command.
    /// </summary>
    public bool IsCrewMode { get; set; }

    /// <summary>
    /// Crew whose card is found by clock-in date during a crew save.
    /// </summary>
    public string SelectedCrewID { get; set; }

    /// <summary>
    /// Rows a crew save walks; only those with IsSelected set are saved. A null list throws inside
    /// the save's try, so the exception text ends up in SaveTDCrewResultPhase.
    /// </summary>
    public List<CrewEmployeeListView> EmployeeList { get; set; }

    public ObservableCollection<CrewTimeDetails> TimeDetailsList { get; set; }

    /// <summary>
    /// Hours of the stored entry being edited, set by GetTimeDetails. Validation adds them back to
    /// the card's remaining hours, because the card's RemainingHours already has them subtracted.
    /// For example, with 2 hours remaining, an entry of 3 hours can be edited up to 5 hours.
    /// </summary>
    public decimal PreviousTimeHrsBooked { get; set; }

    /// <summary>
    /// This and the result properties below raise no change notification. The page has to read them
    /// after running the matching command.
    /// </summary>
    public bool IsValidTimeDetails { get; set; }

    public string TimeDetailsResultPhase { get; set; }

    public bool IsTDSaved { get; set; }

    public string SaveTDResultPhase { get; set; }

    public bool IsTDCrewSaved { get; set; }

    public string SaveTDCrewResultPhase { get; set; }

    /// <summary>
    /// Set by GetTimeDetails from LaborTypePseudo: "J", written for project entries, gives 0; "P",
    /// written for job entries, gives 1; "I", written for indirect entries, gives 2. Any other
    /// value gives 0.
    /// </summary>
    public int TimeDetailType { get; set; }

    #region LTV Control Properties

    /// <summary>
    /// Copied from the card by FillHeaderValues. A single save stamps HeaderStandDown and
    /// HeaderTILCode onto the row, while the lunch values are only held here.
    /// </summary>
    public decimal HeaderLunchStart { get; set; }

    public decimal HeaderLunchEnd { get; set; }

    public bool HeaderLunchStatus { get; set; }

    public bool HeaderStandDown { get; set; }

    public string HeaderTILCode { get; set; }

    #endregion

    #region TIme Details Properties

    public string CompanySiteName
    {
        get { return _companySiteName; }
        set
        {
            _companySiteName = value;
            OnPropertyChanged();
        }
    }


    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Each property below stores its value and then raises change notification. The methods of
    /// this class mostly read the backing fields directly.
    /// </summary>
    public bool Delete { get => _delete; set { _delete = value; OnPropertyChanged(); } }
    public int TimeCardID { get => _timeCardID; set { _timeCardID = value; OnPropertyChanged(); } }
    public bool IsEditable { get => _isEditable; set { _isEditable = value; OnPropertyChanged(); } }

    public string JobNum { get => _jobNum; set { _jobNum = value; OnPropertyChanged(); } }
    public int AssemblySeq { get => _assemblySeq; set { _assemblySeq = value; OnPropertyChanged(); } }
    public int JobOperSeq { get => _jobOperSeq; set { _jobOperSeq = value; OnPropertyChanged(); } }

    public string ProjectID { get => _projectID; set { _projectID = value; OnPropertyChanged(); } }
    public string PhaseID { get => _phaseID; set { _phaseID = value; OnPropertyChanged(); } }
    public int PhaseOprSeq { get => _phaseOprSeq; set { _phaseOprSeq = value; OnPropertyChanged(); } }

    public decimal LabourHours { get => _labourHours; set { _labourHours = value; OnPropertyChanged(); } }
    public string IndirectCode { get => _indirectCode; set { _indirectCode = value; OnPropertyChanged(); } }
    public string Remarks { get => _remarks; set { _remarks = value; OnPropertyChanged(); } }
    public string TimeType { get => _timeType; set { _timeType = value; OnPropertyChanged(); } }

    public DateTime ClockInDate { get => _clockInDate; set { _clockInDate = value; OnPropertyChanged(); } }
    public TimeSpan ClockInTime { get => _clockInTime; set { _clockInTime = value; OnPropertyChanged(); } }
    public TimeSpan ClockOutTime { get => _clockOutTime; set { _clockOutTime = value; OnPropertyChanged(); } }
    public TimeSpan BookedHours { get => _bookedHours; set { _bookedHours = value; OnPropertyChanged(); } }

    /// <summary>
    /// Set by GetTimeDetails from the card's RemainingHours, rounded to the minute. A negative
    /// value is shown as zero.
    /// </summary>
    public TimeSpan RemainingHours { get => _remaining; set { _remaining = value; OnPropertyChanged(); } }

    public DateTime PayrollDate { get => _payrollDate; set { _payrollDate = value; OnPropertyChanged(); } }
    public string LaborType { get => _LaborType; set { _LaborType = value; OnPropertyChanged(); } }
    public string LaborTypePseudo { get => _LaborTypePseudo; set { _LaborTypePseudo = value; OnPropertyChanged(); } }
    public string RoleCode { get => _RoleCode; set { _RoleCode = value; OnPropertyChanged(); } }
    public string HigherDutiesRate { get => _HigherDutiesRate; set { _HigherDutiesRate = value; OnPropertyChanged(); } }

    #endregion

    #region Selected Variables

    /// <summary>
    /// Validation and the Fill methods read these selected IDs and descriptions as strings, not the
    /// Selected*Item objects, which only drive the list filtering. Some are public fields, but
    /// writing a field directly raises no notification.
    /// </summary>
    private string _selectedProjectID;
    public string _selectedProjectName;

    private string _selectedPhaseID;
    public string _selectedPhaseName;
    public string _selectedPhaseOperation;
    public string _selectedPhaseOperDesc;

    private string _selectedJobID;
    public string _selectedJobDesc;
    private string _selectedJobAsmID;
    private string _selectedJobAsmDesc;
    public string _selectedJobOperID;
    public string _selectedJobOperDesc;

    private string _selectedIndirectTypeID;
    public string _selectedIndirectTypeDesc;

    private string _selectedRoleCodeID;
    public string _selectedRoleCodeDesc;

    private string _selectedTimeTypeID;
    public string _selectedTimeTypeDesc;

    /// <summary>
    /// Only the role-code property below has a side effect; the other selected IDs and descriptions
    /// just store and notify.
    /// </summary>
    public string SelectedProjectID
    {
        get { return _selectedProjectID; }
        set { _selectedProjectID = value; OnPropertyChanged("SelectedProjectID"); }
    }
    public string SelectedProjectName
    {
        get { return _selectedProjectName; }
        set { _selectedProjectName = value; OnPropertyChanged("SelectedProjectName"); }
    }
    public string SelectedPhaseID
    {
        get { return _selectedPhaseID; }
        set { _selectedPhaseID = value; OnPropertyChanged("SelectedPhaseID"); }
    }
    public string SelectedPhaseName
    {
        get { return _selectedPhaseName; }
        set { _selectedPhaseName = value; OnPropertyChanged("SelectedPhaseName"); }
    }
    public string SelectedPhaseOperation
    {
        get { return _selectedPhaseOperation; }
        set { _selectedPhaseOperation = value; OnPropertyChanged("SelectedPhaseOperation"); }
    }
    public string SelectedPhaseOperDesc
    {
        get { return _selectedPhaseOperDesc; }
        set { _selectedPhaseOperDesc = value; OnPropertyChanged("SelectedPhaseOperDesc"); }
    }
    public string SelectedJobID
    {
        get { return _selectedJobID; }
        set { _selectedJobID = value; OnPropertyChanged("SelectedJobID"); }
    }
    public string SelectedJobDesc
    {
        get { return _selectedJobDesc; }
        set { _selectedJobDesc = value; OnPropertyChanged("SelectedJobDesc"); }
    }
    public string SelectedJobAsmID
    {
        get { return _selectedJobAsmID; }
        set { _selectedJobAsmID = value; OnPropertyChanged("SelectedJobAsmID"); }
    }
    public string SelectedJobAsmDesc
    {
        get { return _selectedJobAsmDesc; }
        set { _selectedJobAsmDesc = value; OnPropertyChanged("SelectedJobAsmDesc"); }
    }
    public string SelectedJobOperID
    {
        get { return _selectedJobOperID; }
        set { _selectedJobOperID = value; OnPropertyChanged("SelectedJobOperID"); }
    }
    public string SelectedJobOperDesc
    {
        get { return _selectedJobOperDesc; }
        set { _selectedJobOperDesc = value; OnPropertyChanged("SelectedJobOperDesc"); }
    }
    public string SelectedIndirectTypeID
    {
        get { return _selectedIndirectTypeID; }
        set { _selectedIndirectTypeID = value; OnPropertyChanged("SelectedIndirectTypeID"); }
    }
    public string SelectedIndirectTypeDesc
    {
        get { return _selectedIndirectTypeDesc; }
        set { _selectedIndirectTypeDesc = value; OnPropertyChanged("SelectedIndirectTypeDesc"); }
    }
    public string SelectedRoleCodeID
    {
        get { return _selectedRoleCodeID; }
        // Refilters TimeTypeCodeList to the session employee's time types for this role. For
        // example, setting role X leaves only time-type rows with Company equal to the session
        // company, EmpID equal to the session employee and RoleCode equal to X. A null value keeps
        // only rows whose RoleCode is null.
        set { _selectedRoleCodeID = value; OnPropertyChanged("SelectedRoleCodeID"); FilterEmpTimeType(value); }
    }
    public string SelectedRoleCodeDesc
    {
        get { return _selectedRoleCodeDesc; }
        set { _selectedRoleCodeDesc = value; OnPropertyChanged("SelectedRoleCodeDesc"); }
    }
    public string SelectedTimeTypeID
    {
        get { return _selectedTimeTypeID; }
        set { _selectedTimeTypeID = value; OnPropertyChanged("SelectedTimeTypeID"); }
    }
    public string SelectedTimeTypeDesc
    {
        get { return _selectedTimeTypeDesc; }
        set { _selectedTimeTypeDesc = value; OnPropertyChanged("SelectedTimeTypeDesc"); }
    }
    #endregion

    #region Reference Tables
    /// <summary>
    /// Company-wide list loaded once in the constructor; it is not refreshed later.
    /// </summary>
    public List<Project> ProjectList { get; set; }
    private Project _selectedProjectItem;
    public Project SelectedProjectItem
    {
        get { return _selectedProjectItem; }
        set
        {
            _selectedProjectItem = value;
            // Refilters the phase list before notifying, so the phase list is already replaced
            // when the selection change is seen. The current phase selection and the operation
            // list are left as they were. A null item filters for a null ProjectID.
            FilterPhase(value?.ProjectID);
            OnPropertyChanged("SelectedProjectItem");
        }
    }

    public List<ProjectPhase> ProjectPhaseList { get; set; }
    private ProjectPhase _selectedProjectPhaseItem;
    public ProjectPhase SelectedProjectPhaseItem
    {
        get { return _selectedProjectPhaseItem; }
        set
        {
            _selectedProjectPhaseItem = value;
            // Both keys come from the chosen phase itself, so operations are limited to that
            // project and phase.
            FilterPhaseOperation(value?.ProjectID, value?.PhaseID);
            OnPropertyChanged("SelectedProjectPhaseItem");
        }
    }

    public List<PhaseOperation> PhaseOperationList { get; set; }
    private PhaseOperation _selectedPhaseOperationItem;
    public PhaseOperation SelectedPhaseOperationItem
    {
        get { return _selectedPhaseOperationItem; }
        set
        {
            _selectedPhaseOperationItem = value;
            OnPropertyChanged(nameof(SelectedPhaseOperationItem));
        }
    }

    public List<Job> JobList { get; set; }
    private Job _selectedJobItem;
    public Job SelectedJobItem
    {
        get { return _selectedJobItem; }
        set
        {
            _selectedJobItem = value;
            // Refilters assemblies for the chosen job; the assembly and operation selections are
            // left as they were.
            FilterJobAssembly(value?.JobID);
            OnPropertyChanged("SelectedJobItem");
        }
    }

    public List<JobOperation> JobAsmList { get; set; }
    private JobOperation _selectedJobAssemblyItem;
    /// <summary>
    /// Assemblies are JobOperation rows, one representative row for each assembly. Choosing one
    /// filters operations by its JobID and JobAssembly.
    /// </summary>
    public JobOperation SelectedJobAssemblyItem
    {
        get { return _selectedJobAssemblyItem; }
        set
        {
            _selectedJobAssemblyItem = value;
            FilterJobOperation(value?.JobID, value?.JobAssembly);
            OnPropertyChanged("SelectedJobAssemblyItem");
        }
    }

    public List<JobOperation> JobOperList { get; set; }
    private JobOperation _selectedJobOperationItem;
    public JobOperation SelectedJobOperationItem
    {
        get { return _selectedJobOperationItem; }
        set
        {
            _selectedJobOperationItem = value;
            OnPropertyChanged(nameof(SelectedJobOperationItem));
        }
    }

    public List<IndirectCode> IndirectCodeList { get; set; }
    private IndirectCode _selectedIndirectCodeItem;
    public IndirectCode SelectedIndirectCodeItem
    {
        get { return _selectedIndirectCodeItem; }
        set
        {
            _selectedIndirectCodeItem = value;
            OnPropertyChanged("SelectedIndirectCodeItem");
        }
    }

    public List<TimeTypeCode> TimeTypeCodeList { get; set; }
    private TimeTypeCode _selectedTimeTypeCodeItem;
    public TimeTypeCode SelectedTimeTypeCodeItem
    {
        get { return _selectedTimeTypeCodeItem; }
        set
        {
            _selectedTimeTypeCodeItem = value;
            OnPropertyChanged("SelectedTimeTypeCodeItem");
        }
    }

    public List<Roles> RoleCodeList { get; set; }
    private Roles _selectedRoleCodeItem;
    public Roles SelectedRoleCodeItem
    {
        get { return _selectedRoleCodeItem; }
        set
        {
            _selectedRoleCodeItem = value;
            OnPropertyChanged("SelectedRoleCodeItem");
        }
    }

    /// <summary>
    /// Replaces ProjectPhaseList with the rows for the session company and the given project, then
    /// notifies by name, because the list is an auto-property with no notification of its own.
    /// </summary>
    public void FilterPhase(string PrjID)
    {
        DatabaseRepositary<ProjectPhase> db = new DatabaseRepositary<ProjectPhase>();
        var Records = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.ProjectID == PrjID);
        if (Records != null)
        {
            ProjectPhaseList = Records.Cast<ProjectPhase>().ToList();
            OnPropertyChanged(nameof(ProjectPhaseList));
        }
    }

    public void FilterPhaseOperation(string PrjID, string PhaseID)
    {
        DatabaseRepositary<PhaseOperation> db = new DatabaseRepositary<PhaseOperation>();
        var Records = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.ProjectID == PrjID && x.PhaseID == PhaseID);
        if (Records != null)
        {
            PhaseOperationList = Records.Cast<PhaseOperation>().ToList();
            OnPropertyChanged(nameof(PhaseOperationList));
        }
    }

    /// <summary>
    /// Builds the assembly picker from operation rows, one entry for each JobAssembly value.
    /// </summary>
    public void FilterJobAssembly(string JobID)
    {
        DatabaseRepositary<JobOperation> db = new DatabaseRepositary<JobOperation>();
        var Records = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.JobID == JobID);
        if (Records != null)
        {
            // Keeps the first row of each assembly group. For example, the rows (asm 0, op 10),
            // (asm 0, op 20) and (asm 1, op 10) give two entries: asm 0 carried by op 10, and asm
            // 1.
            var distinctRecords = Records.GroupBy(y => y.JobAssembly).Select(group => group.First());
            JobAsmList = distinctRecords.Cast<JobOperation>().ToList();
            OnPropertyChanged(nameof(JobAsmList));
        }
    }

    /// <summary>
    /// JobAsm is nullable because it comes from value?.JobAssembly, so it is null when the assembly
    /// selection is cleared.
    /// </summary>
    public void FilterJobOperation(string JobID, int? JobAsm)
    {
        DatabaseRepositary<JobOperation> db = new DatabaseRepositary<JobOperation>();
        var Records = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.JobID == JobID && x.JobAssembly == JobAsm);
        if (Records != null)
        {
            JobOperList = Records.Cast<JobOperation>().ToList();
            OnPropertyChanged(nameof(JobOperList));
        }
    }

    /// <summary>
    /// Also filters by Session.EmpID, so the time types offered depend on the logged-in employee as
    /// well as the role.
    /// </summary>
    public void FilterEmpTimeType(string RoleCode)
    {
        DatabaseRepositary<TimeTypeCode> db = new DatabaseRepositary<TimeTypeCode>();
        var Records = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID && x.RoleCode == RoleCode);
        if (Records != null)
        {
            TimeTypeCodeList = Records.Cast<TimeTypeCode>().ToList();
            OnPropertyChanged(nameof(TimeTypeCodeList));
        }
    }

    #endregion

    #region Constructor
    /// <summary>
    /// Reads Session throughout, so Session.Company, Session.EmpID and the names must be set before
    /// this view model is created.
    /// </summary>
    public CrewTimeDetailsViewModel()
    {
        #region Set Company and Site information

        // Trims each name and joins them with one space; a null part becomes empty. For example,
        // "North " and " Yard" give "North Yard".
        CompanySiteName = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
        Delete = false;
        IsEditable = true;

        #endregion

        #region Reference Data
        // Reference lists are filled here before any binding attaches, so they raise no
        // notification.
        DatabaseRepositary<Project> db1 = new DatabaseRepositary<Project>();
        var records = db1.GetAllContactsData().Where(x => x.Company == Session.Company);
        if (records != null)
        {
            ProjectList = records.Cast<Project>().ToList();
        }

        DatabaseRepositary<Job> db2 = new DatabaseRepositary<Job>();
        var JobRecords = db2.GetAllContactsData().Where(x => x.Company == Session.Company);
        if (JobRecords != null)
        {
            JobList = JobRecords.Cast<Job>().ToList();
        }

        DatabaseRepositary<IndirectCode> db3 = new DatabaseRepositary<IndirectCode>();
        var IndirectRecords = db3.GetAllContactsData().Where(x => x.Company == Session.Company);
        if (IndirectRecords != null)
        {
            IndirectCodeList = IndirectRecords.Cast<IndirectCode>().ToList();
        }

        DatabaseRepositary<TimeTypeCode> db4 = new DatabaseRepositary<TimeTypeCode>();
        var TimeTypeRecords = db4.GetAllContactsData().Where(x => x.Company == Session.Company);
        if (TimeTypeRecords != null)
        {
            // This company-wide list is replaced by the role-filtered one when a primary role is
            // found below; without a primary role it stays company-wide.
            TimeTypeCodeList = TimeTypeRecords.Cast<TimeTypeCode>().ToList();
        }

        DatabaseRepositary<Roles> db5 = new DatabaseRepositary<Roles>();
        // All role rows are read once and reused for both the employee's role list and the
        // default-role lookup.
        var roleRecords = db5.GetAllContactsData();

        var EmployeeRoles = roleRecords.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID);
        if (EmployeeRoles != null)
        {
            RoleCodeList = EmployeeRoles.Cast<Roles>().ToList();
        }

        // The first primary role of the session employee becomes the default. It is set through
        // the property, so it also triggers FilterEmpTimeType.
        var DefaultRole = roleRecords.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID && x.IsPrimary == true).FirstOrDefault();
        if (DefaultRole != null)
        {
            SelectedRoleCodeID = DefaultRole.RoleCode;
            SelectedRoleCodeDesc = DefaultRole.Description;
        }
        #endregion
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies lunch, stand-down and TIL values from the card with _timeCardID. If no card matches,
    /// the header values keep what they held before, which is false and null on a new instance, and
    /// a single save then stamps those values onto the row.
    /// </summary>
    public void FillHeaderValues()
    {
        DatabaseRepositary<CrewTimeCard> db1 = new DatabaseRepositary<CrewTimeCard>();
        var record = db1.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewTimeCardID == _timeCardID).FirstOrDefault();
        if (record != null)
        {
            HeaderLunchStart = record.LunchStart;
            HeaderLunchEnd = record.LunchEnd;
            HeaderLunchStatus = record.LunchStatus;
            HeaderStandDown = record.StandDown;
            HeaderTILCode = record.TILCode;
        }
    }

    /// <summary>
    /// A new Command is built each time this property is read. Its parameter is the page name,
    /// which picks the required fields.
    /// </summary>
    public Command ValidateTimeDetailCommand => new Command<string>(ValidateTimeDetails);
    private void ValidateTimeDetails(string PageName)
    {
        // TimeSpan.TotalHours is converted to decimal hours, so 1h30m becomes 1.5. Every
        // stored time below uses this decimal-hours form, and hours are compared to the minute.
        Decimal bookedHrs = Convert.ToDecimal(_bookedHours.TotalHours);
        // Zero or negative booked time fails before any lookup. For example, 0:00 gives 0 and is
        // rejected.
        if (bookedHrs <= 0)
        {
            IsValidTimeDetails = false;
            TimeDetailsResultPhase = "Booked hours cannot be zero";
            return;
        }

        DatabaseRepositary<CrewTimeCard> Headerdb = new DatabaseRepositary<CrewTimeCard>();
        var Record = Headerdb.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewTimeCardID == _timeCardID).FirstOrDefault();
        if (Record != null)
        {
            // Stand-down cards skip the duration cap, so any positive booked time passes this
            // step.
            if (!Record.StandDown)
            {
                // Both sides are compared in whole minutes. For example, booking 1:30 gives 90,
                // and 1.0 remaining plus 0.5 previously booked also gives 90, so the check passes;
                // rounding keeps values such as 0.3333 hours from failing by a fraction.
                if (Math.Round((double)bookedHrs * 60) > Math.Round((double)(Record.RemainingHours + PreviousTimeHrsBooked) * 60))
                {
                    IsValidTimeDetails = false;
                    TimeDetailsResultPhase = "Booked hours exceeds Time Card Duration";
                    return;
                }
            }
        }

        //Validate Clock In/Out Time is falling inbetween
        DatabaseRepositary<CrewTimeDetails> Detaildb = new DatabaseRepositary<CrewTimeDetails>();
        // All entries on the same card are loaded for the overlap test.
        var detailRecords = Detaildb.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewTimeCardID == _timeCardID);
        // Times are compared on the card's own timeline: a time before the card's clock-in counts
        // as the next day, so on a 22:00 card 01:00 comes after 23:00.
        decimal OnCard(decimal hours) => Record != null && hours < Record.ClockInTime ? hours + 24 : hours;
        foreach (var detailEntry in detailRecords)
        {
            var ExistingInHrs = detailEntry.ClockInTime;
            var ExistingOutHrs = detailEntry.ClockOutTime;

            // This skips the row being edited, which GetTimeDetails loaded into timeDetailsRow, so
            // an entry is not reported as overlapping itself, and an edited row is compared only
            // with its own employee's rows, not with the rows that a crew save gave the others.
            // For a new row the ID is 0 and every stored entry on the card is compared.
            if ((detailEntry.CrewTimeDetailID != timeDetailsRow.CrewTimeDetailID || detailEntry.CrewTimeCardID != timeDetailsRow.CrewTimeCardID)
                && (timeDetailsRow.EmployeeID == null || detailEntry.EmployeeID == timeDetailsRow.EmployeeID))
            {
                // Two spans overlap when each starts before the other ends, so spans that only
                // touch pass: an entry ending at 10:00 and a new one starting at 10:00 are
                // allowed. For example, on a 22:00 card an existing entry from 23:00 to 01:00
                // becomes 23 to 25, and a new entry from 00:30 to 02:00 becomes 24.5 to 26, so
                // 24.5 < 25 and 23 < 26 report an overlap.
                if ((OnCard(Convert.ToDecimal(_clockInTime.TotalHours)) < OnCard(ExistingOutHrs)) && (OnCard(ExistingInHrs) < OnCard(Convert.ToDecimal(_clockOutTime.TotalHours))))
                {
                    IsValidTimeDetails = false;
                    TimeDetailsResultPhase = "Time Details overlapping";
                    return;
                }
            }
        }

        // Required-field checks stop at the first empty value, so only one message is reported at
        // a time. Empty means null or "".
        if (PageName == "Project")
        {
            if (_selectedProjectID == null || _selectedProjectID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Project ID Cannot be empty";
                return;
            }

            if (_selectedPhaseID == null || _selectedPhaseID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Phase ID Cannot be empty";
                return;
            }

            if (_selectedPhaseOperation == null || _selectedPhaseOperation == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Phase Operation Cannot be empty";
                return;
            }

            if (_selectedRoleCodeID == null || _selectedRoleCodeID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Role Code Cannot be empty";
                return;
            }
        }

        if (PageName == "Job")
        {
            if (_selectedJobID == null || _selectedJobID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Job ID Cannot be empty";
                return;
            }

            if (_selectedJobAsmID == null || _selectedJobAsmID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Job Asm Cannot be empty";
                return;
            }

            if (_selectedJobOperID == null || _selectedJobOperID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Job Operation Cannot be empty";
                return;
            }

            if (_selectedRoleCodeID == null || _selectedRoleCodeID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Role Code Cannot be empty";
                return;
            }
        }

        // Indirect entries need only the indirect code here, and no role code.
        if (PageName == "Indirect")
        {
            if (_selectedIndirectTypeID == null || _selectedIndirectTypeID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Indirect Code Cannot be empty";
                return;
            }
        }

        // Required on every page. An unrecognised page name skips all page-specific checks and
        // still reaches this one.
        if (_selectedTimeTypeID == null || _selectedTimeTypeID == string.Empty)
        {
            IsValidTimeDetails = false;
            TimeDetailsResultPhase = "Time Type Cannot be empty";
            return;
        }

        // Reached only when every check above passed.
        IsValidTimeDetails = true;
        TimeDetailsResultPhase = "Success";
    }


    /// <summary>
    /// IsCrewMode is read when this property is read, not when the command runs, so a command
    /// fetched earlier keeps the save method chosen at that time.
    /// </summary>
    public Command SaveTimeDetailsCommand
    {
        get
        {
            if (IsCrewMode)
            {
                return new Command<string>(SaveTimeDetailsCrew);
            }
            else
            {
                return new Command<string>(SaveTimeDetails);
            }
        }
    }
    /// <summary>
    /// A single save checks nothing itself; it trusts the result of an earlier validation. Any
    /// exception inside the try is reported through SaveTDResultPhase with IsTDSaved left false.
    /// </summary>
    private void SaveTimeDetails(string PageName)
    {
        IsTDSaved = false;
        try
        {
            // The entry always belongs to the session employee, and its stand-down and TIL values
            // come from the header copied by FillHeaderValues.
            timeDetailsRow.EmployeeID = Session.EmpID;
            timeDetailsRow.StandDown = HeaderStandDown;
            timeDetailsRow.TILCode = HeaderTILCode;

            // An unrecognised page name fills nothing, so the row keeps its loaded or default
            // fields apart from the three set above.
            switch (PageName)
            {
                case "Project":
                    FillProjectData(timeDetailsRow);
                    break;
                case "Job":
                    FillJobData(timeDetailsRow);
                    break;
                case "Indirect":
                    FillInDirectData(timeDetailsRow);
                    break;
            }

            DatabaseRepositary<CrewTimeDetails> db = new DatabaseRepositary<CrewTimeDetails>();
            // A nonzero ID means the row came from GetTimeDetails. That path updates the row and
            // keeps the CreatedBy and CreatedDate already on it.
            if (timeDetailsRow.CrewTimeDetailID != 0)
            {
                timeDetailsRow.ModifiedBy = Session.UserID ?? "";
                timeDetailsRow.ModifiedDate = DateTime.Now;
                db.UpdateContact(timeDetailsRow);
            }
            else
            {
                timeDetailsRow.CreatedBy = Session.UserID;
                timeDetailsRow.CreatedDate = DateTime.Now;
                timeDetailsRow.ModifiedBy = Session.UserID ?? "";
                timeDetailsRow.ModifiedDate = DateTime.Now;
                db.InsertContact(timeDetailsRow);
            }

            //Get the Total Booked Hours as Duration
            Decimal SumHrs = db.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company && x.CrewTimeCardID == timeDetailsRow.CrewTimeCardID).Select(x => x.LaborHours).Sum();

            // Remaining hours are recounted from every entry on the card, including the one just
            // saved, not reduced step by step. For example, Duration 8 with entries of 3 and 2.5
            // hours gives 2.5 remaining. On a stand-down card the total can pass Duration, which
            // makes the value negative.
            DatabaseRepositary<CrewTimeCard> ctc = new DatabaseRepositary<CrewTimeCard>();
            CrewTimeCard ctc1 = ctc.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company && x.CrewTimeCardID == timeDetailsRow.CrewTimeCardID).FirstOrDefault();
            ctc1.RemainingHours = ctc1.Duration - SumHrs;
            ctc.UpdateContact(ctc1);

            IsTDSaved = true;
            SaveTDResultPhase = "Success";
        }
        catch (Exception ex)
        {
            IsTDSaved = false;
            // The exception text is shown as the result.
            SaveTDResultPhase = ex.Message;
        }
    }

    /// <summary>
    /// For each selected crew member, this builds a fresh entry, finds the crew's card for the
    /// clock-in date, and checks the booked time against that card's remaining hours. It then
    /// inserts the entry and recounts the card. Employees without a card, or whose time does not
    /// fit, are counted as skipped rather than failing the save.
    /// </summary>
    private void SaveTimeDetailsCrew(string PageName)
    {
        int TotalCount = 0;
        int SkippedCount = 0;
        IsTDCrewSaved = false;
        DatabaseRepositary<CrewCode> db = new DatabaseRepositary<CrewCode>();
        var records = db.GetAllContactsData();

        DatabaseRepositary<Roles> db1 = new DatabaseRepositary<Roles>();
        var roleRecords = db1.GetAllContactsData();

        DatabaseRepositary<TimeTypeCode> db2 = new DatabaseRepositary<TimeTypeCode>();
        var timeTypeRecords = db2.GetAllContactsData();
        try
        {
            foreach (CrewEmployeeListView EmpDetails in EmployeeList)
            {
                string crewID = SelectedCrewID;
                string empID = EmpDetails.EmpID;
                if (EmpDetails.IsSelected)
                {
                    TotalCount++;
                    // A fresh row for each employee, so each selected employee gets a new inserted
                    // entry.
                    timeDetailsRow = new TimeEntryV3.Models.CrewTimeDetails();
                    timeDetailsRow.EmployeeID = empID;
                    //Fetch the required from CrewCode
                    string roleCode = string.Empty;

                    // Crew membership for this employee in the selected crew, matched on company,
                    // crew and employee.
                    var crewItem = records.Where(x => x.Company == Session.Company && x.CrewID == crewID && x.EmpID == empID).FirstOrDefault();
                    if (crewItem != null)
                    {
                        //Fetch the Role Code from the crew
                        roleCode = crewItem.RoleCd;
                    }

                    // The Fill methods set CrewTimeCardID from _timeCardID; the dated card found
                    // below then overwrites it.
                    switch (PageName)
                    {
                        case "Project":
                            FillProjectData(timeDetailsRow);
                            break;
                        case "Job":
                            FillJobData(timeDetailsRow);
                            break;
                        case "Indirect":
                            FillInDirectData(timeDetailsRow);
                            break;
                    }
                    timeDetailsRow.TimeType = Convert.ToString(_selectedTimeTypeID);
                    timeDetailsRow.TimeTypeDesc = Convert.ToString(_selectedTimeTypeDesc);

                    //Remaining Hours check
                    Decimal LabourHrs = 0;

                    // The same booked time is applied to every selected employee.
                    LabourHrs = Convert.ToDecimal(_bookedHours.TotalHours);
                    DatabaseRepositary<CrewTimeCard> ctcdb = new DatabaseRepositary<CrewTimeCard>();
                    // Cards are reread for each employee, so the remaining hours seen here include
                    // the entries saved for earlier employees in this loop.
                    var ctcrecords = ctcdb.GetAllContactsData();

                    // The card is found by company, crew and clock-in date, not by _timeCardID; a
                    // crew has one card a date. An employee with no card for that date is counted
                    // as skipped.
                    if (ctcrecords.Where(x => x.Company == Session.Company && x.CrewCode == SelectedCrewID && x.ClockInDate.Date == _clockInDate.Date).Select(x => x.CrewTimeCardID).Count() > 0)
                    {
                        var ctcRecord = ctcrecords.Where(x => x.Company == Session.Company && x.CrewCode == SelectedCrewID && x.ClockInDate.Date == _clockInDate.Date).FirstOrDefault();
                        // The entry takes the card's ID, stand-down and TIL values, not the header
                        // values held by this view model.
                        timeDetailsRow.CrewTimeCardID = ctcRecord.CrewTimeCardID;
                        timeDetailsRow.StandDown = ctcRecord.StandDown;
                        timeDetailsRow.TILCode = ctcRecord.TILCode;
                        timeDetailsRow.CreatedBy = ctcRecord.CreatedBy;
                        timeDetailsRow.CreatedDate = ctcRecord.CreatedDate;
                        if (ctcRecord.StandDown == false)
                        {
                            // New entries have no previous hours to add back, so the cap is the
                            // card's remaining time alone. For example, with 8 hours remaining and
                            // three employees at 3 hours each, the first two fit (8 to 5 to 2) and
                            // the third is skipped.
                            if (Math.Round((double)LabourHrs * 60) > Math.Round((double)ctcRecord.RemainingHours * 60))
                            {
                                SkippedCount++;
                                continue;
                            }

                        }

                    }
                    else
                    {

                        SkippedCount++;
                        continue;
                    }

                    //Update the Booked Time in Crewtimedetails table
                    DatabaseRepositary<CrewTimeDetails> Detaildb = new DatabaseRepositary<CrewTimeDetails>();
                    if (timeDetailsRow.CrewTimeDetailID != 0)
                    {
                        timeDetailsRow.ModifiedBy = Session.UserID ?? "";
                        timeDetailsRow.ModifiedDate = DateTime.Now;
                        Detaildb.UpdateContact(timeDetailsRow);
                    }
                    else
                    {
                        timeDetailsRow.CreatedBy = Session.UserID;
                        timeDetailsRow.CreatedDate = DateTime.Now;
                        timeDetailsRow.ModifiedBy = Session.UserID ?? "";
                        timeDetailsRow.ModifiedDate = DateTime.Now;
                        Detaildb.InsertContact(timeDetailsRow);
                       
                    }

                    //Get the Total Booked Hours as Duration
                    Decimal SumHrs = Detaildb.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company 
                                                && x.CrewTimeCardID == timeDetailsRow.CrewTimeCardID).Select(x => x.LaborHours).Sum();

                    //Update the Remaining Hours in CrewTimeCard table
                    DatabaseRepositary<CrewTimeCard> Headerdb = new DatabaseRepositary<CrewTimeCard>();
                    // Recounting after each employee keeps the next employee's cap check current.
                    CrewTimeCard ctc1 = Headerdb.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company 
                                                    && x.CrewTimeCardID == timeDetailsRow.CrewTimeCardID).FirstOrDefault();
                    ctc1.RemainingHours = ctc1.Duration - SumHrs;
                    Headerdb.UpdateContact(ctc1);
                    
                }
            }

            // For example, 5 selected with 1 skipped reads "4 of 5 Time Details updated
            // succesfully". If an exception stops the loop, employees already saved stay saved,
            // and the message becomes the exception text.
            SaveTDCrewResultPhase = (TotalCount - SkippedCount).ToString() + " of " + TotalCount.ToString() + " Time Details updated succesfully";
            IsTDCrewSaved = true;
        }
        catch (Exception ex)
        {
            IsTDCrewSaved = false;
            SaveTDCrewResultPhase = ex.Message;
        }
    }
    /// <summary>
    /// Each Fill method clears the fields of the other two labour kinds, so switching an existing
    /// entry between Project, Job and Indirect leaves no stale codes. An exception in the Project or
    /// Job body, such as an operation that is not a number, reaches the save, which reports it and
    /// writes nothing.
    /// </summary>
    private void FillProjectData(TimeEntryV3.Models.CrewTimeDetails timeDetailsRow)
    {
        try
        {
            // Company comes from the session and the card from _timeCardID; job and indirect
            // fields are blanked for a project entry.
            timeDetailsRow.Company = Session.Company;
            timeDetailsRow.CrewTimeCardID = _timeCardID;
            timeDetailsRow.JobNum = string.Empty;
            timeDetailsRow.JobDesc = string.Empty;
            timeDetailsRow.AssemblySeq = 0;
            timeDetailsRow.AssemblySeqDesc = string.Empty;
            timeDetailsRow.JobOperSeq = 0;
            timeDetailsRow.JobOperDesc = string.Empty;
            timeDetailsRow.ProjectID = _selectedProjectID;
            timeDetailsRow.ProjectName = _selectedProjectName;
            timeDetailsRow.PhaseID = _selectedPhaseID;
            timeDetailsRow.PhaseName = _selectedPhaseName;
            // Blank means no operation and maps to 0. This mirrors GetTimeDetails, which shows 0
            // as blank. A non-numeric string throws to the caller, leaving
            // the fields after this one unset.
            timeDetailsRow.ProjectOperSeq = SelectedPhaseOperation == "" ? 0 : Convert.ToInt32(SelectedPhaseOperation);
            timeDetailsRow.ProjectOperSeqDesc = SelectedPhaseOperDesc;
            timeDetailsRow.IndirectCode = string.Empty;
            timeDetailsRow.IndirectCodeDesc = string.Empty;
            timeDetailsRow.TimeType = Convert.ToString(_selectedTimeTypeID);
            timeDetailsRow.TimeTypeDesc = Convert.ToString(_selectedTimeTypeDesc);
            timeDetailsRow.ClockInDate = _clockInDate;
            // Decimal hours from the TimeSpan; for example, 07:30 gives 7.5 and 1:45 booked gives
            // 1.75. LaborHours comes from booked time, not from clock-out minus clock-in.
            timeDetailsRow.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
            timeDetailsRow.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
            timeDetailsRow.LaborHours = Convert.ToDecimal(_bookedHours.TotalHours);
            timeDetailsRow.PayrollDate = _clockInDate;
            // LaborType is "P" for both project and job entries. Only LaborTypePseudo tells them
            // apart ("J" here, "P" for jobs), and GetTimeDetails reads that field back.
            timeDetailsRow.LaborType = "P";
            timeDetailsRow.LaborTypePseudo = "J";
            // Convert.ToString on a string returns it unchanged, so a null Remarks is stored as
            // "".
            timeDetailsRow.LaborNote = Convert.ToString(Remarks) != null ? Convert.ToString(Remarks) : "";
        }
        catch (Exception)
        {
            throw;
        }

    }
    private void FillJobData(TimeEntryV3.Models.CrewTimeDetails timeDetailsRow)
    {
        try
        {
            timeDetailsRow.Company = Session.Company;
            timeDetailsRow.CrewTimeCardID = _timeCardID;
            timeDetailsRow.JobNum = _selectedJobID;
            timeDetailsRow.JobDesc = _selectedJobDesc;
            // A blank selection maps to 0; otherwise the text must parse as an integer, so "2"
            // becomes 2.
            timeDetailsRow.AssemblySeq = _selectedJobAsmID == "" ? 0 : Convert.ToInt32(_selectedJobAsmID);
            timeDetailsRow.AssemblySeqDesc = _selectedJobAsmDesc;
            timeDetailsRow.JobOperSeq = _selectedJobOperID == "" ? 0 : Convert.ToInt32(_selectedJobOperID);
            timeDetailsRow.JobOperDesc = _selectedJobOperDesc;
            timeDetailsRow.ProjectID = string.Empty;
            timeDetailsRow.ProjectName = string.Empty;
            timeDetailsRow.PhaseID = string.Empty;
            timeDetailsRow.PhaseName = string.Empty;
            timeDetailsRow.ProjectOperSeq = 0;
            timeDetailsRow.ProjectOperSeqDesc = string.Empty;
            timeDetailsRow.IndirectCode = string.Empty;
            timeDetailsRow.IndirectCodeDesc = string.Empty;
            timeDetailsRow.TimeType = Convert.ToString(_selectedTimeTypeID);
            timeDetailsRow.TimeTypeDesc = Convert.ToString(_selectedTimeTypeDesc);
            timeDetailsRow.ClockInDate = _clockInDate;
            timeDetailsRow.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
            timeDetailsRow.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
            timeDetailsRow.LaborHours = Convert.ToDecimal(_bookedHours.TotalHours);
            timeDetailsRow.PayrollDate = _clockInDate;
            timeDetailsRow.LaborType = "P";
            // Job entries get "P" as their pseudo type, which GetTimeDetails maps to
            // TimeDetailType 1.
            timeDetailsRow.LaborTypePseudo = "P";
            timeDetailsRow.LaborNote = Convert.ToString(Remarks) != null ? Convert.ToString(Remarks) : "";

        }
        catch (Exception)
        {
            throw;
        }

    }
    private void FillInDirectData(TimeEntryV3.Models.CrewTimeDetails timeDetailsRow)
    {
        try
        {
            timeDetailsRow.Company = Session.Company;
            timeDetailsRow.CrewTimeCardID = _timeCardID;
            timeDetailsRow.JobNum = string.Empty;
            timeDetailsRow.JobDesc = string.Empty;
            timeDetailsRow.AssemblySeq = 0;
            timeDetailsRow.AssemblySeqDesc = string.Empty;
            timeDetailsRow.JobOperSeq = 0;
            timeDetailsRow.JobOperDesc = string.Empty;
            timeDetailsRow.ProjectID = string.Empty;
            timeDetailsRow.ProjectName = string.Empty;
            timeDetailsRow.PhaseID = string.Empty;
            timeDetailsRow.PhaseName = string.Empty;
            timeDetailsRow.ProjectOperSeq = 0;
            timeDetailsRow.ProjectOperSeqDesc = string.Empty;
            // Only the indirect code and its description are kept; project and job fields are
            // blanked, and both labour types are "I".
            timeDetailsRow.IndirectCode = _selectedIndirectTypeID;
            timeDetailsRow.IndirectCodeDesc = _selectedIndirectTypeDesc;
            timeDetailsRow.TimeType = Convert.ToString(_selectedTimeTypeID);
            timeDetailsRow.TimeTypeDesc = Convert.ToString(_selectedTimeTypeDesc);
            timeDetailsRow.ClockInDate = _clockInDate;
            timeDetailsRow.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
            timeDetailsRow.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
            timeDetailsRow.LaborHours = Convert.ToDecimal(_bookedHours.TotalHours);
            timeDetailsRow.PayrollDate = _clockInDate;
            timeDetailsRow.LaborType = "I";
            timeDetailsRow.LaborTypePseudo = "I";
            timeDetailsRow.LaborNote = Convert.ToString(Remarks) != null ? Convert.ToString(Remarks) : "";
        }
        catch (Exception ex)
        {

        }

    }
    #endregion

    #region Delete Time Details Command
    /// <summary>
    /// Takes a list of entry IDs to delete, each handled in turn.
    /// </summary>
    public Command DeleteTimeDetailsCommand => new Command<List<int>>(DeleteTimeDetails);
    private void DeleteTimeDetails(List<int> delList)
    {

        DatabaseRepositary<CrewTimeDetails> db = new DatabaseRepositary<CrewTimeDetails>();
        DatabaseRepositary<CrewTimeCard> db1 = new DatabaseRepositary<CrewTimeCard>();
        // Cards are read once before the loop; a card changed in memory by one deletion is the
        // same object used for the next deletion on that card.
        var headerrecords = db1.GetAllContactsData();

        foreach (var item in delList)
        {
            // Entries are reread each pass, so the card lookup reflects the deletions already
            // made.
            var records = db.GetAllContactsData();
            // An ID that matches no entry gives card ID 0 from FirstOrDefault, which finds no card
            // and a null status, so it stops the loop at the check below.
            int TimeCardID = records.Where(x => x.Company == Session.Company && x.CrewTimeDetailID == item)
                                    .Select(x => x.CrewTimeCardID).FirstOrDefault();
            string status = headerrecords.Where(x => x.Company == Session.Company && x.CrewTimeCardID == TimeCardID)
                                    .Select(x => x.TimeCardStatus).FirstOrDefault();
            // Deletion is allowed only on cards whose status is "Pending". The first entry on any
            // other card ends the whole method, and entries earlier in the list stay deleted.
            if (status != "Pending")
            {
                return;
            }
            db.DeleteContact(item);

            //Get the Total Booked Hours as Duration
            Decimal SumHrs = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewTimeCardID == TimeCardID).Select(x => x.LaborHours).Sum();

            var Record = headerrecords.Where(x => x.Company == Session.Company && x.CrewTimeCardID == TimeCardID).FirstOrDefault();
            // Same recount as after a save: Duration minus the hours of the entries still on the
            // card.
            Record.RemainingHours = (Record.Duration) - SumHrs;
            db1.UpdateContact(Record);
        }
    }
    #endregion

    #region Get Time Details Command
    public Command GetTimeDetailsCommand => new Command<int>(GetTimeDetails);
    /// <summary>
    /// Looks the entry up by ID alone, with no company filter. It copies the entry into the view
    /// model for editing and decides from the card's status whether editing is allowed. Because
    /// timeDetailsRow becomes this record, the next single save updates it rather than inserting.
    /// </summary>
    private void GetTimeDetails(int timeDetailsID)
    {
        DatabaseRepositary<CrewTimeDetails> db = new DatabaseRepositary<CrewTimeDetails>();
        var Record = db.GetAllContactsData().Where(x => x.CrewTimeDetailID == timeDetailsID).FirstOrDefault();
        if (Record != null)
        {
            timeDetailsRow = Record;

            // Backing fields are set directly, so no change notification fires for TimeCardID or
            // PayrollDate. ClockInDate is set through its property so that the date pickers show
            // the detail's date, not 1900-01-01.
            _timeCardID = Record.CrewTimeCardID;
            ClockInDate = Record.ClockInDate;
            _payrollDate = Record.PayrollDate;
            // Kept so validation can add this entry's own hours back to the card's remaining time.
            PreviousTimeHrsBooked = Record.LaborHours;
            // Decimal hours are turned back into minutes, rounded to the nearest minute: 1.75
            // gives 105 minutes (1:45), and 0.3333 gives 20 minutes.
            _bookedHours = TimeSpan.FromMinutes(Math.Round((double)Record.LaborHours * 60));
            OnPropertyChanged(nameof(BookedHours));

            DatabaseRepositary<CrewTimeCard> Headerdb = new DatabaseRepositary<CrewTimeCard>();
            var HeaderRecord = Headerdb.GetAllContactsData();
            if (HeaderRecord != null)
            {
                // A card that is not found gives 0 from FirstOrDefault, which shows as 0:00
                // remaining.
                var RemningTimeDec = HeaderRecord.Where(x => x.CrewTimeCardID == _timeCardID)
                                                 .Select(x => x.RemainingHours).FirstOrDefault();

                if (RemningTimeDec >= 0)
                {
                    RemainingHours = TimeSpan.FromMinutes(Math.Round((double)RemningTimeDec * 60));
                }
                else
                {
                    RemainingHours = TimeSpan.FromHours(0);
                }

                var Status = HeaderRecord.Where(x => x.CrewTimeCardID == _timeCardID).Select(x => x.TimeCardStatus).FirstOrDefault();
                // "Submitted" and "Ready" cards are read-only; any other status, or no card at
                // all, leaves the entry editable.
                if (Status == "Submitted" || Status == "Ready")
                {
                    IsEditable = false;
                }
                else
                {
                    IsEditable = true;
                }
            }

            _clockInTime = TimeSpan.FromMinutes(Math.Round((double)Record.ClockInTime * 60));
            OnPropertyChanged(nameof(ClockInTime));

            _clockOutTime = TimeSpan.FromMinutes(Math.Round((double)Record.ClockOutTime * 60));
            OnPropertyChanged(nameof(ClockOutTime));

            // Set through the field and then notified, with null shown as "".
            _remarks = Record.LaborNote != null ? Record.LaborNote : "";
            OnPropertyChanged(nameof(Remarks));

            // The selected IDs and descriptions are set through their properties, so each one
            // raises notification for the pickers and labels.
            SelectedTimeTypeID = Record.TimeType;
            SelectedTimeTypeDesc = Record.TimeTypeDesc;

            SelectedIndirectTypeID = Record.IndirectCode;
            SelectedIndirectTypeDesc = Record.IndirectCodeDesc;

            SelectedProjectID = Record.ProjectID;
            SelectedProjectName = Record.ProjectName;

            SelectedPhaseID = Record.PhaseID;
            SelectedPhaseName = Record.PhaseName;

            SelectedPhaseOperation = Record.ProjectOperSeq > 0 ? Convert.ToString(Record.ProjectOperSeq) : "";
            SelectedPhaseOperDesc = Record.ProjectOperSeqDesc;

            SelectedJobID = Record.JobNum;
            SelectedJobDesc = Record.JobDesc;

            // Assembly 0 is shown as "0", whereas a zero job or phase operation is shown as blank.
            SelectedJobAsmID = Convert.ToString(Record.AssemblySeq);
            SelectedJobAsmDesc = Convert.ToString(Record.AssemblySeqDesc);

            SelectedJobOperID = Record.JobOperSeq > 0 ? Convert.ToString(Record.JobOperSeq) : "";
            SelectedJobOperDesc = Record.JobOperDesc;

            // The backing field is set directly and FilterPhase is called by hand, which rebuilds
            // the phase list for the stored project. If the project is not in ProjectList, the
            // picker keeps its earlier item.
            var index = ProjectList.FindIndex(x => x.Company == Session.Company && x.ProjectID == timeDetailsRow.ProjectID);
            if (index >= 0)
            {
                _selectedProjectItem = ProjectList[index];
                FilterPhase(_selectedProjectItem?.ProjectID);
                OnPropertyChanged(nameof(SelectedProjectItem));
            }

            // Searched in the current TimeTypeCodeList, which is role-filtered when the
            // constructor found a primary role, so a time type outside that role is not selected.
            var index1 = TimeTypeCodeList.FindIndex(x => x.Company == Session.Company && x.TimeTypeCodeID == timeDetailsRow.TimeType);
            if (index1 >= 0)
            {
                _selectedTimeTypeCodeItem = TimeTypeCodeList[index1];
                OnPropertyChanged(nameof(SelectedTimeTypeCodeItem));
            }

            // As with the project, the job list lookup also rebuilds the assembly list; the
            // assembly and operation picker items themselves are not set here.
            var index2 = JobList.FindIndex(x => x.Company == Session.Company && x.JobID == timeDetailsRow.JobNum);
            if (index2 >= 0)
            {
                _selectedJobItem = JobList[index2];
                FilterJobAssembly(_selectedJobItem?.JobID);
                OnPropertyChanged(nameof(SelectedJobItem));
            }


            // Maps the stored pseudo type back to the index of the page: project entries carry "J"
            // and give 0, job entries carry "P" and give 1, and indirect entries give 2.
            switch (Record.LaborTypePseudo)
            {
                case "J":
                    TimeDetailType = 0;
                    break;

                case "P":
                    TimeDetailType = 1;
                    break;

                case "I":
                    TimeDetailType = 2;
                    break;

                default:
                    TimeDetailType = 0;
                    break;
            }
        }
    }
    #endregion

    #region Get Crew TimeCard
    /// <summary>
    /// Returns every crew card of the session company, whatever its crew, date or status.
    /// </summary>
    public List<CrewTimeCard> GetCrewTimeCardList()
    {

        DatabaseRepositary<CrewTimeCard> db4 = new DatabaseRepositary<CrewTimeCard>();
        var TimeCardsRecords = db4.GetAllContactsData().Where(x => x.Company == Session.Company);
        return TimeCardsRecords.Cast<CrewTimeCard>().ToList();
    }
    #endregion

    /// <summary>
    /// Builds the list rows for one card. Each row pairs an entry's IDs with a label and its hours
    /// formatted as hh:mm.
    /// </summary>
    public void GetCrewTimeDetails(int crewTimeCardID)
    {
        DatabaseRepositary<CrewTimeDetails> db = new DatabaseRepositary<CrewTimeDetails>();
        var records1 = db.GetAllContactsData().Where(x => x.Company == Session.Company && x.CrewTimeCardID == crewTimeCardID);
        List<CrewTimeDetailsListView> timeDetailsList = new List<CrewTimeDetailsListView>();

        if (records1 != null)
        {
            foreach (var timeDetailRecord in records1)
            {
                TimeSpan timeSpan = TimeSpan.FromMinutes(Math.Round((double)timeDetailRecord.LaborHours * 60));
                // The label joins project name, job number and indirect description. The Fill
                // methods blank the other two, so one entry shows one of them. For example, a
                // project entry for "Bridge" with 1.5 hours shows "Bridge" and "01:30".
                timeDetailsList.Add(new CrewTimeDetailsListView(timeDetailRecord.CrewTimeDetailID, timeDetailRecord.CrewTimeCardID, timeDetailRecord.ProjectName + timeDetailRecord.JobNum
                                                            + timeDetailRecord.IndirectCodeDesc, timeSpan.ToString(@"hh\:mm")));

            }
        }

        // Assigned through the property so that IsEnabled follows whether the card has any
        // entries.
        CrewTimeDetailsList = timeDetailsList;
    }

    #endregion
}
