/*
 * Lets the user act on behalf of another employee in the current company. The constructor reads
 * the TimeAccess value of the user's own employee (Session.BaseEmpID), splits it on '~' into
 * employee IDs, and lists the matching employees of Session.Company after a first "Me" entry.
 * SwitchEmployeeCommand copies the selected entry into Session.EmpID and EmpName and leaves
 * BaseEmpID unchanged, so the list always reflects the base employee's access.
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
    public class EmployeeView
    {
        public EmployeeView(string empID, string empName)
        {
            EmpID = empID;
            EmpName = empName;
            // For example ID "E2" and name "Ann" give "E2 -  Ann", with two spaces after the dash.
            Display = empID + " -  " + EmpName;
        }

        public string? EmpID { get; set; }

        public string? EmpName { get; set; }
        
        public string? Display { get; set; }
    }

    class SwitchEmployeeViewModel : BaseViewModel
    {
        List<EmployeeView>? _employeeList;
        
        public List<EmployeeView>? EmployeeList
        {
            get { return _employeeList; }
            set
            {
                _employeeList = value;
                OnPropertyChanged("EmployeeList");
            }
        }

        public SwitchEmployeeViewModel()
        {
            EmployeeList = new List<EmployeeView>();

            DatabaseRepositary<Employee> dbRepository = new DatabaseRepositary<Employee>();
            List<Employee>? emp = dbRepository.GetAllContactsData();
            
            List<string>? auEmpList = new List<string>();

            // With no base employee or no TimeAccess value, auEmpList stays empty and only the
            // "Me" entry is shown.
            if (Session.BaseEmpID != string.Empty && Session.BaseEmpID != null)
            {
                string? auEmp = emp.Where(x=>x.Company == Session.Company && x.EmpID == Session.BaseEmpID).Select(x=>x.TimeAccess).FirstOrDefault();
                if(auEmp != null)
                {
                    // For example "E2~E5" gives the IDs E2 and E5, which are matched only against
                    // employees of the current company.
                    auEmpList = auEmp!.Split('~').ToList();
                }
            }

            List<Employee>? empList = emp.Where(x => x.Company == Session.Company && auEmpList.Contains(x.EmpID)).ToList();
            // The first entry points back at the user's own employee. Its Display is replaced, and
            // choosing it sets Session.EmpName to "Me".
            EmployeeView empView = new EmployeeView(Session.BaseEmpID, "Me");
            empView.Display = " - Me - ";
            EmployeeList.Add(empView);
            foreach (Employee? employee in empList)
            {
                EmployeeList.Add(new EmployeeView(employee!.EmpID!,employee.Name!));
            }
            OnPropertyChanged("EmployeeList");
        }

        EmployeeView? _employeeItem;
        
        public EmployeeView? SelectedEmployeeItem
        {
            get { return _employeeItem; }
            set
            {
                _employeeItem = value;
                OnPropertyChanged("SelectedEmployeeItem");
            }
        }

        public Command SwitchEmployeeCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (_employeeItem != null)
                    {
                        Session.EmpID = _employeeItem.EmpID;
                        Session.EmpName = _employeeItem.EmpName;
                    }
                });
            }
        }
    }
}
