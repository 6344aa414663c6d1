/*
 * Lists crew time cards from the CrewTimeBookingViewModel that serves as binding context, filtered
 * by search text. On appearing it reloads the cards through the view model, and ShowCards filters
 * them into the list view; search edits and deletes run that filter again. Adding requires a
 * selected crew code and opens CrewTimeCardPage2 for today with a true flag, while picking a row
 * opens it for that card's date and crew with false.
 */
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.ViewModels;
namespace TimeEntryV3.Views.Crew_Functionality;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CrewBookingPage : ContentPage
{
	public CrewBookingPage()
	{
		InitializeComponent();
		
	}
	private void fabBtnAddDetail_Clicked(object sender, EventArgs e)
	{
		CrewTimeBookingViewModel obj = this.BindingContext as CrewTimeBookingViewModel;
		if (string.IsNullOrEmpty(obj.SelectedCrewCodeID))
		{
			DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "Please select the Crew", "OK");
			return;
		}
		// DateTime.Now.Date drops the time of day, so the new entry page starts at midnight of
		// today.
		Navigation.PushAsync(new CrewTimeCardPage2(DateTime.Now.Date,obj.SelectedCrewCodeID,obj.SelectedCrewDesc,true));
	}
	private void Search_TextChanged(object sender, TextChangedEventArgs e)
	{
		ShowCards();
	}
	/// <summary>
	/// Filters the view model's current cards case-insensitively by the search text into a snapshot
	/// list, so it runs again wherever the cards are reloaded: after a delete and on appearing.
	/// </summary>
	private void ShowCards()
	{
		var listcrew = (this.BindingContext as CrewTimeBookingViewModel).CrewTimeCardsList;
		// A null search text counts as empty, which matches every card, so the full list shows.
		lvCrewTimeCards.ItemsSource = listcrew.Where(x => x.Display.ToLower().Contains((search.Text ?? "").ToLower())).ToList();
	}
	private void Button_Clicked(object sender, EventArgs e)
	{
		// The search page gets this page's view model instance itself.
		Navigation.PushAsync(new SearchBarPage(this.BindingContext as CrewTimeBookingViewModel, "Crew Code"));
	}

	private async void BtnDelete_Clicked(object sender, EventArgs e)
	{
		var btn = sender as Button;
		// Each row button's binding context is its card item; any other context is ignored.
		var objCrew = btn.BindingContext;
		if (objCrew is CrewTimeCardListView)
		{
			int crewTimeCardID = (objCrew as CrewTimeCardListView).CrewTimeCardID;
			if (await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "Are you sure you want to delete the crew Entry", "Yes", "No"))
			{
				(this.BindingContext as CrewTimeBookingViewModel).DeleteCrewTimeCardCommand.Execute(crewTimeCardID);
				ShowCards();
			}
		}
	}

	private void LvCrewTimeCards_ItemSelected(object sender, SelectedItemChangedEventArgs e)
	{
		// ItemSelected also fires when the selection is cleared, giving a null item.
		if (e.SelectedItem == null)
			return;
		var vm = this.BindingContext as CrewTimeBookingViewModel;
		var CrewTimeCardID = (e.SelectedItem as CrewTimeCardListView).CrewTimeCardID;
		var ClockInDate = (e.SelectedItem as CrewTimeCardListView).ClockInDate;
		var CrewID = (e.SelectedItem as CrewTimeCardListView).CrewID;
		var crewDescription = (e.SelectedItem as CrewTimeCardListView).CrewDescription;
		Navigation.PushAsync(new CrewTimeCardPage2(ClockInDate, CrewID,crewDescription,false));

	}
	protected override void OnAppearing()
	{
		base.OnAppearing();
		var vm = this.BindingContext as CrewTimeBookingViewModel;
		// The reload must come before ShowCards, which filters whatever list the view model holds.
		vm.GetCrewTimeCard();
		ShowCards();
	}
}
