namespace TimeEntryV3.Models
{
    /// <summary>
    /// One master offered for sync on the sync page; not stored.
    /// </summary>
    public class MasterList
    {
        public string MasterName { get; set; }
        public string MasterDisplayName { get; set; }
        public bool IsSelected { get; set; }
    }
}
