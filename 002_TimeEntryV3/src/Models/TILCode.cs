namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a TIL code. Bulk-loaded, so no key.
    /// </summary>
    public class TILCode
    {
        public string Company { get; set; }
        public string TILCodeID { get; set; }
        public string Description { get; set; }
    }
}
