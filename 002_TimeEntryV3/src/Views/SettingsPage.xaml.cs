/*
 * Keeps app-wide login and device values in static Session properties that any code can read or
 * write, and loads the settings page from its compiled XAML with no further logic.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TimeEntryV3.Views;

public static class Session {
	public static string Company { get; set; }

	public static string CompanyName { get; set; }

	public static string SiteID { get; set; }

	public static string SiteName { get; set; }

	public static string UserID { get; set; }

	public static string UserName { get; set; }

	public static string EmpID { get; set; }

	public static string EmpName { get; set; }

	public static string BaseEmpID { get; set; }

	/// <summary>
	/// Holds DateTime.MinValue until assigned, and the string properties start as null.
	/// </summary>
	public static DateTime LastSyncDate { get; set; }

	public static string DeviceUniqueID { get; set; }
}

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SettingsPage : ContentPage {
	public SettingsPage() {
		InitializeComponent();
	}
}
