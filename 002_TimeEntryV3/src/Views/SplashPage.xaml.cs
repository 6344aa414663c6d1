/*
 * Shows a themed splash screen, then picks the first real page. After a two-second pause, it
 * deletes the local database file on the first launch after install. It then reads the stored
 * users and opens login for the first stored user name, or email registration otherwise.
 */
using TimeEntryV3.Resources;
using TimeEntryV3.Services;

namespace TimeEntryV3.Views;

public partial class SplashPage : ContentPage {
	public SplashPage() {
		InitializeComponent();
		this.BackgroundColor = StyleConfig.ThemeBgColor;
		this.ImgSplash.Source = "Splashlogo.png";
		lblCopyRights.Text = UIConstants.CopyRights;
		lblCopyRights.TextColor = StyleConfig.ThemeFontColor;
		lblCopyRights.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
	}

	protected override async void OnAppearing() {
		base.OnAppearing();

		await Task.Delay(2000);

		// Runs at most once per install, because the check also clears its own flag.
		if(IsFirstRunAfterInstallation()) {
			ClearSQLiteData();
		}

		DatabaseRepositary<Models.Users> dbc = new DatabaseRepositary<Models.Users>();
		List<Models.Users> listUserObj = dbc.GetAllContactsData();
		// Only the first row is used, and a missing user or a null name both lead to registration.
		if(listUserObj.Count > 0) {
			var Name = listUserObj.FirstOrDefault().UserName;
			if(Name != null) {
				Application.Current.MainPage = new LoginPage(Name);
			}
			else {
				Application.Current.MainPage = new RegisterEmailPage(false);
			}
		}
		else {
			Application.Current.MainPage = new RegisterEmailPage(false);
		}

	}

	public bool IsFirstRunAfterInstallation() {
		bool firstRun = Preferences.Get("IsFirstRun", true);
		if(firstRun) {
			Preferences.Set("IsFirstRun", false);
		}
		return firstRun;
	}


	public void ClearSQLiteData() {
		string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TimeEntry.db");
		if(File.Exists(dbPath)) {
			File.Delete(dbPath);
		}
	}

}
