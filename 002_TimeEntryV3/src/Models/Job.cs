namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a job. Bulk-loaded, so no key.
    /// </summary>
    public class Job
    {
        public string Company { get; set; }
        public string JobID { get; set; }
        public string Description { get; set; }
    }
}
