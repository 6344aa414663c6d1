namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a time type allowed for an employee in a role. Bulk-loaded, so no key.
    /// </summary>
    public class TimeTypeCode
    {
        public string Company { get; set; }
        public string EmpID { get; set; }
        public string RoleCode { get; set; }
        public string TimeTypeCodeID { get; set; }
        public string Description { get; set; }
    }
}
