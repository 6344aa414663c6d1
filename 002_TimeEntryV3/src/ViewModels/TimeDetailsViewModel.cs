/*
 * Drives the time-detail entry screen. It loads lookup lists for the session's company into
 * cascading pickers: projects, jobs, indirect codes, roles and time types. It reads one stored
 * booking into the form, checks a booking against its time card, and writes either one row or one
 * row per selected crew member. The picker item setters narrow the next list, while validation and
 * saving read the separate ID and description strings. The shared timeDetailsRow decides whether a
 * single save updates or inserts. Callers set TimeCardID and call FillHeaderValues before saving,
 * run the validate command and read IsValidTimeDetails, then run the save command and read its
 * result flags.
 */
using System.Collections.ObjectModel;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels
{
    public class TimeDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// The row that single-mode saves fill and write. A save updates it when its TimeDetailID
        /// is not 0 and inserts it otherwise. GetTimeDetails swaps in the stored row, so a
        /// following save takes the update branch, and the overlap check skips the row matching
        /// this one's TimeDetailID and TimeCardID. Crew saves assign a fresh row per selected
        /// employee, so afterwards this field holds the last one built.
        /// </summary>
        TimeDetails timeDetailsRow = new TimeDetails();

        /// <summary>
        /// The card that validation, the overlap check, FillHeaderValues and all three fill methods
        /// read through the backing field. Set it before FillHeaderValues and before either command
        /// runs. GetTimeDetails writes the backing field directly from the loaded row without
        /// raising a notification for it.
        /// </summary>
        private int _timeCardID;
        public int TimeCardID
        {
            get { return _timeCardID; }
            set
            {
                _timeCardID = value;
                OnPropertyChanged(nameof(TimeCardID));
            }
        }

        private bool _isEditable;
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        private string _jobNum;
        public string JobNum
        {
            get { return _jobNum; }
            set
            {
                _jobNum = value;
                OnPropertyChanged(nameof(JobNum));
            }
        }

        private int _assemblySeq;
        public int AssemblySeq
        {
            get { return _assemblySeq; }
            set
            {
                _assemblySeq = value;
                OnPropertyChanged(nameof(AssemblySeq));
            }
        }

        private int _jobOperSeq;
        public int JobOperSeq
        {
            get { return _jobOperSeq; }
            set
            {
                _jobOperSeq = value;
                OnPropertyChanged(nameof(JobOperSeq));
            }
        }

        private string _projectID;
        public string ProjectID
        {
            get { return _projectID; }
            set
            {
                _projectID = value;
                OnPropertyChanged(nameof(ProjectID));
            }
        }

        private string _phaseID;
        public string PhaseID
        {
            get { return _phaseID; }
            set
            {
                _phaseID = value;
                OnPropertyChanged(nameof(PhaseID));
            }
        }

        private int _phaseOprSeq;
        public int PhaseOprSeq
        {
            get { return _phaseOprSeq; }
            set
            {
                _phaseOprSeq = value;
                OnPropertyChanged(nameof(PhaseOprSeq));
            }
        }

        private decimal _labourHours;
        public decimal LabourHours
        {
            get { return _labourHours; }
            set
            {
                _labourHours = value;
                OnPropertyChanged(nameof(LabourHours));
            }
        }

        private string _indirectCode;
        public string IndirectCode
        {
            get { return _indirectCode; }
            set
            {
                _indirectCode = value;
                OnPropertyChanged(nameof(IndirectCode));
            }
        }

        private string _remarks;
        public string Remarks
        {
            get { return _remarks; }
            set
            {
                _remarks = value;
                OnPropertyChanged(nameof(Remarks));
            }
        }

        private string _timeType;
        public string TimeType
        {
            get { return _timeType; }
            set
            {
                _timeType = value;
                OnPropertyChanged(nameof(TimeType));
            }
        }

        /// <summary>
        /// Date of the booking. The fill methods also write it as the row's payroll date, and crew
        /// saves use its calendar date to find each employee's card.
        /// </summary>
        private DateTime _clockInDate;
        public DateTime ClockInDate
        {
            get { return _clockInDate; }
            set
            {
                _clockInDate = value;
                OnPropertyChanged(nameof(ClockInDate));
            }
        }

        /// <summary>
        /// Times of day held as TimeSpan. The fill methods store them as decimal TotalHours, so
        /// 07:30 becomes 7.5. GetTimeDetails turns stored hours back into whole minutes, so 7.5
        /// gives 450 minutes.
        /// </summary>
        private TimeSpan _clockInTime;
        public TimeSpan ClockInTime
        {
            get { return _clockInTime; }
            set
            {
                _clockInTime = value;
                OnPropertyChanged(nameof(ClockInTime));
            }
        }

        private TimeSpan _clockOutTime;
        public TimeSpan ClockOutTime
        {
            get { return _clockOutTime; }
            set
            {
                _clockOutTime = value;
                OnPropertyChanged(nameof(ClockOutTime));
            }
        }

        /// <summary>
        /// Hours to book, saved as LaborHours through TotalHours, so 1:45 becomes 1.75. Validation
        /// rejects zero or negative values. Both the single and crew paths compare it with the
        /// card's remaining hours after rounding both to whole minutes.
        /// </summary>
        private TimeSpan _bookedHours;
        public TimeSpan BookedHours
        {
            get { return _bookedHours; }
            set
            {
                _bookedHours = value;
                OnPropertyChanged(nameof(BookedHours));
            }
        }

        /// <summary>
        /// Crew-mode inputs read only by SaveTimeDetailsCrew. IsCrewMode picks which save the
        /// command runs. SelectedCrewID is matched against crew records to find each employee's
        /// role. Only EmployeeList entries with IsSelected set get a row.
        /// </summary>
        public bool IsCrewMode { get; set; }
        public string SelectedCrewID { get; set; }
        public List<CrewEmployeeListView> EmployeeList { get; set; }

        /// <summary>
        /// Display value filled by GetTimeDetails from the card's RemainingHours, rounded to whole
        /// minutes, with a negative card value shown as zero.
        /// </summary>
        private TimeSpan _remaining;
        public TimeSpan RemainingHours
        {
            get { return _remaining; }
            set
            {
                _remaining = value;
                OnPropertyChanged(nameof(RemainingHours));
            }
        }

        /// <summary>
        /// GetTimeDetails writes the backing field from the row without a notification. The fill
        /// methods take the payroll date from ClockInDate, not from this property.
        /// </summary>
        private DateTime _payrollDate;
        public DateTime PayrollDate
        {
            get { return _payrollDate; }
            set
            {
                _payrollDate = value;
                OnPropertyChanged(nameof(PayrollDate));
            }
        }

        private string _LaborType;
        public string LaborType
        {
            get { return _LaborType; }
            set
            {
                _LaborType = value;
                OnPropertyChanged(nameof(LaborType));
            }
        }

        private string _LaborTypePseudo;
        public string LaborTypePseudo
        {
            get { return _LaborTypePseudo; }
            set
            {
                _LaborTypePseudo = value;
                OnPropertyChanged(nameof(LaborTypePseudo));
            }
        }

        private string _RoleCode;
        public string RoleCode
        {
            get { return _RoleCode; }
            set
            {
                _RoleCode = value;
                OnPropertyChanged(nameof(RoleCode));
            }
        }

        /// <summary>
        /// Rate kept as text for the entry field. The fill methods parse it with decimal.TryParse
        /// in the current culture, so null, empty or unparsable text is saved as 0. GetTimeDetails
        /// shows a stored 0 as an empty field.
        /// </summary>
        private string _HigherDutiesRate;
        public string HigherDutiesRate
        {
            get { return _HigherDutiesRate; }
            set
            {
                _HigherDutiesRate = value;
                OnPropertyChanged(nameof(HigherDutiesRate));
            }
        }     
      
        public ObservableCollection<TimeDetails> TimeDetailsList { get; set; }
        /// <summary>
        /// Hours the loaded row already booked, set by GetTimeDetails. The card's RemainingHours
        /// already excludes them, so validation adds them back when an existing row is edited; a
        /// new row leaves whatever value the property already holds.
        /// </summary>
        public decimal PreviousTimeHrsBooked { get; set; }

        /// <summary>
        /// Command results kept in plain properties that raise no change notification. Callers read
        /// them after executing a command. Validation and the single save each set their flag and
        /// message on every outcome.
        /// </summary>
        public bool IsValidTimeDetails { get; set; }
        public string TimeDetailsResultPhase { get; set; }
        public bool IsTDSaved { get; set; }
        public string SaveTDResultPhase { get; set; }
        public bool IsTDCrewSaved { get; set; }
        public string SaveTDCrewResultPhase { get; set; }

        //Header Values
        public int TimeDetailType { get; set; }
        /// <summary>
        /// Card header values copied by FillHeaderValues and written onto the row by the single
        /// save only. Times and durations are decimal hours like the card's fields. If
        /// FillHeaderValues is never called, these stay at their defaults: 0, DateTime.MinValue,
        /// false or null.
        /// </summary>
        public int HeaderShift { get; set; }
        public DateTime HeaderClockInDate { get; set; }
        public decimal HeaderClockInTime { get; set; }
        public decimal HeaderClockOutTime { get; set; }
        public decimal HeaderDuration { get; set; }
        public decimal HeaderLunchStart { get; set; }
        public decimal HeaderLunchEnd { get; set; }
        public bool HeaderLunchStatus { get; set; }
        public bool HeaderStandDown { get; set; }
        public string HeaderTILCode { get; set; }

        #region Project Code
        /// <summary>
        /// The project, phase and operation strings are what validation and FillProjectData read.
        /// The *Item selections below only drive list filtering, so the view has to keep both in
        /// step.
        /// </summary>
        private string _selectedProjectID;
        public string SelectedProjectID
        {
            get { return _selectedProjectID; }
            set
            {
                _selectedProjectID = value;
                OnPropertyChanged(nameof(SelectedProjectID));
            }
        }
        /// <summary>
        /// The phase operation is kept as text. FillProjectData converts it with Convert.ToInt32,
        /// and GetTimeDetails writes an empty string for a stored 0.
        /// </summary>
        public string _selectedProjectName;
        public string SelectedProjectName
        {
            get { return _selectedProjectName; }
            set
            {
                _selectedProjectName = value;
                OnPropertyChanged(nameof(SelectedProjectName));
            }
        }

        private string _selectedPhaseID;
        public string SelectedPhaseID
        {
            get { return _selectedPhaseID; }
            set
            {
                _selectedPhaseID = value;
                OnPropertyChanged(nameof(SelectedPhaseID));
            }
        }

        public string _selectedPhaseName;
        public string SelectedPhaseName
        {
            get { return _selectedPhaseName; }
            set
            {
                _selectedPhaseName = value;
                OnPropertyChanged(nameof(SelectedPhaseName));
            }
        }

        public string _selectedPhaseOperation;
        public string SelectedPhaseOperation
        {
            get { return _selectedPhaseOperation; }
            set
            {
                _selectedPhaseOperation = value;
                OnPropertyChanged(nameof(SelectedPhaseOperation));
            }
        }

        public string _selectedPhaseOperDesc;
        public string SelectedPhaseOperDesc
        {
            get { return _selectedPhaseOperDesc; }
            set
            {
                _selectedPhaseOperDesc = value;
                OnPropertyChanged(nameof(SelectedPhaseOperDesc));
            }
        }

        public List<Project> ProjectList { get; set; }
        private Project _selectedProjectItem;
        /// <summary>
        /// Selecting a project reloads ProjectPhaseList for it. A null item filters on a null
        /// project ID. The previously selected phase item is left as it is.
        /// </summary>
        public Project SelectedProjectItem
        {
            get
            {
                return _selectedProjectItem;
            }

            set
            {
                _selectedProjectItem = value;

                FilterPhase(value?.ProjectID);

                OnPropertyChanged(nameof(SelectedProjectItem));
            }
        }

        public List<ProjectPhase> ProjectPhaseList { get; set; }
        private ProjectPhase _selectedProjectPhaseItem;
        /// <summary>
        /// Selecting a phase reloads PhaseOperationList for that project and phase. Both keys come
        /// from the phase item itself, not from the selected project.
        /// </summary>
        public ProjectPhase SelectedProjectPhaseItem
        {
            get
            {
                return _selectedProjectPhaseItem;
            }

            set
            {
                _selectedProjectPhaseItem = value;

                FilterPhaseOperation(value?.ProjectID, value?.PhaseID);

                OnPropertyChanged(nameof(SelectedProjectPhaseItem));
            }
        }

        public List<PhaseOperation> PhaseOperationList { get; set; }
        private PhaseOperation _selectedPhaseOperationItem;
        public PhaseOperation SelectedPhaseOperationItem
        {
            get
            {
                return _selectedPhaseOperationItem;
            }

            set
            {
                _selectedPhaseOperationItem = value;

                OnPropertyChanged(nameof(SelectedPhaseOperationItem));
            }
        }

        /// <summary>
        /// Replaces ProjectPhaseList with the session company's phases for the given project and
        /// notifies the view. Where never returns null, so the list is always replaced, and it is
        /// empty when nothing matches.
        /// </summary>
        public void FilterPhase(string PrjID)
        {
            DatabaseRepositary<ProjectPhase> databaseRepositary = new DatabaseRepositary<ProjectPhase>();
            var data = databaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.ProjectID == PrjID);
            if (data != null)
            {
                ProjectPhaseList = data.Cast<ProjectPhase>().ToList();
                OnPropertyChanged(nameof(ProjectPhaseList));
            }
        }

        /// <summary>
        /// Replaces PhaseOperationList with the company's operations for the project and phase
        /// pair. Both must match, so phase IDs that repeat across projects do not mix.
        /// </summary>
        public void FilterPhaseOperation(string PrjID, string PhaseID)
        {
            DatabaseRepositary<PhaseOperation> databaseRepositary = new DatabaseRepositary<PhaseOperation>();
            var data = databaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.ProjectID == PrjID && x.PhaseID == PhaseID);
            if (data != null)
            {
                PhaseOperationList = data.Cast<PhaseOperation>().ToList();
                OnPropertyChanged(nameof(PhaseOperationList));
            }
        }
        #endregion

        #region Job Code
        private string _selectedJobID;
        /// <summary>
        /// A null or empty value is ignored, as is the current value, so the job ID can only change
        /// to another non-empty ID. When GetTimeDetails loads a project or indirect row with no
        /// job, the previous job ID stays.
        /// </summary>
        public string SelectedJobID
        {
            get { return _selectedJobID; }
            set 
            {
                if (!string.IsNullOrEmpty(value) && _selectedJobID != value)
                {
                    _selectedJobID = value;
                    OnPropertyChanged(nameof(SelectedJobID));
                }
            }
        }

        public string _selectedJobDesc;
        /// <summary>
        /// Same rule as SelectedJobID: null, empty or unchanged values are ignored and raise no
        /// notification.
        /// </summary>
        public string SelectedJobDesc
        {
            get { return _selectedJobDesc; }
            set 
            {
                if (!string.IsNullOrEmpty(value) && _selectedJobDesc != value)
                {
                    _selectedJobDesc = value;
                    OnPropertyChanged(nameof(SelectedJobDesc));
                }
            }
        }

        private string _selectedJobAsmID;
        public string SelectedJobAsmID
        {
            get { return _selectedJobAsmID; }
            set
            {
                _selectedJobAsmID = value;
                OnPropertyChanged(nameof(SelectedJobAsmID));
            }
        }

        private string _selectedJobAsmDesc;
        public string SelectedJobAsmDesc
        {
            get { return _selectedJobAsmDesc; }
            set
            {
                _selectedJobAsmDesc = value;
                OnPropertyChanged(nameof(SelectedJobAsmDesc));
            }
        }

        public string _selectedJobOperID;
        public string SelectedJobOperID
        {
            get { return _selectedJobOperID; }
            set
            {
                _selectedJobOperID = value;
                OnPropertyChanged(nameof(SelectedJobOperID));
            }
        }

        public string _selectedJobOperDesc;
        public string SelectedJobOperDesc
        {
            get { return _selectedJobOperDesc; }
            set
            {
                _selectedJobOperDesc = value;
                OnPropertyChanged(nameof(SelectedJobOperDesc));
            }
        }

        public List<Job> JobList { get; set; }
        private Job _selectedJobItem;
        /// <summary>
        /// Selecting a job reloads JobAsmList for it. Assembly and operation items are not cleared
        /// here.
        /// </summary>
        public Job SelectedJobItem
        {
            get
            {
                return _selectedJobItem;
            }

            set
            {
                _selectedJobItem = value;
                FilterJobAssembly(value?.JobID);
                OnPropertyChanged(nameof(SelectedJobItem));
            }
        }

        public List<JobOperation> JobAsmList { get; set; }
        private JobOperation _selectedJobAssemblyItem;
        /// <summary>
        /// Assemblies are listed as JobOperation rows, so selecting one passes its JobID and
        /// JobAssembly to reload the operations under that assembly.
        /// </summary>
        public JobOperation SelectedJobAssemblyItem
        {
            get
            {
                return _selectedJobAssemblyItem;
            }

            set
            {
                _selectedJobAssemblyItem = value;
                FilterJobOperation(value?.JobID, value?.JobAssembly);
                OnPropertyChanged(nameof(SelectedJobAssemblyItem));
            }
        }

        public List<JobOperation> JobOperList { get; set; }
        private JobOperation _selectedJobOperationItem;
        public JobOperation SelectedJobOperationItem
        {
            get
            {
                return _selectedJobOperationItem;
            }

            set
            {
                _selectedJobOperationItem = value;

                OnPropertyChanged(nameof(SelectedJobOperationItem));
            }
        }

        /// <summary>
        /// Builds the assembly list by grouping the job's operation rows on JobAssembly and keeping
        /// the first row of each group. For rows (assembly 0, op 10), (0, 20) and (1, 10), the list
        /// has two entries, one for assembly 0 and one for assembly 1.
        /// </summary>
        public void FilterJobAssembly(string JobID)
        {
            DatabaseRepositary<JobOperation> databaseRepositary = new DatabaseRepositary<JobOperation>();
            var data = databaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.JobID == JobID);
            if (data != null)
            {
                var uniqueItems = data.GroupBy(y => y.JobAssembly).Select(y => y.First());
                JobAsmList = uniqueItems.Cast<JobOperation>().ToList();
                OnPropertyChanged(nameof(JobAsmList));
            }
        }

        /// <summary>
        /// Lists every operation row for the job and assembly pair in the session company, with no
        /// grouping.
        /// </summary>
        public void FilterJobOperation(string JobID,int? JobAsm)
        {
            DatabaseRepositary<JobOperation> databaseRepositary = new DatabaseRepositary<JobOperation>();
            var data = databaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.JobID == JobID && x.JobAssembly == JobAsm);
            if (data != null)
            {
                JobOperList = data.Cast<JobOperation>().ToList();
                OnPropertyChanged(nameof(JobOperList));
            }
        }
        #endregion

        #region Indirect Code
        private string _selectedIndirectTypeID;
        public string SelectedIndirectTypeID
        {
            get { return _selectedIndirectTypeID; }
            set
            {
                _selectedIndirectTypeID = value;
                OnPropertyChanged(nameof(SelectedIndirectTypeID));
            }
        }

        public string _selectedIndirectTypeDesc;
        public string SelectedIndirectTypeDesc
        {
            get { return _selectedIndirectTypeDesc; }
            set
            {
                _selectedIndirectTypeDesc = value;
                OnPropertyChanged(nameof(SelectedIndirectTypeDesc));
            }
        }

        public List<IndirectCode> IndirectCodeList { get; set; }
        private IndirectCode _selectedIndirectCodeItem;
        public IndirectCode SelectedIndirectCodeItem
        {
            get
            {
                return _selectedIndirectCodeItem;
            }

            set
            {
                _selectedIndirectCodeItem = value;

                OnPropertyChanged(nameof(SelectedIndirectCodeItem));
            }
        }
        #endregion

        #region Role Code
        private string _selectedRoleCodeID;
        /// <summary>
        /// Each set re-queries the time types, even when the value is unchanged. The constructor's
        /// primary-role selection and GetTimeDetails both come through this setter, so both narrow
        /// TimeTypeCodeList.
        /// </summary>
        public string SelectedRoleCodeID
        {
            get { return _selectedRoleCodeID; }
            set
            {
                _selectedRoleCodeID = value;
                OnPropertyChanged(nameof(SelectedRoleCodeID));
                // The time types offered are the employee's own for this role.
                FilterEmpTimeType(value);
            }
        }

        public string _selectedRoleCodeDesc;
        public string SelectedRoleCodeDesc
        {
            get { return _selectedRoleCodeDesc; }
            set
            {
                _selectedRoleCodeDesc = value;
                OnPropertyChanged(nameof(SelectedRoleCodeDesc));
            }
        }

        public List<Roles> RoleCodeList { get; set; }
        private Roles _selectedRoleCodeItem;
        public Roles SelectedRoleCodeItem
        {
            get
            {
                return _selectedRoleCodeItem;
            }

            set
            {
                _selectedRoleCodeItem = value;

                OnPropertyChanged(nameof(SelectedRoleCodeItem));
            }
        }
        #endregion

        #region Time Type Code
        private string _selectedTimeTypeID;
        public string SelectedTimeTypeID
        {
            get { return _selectedTimeTypeID; }
            set
            {
                _selectedTimeTypeID = value;
                OnPropertyChanged(nameof(SelectedTimeTypeID));
            }
        }

        public string _selectedTimeTypeDesc;
        public string SelectedTimeTypeDesc
        {
            get { return _selectedTimeTypeDesc; }
            set
            {
                _selectedTimeTypeDesc = value;
                OnPropertyChanged(nameof(SelectedTimeTypeDesc));
            }
        }

        public List<TimeTypeCode> TimeTypeCodeList { get; set; }
        private TimeTypeCode _selectedTimeTypeCodeItem;
        public TimeTypeCode SelectedTimeTypeCodeItem
        {
            get
            {
                return _selectedTimeTypeCodeItem;
            }

            set
            {
                _selectedTimeTypeCodeItem = value;

                OnPropertyChanged(nameof(SelectedTimeTypeCodeItem));
            }
        }

        /// <summary>
        /// Narrows time types to the signed-in employee (Session.EmpID) and the given role within
        /// the session company, then replaces the list and notifies. It is also used while a crew
        /// booking is being entered.
        /// </summary>
        public void FilterEmpTimeType(string RoleCode)
        {
            DatabaseRepositary<TimeTypeCode> databaseRepositary = new DatabaseRepositary<TimeTypeCode>();
            var data = databaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID && x.RoleCode == RoleCode);
            if (data != null)
            {
                TimeTypeCodeList = data.Cast<TimeTypeCode>().ToList();
                OnPropertyChanged(nameof(TimeTypeCodeList));
            }
        }
        #endregion

        /// <summary>
        /// Loads the pickers for the session company. Roles are limited to the signed-in employee.
        /// Each Where result is non-null, so every list is assigned, and it is empty when nothing
        /// matches. IsEditable starts true until GetTimeDetails reads a card status.
        /// </summary>
        public TimeDetailsViewModel()
        {
            IsEditable = true;
            DatabaseRepositary<Project> databaseRepositaryPrj = new DatabaseRepositary<Project>();
            var dataPrj = databaseRepositaryPrj.GetAllContactsData().Where(x => x.Company == Session.Company);
            if (dataPrj != null)
            {
                ProjectList = dataPrj.Cast<Project>().ToList();
            }

            DatabaseRepositary<Job> databaseRepositaryJob = new DatabaseRepositary<Job>();
            var dataJob = databaseRepositaryJob.GetAllContactsData().Where(x => x.Company == Session.Company);
            if (dataJob != null)
            {
                JobList = dataJob.Cast<Job>().ToList();
            }

            DatabaseRepositary<IndirectCode> databaseRepositaryIndCode = new DatabaseRepositary<IndirectCode>();
            var dataIndCode = databaseRepositaryIndCode.GetAllContactsData().Where(x => x.Company == Session.Company);
            if (dataIndCode != null)
            {
                IndirectCodeList = dataIndCode.Cast<IndirectCode>().ToList();
            }

            DatabaseRepositary<TimeTypeCode> databaseRepositaryTimetype = new DatabaseRepositary<TimeTypeCode>();
            var dataTimetype = databaseRepositaryTimetype.GetAllContactsData().Where(x => x.Company == Session.Company);
            if (dataTimetype != null)
            {
                // Not yet narrowed to the employee or role: setting a role calls FilterEmpTimeType.
                TimeTypeCodeList = dataTimetype.Cast<TimeTypeCode>().ToList();
            }

            DatabaseRepositary<Roles> databaseRepositaryRole = new DatabaseRepositary<Roles>();
            // All roles are read once and filtered twice: once for the picker list and once for
            // the primary role.
            var AllRoleData = databaseRepositaryRole.GetAllContactsData();
            var dataRoles = AllRoleData.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID);
            if (dataRoles != null)
            {
                RoleCodeList = dataRoles.Cast<Roles>().ToList();
            }

            // The first primary role for the employee is preselected through the
            // SelectedRoleCodeID setter, which narrows TimeTypeCodeList to that role. With no
            // primary role, nothing is preselected and the company-wide time types stay.
            var dataPriRole = AllRoleData.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID && x.IsPrimary == true).FirstOrDefault();
            if (dataPriRole != null)
            {
                SelectedRoleCodeID = dataPriRole.RoleCode;
                SelectedRoleCodeDesc = dataPriRole.Description;
            }
        }

        /// <summary>
        /// Copies the card's header values into the Header* properties using the current
        /// TimeCardID. If the card is not found, the previous values stay. The single save writes
        /// them onto the row, so call this after TimeCardID is set and before saving.
        /// </summary>
        public void FillHeaderValues()
        {
            DatabaseRepositary<TimeCard> databaseRepositary = new DatabaseRepositary<TimeCard>();
            var data = databaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.TimeCardID== _timeCardID).FirstOrDefault();

            if (data != null)
            {
                HeaderShift = data.Shift;
                HeaderClockInDate = data.ClockInDate;
                HeaderClockInTime = data.ClockInTime;
                HeaderClockOutTime = data.ClockOutTime;
                HeaderDuration = data.Duration;
                HeaderLunchStart = data.LunchStart;
                HeaderLunchEnd = data.LunchEnd;
                HeaderLunchStatus = data.LunchStatus;
                HeaderStandDown = data.StandDown;
                HeaderTILCode = data.TILCode;
            }
        }

        #region Validate Time Details
        /// <summary>
        /// A new command is built on each read. Its string parameter names the page ("Project",
        /// "Job" or "Indirect"), which selects the required fields.
        /// </summary>
        public Command ValidateTimeDetailCommand
        {
            get { return new Command<string>(ValidateTimeDetails); }
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure: booked hours positive,
        /// hours within the card's remaining time, no overlap with other rows on the card, page
        /// fields present, and a time type chosen. A failure sets IsValidTimeDetails false and puts
        /// the message in TimeDetailsResultPhase; passing all checks gives true and "Success".
        /// </summary>
        void ValidateTimeDetails(string PageName)
        {
            // TotalHours turns the TimeSpan into decimal hours, so 0:00 gives 0 and fails here
            // before any database read.
            decimal bookedHrs = Convert.ToDecimal(_bookedHours.TotalHours);
            if (bookedHrs <= 0)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Booked hours cannot be zero";
                return;
            }

            DatabaseRepositary<TimeCard> databaseRepository = new DatabaseRepositary<TimeCard>();
            // If no card matches, the hours check is skipped, and OnCard below leaves times
            // unshifted.
            var CurrentTC = databaseRepository.GetAllContactsData().Where(x => x.Company == Session.Company && x.TimeCardID == _timeCardID).FirstOrDefault();
            if (CurrentTC != null)
            {
                var tcClockInTime = CurrentTC.ClockInTime;
                var tcClockOutTime = CurrentTC.ClockOutTime;

                // On a stand-down card the hours limit does not apply, but the overlap check still
                // runs.
                if (!CurrentTC.StandDown)
                {
                    // The limit is the card's remaining hours plus the hours this row already
                    // held, compared in whole minutes. For example, remaining 1.0 plus previous
                    // 2.0 allows up to 180 minutes, so 3:00 passes and 3:01 fails.
                    if (Math.Round((double)bookedHrs * 60) > Math.Round((double)(CurrentTC.RemainingHours + PreviousTimeHrsBooked) * 60))
                    {
                        IsValidTimeDetails = false;
                        TimeDetailsResultPhase = "Booked hours exceeds Time Card Duration";
                        return;
                    }
                }
            }

            DatabaseRepositary<TimeDetails> databaseRepository1 = new DatabaseRepositary<TimeDetails>();
            // Every row on the card, including the one being edited, is checked against the form's
            // times.
            var AllTimeDetails = databaseRepository1.GetAllContactsData().Where(x => x.Company == Session.Company && x.TimeCardID == _timeCardID);
            // Times are compared on the card's own timeline: a time before the card's clock-in
            // counts as the next day, so on a 22:00 card 01:00 comes after 23:00.
            decimal OnCard(decimal hours) => CurrentTC != null && hours < CurrentTC.ClockInTime ? hours + 24 : hours;
            foreach (TimeDetails td in AllTimeDetails)
            {
                var TDClockInTime = td.ClockInTime;
                var TDClockOutTime = td.ClockOutTime;

                // The row being edited is skipped only when both its TimeDetailID and TimeCardID
                // match the held row.
                if (td.TimeDetailID != timeDetailsRow.TimeDetailID || td.TimeCardID != timeDetailsRow.TimeCardID)
                {
                    // Intervals are half-open, so rows that only touch do not overlap. For
                    // 08:00–10:00 against an existing 10:00–12:00, the test 8 < 12 holds but 10 <
                    // 10 fails, so the booking is allowed.
                    if (OnCard(Convert.ToDecimal(_clockInTime.TotalHours)) < OnCard(TDClockOutTime)
                        && OnCard(TDClockInTime) < OnCard(Convert.ToDecimal(_clockOutTime.TotalHours)))
                    {
                        IsValidTimeDetails = false;
                        TimeDetailsResultPhase = "Time Details overlapping";
                        return;
                    }
                }
            }

            // Only the ID strings are checked here, not the picker items. A page name other than
            // the three listed skips straight to the time-type check.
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

            if (PageName == "Indirect")
            {
                if (_selectedIndirectTypeID == null || _selectedIndirectTypeID == string.Empty)
                {
                    IsValidTimeDetails = false;
                    TimeDetailsResultPhase = "Indirect Code Cannot be empty";
                    return;
                }
            }

            // A time type is required on every page.
            if (_selectedTimeTypeID == null || _selectedTimeTypeID == string.Empty)
            {
                IsValidTimeDetails = false;
                TimeDetailsResultPhase = "Time Type Cannot be empty";
                return;
            }

            IsValidTimeDetails = true;
            TimeDetailsResultPhase = "Success";
        }
        #endregion

        #region SaveTimeDetails
        /// <summary>
        /// The save is chosen each time the property is read, so IsCrewMode must be set before the
        /// command is fetched. Both saves take the page name as their parameter.
        /// </summary>
        public Command SaveTimeDetailsCommand
        {
            get 
            {
                if(IsCrewMode)
                    return new Command<string>(SaveTimeDetailsCrew);
                else
                    return new Command<string>(SaveTimeDetails);
            }
        }

        /// <summary>
        /// Writes the held row as an update or an insert, then rebuilds the card's remaining hours.
        /// Success sets IsTDSaved and "Success". Any exception is caught and its message is
        /// reported instead; if it happens after the row is written, the row stays saved while
        /// IsTDSaved is false.
        /// </summary>
        void SaveTimeDetails(string PageName)
        {
            IsTDSaved = false;
            try
            {
                // Employee, device and header values come from the session and from
                // FillHeaderValues, not from the form.
                timeDetailsRow.EmployeeID = Session.EmpID;
                timeDetailsRow.DeviceUniqueID = Session.DeviceUniqueID;
                timeDetailsRow.StandDown = HeaderStandDown;
                timeDetailsRow.TILCode = HeaderTILCode;
                timeDetailsRow.HeaderLunchStatus = HeaderLunchStatus;
                timeDetailsRow.HeaderLunchStart = HeaderLunchStart;
                timeDetailsRow.HeaderLunchEnd = HeaderLunchEnd;
                timeDetailsRow.HeaderClockInDate = HeaderClockInDate;
                timeDetailsRow.HeaderClockInTime = HeaderClockInTime;
                timeDetailsRow.HeaderClockOutTime = HeaderClockOutTime;
                timeDetailsRow.HeaderDuration = HeaderDuration;
                timeDetailsRow.HeaderShift = HeaderShift;

                // The fill sets the company, card, codes, times and hours. An unmatched page name
                // fills none of these, yet the row is still written.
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

                DatabaseRepositary<TimeDetails> databaseRepository1 = new DatabaseRepositary<TimeDetails>();
                // A nonzero TimeDetailID means the row came from GetTimeDetails and is updated,
                // keeping its creation fields. Otherwise it is inserted with creation and
                // modification stamps.
                if (timeDetailsRow.TimeDetailID != 0)
                {
                    timeDetailsRow.ModifiedBy = Session.UserID != null ? Session.UserID : "";
                    timeDetailsRow.ModifiedDate = System.DateTime.Now;
                    databaseRepository1.UpdateContact(timeDetailsRow);
                }
                else
                {
                    timeDetailsRow.CreatedBy = Session.UserID;
                    timeDetailsRow.CreatedDate = System.DateTime.Now;
                    timeDetailsRow.ModifiedBy = Session.UserID != null ? Session.UserID : "";
                    timeDetailsRow.ModifiedDate = System.DateTime.Now;
                    databaseRepository1.InsertContact(timeDetailsRow);
                }

                //Update Time Card Remainig Hours
                var TDTotalBookedHrs = databaseRepository1.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company && x.TimeCardID == timeDetailsRow.TimeCardID).Select(x => x.LaborHours).Sum();
                // Remaining hours are rebuilt from the sum over every row on the card, so inserts
                // and edits leave the same result. A duration of 8 with rows of 3 and 2.5 hours
                // leaves 2.5. A total above the duration leaves a negative value, which
                // GetTimeDetails shows as zero.
                DatabaseRepositary<TimeCard> databaseRepositary2 = new DatabaseRepositary<TimeCard>();
                var data = databaseRepositary2.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company && x.TimeCardID == timeDetailsRow.TimeCardID).FirstOrDefault();
                data.RemainingHours = data.Duration - TDTotalBookedHrs;
                databaseRepositary2.UpdateContact(data);

                IsTDSaved = true;
                SaveTDResultPhase = "Success";
            }
            catch (Exception ex)
            {
                IsTDSaved = false;
                SaveTDResultPhase = (ex.Message);
            }
        }

        /// <summary>
        /// Writes one row per selected crew member onto that member's own card for the clock-in
        /// date. A member with no card, or with too few remaining hours, counts as failed and is
        /// skipped. The count of rows written goes into SaveTDCrewResultPhase. Overlap checks and
        /// PreviousTimeHrsBooked play no part here.
        /// </summary>
        void SaveTimeDetailsCrew(string PageName)
        {
            int cntTotalSelected = 0;
            int cntTotalFailed = 0;
            IsTDCrewSaved = false;
            // Crew records, roles and time types are read once before the loop and filtered per
            // employee inside it.
            DatabaseRepositary<CrewCode> databaseRepositary = new DatabaseRepositary<CrewCode>();
            var AllCrewEmp = databaseRepositary.GetAllContactsData();

            DatabaseRepositary<Roles> databaseRepositaryRole = new DatabaseRepositary<Roles>();
            var AllRoles = databaseRepositaryRole.GetAllContactsData();

            DatabaseRepositary<TimeTypeCode> databaseRepositaryTimeType = new DatabaseRepositary<TimeTypeCode>();
            var AllTimeTypes = databaseRepositaryTimeType.GetAllContactsData();
            try
            {
                foreach (CrewEmployeeListView emp in EmployeeList)
                {
                    var cCode = SelectedCrewID;
                    var empCode = emp.EmpID;

                    if (emp.IsSelected)
                    {
                        cntTotalSelected++;
                        // A fresh row per selected employee, so one member's values never carry
                        // over to the next.
                        timeDetailsRow = new TimeDetails();
                        timeDetailsRow.EmployeeID = empCode;

                        var roleCd = string.Empty;
                        // The member's role comes from the crew record for SelectedCrewID. If
                        // there is no record, the role code stays empty and the role lookup below
                        // finds nothing.
                        var crewMember = AllCrewEmp.Where(x => x.Company == Session.Company && x.CrewID == cCode && x.EmpID == empCode).FirstOrDefault();
                        if (crewMember != null)
                        {
                            roleCd = crewMember.RoleCd;
                        }
                        // The fill writes the form's own card ID and role, which the code below
                        // replaces with the member's role and the member's card.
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

                        // The role is cleared first, so a member with no matching role record
                        // saves an empty role rather than the form's role.
                        timeDetailsRow.RoleCd = string.Empty;
                        timeDetailsRow.RoleCdDesc = string.Empty;
                        var role = AllRoles.Where(x => x.Company == Session.Company && x.RoleCode == roleCd && x.EmpID == empCode).FirstOrDefault();
                        if (role != null)
                        {
                            timeDetailsRow.RoleCd = role.RoleCode;
                            timeDetailsRow.RoleCdDesc = role.Description;
                        }

                        timeDetailsRow.TimeType = Convert.ToString(_selectedTimeTypeID);
                        timeDetailsRow.TimeTypeDesc = Convert.ToString(_selectedTimeTypeDesc);

                        decimal bookedHrs = Convert.ToDecimal(_bookedHours.TotalHours);

                        DatabaseRepositary<TimeCard> databaseRepository3 = new DatabaseRepositary<TimeCard>();
                        var AllTC = databaseRepository3.GetAllContactsData();
                        // Cards are matched by employee and calendar date only, so the clock-in
                        // time on the card does not matter.
                        var tcCnt = AllTC.Where(x => x.Company == Session.Company && x.EmployeeID == empCode && x.ClockInDate.Date == _clockInDate.Date).Select(x => x.TimeCardID).Count();
                        if (tcCnt > 0)
                        {
                            // When a member has several cards that day, the first one returned is
                            // used.
                            var CurrentTC = AllTC.Where(x => x.Company == Session.Company && x.EmployeeID == empCode && x.ClockInDate.Date == _clockInDate.Date).FirstOrDefault();
                            timeDetailsRow.TimeCardID = CurrentTC.TimeCardID;
                            timeDetailsRow.StandDown = CurrentTC.StandDown;
                            timeDetailsRow.TILCode = CurrentTC.TILCode;
                            timeDetailsRow.DeviceUniqueID = CurrentTC.DeviceUniqueID;
                            // On the insert branch below, these creation values from the card are
                            // overwritten with the session user and the current time.
                            timeDetailsRow.CreatedBy = CurrentTC.CreatedBy;
                            timeDetailsRow.CreatedDate = CurrentTC.CreatedDate;
                            if (!CurrentTC.StandDown)
                            {
                                // Unlike single validation, nothing is added back for an earlier
                                // booking. With remaining 2.0 hours, 2:00 (120 minutes) passes and
                                // 2:01 fails.
                                if (Math.Round((double)bookedHrs * 60) > Math.Round((double)CurrentTC.RemainingHours * 60))
                                {
                                    cntTotalFailed++;
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // A member with no card on that date gets no row and counts as failed.
                            cntTotalFailed++;
                            continue;
                        }

                        //Save Time Details
                        DatabaseRepositary<TimeDetails> databaseRepository1 = new DatabaseRepositary<TimeDetails>();
                        if (timeDetailsRow.TimeDetailID != 0)
                        {
                            timeDetailsRow.ModifiedBy = Session.UserID != null ? Session.UserID : "";
                            timeDetailsRow.ModifiedDate = System.DateTime.Now;
                            databaseRepository1.UpdateContact(timeDetailsRow);
                        }
                        else
                        {
                            timeDetailsRow.CreatedBy = Session.UserID;
                            timeDetailsRow.CreatedDate = System.DateTime.Now;
                            timeDetailsRow.ModifiedBy = Session.UserID != null ? Session.UserID : "";
                            timeDetailsRow.ModifiedDate = System.DateTime.Now;
                            databaseRepository1.InsertContact(timeDetailsRow);
                        }

                        //Update Time Card Remainig Hours
                        var TDTotalBookedHrs = databaseRepository1.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company && x.TimeCardID == timeDetailsRow.TimeCardID).Select(x => x.LaborHours).Sum();
                        // The same full-sum rebuild as the single save, done on each member's card
                        // as their row is written.
                        DatabaseRepositary<TimeCard> databaseRepositary2 = new DatabaseRepositary<TimeCard>();
                        var data = databaseRepositary2.GetAllContactsData().Where(x => x.Company == timeDetailsRow.Company && x.TimeCardID == timeDetailsRow.TimeCardID).FirstOrDefault();
                        data.RemainingHours = data.Duration - TDTotalBookedHrs;
                        databaseRepositary2.UpdateContact(data);
                    }
                }

                // Reports written rows against selected ones. For example, 5 selected with one
                // lacking a card and one over its hours gives "3 of 5 Time Details updated
                // succesfully".
                SaveTDCrewResultPhase = (cntTotalSelected - cntTotalFailed).ToString() + " of " + cntTotalSelected.ToString() + " Time Details updated succesfully";
                IsTDCrewSaved = true;
            }
            catch (Exception ex)
            {
                // An exception stops the loop. Rows already written stay saved, and the message
                // replaces the count.
                IsTDCrewSaved = false;
                SaveTDCrewResultPhase = (ex.Message);
            }
        }
        #endregion

        #region Fill Time Details
        /// <summary>
        /// Fills a row as a project booking and clears the job and indirect fields, so a row
        /// switched from another type keeps no stale codes. An exception reaches the save, which
        /// reports it and writes nothing.
        /// </summary>
        void FillProjectData(TimeDetails timeDetailsRow)
        {
            try
            {
                // Company and card come from the session and TimeCardID. The crew save replaces
                // the card afterwards.
                timeDetailsRow.Company = Session.Company;
                timeDetailsRow.TimeCardID = _timeCardID;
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
                // Only "" maps to 0. Null passes to Convert.ToInt32, which gives 0, while
                // non-numeric text throws.
                timeDetailsRow.ProjectOperSeq = SelectedPhaseOperation == "" ? 0 : Convert.ToInt32(SelectedPhaseOperation);
                timeDetailsRow.ProjectOperSeqDesc = SelectedPhaseOperDesc;

                timeDetailsRow.RoleCd = Convert.ToString(_selectedRoleCodeID);
                timeDetailsRow.RoleCdDesc = Convert.ToString(_selectedRoleCodeDesc);

                timeDetailsRow.IndirectCode = string.Empty;
                timeDetailsRow.IndirectCodeDesc = string.Empty;

                timeDetailsRow.TimeType = Convert.ToString(_selectedTimeTypeID);
                timeDetailsRow.TimeTypeDesc = Convert.ToString(_selectedTimeTypeDesc);

                timeDetailsRow.ClockInDate = _clockInDate;
                timeDetailsRow.ClockInTime = Convert.ToDecimal(_clockInTime.TotalHours);
                timeDetailsRow.ClockOutTime = Convert.ToDecimal(_clockOutTime.TotalHours);
                timeDetailsRow.LaborHours = Convert.ToDecimal(_bookedHours.TotalHours);

                // The payroll date is the clock-in date.
                timeDetailsRow.PayrollDate = _clockInDate;
                // The labor type is "P" for both project and job rows, so only the pseudo type
                // tells them apart: "J" here, "P" for jobs and "I" for indirect. GetTimeDetails
                // maps these back to TimeDetailType 0, 1 and 2.
                timeDetailsRow.LaborType = "P";
                timeDetailsRow.LaborTypePseudo = "J";

                decimal hrDutyRate = 0.0M;
                // TryParse leaves 0 when the text is null, empty or not a number in the current
                // culture.
                decimal.TryParse(_HigherDutiesRate, out hrDutyRate);
                timeDetailsRow.HigherDutyRate = hrDutyRate;
                // Convert.ToString returns a null string as null, so a missing remark is saved as
                // "".
                timeDetailsRow.LaborNote = Convert.ToString(Remarks) != null ? Convert.ToString(Remarks) : "";
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Fills a row as a job booking and clears the project and indirect fields. An exception
        /// reaches the save.
        /// </summary>
        void FillJobData(TimeDetails timeDetailsRow)
        {
            try
            {
                timeDetailsRow.Company = Session.Company;
                timeDetailsRow.TimeCardID = _timeCardID;
                timeDetailsRow.JobNum = _selectedJobID;
                timeDetailsRow.JobDesc = _selectedJobDesc;
                // Only "" maps to 0. A null ID goes through Convert.ToInt32 and also gives 0.
                // GetTimeDetails always writes the assembly as digits, so a stored assembly 0
                // comes back as "0" and saves as 0.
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

                timeDetailsRow.RoleCd = Convert.ToString(_selectedRoleCodeID);
                timeDetailsRow.RoleCdDesc = Convert.ToString(_selectedRoleCodeDesc);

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
                // The pseudo type "P" marks a job row. GetTimeDetails reads it back as
                // TimeDetailType 1.
                timeDetailsRow.LaborTypePseudo = "P";

                decimal hrDutyRate = 0.0M;
                decimal.TryParse(_HigherDutiesRate, out hrDutyRate);
                timeDetailsRow.HigherDutyRate = hrDutyRate;
                timeDetailsRow.LaborNote = Convert.ToString(Remarks) != null ? Convert.ToString(Remarks) : "";
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Fills a row as an indirect booking and clears both the job and the project fields. The
        /// labor type and pseudo type are both "I", and GetTimeDetails reads the pseudo type back
        /// as TimeDetailType 2.
        /// </summary>
        void FillInDirectData(TimeDetails timeDetailsRow)
        {
            try
            {
                timeDetailsRow.Company = Session.Company;
                timeDetailsRow.TimeCardID = _timeCardID;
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

                timeDetailsRow.RoleCd = Convert.ToString(_selectedRoleCodeID);
                timeDetailsRow.RoleCdDesc = Convert.ToString(_selectedRoleCodeDesc);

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

                decimal hrDutyRate = 0.0M;
                decimal.TryParse(_HigherDutiesRate, out hrDutyRate);
                timeDetailsRow.HigherDutyRate = hrDutyRate;
                timeDetailsRow.LaborNote = Convert.ToString(Remarks) != null ? Convert.ToString(Remarks) : "";
            }
            catch (Exception) { }
        }
        #endregion

        #region Delete Time Details
        public Command DeleteTimeDetailsCommand { get { return new Command(DeleteTimeDetails); } }

        void DeleteTimeDetails()
        {
            int tdID = 0;

            DatabaseRepositary<TimeDetails> databaseRepository = new DatabaseRepositary<TimeDetails>();
            databaseRepository.DeleteContact(tdID);
        }
        #endregion

        #region Get Time Details
        /// <summary>
        /// The parameter is the TimeDetailID to load into the form.
        /// </summary>
        public Command GetTimeDetailsCommand { get { return new Command<int>(GetTimeDetails); } }

        /// <summary>
        /// Loads a stored row into the form and makes it the held row, so a later single save
        /// updates it. Several backing fields are set directly with explicit notifications. Others
        /// go through their setters, which run the role and job-ID rules. The picker items are
        /// matched last, once the role has narrowed the time types.
        /// </summary>
        void GetTimeDetails(int timeDetailsID)
        {
            DatabaseRepositary<TimeDetails> databaseRepository = new DatabaseRepositary<TimeDetails>();
            // The row is found by TimeDetailID alone. If nothing matches, the form and the held
            // row stay as they were.
            var data = databaseRepository.GetAllContactsData().Where(x => x.TimeDetailID == timeDetailsID).FirstOrDefault();
            if (data != null)
            {
                timeDetailsRow = data;
                _timeCardID = data.TimeCardID;
                _clockInDate = data.ClockInDate;
                // The date pickers show the row's date only when told of it.
                OnPropertyChanged(nameof(ClockInDate));
                _payrollDate = data.PayrollDate;

                // Kept so validation can add these hours back to the card's remaining time, since
                // the card already counts them as booked.
                PreviousTimeHrsBooked = data.LaborHours;
                // Stored hours become whole minutes, so 1.3333 hours shows as 1:20.
                _bookedHours = TimeSpan.FromMinutes(Math.Round((double)data.LaborHours * 60));
                OnPropertyChanged(nameof(BookedHours));

                DatabaseRepositary<TimeCard> databaseRepository1 = new DatabaseRepositary<TimeCard>();
                var AllTC = databaseRepository1.GetAllContactsData();
                if (AllTC != null)
                {
                    var remainingHours = AllTC.Where(x => x.TimeCardID == _timeCardID).Select(x => x.RemainingHours).FirstOrDefault();
                    // A negative remaining value, such as -0.5 after overbooking, is shown as
                    // 0:00.
                    if (remainingHours >= 0)
                        RemainingHours = TimeSpan.FromMinutes(Math.Round((double)remainingHours * 60));
                    else
                        RemainingHours = TimeSpan.FromHours(0);

                    var status = AllTC.Where(x => x.TimeCardID == _timeCardID).Select(x => x.TimeCardStatus).FirstOrDefault();
                    // A card marked "Submitted" or "Ready" makes the form read-only; any other
                    // status, including none, leaves it editable.
                    if (status == "Submitted" || status == "Ready")
                    {
                        IsEditable = false;
                    }
                    else
                        IsEditable = true;

                }

                _clockInTime = TimeSpan.FromMinutes(Math.Round((double)data.ClockInTime * 60));
                OnPropertyChanged(nameof(ClockInTime));

                _clockOutTime = TimeSpan.FromMinutes(Math.Round((double)data.ClockOutTime * 60));
                OnPropertyChanged(nameof(ClockOutTime));

                _remarks = data.LaborNote != null ? data.LaborNote : "";
                OnPropertyChanged(nameof(Remarks));

                SelectedTimeTypeID = data.TimeType;
                SelectedTimeTypeDesc = data.TimeTypeDesc;

                SelectedIndirectTypeID = data.IndirectCode;
                SelectedIndirectTypeDesc = data.IndirectCodeDesc;

                // Setting the role here narrows TimeTypeCodeList to this employee and role, so the
                // time-type lookup below searches only that list.
                SelectedRoleCodeID = data.RoleCd;
                SelectedRoleCodeDesc = data.RoleCdDesc;

                _HigherDutiesRate = data.HigherDutyRate > 0 ? Convert.ToString(data.HigherDutyRate) : "";
                OnPropertyChanged(nameof(HigherDutiesRate));

                SelectedProjectID = data.ProjectID;
                SelectedProjectName = data.ProjectName;

                SelectedPhaseID = data.PhaseID;
                SelectedPhaseName = data.PhaseName;
                // A stored 0 becomes an empty string, which FillProjectData maps back to 0 and
                // validation treats as missing.
                SelectedPhaseOperation = data.ProjectOperSeq > 0 ? Convert.ToString(data.ProjectOperSeq) : "";
                SelectedPhaseOperDesc = data.ProjectOperSeqDesc;

                // Through the setter, an empty JobNum on a project or indirect row is ignored, so
                // the previous job ID and description stay.
                SelectedJobID = data.JobNum;
                SelectedJobDesc = data.JobDesc;

                SelectedJobAsmID = Convert.ToString(data.AssemblySeq);
                SelectedJobAsmDesc = Convert.ToString(data.AssemblySeqDesc);

                // As with the phase operation, a stored 0 becomes "" and reads as missing on the
                // Job page.
                SelectedJobOperID = data.JobOperSeq > 0 ? Convert.ToString(data.JobOperSeq) : "";
                SelectedJobOperDesc = data.JobOperDesc;

                // Selected Project item for list
                var indPrj = ProjectList.FindIndex(x => x.Company == Session.Company &&
                                                x.ProjectID == timeDetailsRow.ProjectID);
                // The backing field is set and the phases reloaded directly, so the setter's own
                // reload is not run twice. The phase and operation items are not selected here.
                if (indPrj >= 0)
                {
                    _selectedProjectItem = ProjectList[indPrj];
                    FilterPhase(_selectedProjectItem?.ProjectID);
                    OnPropertyChanged(nameof(SelectedProjectItem));
                }
                
                var indTC = TimeTypeCodeList.FindIndex(x => x.Company == Session.Company &&
                                                x.TimeTypeCodeID == timeDetailsRow.TimeType);
                // The match uses the time type stored on the row. If the role filter has dropped
                // that type, no item is selected, but SelectedTimeTypeID still holds it.
                if (indTC >= 0)
                {
                    _selectedTimeTypeCodeItem = TimeTypeCodeList[indTC];
                    OnPropertyChanged(nameof(SelectedTimeTypeCodeItem));
                }

                var indJob = JobList.FindIndex(x => x.Company == Session.Company &&
                                                x.JobID == timeDetailsRow.JobNum);
                // Selects the job item and reloads its assemblies. The assembly and operation
                // items are not selected.
                if (indJob >= 0)
                {
                    _selectedJobItem = JobList[indJob];
                    FilterJobAssembly(_selectedJobItem?.JobID);
                    OnPropertyChanged(nameof(SelectedJobItem));
                }

                // This reverses the fill methods' pseudo types: a project row ("J") gives 0, a job
                // row ("P") gives 1, an indirect row ("I") gives 2, and any other value falls back
                // to 0.
                switch (data.LaborTypePseudo)
                {
                    case "J":
                        TimeDetailType = 0;//Project,Job
                        break;

                    case "P":
                        TimeDetailType=1;//Project,Job
                        break;

                    case "I":
                        TimeDetailType = 2;//Indirect
                        break;

                    default:
                        TimeDetailType = 0; //Project,Job
                        break;
                }
            }
        }
        #endregion   
    }
}
