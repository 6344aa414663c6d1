/*
 * Code-behind for a page that switches company and site: the switch button runs the view model's
 * switch command and closes the page only when a company-site item is selected, while the other
 * button simply returns.
 */
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

public partial class SwitchCompanyPage : ContentPage
{
    public string CurrentCompany;
    public string CurrentSite;

    public SwitchCompanyPage()
	{
		InitializeComponent();	
    }

    protected override void OnAppearing()
    {
    }


    private void Button_Clicked(object sender, EventArgs e)
    {

    }

    private void SwitchButton_Clicked(object sender, EventArgs e)
    {
        var vm = BindingContext as SwitchCompanyViewModel;
        var item = vm.SelectedCompanySiteItem;  
        // With no selection nothing runs and the page stays open, so the user must pick an item
        // first.
        if(item != null)
        {
            vm.SwitchCompanyCommand.Execute(null);
            Navigation.PopAsync();
        }
    }

    private void Button_Clicked_1(object sender, EventArgs e)
    {
        // Leaves the page without executing the switch command.
        Navigation.PopAsync();
    }
}
