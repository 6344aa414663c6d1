namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a phase of a project. Bulk-loaded, so no key.
    /// </summary>
    public class ProjectPhase
    {
        public string Company { get; set; }
        public string ProjectID { get; set; }
        public string PhaseID { get; set; }
        public string Name { get; set; }
    }
}
