namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: an employee of a company. TimeAccess is a '~'-separated list of the employee IDs
    /// this employee may book for. Bulk-loaded, so no key.
    /// </summary>
    public class Employee
    {
        public string Company { get; set; }
        public string EmpID { get; set; }
        public string Name { get; set; }
        public int ShiftID { get; set; }
        public string TimeAccess { get; set; }
    }
}
