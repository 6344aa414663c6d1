namespace TimeEntryV3.Models
{
    /// <summary>
    /// The server's Users row as read when a user ID is checked; not stored locally.
    /// </summary>
    public class EpicorUser
    {
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string EmailID { get; set; }
    }
}
