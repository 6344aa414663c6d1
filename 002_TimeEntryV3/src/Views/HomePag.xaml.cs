/*
 * A tabbed page that lists time cards and time details, reloads both lists whenever it appears,
 * and opens pages for adding either kind from its toolbar.
 */
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

public partial class HomePag : TabbedPage
{

    public HomePag()
	{
		InitializeComponent();

	}
    public HomePag(string contactID)
	{
		InitializeComponent();
		// Only this constructor sets a binding context, passing the page's own navigation along
		// with the contact ID.
		BindingContext = new HomePageModel(Navigation,contactID);
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Fresh queries on each appearance make entries added on the pushed pages show up after
        // navigating back.
        TimeCardRepository timeCardRepository = new TimeCardRepository();
        ItemsListView.ItemsSource = timeCardRepository.GetAllContactsData();
        DatabaseRepositary<TimeDetails> timeDetailsRepository = new DatabaseRepositary<TimeDetails>();        
        TimeDetailsListView.ItemsSource = timeDetailsRepository.GetAllContactsData();
    } 
	void ToolbarItem_Activated(System.Object sender, System.EventArgs e)
    {
        Navigation.PushAsync(new AddTimeCard());
    }
    void ToolbarItem_Activated_1(System.Object sender, System.EventArgs e)
    {
        Navigation.PushAsync(new AddTimeDetails());
    }
}
