namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a project. Bulk-loaded, so no key.
    /// </summary>
    public class Project
    {
        public string Company { get; set; }
        public string ProjectID { get; set; }
        public string Name { get; set; }
    }
}
