namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: an indirect labour code. Bulk-loaded, so no key.
    /// </summary>
    public class IndirectCode
    {
        public string Company { get; set; }
        public string IndirectCodeID { get; set; }
        public string Description { get; set; }
    }
}
