/*
 * Holds one company and site pairing and builds its display label once, when the object is
 * constructed.
 */
namespace TimeEntryV3.ViewModels
{
    public class CompanySiteView
    {
        public CompanySiteView(string company, string companyName, string siteID, string siteName)
        {
            Company = company;
            CompanyName = companyName;
            SiteID = siteID;
            SiteName = siteName;
            // Display joins the names with " -  " (two spaces after the dash) and is not rebuilt
            // if either name changes later.
            Display = CompanyName + " -  " + SiteName;
        }
        public string Company
        { get; set; }

        public string CompanyName
        { get; set; }

        public string SiteID
        { get; set; }
        public string SiteName
        { get; set; }

        public string Display
        { get; set; }
    }
}
