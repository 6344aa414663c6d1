/*
 * Maps one crew time card to a SQLite table whose columns sqlite-net takes from these public
 * properties.
 */
using SQLite;

namespace TimeEntryV3.Models
{
    /// <summary>
    /// A crew's time card for one day; times, duration and hours are decimal hours. CrewTimeCardID
    /// is assigned on insert.
    /// </summary>
    public class CrewTimeCard
    {
        /// <summary>
        /// SQLite assigns this on insert and sqlite-net writes it back into the object;
        /// DataHelper's UpdateData and DeleteData find the row by it.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int CrewTimeCardID { get; set; }
        public string Company { get; set; }
        public string CrewCode { get; set; }
        public string CrewDescription { get; set; }
        public string TimeCardType { get; set; }
        public DateTime ClockInDate { get; set; }
        /// <summary>
        /// Hours from midnight as a decimal, on the day in ClockInDate; for example, 7.5 is 07:30.
        /// </summary>
        public decimal ClockInTime { get; set; }
        public decimal ClockOutTime { get; set; }
        public decimal Duration { get; set; }
        public DateTime PayrollDate { get; set; }
        public bool LunchStatus { get; set; }
        public decimal LunchStart { get; set; }
        public decimal LunchEnd { get; set; }
        public decimal RemainingHours { get; set; }
        public int Shift { get; set; }
        public string TILCode { get; set; }
        public string TILCodeDesc { get; set; }
        public bool StandDown { get; set; }
        public string TimeCardStatus { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
