/*
 * Defines the home page view model and the row objects shown in crew and time card lists. Each row
 * class copies its constructor arguments into properties, and most build a Display string once, so
 * later edits to the parts leave Display unchanged. Every row class implements
 * INotifyPropertyChanged, but only CrewEmployeeListView raises the event, from its IsSelected and
 * IsEnabled setters. Views bound to those two properties see changes made after construction,
 * while other properties show the values they held when bound.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace TimeEntryV3.ViewModels
{
    public class HomePageModel : BaseViewModel
    {
        public HomePageModel(INavigation navigation, string selectedCompanySite)
        {
            // The page title is the selected company-site text, passed in unchanged.
            PageTitle = selectedCompanySite;
        }
    }

    public class CrewTimeCardListView : System.ComponentModel.INotifyPropertyChanged
    {
        public CrewTimeCardListView(int crewTimeCardID, string crewID, string description, DateTime clockInDate, string status)
        {
            CrewTimeCardID = crewTimeCardID;
            CrewID = crewID;
            CrewDescription = description;
            ClockInDate = clockInDate;
            // Display is the description, " - ", then the clock-in day as dd/MM/yyyy, with the
            // time of day dropped; in a .NET custom format the slash becomes the current culture's
            // date separator.
            Display = description + " - " + clockInDate.Date.ToString("dd/MM/yyyy");
            Status = status;
            // Status is matched exactly and case-sensitively: "Ready" gives orange text,
            // "Submitted" gives the #004b85 colour, and any other value leaves Fontcolor null.
            if (Status == "Ready")
            {
                Fontcolor = Colors.Orange;
            }
            if (Status == "Submitted")
            {
                Fontcolor = Color.FromArgb("#004b85");
            }
        }
        public int CrewTimeCardID
        { get; set; }
        public string CrewID
        { get; set; }

        public string CrewDescription
        { get; set; }
        public DateTime ClockInDate
        { get; set; }
        public string Display
        { get; set; }
        public string Status
        { get; set; }
        public Color Fontcolor
        { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    public class CrewListView : System.ComponentModel.INotifyPropertyChanged
    {
        public CrewListView(string crewID, string description)
        {
            CrewID = crewID;
            Description = description;
            // Display reads crew ID, " - ", then description, so "C01" and "Night shift" give "C01
            // - Night shift".
            Display = crewID + " - " + description;
        }
        public string CrewID
        { get; set; }

        public string Description
        { get; set; }

        public string Display { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    public class CrewEmployeeListView : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Builds a crew member row. CrewID is set and AutoID stays 0. The role, higher-duties and
        /// TIL fields start empty or zero, RoleCodeDesc and TILCodeDesc stay null, and IsEnabled
        /// stays false.
        /// </summary>
        public CrewEmployeeListView(string crewID, string empID, string empName, bool isSelected = false)
        {
            CrewID = crewID;
            EmpID = empID;
            EmpName = empName;
            Display = empID + " - " + empName;
            IsSelected = isSelected;
            Standown = false;
            RoleCode = string.Empty;
            HigherDutiesRate = 0;
            TILCode = string.Empty;
        }
        /// <summary>
        /// Builds a row keyed by AutoID that carries stand-down, role, higher-duties and TIL
        /// details; CrewID is not set and stays null.
        /// </summary>
        public CrewEmployeeListView(int autoID, string empID, string empName, bool standown, string roleCode, string roleCodeDesc,  decimal higherDutiesRate, string tilCode, string tilCodeDesc, bool isSelected = false, bool isEnabled = false)
        {
            AutoID = autoID;
            EmpID = empID;
            EmpName = empName;
            Display = empID + " - " + empName;
            Standown = standown;
            RoleCode = roleCode;
            RoleCodeDesc = roleCodeDesc;
            HigherDutiesRate = higherDutiesRate;
            TILCode = tilCode;
            TILCodeDesc = tilCodeDesc;
            IsSelected = isSelected;
            IsEnabled = isEnabled;
        }
        public int AutoID
        { get; set; }
        public string CrewID
        { get; set; }

        public string EmpID
        { get; set; }
        public string EmpName
        { get; set; }
        public string Display { get; set; }

        private bool _isSelected;
        /// <summary>
        /// The setter raises PropertyChanged even when the value does not change. The constructor's
        /// assignment also raises it, but no handler is attached yet, so nothing happens.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public bool Standown
        { get; set; }
        public string RoleCode
        { get; set; }
        public string RoleCodeDesc
        { get; set; }
        public decimal HigherDutiesRate
        { get; set; }
        public string TILCode
        { get; set; }
        public string TILCodeDesc
        { get; set; }
        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    public class CrewTimeDetailsListView : System.ComponentModel.INotifyPropertyChanged
    {
        public CrewTimeDetailsListView(int crewTimeDetailID, int CrewTimeCardID, string description, string hours)
        {
            CrewTimeDetailID = crewTimeDetailID;
            // The parameter has the same name as the property, so this. is required; without it
            // the parameter would be assigned to itself and the property would stay 0.
            this.CrewTimeCardID = CrewTimeCardID;
            Description = description;
            Hours = hours;
        }

        public int CrewTimeDetailID
        { get; set; }

        public int CrewTimeCardID
        { get; set; }

        public string Description
        { get; set; }
        public string Hours
        { get; set; }

        /// <summary>
        /// The constructor does not set delete, location or TimeDate, so they start as false, null
        /// and DateTime.MinValue until assigned.
        /// </summary>
        public bool delete
        { get; set; }


        public string location
        { get; set; }

        public DateTime TimeDate
        { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
