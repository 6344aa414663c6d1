namespace TimeEntryV3.Models
{
    /// <summary>
    /// Master: a site of a company. Bulk-loaded, so no key.
    /// </summary>
    public class CompanySite
    {
        public string Company { get; set; }
        public string CompanyName { get; set; }
        public string SiteID { get; set; }
        public string SiteName { get; set; }
    }
}
