namespace TimeEntryV3.Models
{
    /// <summary>
    /// A device registration, posted to and read from the server; not stored locally.
    /// </summary>
    public class RegisterUser
    {
        public string UserID { get; set; }
        public string Name { get; set; }
        public string EmailID { get; set; }
        public string OTP { get; set; }
        public string ActivatedStatus { get; set; }
        public string MobileDevice { get; set; }
        public bool Status { get; set; }
        public string DeviceUniqueID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
