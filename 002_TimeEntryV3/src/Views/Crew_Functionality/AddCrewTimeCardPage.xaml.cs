/*
 * Edits the employees on one crew time card by handing each page event to the
 * CrewEmployeeViewModel found in BindingContext. The card-ID constructor stores the card ID on the
 * view model and loads its employees. Saving, filtering and tapping keep the list and the details
 * form in step. The search buttons open SearchBarPage with this same view model instance. Readying
 * the card validates it, asks for confirmation, runs the ready command and then returns to the
 * navigation root.
 */
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views.Crew_Functionality;

public partial class AddCrewTimeCardPage : ContentPage
{
	public AddCrewTimeCardPage()
	{
		InitializeComponent();
    }

    public AddCrewTimeCardPage(string CrewID, int currentTimeCardID)
    {
        InitializeComponent();
        // InitializeComponent must run first, because the view model is read from the
        // BindingContext it sets up.
        var vm = BindingContext as CrewEmployeeViewModel;
        // The stored ID is reused later by the post-save reload and by the card-details page.
        vm.CurrentCrewCardID = currentTimeCardID;

        vm.GetEmployeeList(currentTimeCardID);
    }

    void ToolbarItem_Activated(System.Object sender, System.EventArgs e)
    {
        var vm = BindingContext as CrewEmployeeViewModel;

        // When the view model reports the card as not editable, the save toolbar does nothing.
        if (vm.IsEditable)
        {
            vm.SaveCrewEmployeeDetailsCommand.Execute(null);
            // The list is reloaded after the save and then filtered again, so the shown
            // ItemsSource holds the saved data under the current search text.
            vm.GetEmployeeList(vm.CurrentCrewCardID);
            ShowEmployees();
        }
    }

    void Search_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        ShowEmployees();
    }

    /// <summary>
    /// Filtering replaces ItemsSource with a copy of the view model's current list under the
    /// search text, so it runs again after the list is reloaded; clearing the search restores
    /// every employee.
    /// </summary>
    void ShowEmployees()
    {
        var list = (BindingContext as CrewEmployeeViewModel).CrewEmployeeList;
        CrewListView.ItemsSource = list.Where(x => x.Display.ToLower().Contains((search.Text ?? "").ToLower())).ToList();
    }

    void CrewListView_ItemTapped(System.Object sender, Microsoft.Maui.Controls.ItemTappedEventArgs e)
    {
        (BindingContext as CrewEmployeeViewModel).FillEmployeeDetails(e.Item as CrewEmployeeListView);
    }

    void btnRoleSearch_Clicked(System.Object sender, System.EventArgs e)
    {
        CrewEmployeeViewModel vm = BindingContext as CrewEmployeeViewModel;
        // With no employee selected, the role search receives an empty ID.
        string selectedEmpID = string.Empty;
        if (vm.SelectedEmployeeItem != null)
        {
            selectedEmpID = vm.SelectedEmployeeItem.EmpID;
        }
        this.Navigation.PushAsync(new SearchBarPage(BindingContext as CrewEmployeeViewModel, "Role Code", selectedEmpID));
    }

    void btnTILSearchClicked(System.Object sender, System.EventArgs e)
    {
        this.Navigation.PushAsync(new SearchBarPage(BindingContext as CrewEmployeeViewModel, "TIL Code", ""));
    }

    void Switch_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // PropertyChanged fires for every bound property, so only a change to the toggle state
        // triggers a save.
        if (e.PropertyName == "IsToggled")
        {
            (BindingContext as CrewEmployeeViewModel).SaveToggleButtonCommand.Execute(null);
        }
    }

    void BtnCardDetails_Clicked(System.Object sender, System.EventArgs e)
    {
        var vm = BindingContext as CrewEmployeeViewModel;

        this.Navigation.PushAsync(new Views.Crew_Functionality.CrewTimeCardDetailPage(vm.CurrentCrewCardID));
    }

    void BtnEditCard_Clicked(System.Object sender, System.EventArgs e)
    {
        this.Navigation.PopAsync();
    }

    async void ToolReady_Activated(System.Object sender, System.EventArgs e)
    {
        var vm = BindingContext as CrewEmployeeViewModel;
        if (vm.IsEditable)
        {
            vm.ValidateReadyTimeCardCommand.Execute(null);

            // Results are read back from the view model's flags and message properties rather than
            // returned by the commands.
            if (!vm.IsValidReady)
            {
                await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Error, vm.IsValidResultPhase, "Ok");
            }
            else
            {
                // Answering "No" leaves the card as it was.
                if (await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "This process is not reversible. Are you sure you want to continue", "Yes", "No"))
                {
                    vm.ReadyTimeCardCommand.Execute(null);

                    if (!vm.IsCTCSaved)
                    {
                        await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Error, vm.SaveCTCResultPhase, "Ok");
                    }
                    else
                    {
                        // The log message is shown only when it is non-empty; either way the page
                        // then pops to the root.
                        if (vm.CrewLogMessage != string.Empty)
                        {
                            await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Information, vm.CrewLogMessage, "Ok");
                        }
                        await Navigation.PopToRootAsync();
                    }
                }
            }
        }
    }
}
