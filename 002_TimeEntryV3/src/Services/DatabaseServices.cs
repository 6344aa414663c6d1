/*
 * Supplies fixed in-memory data rather than reading storage: one employee and two sites, all under
 * the same company code. Each call builds and returns a new list, so a caller can change its copy
 * without affecting later calls.
 */
using System.Collections.Generic;
using TimeEntryV3.Models;

namespace TimeEntryV3.Services
{
    public class DatabaseServices
    {
        public List<Employee> GetList()
        {
            var empList = new List<Employee>();
            empList.Add(new Employee { Company = "EPIC06", EmpID = "001", Name = "Sample Employee" });

            return empList;
        }

        public List<CompanySite> GetCompanySiteList()
        {
            var CompanySiteList = new List<CompanySite>();
            CompanySiteList.Add(new CompanySite { Company = "EPIC06", SiteID = "Main", SiteName = "MainSite" });
            CompanySiteList.Add(new CompanySite { Company = "EPIC06", SiteID = "CHN", SiteName = "Chennai" });

            return CompanySiteList;
        }

        public DatabaseServices() { }
        public DatabaseServices(string DbPath)
        {
            
        }
    }
}
