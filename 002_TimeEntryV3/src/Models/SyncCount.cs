namespace TimeEntryV3.Models
{
    /// <summary>
    /// Record counts of one master sync; counts of several syncs are added with +.
    /// </summary>
    public class SyncCount
    {
        public int SuccessCount { get; set; }
        public int TotalCount { get; set; }

        public static SyncCount operator +(SyncCount first, SyncCount second)
        {
            return new SyncCount()
            {
                SuccessCount = first.SuccessCount + second.SuccessCount,
                TotalCount = first.TotalCount + second.TotalCount
            };
        }

        public string GetMessage()
        {
            return SuccessCount + " of " + TotalCount + " records synced.";
        }
    }
}
