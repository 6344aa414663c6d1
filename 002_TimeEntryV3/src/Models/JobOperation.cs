namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: an operation of a job assembly (one row per operation; the assemblies are read from
    /// it too). Bulk-loaded, so no key.
    /// </summary>
    public class JobOperation
    {
        public string Company { get; set; }
        public string JobID { get; set; }
        public int JobAssembly { get; set; }
        public string JobAsmDesc { get; set; }
        public int JobOpSeq { get; set; }
        public string JobOpCode { get; set; }
    }
}
