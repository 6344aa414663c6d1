namespace TimeEntryV3.Models
{
    /// <summary>
    /// The session saved on sleep and restored on start: the table holds at most one row (cleared
    /// before each insert), so it has no key.
    /// </summary>
    public class SessionCache
    {
        public string Company { get; set; }
        public string CompanyName { get; set; }
        public string SiteID { get; set; }
        public string SiteName { get; set; }
        public string EmpID { get; set; }
        public string EmpName { get; set; }
        public string BaseEmpID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public DateTime LastSyncDate { get; set; }
        public string DeviceUniqueID { get; set; }
    }
}
