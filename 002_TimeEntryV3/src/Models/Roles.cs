namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a role an employee may work in. Bulk-loaded, so no key.
    /// </summary>
    public class Roles
    {
        public string Company { get; set; }
        public string EmpID { get; set; }
        public string RoleCode { get; set; }
        public string Description { get; set; }
        public bool IsPrimary { get; set; }
    }
}
