using SQLite;

namespace TimeEntryV3.Models
{
    /// <summary>
    /// The last sync result of one master. Keyed by SyncMasterName, so a fresh object for the same
    /// master replaces its row.
    /// </summary>
    public class SyncErrorLog
    {
        [PrimaryKey]
        public string SyncMasterName { get; set; }
        public string SyncMasterDesc { get; set; }
        public DateTime LastSyncDate { get; set; }
        public DateTime LastSuccessSyncDate { get; set; }
        public bool IsSuccess { get; set; }
        public bool AlreadySynced { get; set; }
        public string ImageSource { get; set; }
        public string ErrorLog { get; set; }
    }
}
