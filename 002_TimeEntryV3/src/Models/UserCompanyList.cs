namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a company a user may book time for, and the user's employee ID there. Bulk-loaded,
    /// so no key.
    /// </summary>
    public class UserCompanyList
    {
        public string UserID { get; set; }
        public string CompanyID { get; set; }
        public string EmployeeID { get; set; }
    }
}
