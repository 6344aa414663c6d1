namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: an operation of a project phase. Bulk-loaded, so no key.
    /// </summary>
    public class PhaseOperation
    {
        public string Company { get; set; }
        public string ProjectID { get; set; }
        public string PhaseID { get; set; }
        public int PhaseOpSeq { get; set; }
        public string PhaseOpCode { get; set; }
    }
}
