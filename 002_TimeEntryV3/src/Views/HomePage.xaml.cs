using System;
using Microsoft.Maui.Controls;

namespace TimeEntryV3.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HomePage : ContentPage
{
    public HomePage()
    {
        InitializeComponent();
    }

    // Event handlers for the tap gesture events
    public void SwitchCompany_Tapped(object sender, EventArgs e)
    {
        // Tiles push onto this page's stack, which requires HomePage to be hosted in a
        // NavigationPage.
        Navigation.PushAsync(new SwitchCompanyPage());
    }

    public void AddTimeCard_Tapped(object sender, EventArgs e)
    {
        // Bound to the Log Out tile. Replacing MainPage rather than pushing drops the whole
        // navigation stack, so Back cannot return here; the current Session.UserName is handed to
        // the sign-in page, as the menu's Log Out does.
        Microsoft.Maui.Controls.Application.Current.MainPage = new LoginPage(Session.UserName);
    }

    public void ViewTimedDetail_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new TimeWeeklyView());
    }

    public void SyncMaster_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new SyncMasterPage());
    }

    public void SubmitData_Tapped(object sender, EventArgs e)
    {
        Navigation.PushAsync(new SubmitPage());
    }

    private void Button_Clicked(object sender, EventArgs e)
    {

    }

    private void Button_Clicked_1(object sender, EventArgs e)
    {

    }

    private void Button_Clicked_2(object sender, EventArgs e)
    {

    }
}
