namespace TimeEntryV3.Models
{
    /// <summary>
    /// A sync or submit activity posted to the server; not stored locally.
    /// </summary>
    public class ActivityLog
    {
        public string UserID { get; set; }
        public string Activity { get; set; }
        public DateTime ActivityStartDate { get; set; }
        public DateTime ActivityEndDate { get; set; }
        public string ContentType { get; set; }
        public string ActivityType { get; set; }
        public string ActivityStatus { get; set; }
    }
}
