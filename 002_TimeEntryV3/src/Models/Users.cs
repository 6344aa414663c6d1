using SQLite;

namespace TimeEntryV3.Models
{
    /// <summary>
    /// The user registered on this device. Keyed by UserID, so registering again (or recovering the
    /// PIN) with a fresh object for the same user replaces the stored row.
    /// </summary>
    public class Users
    {
        [PrimaryKey]
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public bool InActive { get; set; }
        public string PassCode { get; set; }
        public string ConfirmPassCode { get; set; }
        public string OTP { get; set; }
        public string DeviceUniqueID { get; set; }
    }
}
