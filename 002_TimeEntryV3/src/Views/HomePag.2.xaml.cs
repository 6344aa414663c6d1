using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

public partial class HomePag : TabbedPage
{

    /// <summary>
    /// This constructor leaves BindingContext unset, so PageTitle bindings stay empty.
    /// </summary>
    public HomePag()
	{
		InitializeComponent();

	}
    public HomePag(string contactID)
	{
		InitializeComponent();
		BindingContext = new HomePageModel(Navigation,contactID);
	}

    /// <summary>
    /// Lists reload on every appearance, picking up entries added by AddTimeCard or AddTimeDetails
    /// after navigating back.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        TimeCardRepository databaseRepositary = new TimeCardRepository();
        ItemsListView.ItemsSource = databaseRepositary.GetAllContactsData();
        DatabaseRepositary<TimeDetails> TimeDetailsEntry = new DatabaseRepositary<TimeDetails>();        
        TimeDetailsListView.ItemsSource = TimeDetailsEntry.GetAllContactsData();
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
