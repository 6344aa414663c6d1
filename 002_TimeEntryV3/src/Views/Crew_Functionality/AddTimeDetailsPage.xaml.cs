/*
 * Opens a search page for either time type or indirect type, handing it this tabbed page's view
 * model.
 */
using TimeEntryV3.ViewModels;


namespace TimeEntryV3.Views.Crew_Functionality;

public partial class AddTimeDetailsPage : TabbedPage
{
    private void Button_Clicked_7(object sender, EventArgs e)
    {
        // The cast passes null when the binding context is of another type.
        Navigation.PushAsync(new SearchBarPage(BindingContext as CrewTimeDetailsViewModel, "Time Type"));
    }

    private void Button_Clicked_8(object sender, EventArgs e)
    {
        Navigation.PushAsync(new SearchBarPage(BindingContext as CrewTimeDetailsViewModel, "Indirect Type"));
    }
}
