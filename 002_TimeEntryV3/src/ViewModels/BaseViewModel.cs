/*
 * Gives view models a shared PropertyChanged event for UI binding, plus login and site fields.
 * Company and SiteID have no storage of their own and read and write through companySite, so it
 * must be set before either is touched.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;


namespace TimeEntryV3.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        public TimeEntryV3.Models.CompanySite companySite;
        public INavigation _navigation;
        public string Company
        {
            get { return companySite.Company; }
            set { companySite.Company = value;
                OnPropertyChanged("Company");
            }
        }
        public string SiteID
        {
            get { return companySite.SiteID; }
            set { companySite.SiteID = value;
                OnPropertyChanged("SiteID");
            }
        }
        /// <summary>
        /// These auto-properties raise no notification, so a binding will not see later changes to
        /// them.
        /// </summary>
        public string Emaila { get; set; }
        public string Password { get; set; }
        private string _loginMessage;

        public string LoginMessage
        {
            get => _loginMessage;
            set
            {
                _loginMessage = value;
                OnPropertyChanged("LoginMessage");
            }
        }
        public string PageTitle { get; set; }
        /// <summary>
        /// When called with no argument, CallerMemberName supplies the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null check skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
