/*
 * Maps one line of crew labour to a SQLite table; its job, assembly, operation, project, phase,
 * indirect and time-type fields each pair a code with a description column.
 */
using SQLite;

namespace TimeEntryV3.Models
{
    /// <summary>
    /// A time detail booked on a crew time card. CrewTimeDetailID is assigned on insert.
    /// </summary>
    public class CrewTimeDetails
    {
        /// <summary>
        /// SQLite assigns this on insert and sqlite-net writes it back into the object; updates and
        /// deletes find the row by this key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int CrewTimeDetailID { get; set; }
        /// <summary>
        /// Holds the owning CrewTimeCard's CrewTimeCardID; no foreign key is declared, so SQLite
        /// neither checks that the card exists nor removes these rows when the card is deleted.
        /// </summary>
        public int CrewTimeCardID { get; set; }
        public string Company { get; set; }
        public string EmployeeID { get; set; }
        public string JobNum { get; set; }
        public string JobDesc { get; set; }
        public int AssemblySeq { get; set; }
        public string AssemblySeqDesc { get; set; }
        public int JobOperSeq { get; set; }
        public string JobOperDesc { get; set; }
        public string ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string PhaseID { get; set; }
        public string PhaseName { get; set; }
        public int ProjectOperSeq { get; set; }
        public string ProjectOperSeqDesc { get; set; }
        public string IndirectCode { get; set; }
        public string IndirectCodeDesc { get; set; }
        public string TimeType { get; set; }
        public string TimeTypeDesc { get; set; }
        public DateTime ClockInDate { get; set; }
        /// <summary>
        /// Decimal hours like the card's own times; for example, 13.25 is 13:15.
        /// </summary>
        public decimal ClockInTime { get; set; }
        public decimal ClockOutTime { get; set; }
        public decimal LaborHours { get; set; }
        public DateTime PayrollDate { get; set; }
        public string LaborType { get; set; }
        public string LaborTypePseudo { get; set; }
        public string LaborNote { get; set; }
        public bool StandDown { get; set; }
        public string TILCode { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
