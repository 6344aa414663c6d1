using SQLite;

namespace TimeEntryV3.Models
{
    /// <summary>
    /// A crew member on a crew time card, with the member's own role, stand-down, TIL code and
    /// higher-duties rate. AutoID is assigned on insert.
    /// </summary>
    public class CrewEmployee
    {
        [PrimaryKey, AutoIncrement]
        public int AutoID { get; set; }
        public string Company { get; set; }
        public int CrewTimeCardID { get; set; }
        public string EmpID { get; set; }
        public string EmpName { get; set; }
        public string RoleCode { get; set; }
        public string RoleCodeDesc { get; set; }
        public bool StandDown { get; set; }
        public decimal HigherDutiesRate { get; set; }
        public string TILCode { get; set; }
        public string TILCodeDesc { get; set; }
        public bool IsSelected { get; set; }
    }
}
