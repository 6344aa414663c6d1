/*
 * Login page that drives a four-box PIN entry and hands the login itself to a bound
 * LoginViewModel. The name constructor greets the user and wires each box so one typed character
 * moves focus forward, extra characters are cut to the last one typed, and clearing boxes two to
 * four moves focus back. Either the login button or completing the fourth box runs the view
 * model's login command and shows its result phrase when login fails.
 */
using TimeEntryV3.ViewModels;
using TimeEntryV3.Resources;


namespace TimeEntryV3.Views;

public partial class LoginPage : ContentPage
{	
	public LoginPage()
	{
	InitializeComponent();
	}
	
	public LoginPage(string UserName)
	{
	InitializeComponent();
	LoginTitle.Text="Welcome "+UserName;
	// Only this constructor attaches the PIN handlers, so the parameterless one gives no
	// auto-advance.
	a1.TextChanged += Pin_TextChanged1;
	a2.TextChanged += Pin_TextChanged2;
	a3.TextChanged += Pin_TextChanged3;
	a4.TextChanged += Pin_TextChanged4;
	}
	
	protected override void OnAppearing()
	{
		base.OnAppearing();
		
		a1.Focus();
		
		
	}
	
	private void Pin_TextChanged1(object sender, TextChangedEventArgs e)
	{
		if(a1.Text.Length==1)
		a2.Focus();
		
		// Typing into a filled box gives two characters, e.g. "57"; keeping the last leaves "7",
		// and that assignment raises TextChanged again with length 1.
		if(a1.Text.Length>1)
		{
			var lastChar=a1.Text[a1.Text.Length-1].ToString();
			a1.Text=lastChar;
		}
	}
	
	private void Pin_TextChanged2(object sender, TextChangedEventArgs e)
	{
		if(a2.Text.Length==1)
		a3.Focus();
		
		if(a2.Text.Length>1)
		{
			var lastChar=a2.Text[a2.Text.Length-1].ToString();
			a2.Text=lastChar;
		}
		if(a2.Text.Length==0)
		a1.Focus();
	}
	private void Pin_TextChanged3(object sender, TextChangedEventArgs e)
	{
		if(a3.Text.Length==1)
		a4.Focus();
		
		if(a3.Text.Length>1)
		{
			var lastChar=a3.Text[a3.Text.Length-1].ToString();
			a3.Text=lastChar;
		}
		if(a3.Text.Length==0)
		a2.Focus();
	}
	private void Pin_TextChanged4(object sender, TextChangedEventArgs e)
	{
		if(a4.Text.Length==1)
		BtnLogin.Focus();
		
		if(a4.Text.Length>1)
		{
			var lastChar=a4.Text[a4.Text.Length-1].ToString();
			a4.Text=lastChar;
		}
		if(a4.Text.Length==0)
		a3.Focus();
		
	}
	
	private void Button_Clicked(object sender, EventArgs e)
	{
		
		LoginViewModel viewModel = BindingContext as LoginViewModel;
		// IsLoginSuccess is read as soon as Execute returns.
		viewModel.Logincommand.Execute(null);
		
		if(viewModel.IsLoginSuccess==false)
		{
			DisplayAlert(MessageTitle.Notification,viewModel.LoginResultPhase,"Ok");
		}
	
	}
	
	
	private void Password_Completed(object sender, EventArgs e)
	{

		
	}
	
	
	
	private void A4_Completed(object sender, EventArgs e)
	{
		LoginViewModel viewModel = BindingContext as LoginViewModel;
		viewModel.Logincommand.Execute(null);
		
		if(viewModel.IsLoginSuccess==false)
		{
			DisplayAlert(MessageTitle.Notification,viewModel.LoginResultPhase,"Ok");
		}
		
	}
	
	private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
	{
		// Replaces the whole main page instead of pushing onto navigation.
		Application.Current.MainPage = new RegisterEmailPage(true);
	}
}
