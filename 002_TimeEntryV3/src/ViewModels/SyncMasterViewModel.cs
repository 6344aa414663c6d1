/*
 * Pulls reference tables from the remote API into the local database for the signed-in user,
 * driven by ten selectable entries in MastersList. The SyncMasters command runs one self-contained
 * pass: a connectivity check, a user check, a start activity post, CompanySite first, the other
 * selected tables in parallel, then a completion post. The public Task methods offer a stepwise
 * path instead. Each runs its synchronous counterpart on a pool thread and returns the phase
 * string that counterpart set. SyncLog must run before SyncCompleteLog, and each
 * SyncSingleMasterTask call between them adds to CloudActivityLog and writes a local SyncErrorLog
 * row.
 */
using HttpPackage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TimeEntryV3.Models;
using TimeEntryV3.Resources;
using TimeEntryV3.Services;
using TimeEntryV3.Views;


namespace TimeEntryV3.ViewModels
{
    /// <summary>
    /// The stepwise methods pass their results to each other only through the members below, not
    /// through parameters, so their order of calls on one instance matters.
    /// </summary>
    class SyncMasterViewModel : BaseViewModel
    {
        private bool _isBusy;
        private bool _selectAll;
        private string _activityMsg;

        /// <summary>
        /// Set by CheckSelection; it is true only when at least one entry in MastersList is ticked.
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// Holds "Success" or a message for the user; CheckSelectionTask returns this string.
        /// </summary>
        public string SelectedResultPhase { get; set; }

        /// <summary>
        /// Mirrors the result of CheckInternet; SyncMasterDetails() runs its own network check and
        /// does not read this.
        /// </summary>
        public bool IsOnline { get; set; }
        public string OnlineResultPhase { get; set; }

        /// <summary>
        /// Set only by CheckActiveUser from the Status field of the user record that the server
        /// returns.
        /// </summary>
        public bool IsActiveUser { get; set; }
        public string ActiveUserResultPhase { get; set; }

        public string SyncErrorLog { get; set; }
        /// <summary>
        /// SyncLog resets this text, each per-master sync appends one block to it, and
        /// SyncCompleteLog posts the accumulated text as the activity body.
        /// </summary>
        public string CloudActivityLog { get; set; }
        public bool IsSynced { get; set; }
        /// <summary>
        /// Written on cancellation, on error and at the end of the full pass. A per-master sync
        /// that succeeds leaves whatever value was there before.
        /// </summary>
        public string SyncResultPhase { get; set; }
        /// <summary>
        /// Created by SyncLog and posted again, updated, by SyncCompleteLog. It is null until
        /// SyncLog has run, so SyncCompleteLog then posts nothing.
        /// </summary>
        private ActivityLog CurrentActivityLog;
        /// <summary>
        /// Start time of the stepwise run, captured in SyncLog and reused as ActivityStartDate in
        /// the completion post.
        /// </summary>
        private DateTime ActivityDate;

        private List<SyncErrorLog> _SyncErrorLogList = new List<SyncErrorLog>();
        private List<MasterList> _MastersList = new List<MasterList>();
        /// <summary>
        /// Read by the per-master sync and by SyncMasterDetailComp between companies. Nothing in
        /// this class sets or clears it, so once it is true every later per-master sync on this
        /// instance reports cancellation.
        /// </summary>
        public bool ISCancelled;


        /*      Master List Properties       */
        public List<SyncErrorLog> SyncErrorLogList { get => _SyncErrorLogList; set { _SyncErrorLogList = value; OnPropertyChanged(nameof(SyncErrorLogList)); } }
        /// <summary>
        /// Each entry pairs a display label, used in logs and ContentType, with a key, used to
        /// choose what to sync.
        /// </summary>
        public List<MasterList> MastersList { get => _MastersList; set { _MastersList = value; OnPropertyChanged(nameof(MastersList)); } }
        public bool IsBusy { get => _isBusy; set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); } }
        /// <summary>
        /// Assigning this does not tick the existing entries. It replaces the whole list through
        /// setvalues, so any individual choices made before are discarded.
        /// </summary>
        public bool SelectAll
        {
            get { return _selectAll; }
            set
            {
                _selectAll = value;
                setvalues(value);
                OnPropertyChanged(nameof(SelectAll));
            }
        }

        public string ActivityMsg
        {
            get { return _activityMsg; }
            set { _activityMsg = value; OnPropertyChanged(nameof(ActivityMsg)); }
        }

        /// <summary>
        /// Rebuilds the same ten entries as the constructor, all set to the given value. Assigning
        /// MastersList first raises its change notification for the new list.
        /// </summary>
        public void setvalues(bool value)
        {
            bool SelectValue = value;
            MastersList = new List<MasterList>();
            MastersList.Add(new MasterList() { MasterDisplayName = "Company Site", MasterName = "CompanySite", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Employee", MasterName = "Employee", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Indirect Code", MasterName = "IndirectCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Job (Assembly & Operation)", MasterName = "Job", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Project (Phase & Operation)", MasterName = "Project", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Roles", MasterName = "Roles", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "TIL Code", MasterName = "TILCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Shift Code", MasterName = "ShiftCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "TimeType Code", MasterName = "TimeTypeCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Crew Code", MasterName = "CrewCode", IsSelected = SelectValue });
        }
        /// <summary>
        /// Starts with every master unselected and loads the saved per-master sync history, newest
        /// LastSyncDate first, for display.
        /// </summary>
        public SyncMasterViewModel()
        {
            bool SelectValue = false;
            MastersList.Add(new MasterList() { MasterDisplayName = "Company Site", MasterName = "CompanySite", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Employee", MasterName = "Employee", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Indirect Code", MasterName = "IndirectCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Job (Assembly & Operation)", MasterName = "Job", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Project (Phase & Operation)", MasterName = "Project", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Roles", MasterName = "Roles", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "TIL Code", MasterName = "TILCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Shift Code", MasterName = "ShiftCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "TimeType Code", MasterName = "TimeTypeCode", IsSelected = SelectValue });
            MastersList.Add(new MasterList() { MasterDisplayName = "Crew Code", MasterName = "CrewCode", IsSelected = SelectValue });

            DatabaseRepositary<SyncErrorLog> DBRep = new DatabaseRepositary<SyncErrorLog>();
            // The rows come from the local table that SyncMasterDetails(string, string) writes
            // into, one row per master name.
            SyncErrorLogList = DBRep.GetAllContactsData().OrderByDescending(x => x.LastSyncDate).ToList();
        }

        public Command SyncMasters
        {
            get
            {
                // A new Command is created on each get; it runs the parameterless overload on a
                // worker thread, so the invoking thread is not held up by the network.
                return new Command(() => SyncMasterTask());
            }
        }

        /// <summary>
        /// Runs CheckSelection on a pool thread and returns the message it leaves in
        /// SelectedResultPhase.
        /// </summary>
        public Task<string> CheckSelectionTask()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.CheckSelection();
                return SelectedResultPhase;
            });
        }

        /// <summary>
        /// A quick local check with no I/O. For example, ticking only Roles gives a count of 1, so
        /// IsSelected becomes true with "Success".
        /// </summary>
        public void CheckSelection()
        {
            IsSelected = false;
            if (MastersList.Where(x => x.IsSelected).Count() > 0)
            {
                IsSelected = true;
                SelectedResultPhase = "Success";
            }
            else
            {
                IsSelected = false;
                SelectedResultPhase = "Please select masters before synchronization";
            }
        }
        public Task<string> CheckInternetTask()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.CheckInternet();
                return OnlineResultPhase;
            });
        }
        /// <summary>
        /// Only full internet access counts. Any other value of NetworkAccess, such as local-only
        /// or constrained, is reported as no connection.
        /// </summary>
        public void CheckInternet()
        {
            IsOnline = false;
            if (Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                OnlineResultPhase = "No Internet Connection";
                IsOnline = false;
                return;
            }
            IsOnline = true;
            OnlineResultPhase = "Success";
        }

        public Task<string> CheckActiveUserTask()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.CheckActiveUser();
                return ActiveUserResultPhase;
            });
        }
       /// <summary>
       /// Fetches this user's RegisterUser record by Session.UserID and takes its Status flag as
       /// permission to sync.
       /// </summary>
       public void CheckActiveUser()
        {
            IsActiveUser = false;
            try
            {
                string errorMessage;
                var response = new Consume(ApiConstants.BaseURL, true)
                {
                    Scheme = ApiConstants.Scheme,
                    UserName = ApiConstants.UserName,
                    Password = ApiConstants.Password,
                    BaseAPI = ApiConstants.BaseAPI,

                }.GetByID(typeof(RegisterUser).Name, Session.UserID, out errorMessage);

                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                // Unknown JSON members are ignored. A body that parses to null leaves IsActiveUser
                // false, so the user is reported as not authorized rather than as a server
                // failure.
                var data = JsonConvert.DeserializeObject<RegisterUser>(response, settings);

                if (data != null)
                {
                    IsActiveUser = data.Status;
                }
                if (IsActiveUser)
                {
                    ActiveUserResultPhase = "Success";
                }
                else
                {
                    ActiveUserResultPhase = "This user is not authorized to Sync Data, Please contact the Admin";
                }

            }
            catch (Exception)
            {
                ActiveUserResultPhase = MessageText.ServerDown;
            }
        }

        /// <summary>
        /// Runs SyncLog on a pool thread. SyncLog does not set SyncResultPhase, so the string
        /// returned is whatever the last step left there.
        /// </summary>
        public Task<string> SyncLogTask()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.SyncLog();
                return SyncResultPhase;
            });
        }
        /// <summary>
        /// Opens a stepwise run: it resets CloudActivityLog, stamps ActivityDate, and posts an
        /// "Incomplete" activity record that SyncCompleteLog later re-posts as completed.
        /// </summary>
        public void SyncLog()
        {
            try
            {
                string ContentType = "";
                var ContentList = MastersList.Where(x => x.IsSelected);
                // Ten is the number of entries that the constructor and setvalues create, so all
                // of them ticked gives "All". Otherwise the display names are joined with commas;
                // ticking Job and Roles gives "Job (Assembly & Operation),Roles".
                if (ContentList.Count()== 10)
                {
                    ContentType = "All";
                }
                else
                {
                    foreach (MasterList Content in ContentList)
                    {
                        if (ContentType == string.Empty)
                        {
                            ContentType = ContentType + Content.MasterDisplayName;
                        }
                        else
                        {
                            ContentType = ContentType + "," + Content.MasterDisplayName;
                        }
                    }
                }
                CloudActivityLog = "Sync Process Started...\n";
                string errorMessage;
                var objPost = new Consume(ApiConstants.BaseURL, true);
                objPost.Scheme = ApiConstants.Scheme;
                objPost.UserName = ApiConstants.UserName;
                objPost.Password = ApiConstants.Password;
                objPost.BaseAPI = ApiConstants.BaseAPI;
                ActivityDate = DateTime.Now;
                CurrentActivityLog = new ActivityLog();
                CurrentActivityLog.UserID = Session.UserID;
                CurrentActivityLog.Activity = CloudActivityLog;
                CurrentActivityLog.ActivityStartDate = ActivityDate;
                CurrentActivityLog.ActivityEndDate = ActivityDate;
                CurrentActivityLog.ContentType = ContentType;
                CurrentActivityLog.ActivityType = "Sync";
                CurrentActivityLog.ActivityStatus = "Incomplete";
                // Any failure here, including a failed post, is swallowed. CurrentActivityLog and
                // ActivityDate are still set when the error comes after them, so later steps can
                // go on.
                objPost.Post(CurrentActivityLog, typeof(ActivityLog).Name, out errorMessage);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs SyncCompleteLog on a pool thread and returns the current SyncResultPhase, which
        /// that method does not change.
        /// </summary>
        public Task<string> SyncLogCompleteTask()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.SyncCompleteLog();
                return SyncResultPhase;
            });
        }
        /// <summary>
        /// Closes the stepwise run by posting the same ActivityLog object with the end time and the
        /// full CloudActivityLog text.
        /// </summary>
        public void SyncCompleteLog()
        {
            try
            {
                string errorMessage;
                var objPost = new Consume(ApiConstants.BaseURL, true);
                objPost.Scheme = ApiConstants.Scheme;
                objPost.UserName = ApiConstants.UserName;
                objPost.Password = ApiConstants.Password;
                objPost.BaseAPI = ApiConstants.BaseAPI;               
                CurrentActivityLog.UserID = Session.UserID;
                CurrentActivityLog.ActivityStartDate = ActivityDate;
                // The end time is taken now, so the record spans from SyncLog to this call.
                // ActivityStartDate is written again from the field that SyncLog stored.
                CurrentActivityLog.ActivityEndDate = DateTime.Now;
                CurrentActivityLog.ActivityStatus = "Process Completed";
                CurrentActivityLog.Activity = CloudActivityLog;
                objPost.Post(CurrentActivityLog, typeof(ActivityLog).Name, out errorMessage);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Syncs one master on a pool thread. Callers run it once per selected entry, passing
        /// MasterName and MasterDisplayName.
        /// </summary>
        public Task<string> SyncSingleMasterTask(string masterName, string masterDisplayName)
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.SyncMasterDetails(masterName, masterDisplayName);
                return SyncResultPhase;
            });
        }

        /// <summary>
        /// Downloads the tables behind one master, then records the outcome in the local
        /// SyncErrorLog table and in CloudActivityLog whatever happened, because that work sits in
        /// finally.
        /// </summary>
        public void SyncMasterDetails(string masterName, string masterDisplayName)
        {
            bool IsSuccess = true;
            string ErrorLog = "Success";
            // Stays at its empty counts when the call is cancelled before it starts or when
            // masterName matches no case. An unknown name still ends as a success with zero
            // counts.
            SyncCount syncCount = new SyncCount();
            try
            {
                if (!ISCancelled)
                {
                    switch (masterName)
                    {
                        // CompanySite downloads the full, unfiltered tables. All other masters are
                        // fetched company by company using the UserCompanyList rows that this case
                        // writes. The += uses SyncCount's own operator to combine the counts of
                        // the tables.
                        case "CompanySite":
                            syncCount = SyncMasterDetail<CompanySite>();
                            syncCount += SyncMasterDetail<UserCompanyList>();
                            break;
                        case "Employee":
                            syncCount = SyncMasterDetailComp<Employee>();
                            break;
                        case "IndirectCode":
                            syncCount = SyncMasterDetailComp<IndirectCode>();
                            break;
                        case "Job":
                            syncCount = SyncMasterDetailComp<Job>();
                            syncCount += SyncMasterDetailComp<JobOperation>();
                            break;
                        case "Project":
                            syncCount = SyncMasterDetailComp<Project>();
                            syncCount += SyncMasterDetailComp<PhaseOperation>();
                            syncCount += SyncMasterDetailComp<ProjectPhase>();
                            break;
                        case "Roles":
                            syncCount = SyncMasterDetailComp<Roles>();
                            break;
                        case "TILCode":
                            syncCount = SyncMasterDetailComp<TILCode>();
                            break;
                        case "ShiftCode":
                            syncCount = SyncMasterDetailComp<ShiftCode>();
                            break;
                        case "TimeTypeCode":
                            syncCount = SyncMasterDetailComp<TimeTypeCode>();
                            break;
                        case "CrewCode":
                            syncCount = SyncMasterDetailComp<CrewCode>();
                            break;
                    }
                }

                // Checked again after the switch, because SyncMasterDetailComp breaks out of its
                // company loop without throwing when ISCancelled turns true mid-fetch. That
                // partial run is recorded here as cancelled, not as a success.
                if (ISCancelled)
                {
                    IsSuccess = false;
                    ErrorLog = "Failed. Cancelled by User";
                    IsSynced = false;
                    SyncResultPhase = "Sync Process was cancelled";
                }
            }
            catch (Exception ex)
            {
                IsSuccess = false;
                // A failed request surfaces as an AggregateException, which is treated as a
                // connectivity failure here; any other message is logged verbatim.
                if (ex is AggregateException)
                {
                    ErrorLog = "Failed. Problem with internet connection.";
                }
                else
                {
                    ErrorLog = "Failed. " + ex.Message;
                }
                IsSynced = false;
                SyncResultPhase = "Sync Process completed with error. Please check the log.";
            }
            finally
            {
                // The existing rows are read before the new row is built so that a failure can
                // carry over the previous success date and AlreadySynced flag.
                DatabaseRepositary<SyncErrorLog> DBRep = new DatabaseRepositary<SyncErrorLog>();
                List<SyncErrorLog> SyncErrorLogData = DBRep.GetAllContactsData();
                SyncErrorLog SyncErrorLog = new SyncErrorLog();
                SyncErrorLog.SyncMasterName = masterName;
                SyncErrorLog.SyncMasterDesc = masterDisplayName;
                SyncErrorLog.LastSyncDate = DateTime.Now;
                SyncErrorLog.IsSuccess = IsSuccess;
                if (IsSuccess)
                {
                    SyncErrorLog.LastSuccessSyncDate = DateTime.Now;
                    SyncErrorLog.ImageSource = "Success.png";
                    SyncErrorLog.AlreadySynced = true;
                    // For example, a successful Job sync produces "Success " followed by the text
                    // that SyncCount.GetMessage builds from the combined counts of Job and
                    // JobOperation.
                    ErrorLog = ErrorLog + " " + syncCount.GetMessage();
                }
                else
                {
                    // When there is no earlier row for this master, FirstOrDefault yields the
                    // default DateTime and false.
                    SyncErrorLog.LastSuccessSyncDate = SyncErrorLogData.Where(x => x.SyncMasterName == masterName).Select(x => x.LastSuccessSyncDate).FirstOrDefault();
                    SyncErrorLog.AlreadySynced = SyncErrorLogData.Where(x => x.SyncMasterName == masterName).Select(x => x.AlreadySynced).FirstOrDefault();
                    SyncErrorLog.ImageSource = "Failed.png";
                }
                SyncErrorLog.ErrorLog = ErrorLog;
                // A row already saved under this master name is updated; otherwise a new row is
                // inserted.
                if (SyncErrorLogData.Where(x => x.SyncMasterName == masterName).Select(x => x.IsSuccess).Count() > 0)
                {
                    DBRep.UpdateContact(SyncErrorLog);
                }
                else
                {
                    DBRep.InsertContact(SyncErrorLog);
                }
                // The appended line is what SyncCompleteLog later posts. Failures also include the
                // ErrorLog text, such as "Failed. Cancelled by User".
                if (IsSuccess)
                {
                    CloudActivityLog = CloudActivityLog + "\n" + masterDisplayName + ": Sync Successful.\n";
                }
                else
                {
                    CloudActivityLog = CloudActivityLog + "\n" + masterDisplayName + ": Sync failed.\n" + ErrorLog +"\n";
                }
            }
        }

        /// <summary>
        /// Runs the full pass on a pool thread. This is what the SyncMasters command starts.
        /// </summary>
        public Task<string> SyncMasterTask()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                this.SyncMasterDetails();
                return SyncResultPhase;
            });
        }

        /// <summary>
        /// A single pass that does not use the stepwise members: ISCancelled is not checked, and no
        /// SyncErrorLog rows are written. The locals IsActiveUser, ActivityDate and ActivityLog
        /// shadow the members of the same names, which therefore stay unchanged.
        /// </summary>
        public void SyncMasterDetails()
        {
            IsSynced = false;
            try
            {
                // An early return leaves IsSynced false and puts the reason in SyncResultPhase. No
                // activity record is posted in that case.
                if (Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
                {
                    SyncResultPhase = "No Internet Connection";
                    IsSynced = false;
                    return;
                }
                string errorMessage;
                var objGet = new Consume(ApiConstants.BaseURL, true);
                objGet.Scheme = ApiConstants.Scheme;
                objGet.UserName = ApiConstants.UserName;
                objGet.Password = ApiConstants.Password;
                objGet.BaseAPI = ApiConstants.BaseAPI;
                // Same user-status request as CheckActiveUser. Here a network or parse exception
                // falls to the outer catch and is reported as a lost connection.
                var result = objGet.GetByID(typeof(RegisterUser).Name, Session.UserID, out errorMessage);

                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                bool IsActiveUser = false;
                var data = JsonConvert.DeserializeObject<RegisterUser>(result, settings);
                if (data != null)
                {
                    IsActiveUser = data.Status;
                }

                if (!IsActiveUser)
                {
                    IsSynced = false;
                    SyncResultPhase = "This user is not authorized to Sync Data, Please contact the Admin";
                    return;
                }

                // ContentType is built the same way as in SyncLog: "All" for ten ticked entries,
                // otherwise a comma-joined list of display names.
                string ContentType = "";
                var ContentList = MastersList.Where(x => x.IsSelected);
                if (ContentList.Count() == 10)
                {
                    ContentType = "All";
                }
                else
                {
                    foreach (MasterList Content in ContentList)
                    {
                        if (ContentType == string.Empty)
                        {
                            ContentType = ContentType + Content.MasterDisplayName;
                        }
                        else
                        {
                            ContentType = ContentType + "," + Content.MasterDisplayName;
                        }
                    }
                }

                DateTime ActivityDate = DateTime.Now;
                ActivityLog ActivityLog = new ActivityLog();
                ActivityLog.UserID = Session.UserID;
                ActivityLog.Activity = "Process Started";
                ActivityLog.ActivityStartDate = ActivityDate;
                ActivityLog.ActivityEndDate = ActivityDate;
                ActivityLog.ContentType = ContentType;
                ActivityLog.ActivityType = "Sync";
                ActivityLog.ActivityStatus = "Incomplete";
                // The record is posted with "Incomplete" before any table is touched. If an
                // exception ends the pass, no completion post follows and the record keeps that
                // status.
                objGet.Post(ActivityLog, typeof(ActivityLog).Name, out errorMessage);

                // CompanySite runs first, on its own, because the other masters read the
                // UserCompanyList rows that it replaces.
                if (MastersList.Any(x => x.IsSelected && x.MasterName == "CompanySite"))
                {
                    // CompanySite reports no counts on this path. Any exception here stops the
                    // pass before the parallel step.
                    this.SyncMasterDetail<CompanySite>();
                    this.SyncMasterDetail<UserCompanyList>();
                }
                // The other masters run concurrently on thread-pool threads and share nothing but
                // the local database; an exception in any of them surfaces as an AggregateException
                // and lands in the catch below as "Connection lost".
                Parallel.ForEach(MastersList.Where(x => x.IsSelected && x.MasterName != "CompanySite"),
                master =>
                {
                    switch (master.MasterName)
                    {
                        case "Employee":
                            this.SyncMasterDetailNew<Employee>();
                            break;
                        case "IndirectCode":
                            this.SyncMasterDetailNew<IndirectCode>();
                            break;
                        case "Job":
                            this.SyncMasterDetailNew<Job>();
                            this.SyncMasterDetailNew<JobOperation>();
                            break;
                        case "Project":
                            this.SyncMasterDetailNew<Project>();
                            this.SyncMasterDetailNew<PhaseOperation>();
                            this.SyncMasterDetailNew<ProjectPhase>();
                            break;
                        case "Roles":
                            this.SyncMasterDetailNew<Roles>();
                            break;
                        case "TILCode":
                            this.SyncMasterDetailNew<TILCode>();
                            break;
                        case "ShiftCode":
                            this.SyncMasterDetailNew<ShiftCode>();
                            break;
                        case "TimeTypeCode":
                            this.SyncMasterDetailNew<TimeTypeCode>();
                            break;
                        case "CrewCode":
                            this.SyncMasterDetailNew<CrewCode>();
                            break;
                    }
                });
                ActivityLog.UserID = Session.UserID;
                ActivityLog.ActivityStartDate = ActivityDate;
                ActivityLog.ActivityEndDate = DateTime.Now;
                ActivityLog.ActivityStatus = "Process Completed";
                // Reached only when every selected master has finished without throwing. The same
                // object is posted again with the end time and the completed status.
                objGet.Post(ActivityLog, typeof(ActivityLog).Name, out errorMessage);
                IsSynced = true;
                SyncResultPhase = "Success";
            }
            catch (System.Exception)
            {
                IsSynced = false;
                SyncResultPhase = "Sync Unsuccesful, Connection lost";
            }
        }

        /// <summary>
        /// Reads the local UserCompanyList table, which the CompanySite sync fills, so the list is
        /// empty until that master has been synced at least once.
        /// </summary>
        public List<UserCompanyList> getCompanyList()
        {
            DatabaseRepositary<UserCompanyList> UCLrep = new DatabaseRepositary<UserCompanyList>();
            // Only rows for the current user are returned, one per company the user has.
            var CompanyData = UCLrep.GetAllContactsData().Where(x => x.UserID == Session.UserID).ToList();
            return CompanyData.Cast<UserCompanyList>().ToList();
        }

        /// <summary>
        /// Joins the current user's company IDs with commas and no quotes. For example, companies
        /// 01 and 02 give "01,02", and a user with no rows gives an empty string.
        /// </summary>
        public string getCompanyString()
        {
            string CompanyList = string.Empty;
            DatabaseRepositary<UserCompanyList> UCLrep = new DatabaseRepositary<UserCompanyList>();
            var CompanyData = UCLrep.GetAllContactsData().Where(x => x.UserID == Session.UserID).ToList();
            foreach (UserCompanyList value in CompanyData)
            {
                if (CompanyList == string.Empty)
                {
                    CompanyList = value.CompanyID;
                }
                else
                {
                    CompanyList = CompanyList + "," + value.CompanyID;
                }
            }
            return CompanyList;
        }

        /// <summary>
        /// Downloads the whole table named after T. It replaces the local rows only when the body
        /// parses to a non-null list, so a null parse leaves the old rows untouched.
        /// </summary>
        public SyncCount SyncMasterDetail<T>() where T : class, new()
        {
            int Totalrecord = 0;
            int successRecord = 0;
            string errorMessage;
            var objGet = new HttpPackage.Consume(ApiConstants.BaseURL, true)
            {
                Scheme = ApiConstants.Scheme,
                UserName = ApiConstants.UserName,
                Password = ApiConstants.Password,
                BaseAPI = ApiConstants.BaseAPI,

            };
            var result = objGet.Get(typeof(T).Name, out errorMessage);

            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            // Reading the count after the parse lets an empty JSON array still clear the local
            // table, giving counts of 0 and 0.
            var response = JsonConvert.DeserializeObject<List<T>>(result, settings);
            if (response != null)
            {
                Totalrecord = response.Count();

                DatabaseRepositary<T> DBRep = new DatabaseRepositary<T>();
                // Rows are cleared before the inserts, so if an insert throws partway, the table
                // keeps only the rows inserted so far and the exception reaches the caller.
                DBRep.DeleteAllContacts();
                foreach (var value in response)
                {
                    DBRep.InsertContact(value);
                    successRecord++;
                }
            }
            // The session time is stamped even when the response was null and nothing changed.
            Session.LastSyncDate = DateTime.Now;
            return new SyncCount() { SuccessCount = successRecord, TotalCount = Totalrecord};
        }
        /// <summary>
        /// Requests rows for T one company at a time and buffers them. It writes to the local table
        /// only after the loop, and returns the total received alongside the number inserted.
        /// </summary>
        public SyncCount SyncMasterDetailComp<T>() where T : class, new()
        {
            int Totalrecord = 0;
            int successRecord = 0;
            string errorMessage;
            var objGet = new HttpPackage.Consume(ApiConstants.BaseURL, true);
            objGet.Scheme = ApiConstants.Scheme;
            objGet.UserName = ApiConstants.UserName;
            objGet.Password = ApiConstants.Password;
            objGet.BaseAPI = ApiConstants.BaseAPI;
            DatabaseRepositary<T> DBRep = new DatabaseRepositary<T>();
            List<T> rows = new List<T>();
            // getCompanyList returns each of the user's companies in UserCompanyList, and each
            // company's rows are requested in turn.
            foreach (UserCompanyList company in getCompanyList())
            {
                // Cancellation is checked per company; when it trips, the loop exits quietly and
                // the partial counts are still returned.
                if (ISCancelled)
                {
                    break;
                }
                // Single quotes are doubled to keep the ID inside the quoted literal; for example,
                // A'B becomes 'A''B'. A null CompanyID yields the filter where Company = ''.
                string Filter = "where Company = '" + company.CompanyID?.Replace("'", "''") + "'";
                var result = objGet.GetByFilter(typeof(T).Name, Filter, out errorMessage);

                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                var response = JsonConvert.DeserializeObject<List<T>>(result, settings);
                if (response != null)
                {
                    // Totalrecord and successRecord both accumulate across all companies.
                    Totalrecord += response.Count();
                    rows.AddRange(response);
                }
                else
                {
                    // A refused request: the error message is logged and the old rows stay.
                    throw new Exception(errorMessage);
                }
            }
            // The local table is emptied only once every company's rows have come, so a
            // cancellation or exception while fetching leaves the old rows in place.
            if (!ISCancelled)
            {
                // When the user has no company rows, the loop never runs, so this still empties
                // the local table and inserts nothing.
                DBRep.DeleteAllContacts();
                foreach (var value in rows)
                {
                    DBRep.InsertContact(value);
                    successRecord++;
                }
            }
            // For example, two companies returning 3 and 4 rows give TotalCount 7 and, after the
            // inserts, SuccessCount 7. After a cancellation, SuccessCount stays 0 while TotalCount
            // keeps whatever was fetched.
            Session.LastSyncDate = DateTime.Now;
            return new SyncCount() { SuccessCount = successRecord, TotalCount = Totalrecord };
        }
        /// <summary>
        /// Fetches every company's rows for T in one filtered request and replaces the local table.
        /// It returns no counts and is called from the parallel loop, so several tables are
        /// replaced at once.
        /// </summary>
        public void SyncMasterDetailNew<T>() where T : class, new()
        {
            string errorMessage;
            var objGet = new HttpPackage.Consume(ApiConstants.BaseURL, true);
            objGet.Scheme = ApiConstants.Scheme;
            objGet.UserName = ApiConstants.UserName;
            objGet.Password = ApiConstants.Password;
            objGet.BaseAPI = ApiConstants.BaseAPI;
            string Filter = "";
            DatabaseRepositary<UserCompanyList> UCLrep = new DatabaseRepositary<UserCompanyList>();
            // Each company ID is quoted and escaped as in SyncMasterDetailComp, then joined;
            // companies 01 and 02 produce '01','02', which gives the filter where Company in
            // ('01','02').
            var companies = string.Join(",", UCLrep.GetAllContactsData()
                .Where(x => x.UserID == Session.UserID)
                .Select(x => "'" + x.CompanyID?.Replace("'", "''") + "'"));
            // With no company rows for the user, no request is made and the local table for T is
            // left as it was.
            if (companies != string.Empty)
            {
                Filter = "where Company in (" + companies + ")";
                var result = objGet.GetByFilter(typeof(T).Name, Filter, out errorMessage);

                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                var response = JsonConvert.DeserializeObject<List<T>>(result, settings);
                // A refused request or an empty body throws inside the parallel loop of
                // SyncMasterDetails before any row is removed.
                if (response == null)
                    throw new Exception(errorMessage);

                DatabaseRepositary<T> DBRep = new DatabaseRepositary<T>();
                // Clearing happens only after a non-null parse. A failing insert after this point
                // leaves the table partly filled, and the exception aborts the whole parallel
                // pass.
                DBRep.DeleteAllContacts();

                foreach (var value in response)
                {
                    DBRep.InsertContact(value);
                }
            }
        }
    }
}
