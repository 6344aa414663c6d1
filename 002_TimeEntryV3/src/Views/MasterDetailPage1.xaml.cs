/*
 * Drives a flyout shell whose menu list chooses what the detail area shows. The constructor hooks
 * the menu's selection event and starts on a weekly time view inside a navigation stack. Each
 * selection replaces that stack, pushes onto it, or, for log-out, swaps the application's root
 * page, and then clears the selection. Property changes on this page copy the session's employee
 * name onto the menu page.
 */
using System.Diagnostics.CodeAnalysis;

namespace TimeEntryV3.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MasterDetailPage1 : FlyoutPage
{
    public MasterDetailPage1()
    {
        InitializeComponent();

        MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        // Set initial displayed page
        Detail = new NavigationPage(new TimeWeeklyView());
    }

    void EmployeeID_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {

    }

    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        {
            // Update the label with the new value
            if (MasterPage != null)
            {
                // Runs on every property change of this page, including the Detail and IsPresented
                // assignments below, and skips the copy while MasterPage is still null.
                MasterPage.EmployeeID = Session.EmpName; // Property change we want to capture
            }

        }
    }

    void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        var item = e.SelectedItem as MasterDetailPage1MenuItem;
        // This check is also reached when the selection is cleared at the end of this method,
        // because that raises the event again with a null item.
        if (item == null)
            return;
        
        if(item.Id == 0)
        {
            this.Detail = new NavigationPage(new TimeWeeklyView());
            IsPresented = false;
        }

        if (item.Id == 1) // Switch Company
        {
            // The top page is popped before the push, so with a root-only stack the push adds one
            // page, and a later choice replaces that page instead of stacking on it.
            this.Detail.Navigation.PopAsync();
            this.Detail.Navigation.PushAsync(new SwitchCompanyPage());
            IsPresented = false;
        }

        if (item.Id == 2) //PROCESSING SYNC BUTTON 
        {
            this.Detail.Navigation.PopAsync();
            this.Detail.Navigation.PushAsync(new SyncMasterPage());
            IsPresented = false;
        }
        if (item.Id == 3) //Submit data
        {
            this.Detail.Navigation.PushAsync(new SubmitPage());
            IsPresented = false;
        }
        if (item.Id == 4) //Home page
        {
            this.Detail = new NavigationPage(new HomePage());
            IsPresented = false;
        }
        if (item.Id == 5) //Switch Employee
        {
            this.Detail.Navigation.PopAsync();
            this.Detail.Navigation.PushAsync(new SwitchEmployeePage());
            IsPresented = false;
        }
        if (item.Id == 6) // Crew Booking
        {
            this.Detail.Navigation.PopAsync();
            this.Detail.Navigation.PushAsync(new Crew_Functionality.CrewBookingPage());
            this.IsPresented = false;
        }
        if (item.Id == 7) //Log out
        {
            Application.Current.MainPage = new LoginPage(Session.UserName);
        }

        MasterPage.ListView.SelectedItem = null;
    }
}
