namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: one member of a crew (a crew has one row per member), with the member's role and the
    /// crew's shift. Bulk-loaded, so no key.
    /// </summary>
    public class CrewCode
    {
        public string Company { get; set; }
        public string CrewID { get; set; }
        public string Description { get; set; }
        public string EmpID { get; set; }
        public string EmpName { get; set; }
        public string RoleCd { get; set; }
        public int ShiftCode { get; set; }
    }
}
