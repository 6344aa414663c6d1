/*
 * Lists the company sites the signed-in user may work in and, when one is chosen, moves the shared
 * Session over to that company and site. The constructor reads all CompanySite rows and keeps
 * those whose Company appears among the user's UserCompanyList entries for Session.UserID. The
 * view binds to CompanyList and SelectedCompanySiteItem. SwitchCompanyCommand then writes the
 * selection into Session and looks up the employee ID and name the user holds in that company,
 * setting both EmpID and BaseEmpID.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels
{
    class SwitchCompanyViewModel : BaseViewModel
    {
        public string CompanyID { get; set; }

        List<CompanySiteView> _companyList;
        
        public List<CompanySiteView> CompanyList
        {
            get { return _companyList; }
            set
            {
                _companyList = value;
                OnPropertyChanged("CompanyList");
            }
        }

        public SwitchCompanyViewModel()
        {
            CompanyList = new List<CompanySiteView>();

            DatabaseRepositary<CompanySite> dbRepository = new DatabaseRepositary<CompanySite>();

            List<CompanySite>? coSite = dbRepository.GetAllContactsData();

            DatabaseRepositary<UserCompanyList> userCompanyRepository = new DatabaseRepositary<UserCompanyList>();

            // Company IDs linked to the current user. Matching against this list with Contains
            // means a company listed twice still adds each of its sites once, while a company with
            // several sites adds one entry per site.
            List<string> comList = userCompanyRepository.GetAllContactsData().Where(x=> x.UserID == Session.UserID).Select(x => x.CompanyID).ToList();  

            foreach(CompanySite? site in coSite!)
            {
                if(comList.Contains(site.Company))
                {
                    CompanyList.Add(new CompanySiteView(site!.Company!,site.CompanyName!,site!.SiteID!,site.SiteName!));
                }
            }
            // Add on a plain List raises no change event, so the list is announced again after it
            // has been filled.
            OnPropertyChanged("CompanyList");
        }

        CompanySiteView? _companySiteItem;
        
        public CompanySiteView? SelectedCompanySiteItem
        {
            get { return _companySiteItem; }
            set
            {
                _companySiteItem = value;
                OnPropertyChanged("SelectedCompanySiteItem");
            }
        }
        
        /// <summary>
        /// Each read of this property builds a new Command around the same action.
        /// </summary>
        public Command SwitchCompanyCommand
        {
            get
            {
                return new Command(() =>
                {
                    // With nothing selected the command does nothing and Session keeps its current
                    // company.
                    if(_companySiteItem != null)
                    {
                        Session.Company = _companySiteItem.Company;
                        Session.CompanyName = _companySiteItem.CompanyName;
                        Session.SiteID = _companySiteItem.SiteID;
                        Session.SiteName = _companySiteItem.SiteName;
                        
                        DatabaseRepositary<UserCompanyList> userCompanyRepository = new DatabaseRepositary<UserCompanyList>();

                        List<UserCompanyList>? userComList = userCompanyRepository.GetAllContactsData();

                        DatabaseRepositary<Employee> empRepository = new DatabaseRepositary<Employee>();

                        List<Employee>? empList = empRepository.GetAllContactsData();

                        if(userComList != null)
                        {
                            // Takes the first UserCompanyList row for this user and the new
                            // company, or null if none exists. BaseEmpID is given the same value,
                            // so it records the user's own employee in the new company;
                            // SwitchEmployeeViewModel builds its list from that value.
                            Session.EmpID = userComList.Where(x => x.CompanyID == Session.Company && x.UserID == Session.UserID).Select(x => x.EmployeeID).FirstOrDefault();
                            Session.BaseEmpID = Session.EmpID;
                            if(empList != null)
                            {
                                // Looks up the name by company and employee ID together, because
                                // an employee ID is matched only within its company. If either
                                // repository call returns null, the earlier EmpID or EmpName stays
                                // in Session.
                                Session.EmpName = empList.Where(x => x.Company == Session.Company && x.EmpID == Session.EmpID).Select(x => x.Name).FirstOrDefault();
                            }
                        }

                    }
                });
            }
        }
    }
}
