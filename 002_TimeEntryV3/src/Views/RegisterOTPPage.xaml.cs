/*
 * Runs a four-box one-time-code screen in which each box keeps a single character. Text-change
 * handlers move focus forward when a box fills, and boxes two to four move it back when emptied.
 * Both constructors apply the same styling, and only the second sets the LoginViewModel binding
 * context that the button handler reads. On click, if the fourth box has text, the view model's
 * validation command runs and the page either shows its message or swaps the app's main page for
 * the PIN registration page, passing the same view model on; otherwise every box is cleared.
 */
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RegisterOTPPage : ContentPage
{
    public RegisterOTPPage()
    {
        InitializeComponent();
        Color AppColor = Colors.Black;
        this.BackgroundColor = Colors.White;
        BGTheme.Source = "Splashlogo.png";
        lblPasscode.Text = "Verify PIN";
        lblPasscode.TextColor = AppColor;
        lblPasscode.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP1.TextColor = AppColor;
        OTP1.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP2.TextColor = AppColor;
        OTP2.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP3.TextColor = AppColor;
        OTP3.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP4.TextColor = AppColor;
        OTP4.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        BtnTest.Text = "Verify";
        BtnTest.CustomBorderColor = Colors.Black;
        BtnTest.CustomBackgroundColor = Color.FromArgb("#004b85");
        BtnTest.Text = "Register";
        BtnTest.TextColor = Colors.White;
        BtnTest.CustomBorderRadius = 30;
        BtnTest.CustomBorderWidth = 3;
        BtnTest.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
    }

    /// <summary>
    /// Styling matches the parameterless constructor; the binding context set here is what
    /// BtnTest_Clicked casts back to LoginViewModel.
    /// </summary>
    public RegisterOTPPage(TimeEntryV3.ViewModels.LoginViewModel loginViewModel)
    {
        InitializeComponent();
        this.BindingContext = loginViewModel;
        Color AppColor = Colors.Black;
        this.BackgroundColor = Colors.White;
        BGTheme.Source = "Splashlogo.png";
        lblPasscode.Text = "Verify PIN";
        lblPasscode.TextColor = AppColor;
        lblPasscode.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP1.TextColor = AppColor;
        OTP1.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP2.TextColor = AppColor;
        OTP2.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP3.TextColor = AppColor;
        OTP3.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        OTP4.TextColor = AppColor;
        OTP4.FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        BtnTest.Text = "Verify";
        BtnTest.CustomBorderColor = Colors.Black;
        BtnTest.CustomBackgroundColor = Color.FromArgb("#004b85");
        BtnTest.Text = "Register";
        BtnTest.TextColor = Colors.White;
        BtnTest.CustomBorderRadius = 30;
        BtnTest.CustomBorderWidth = 3;
        BtnTest.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Puts the cursor in the first box so typing starts at the beginning of the code.
        OTP1.Focus();
    }

    /// <summary>
    /// If the box holds "5" and the user types "7", the text becomes "57", so it is cut back to
    /// "7". That new value raises this handler again with length 1, which then moves focus to box
    /// two.
    /// </summary>
    private void Pin_TextChangeda1(object sender, TextChangedEventArgs e)
    {
        if (OTP1.Text.Length == 1)
        {
            //Move Cursor To Next Entry 
            OTP2.Focus();
            PINValidate();
        }
        if (OTP1.Text.Length > 1)
        {
            //Get Last Char Entered By User 
            string LastChar = OTP1.Text[OTP1.Text.Length - 1].ToString();
            //Display the last char on the screen 
            OTP1.Text = LastChar;

        }
    }
    /// <summary>
    /// Unlike box one, this box also sends focus back to the previous box when it becomes empty,
    /// for example after a backspace.
    /// </summary>
    private void Pin_TextChangeda2(object sender, TextChangedEventArgs e)
    {
        if (OTP2.Text.Length == 1)
        {
            //Move Cursor To Next Entry 
            OTP3.Focus();
            PINValidate();
        }
        if (OTP2.Text.Length > 1)
        {
            //Get Last Char Entered By User 
            string LastChar = OTP2.Text[OTP2.Text.Length - 1].ToString();
            //Display the last char on the screen 
            OTP2.Text = LastChar;

        }
        if (OTP2.Text.Length == 0)
        {
            OTP1.Focus();
        }
    }
    private void Pin_TextChangeda3(object sender, TextChangedEventArgs e)
    {
        if (OTP3.Text.Length == 1)
        {
            //Move Cursor To Next Entry 
            OTP4.Focus();
            PINValidate();
        }
        if (OTP3.Text.Length > 1)
        {
            //Get Last Char Entered By User 
            string LastChar = OTP3.Text[OTP3.Text.Length - 1].ToString();
            //Display the last char on the screen 
            OTP3.Text = LastChar;

        }
        if (OTP3.Text.Length == 0)
        {
            OTP2.Focus();
        }
    }
    /// <summary>
    /// There is no fifth box, so filling this one only runs PINValidate.
    /// </summary>
    private void Pin_TextChangeda4(object sender, TextChangedEventArgs e)
    {
        if (OTP4.Text.Length == 1)
        {
            PINValidate();
        }
        if (OTP4.Text.Length > 1)
        {
            //Get Last Char Entered By User 
            string LastChar = OTP4.Text[OTP4.Text.Length - 1].ToString();
            //Display the last char on the screen 
            OTP4.Text = LastChar;

        }
        if (OTP4.Text.Length == 0)
        {
            OTP3.Focus();
        }
    }
    /// <summary>
    /// When all four boxes hold text, focus ends on the last box, even if a handler has just moved
    /// it elsewhere; otherwise this does nothing.
    /// </summary>
    private void PINValidate()
    {
        if (OTP1.Text != null &&
            OTP1.Text != string.Empty &&
            OTP2.Text != null &&
            OTP2.Text != string.Empty &&
            OTP3.Text != null &&
            OTP3.Text != string.Empty &&
            OTP4.Text != null &&
            OTP4.Text != string.Empty)
        {
            OTP4.Focus();
        }
    }
    private void BtnTest_Clicked(object sender, EventArgs e)
    {
        // Only the fourth box is checked here, since the focus chain fills the boxes in order.
        if (OTP4.Text != null && OTP4.Text != string.Empty)
        {
            LoginViewModel vm = this.BindingContext as LoginViewModel;
            // IsValidOTP and OTPResultPhase are read as soon as Execute returns, so they hold
            // whatever the command set by then.
            vm.ValidateOTPCommand.Execute(null);
            if (!vm.IsValidOTP)
            {
                DisplayAlert(MessageTitle.Notification, vm.OTPResultPhase, "Ok");
            }
            else if (vm.IsValidOTP)
            {
                // Replaces the whole main page instead of pushing onto a navigation stack, and
                // hands the same view model over so the entered state carries forward.
                Application.Current.MainPage = new RegisterPINPage(this.BindingContext as LoginViewModel);
            }
        }
        else
        {
            DependencyService.Get<IToast>().Show("Please Enter Valid OTP");
            // Clearing boxes two to four raises their handlers, which step focus backwards; the
            // final Focus call leaves the cursor in box one.
            OTP4.Text = string.Empty;
            OTP2.Text = string.Empty;
            OTP3.Text = string.Empty;
            OTP1.Text = string.Empty;
            OTP1.Focus();
        }
    }
}
