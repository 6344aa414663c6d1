/*
 * Lets the user cancel or confirm a time-entry submission. The confirm handler gets its
 * SubmitDataViewModel from the binding context and awaits the submit task. It then reads
 * IsSubmitted and SubmitResultPhase to show the failure message and stay, or a success alert
 * before popping back.
 */
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Resources;

namespace TimeEntryV3.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SubmitPage : ContentPage {
	public SubmitPage() {
		InitializeComponent();
	}

	void Button_Clicked(System.Object sender, System.EventArgs e) {
		this.Navigation.PopAsync();
	}

	async void Button_Clicked_1(System.Object sender, System.EventArgs e) {
		SubmitDataViewModel submitVM = this.BindingContext as SubmitDataViewModel;

		submitVM.IsBusy = true;
		await submitVM.SubmitDataTask();

		//Submit Failed!
		if(submitVM.IsSubmitted == false) {
			await DisplayAlert(MessageTitle.Notification, submitVM.SubmitResultPhase, "Ok");
			// On failure the busy flag stays set until the alert is dismissed.
			submitVM.IsBusy = false;
			return;
		}

		submitVM.IsBusy = false;
		await DisplayAlert(MessageTitle.Notification, "Time Entries submitted Successfully", "Ok");
		await Navigation.PopAsync();
	}
}
