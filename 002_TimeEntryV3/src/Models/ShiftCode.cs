namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a shift; times and length are hours from midnight (7.5 is 07:30). Bulk-loaded, so no
    /// key.
    /// </summary>
    public class ShiftCode
    {
        public string Company { get; set; }
        public int ShiftID { get; set; }
        public double ClockIn { get; set; }
        public double ClockOut { get; set; }
        public double Length { get; set; }
        public bool LunchStatus { get; set; }
        public double LunchStart { get; set; }
        public double LunchEnd { get; set; }
    }
}
