/*
 * Drives a master-data sync from a button press. It runs the view model's selection, connectivity
 * and active-user checks in order, and shows an alert and stops at the first one that fails. Next
 * it calls a start-log step, syncs each selected master one at a time with progress text, and
 * calls a completion-log step. The view model's ISCancelled flag is set by the cancel button, by a
 * second back press, or when the page disappears. IsBusy blocks the log toolbar item while the
 * sync is running.
 */
using TimeEntryV3.Models;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

public partial class SyncMasterPage : ContentPage
{
    /// <summary>
    /// Time of the last back press in milliseconds; because it starts at zero, the first press is
    /// outside the five-second window.
    /// </summary>
    private long lastPress = 0;
    public SyncMasterPage()
    {
        InitializeComponent();
    }
    private async void Button_Clicked(object sender, EventArgs e)
    {
        var vm = this.BindingContext as SyncMasterViewModel;
        vm.ISCancelled = false;
        vm.IsBusy = true;
        vm.ActivityMsg = "   Checking Selection...";

        await vm.CheckSelectionTask();
        if (!vm.IsSelected)
        {
            await DisplayAlert(MessageTitle.Error, vm.SelectedResultPhase, "Ok");
            vm.IsBusy = false;
            return;
        }

        vm.ActivityMsg = "   Connecting cloud...";
        await vm.CheckInternetTask();
        if (!vm.IsOnline)
        {
            await DisplayAlert(MessageTitle.Error, vm.OnlineResultPhase, "Ok");
            vm.IsBusy = false;
            return;
        }

        vm.ActivityMsg = "   Verifying...";
        await vm.CheckActiveUserTask();
        if (!vm.IsActiveUser)
        {
            await DisplayAlert(MessageTitle.Error, vm.ActiveUserResultPhase, "Ok");
            vm.IsBusy = false;
            return;
        }
        vm.ActivityMsg = "   Syncing...";
        // Deferred query: Count() re-evaluates it on each loop pass, so the progress total follows
        // the current IsSelected flags.
        var selectedList = vm.MastersList.Where(x => x.IsSelected == true);
        await vm.SyncLogTask();

        var ct = 1;
        // Success is preset before the loop, so the check after it fails only if the loop or the
        // log completion changes IsSynced.
        vm.IsSynced = true;
        vm.SyncResultPhase = "Sync process sucessfully completed";
        foreach (var item in selectedList) {
            vm.ActivityMsg =  "   Syncing "+ct +" of "+selectedList.Count();
            await vm.SyncSingleMasterTask(item.MasterName, item.MasterDisplayName);
            ct += 1;
        }
        await vm.SyncLogCompleteTask();

        if (!vm.IsSynced)
        {
            await DisplayAlert(MessageTitle.Error, vm.SyncResultPhase, "Ok");
            vm.IsBusy = false;
            return;
        }

        vm.IsBusy = false;
        await DisplayAlert(MessageTitle.Information, vm.SyncResultPhase, "OK");

    }
    private void Button_Clicked_1(object sender, EventArgs e)
    {
        (this.BindingContext as SyncMasterViewModel).ISCancelled = true;
        this.Navigation.PopAsync();
    }
    protected override bool OnBackButtonPressed()
    {
        long currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        // Example: a press at 10000 ms after one at 7000 ms is a 3000 ms gap, so it cancels and
        // goes back; a press at 13000 ms shows the toast again.
        if (currentTime - this.lastPress > 5000)
        {
            DependencyService.Get<IToast>().Show("Press back again to to stop the process");
            this.lastPress = currentTime;
        }
        else
        {
            (this.BindingContext as SyncMasterViewModel).ISCancelled = true;
            return base.OnBackButtonPressed();
        }
        // Returning true consumes the first press, so the page stays open.
        return true;
    }
    protected override void OnDisappearing()
    {
        var vm = this.BindingContext as SyncMasterViewModel;
        vm.ISCancelled = true;
        base.OnDisappearing();
    }
    private void ToolbarItem_Activated(object sender, EventArgs e)
    {
        var vm = this.BindingContext as SyncMasterViewModel;
        // The log page opens only when no sync is running.
        if (!vm.IsBusy)
        {
            this.Navigation.PushAsync(new SyncLog());
        }
    }
}
