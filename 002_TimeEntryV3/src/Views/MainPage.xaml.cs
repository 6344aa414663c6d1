/*
 * Code-behind for a content page whose constructor only loads its XAML layout.
 */
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

public partial class MainPage : ContentPage
{
	public MainPage()
	{
		InitializeComponent();
	}
}
