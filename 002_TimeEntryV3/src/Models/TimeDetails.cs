/*
 * Maps one booked labour line to a SQLite table; besides its own job, project or indirect coding
 * and its times, each row stores a copy of its card's header values.
 */
using SQLite;

namespace TimeEntryV3.Models
{
    /// <summary>
    /// A time detail booked on a time card against a project, a job or an indirect code, with a
    /// copy of the card's header. TimeDetailID is assigned on insert.
    /// </summary>
    public class TimeDetails
    {
        /// <summary>
        /// SQLite assigns this on insert and sqlite-net writes it back into the object; updates and
        /// deletes find the row by this key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int TimeDetailID { get; set; }
        /// <summary>
        /// Holds the TimeCard's TimeCardID; with no declared foreign key, SQLite does not check it
        /// or delete these rows along with the card.
        /// </summary>
        public int TimeCardID { get; set; }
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
        public string RoleCd { get; set; }
        public string RoleCdDesc { get; set; }
        public string IndirectCode { get; set; }
        public string IndirectCodeDesc { get; set; }
        public string TimeType { get; set; }
        public string TimeTypeDesc { get; set; }
        public DateTime ClockInDate { get; set; }
        public decimal ClockInTime { get; set; }
        public decimal ClockOutTime { get; set; }
        public decimal LaborHours { get; set; }
        public DateTime PayrollDate { get; set; }
        public string LaborType { get; set; }
        public string LaborTypePseudo { get; set; }
        public decimal HigherDutyRate { get; set; }
        public string LaborNote { get; set; }
        public bool StandDown { get; set; }
        public string TILCode { get; set; }
        /// <summary>
        /// The Header columns live on this row, not in the TimeCard table, so an edit to the card
        /// changes them only if this row is written as well.
        /// </summary>
        public DateTime HeaderClockInDate { get; set; }
        public decimal HeaderClockInTime { get; set; }
        public decimal HeaderClockOutTime { get; set; }
        public decimal HeaderDuration { get; set; }
        public bool HeaderLunchStatus { get; set; }
        public decimal HeaderLunchStart { get; set; }
        public decimal HeaderLunchEnd { get; set; }
        public int HeaderShift { get; set; }
        /// <summary>
        /// Kept on each detail as well as on its card.
        /// </summary>
        public string DeviceUniqueID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
