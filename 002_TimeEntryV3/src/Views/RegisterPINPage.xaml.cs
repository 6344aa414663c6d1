/*
 * Lets the user create a PIN by typing it twice into two rows of four one-character entries
 * (nPIN1–4 for the new PIN, cPIN1–4 for the confirmation). Each entry's TextChanged handler keeps
 * one character, moves focus forward on input and back when cleared, then calls PINValidateC.
 * PINValidateC enables the register button only when the confirmation row is full and matches the
 * new row. On submit, the LoginViewModel held in BindingContext validates the PIN and then
 * registers it, in that order. On success the app's main page is replaced with a LoginPage for
 * that user.
 */
using TimeEntryV3.ViewModels;
using TimeEntryV3.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace TimeEntryV3.Views;

public partial class RegisterPINPage : ContentPage
{
    /// <summary>
    /// Styles the same controls as the other constructor but does not assign BindingContext.
    /// </summary>
    public RegisterPINPage()
    {
        InitializeComponent();

        // One color is applied as the text color of every label and entry below.
        var ThemeColor = Colors.Black;

        this.BackgroundColor = Colors.White;

        BGTheme.Source = ImageSource.FromFile("Splashlogo.png");

        lblNPasscode.Text = "Create New PIN";
        lblNPasscode.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        lblNPasscode.TextColor = ThemeColor;

        (nPIN1).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN1).TextColor = ThemeColor;

        (nPIN2).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN2).TextColor = ThemeColor;

        (nPIN3).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN3).TextColor = ThemeColor;

        (nPIN4).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN4).TextColor = ThemeColor;

        (cPIN1).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN1).TextColor = ThemeColor;

        (cPIN2).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN2).TextColor = ThemeColor;

        (cPIN3).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN3).TextColor = ThemeColor;

        (cPIN4).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN4).TextColor = ThemeColor;

        lblCPasscode.Text = "Confirm PIN";
        lblCPasscode.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        lblCPasscode.TextColor = ThemeColor;

        BtnConfirm.Text = "Confirm";
        BtnConfirm.CustomBorderColor = Colors.Black;
        BtnConfirm.CustomBackgroundColor = Color.FromArgb("#004b85");
        // This is the second assignment to BtnConfirm.Text, so the button shows "Register" rather
        // than "Confirm".
        BtnConfirm.Text = "Register";
        BtnConfirm.TextColor = Colors.White;
        BtnConfirm.CustomBorderRadius = 30;
        BtnConfirm.CustomBorderWidth = 3;
        BtnConfirm.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

    }

    /// <summary>
    /// Sets the view model as BindingContext so that BtnConfirm_Clicked can read it back and call
    /// its PIN and registration tasks.
    /// </summary>
    public RegisterPINPage(LoginViewModel loginViewModel)
    {
        InitializeComponent();
        BindingContext = loginViewModel;

        var ThemeColor = Colors.Black;

        this.BackgroundColor = Colors.White;

        BGTheme.Source = ImageSource.FromFile("Splashlogo.png");

        lblNPasscode.Text = "Create New PIN";
        lblNPasscode.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        lblNPasscode.TextColor = ThemeColor;

        (nPIN1).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN1).TextColor = ThemeColor;

        (nPIN2).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN2).TextColor = ThemeColor;

        (nPIN3).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN3).TextColor = ThemeColor;

        (nPIN4).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (nPIN4).TextColor = ThemeColor;

        (cPIN1).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN1).TextColor = ThemeColor;

        (cPIN2).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN2).TextColor = ThemeColor;

        (cPIN3).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN3).TextColor = ThemeColor;

        (cPIN4).FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        (cPIN4).TextColor = ThemeColor;

        lblCPasscode.Text = "Confirm PIN";
        lblCPasscode.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        lblCPasscode.TextColor = ThemeColor;

        BtnConfirm.Text = "Confirm";
        BtnConfirm.CustomBorderColor = Colors.Black;
        BtnConfirm.CustomBackgroundColor = Color.FromArgb("#004b85");
        BtnConfirm.Text = "Register";
        BtnConfirm.TextColor = Colors.White;
        BtnConfirm.CustomBorderRadius = 30;
        BtnConfirm.CustomBorderWidth = 3;
        BtnConfirm.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Starts entry at the first new-PIN box each time the page is shown. The bool returned by
        // Focus is discarded.
        _ = this.nPIN1.Focus();
    }


    //New PIN
    private void Pin_TextChangedb1(object sender, TextChangedEventArgs e)
    {
        // One character means a digit was just typed into an empty box, so focus advances to the
        // next box.
        if ((this.nPIN1).Text.Length == 1)
        {
            _ = this.nPIN2.Focus();
        }

        // Typing into a box that already holds a character gives two characters, and only the
        // newest one is kept. For example, "3" then typing "7" gives "37", which becomes "7".
        // Setting Text raises TextChanged again, and that second pass sees length 1.
        if ((this.nPIN1).Text.Length > 1)
        {
            string value = (this.nPIN1).Text[(this.nPIN1).Text.Length - 1].ToString();
            this.nPIN1.Text = value;
        }
        // Validation runs on every change in either row, so editing the new PIN after confirming
        // also turns the button off again.
        PINValidateC();
    }

    private void Pin_TextChangedb2(object sender, TextChangedEventArgs e)
    {

        if ((this.nPIN2).Text.Length == 1)
        {
            _ = this.nPIN3.Focus();
        }

        if ((this.nPIN2).Text.Length > 1)
        {
            string value = (this.nPIN2).Text[(this.nPIN2).Text.Length - 1].ToString();
            this.nPIN2.Text = value;
        }

        // An emptied box, for example after backspace, sends focus back to the previous box. nPIN1
        // has no such step because it is the first box.
        if ((this.nPIN2).Text.Length == 0)
        {
            _ = this.nPIN1.Focus();
        }
        PINValidateC();
    }

    private void Pin_TextChangedb3(object sender, TextChangedEventArgs e)
    {
        if ((this.nPIN3).Text.Length == 1)
        {
            _ = this.nPIN4.Focus();
        }

        if ((this.nPIN3).Text.Length > 1)
        {
            string value = (this.nPIN3).Text[(this.nPIN3).Text.Length - 1].ToString();
            this.nPIN3.Text = value;
        }

        if ((this.nPIN3).Text.Length == 0)
        {
            _ = this.nPIN2.Focus();
        }
        PINValidateC();
    }

    private void Pin_TextChangedb4(object sender, TextChangedEventArgs e)
    {
        if ((this.nPIN4).Text.Length == 1)
        {
            // The jump to the confirmation row requires all four new-PIN boxes to have non-null
            // Text.
            if ((this.nPIN1).Text != null && (this.nPIN2).Text != null && (this.nPIN3).Text != null && (this.nPIN4).Text != null)
            {
                _ = this.cPIN1.Focus();
            }
        }

        if ((this.nPIN4).Text.Length > 1)
        {
            string value = (this.nPIN4).Text[(this.nPIN4).Text.Length - 1].ToString();
            this.nPIN4.Text = value;
        }

        if ((this.nPIN4).Text.Length == 0)
        {
            _ = this.nPIN3.Focus();
        }
        PINValidateC();
    }
    //Confirm PIN
    private void Pin_TextChangedc1(object sender, TextChangedEventArgs e)
    {
        if ((this.cPIN1).Text.Length == 1)
        {
            _ = this.cPIN2.Focus();
        }

        if ((this.cPIN1).Text.Length > 1)
        {
            string value = (this.cPIN1).Text[(this.cPIN1).Text.Length - 1].ToString();
            this.cPIN1.Text = value;
        }
        PINValidateC();
    }

    private void Pin_TextChangedc2(object sender, TextChangedEventArgs e)
    {

        if ((this.cPIN2).Text.Length == 1)
        {
            _ = this.cPIN3.Focus();
        }

        if ((this.cPIN2).Text.Length > 1)
        {
            string value = (this.cPIN2).Text[(this.cPIN2).Text.Length - 1].ToString();
            this.cPIN2.Text = value;
        }

        if ((this.cPIN2).Text.Length == 0)
        {
            _ = this.cPIN1.Focus();
        }
        PINValidateC();
    }

    private void Pin_TextChangedc3(object sender, TextChangedEventArgs e)
    {
        if ((this.cPIN3).Text.Length == 1)
        {
            _ = this.cPIN4.Focus();
        }

        if ((this.cPIN3).Text.Length > 1)
        {
            string value = (this.cPIN3).Text[(this.cPIN3).Text.Length - 1].ToString();
            this.cPIN3.Text = value;
        }

        if ((this.cPIN3).Text.Length == 0)
        {
            _ = this.cPIN2.Focus();
        }
        PINValidateC();
    }

    private void Pin_TextChangedc4(object sender, TextChangedEventArgs e)
    {
        // The last confirmation box never moves focus forward. Submitting from it goes through
        // CPIN4_Completed instead.
        if ((this.cPIN4).Text.Length > 1)
        {
            string value = (this.cPIN4).Text[(this.cPIN4).Text.Length - 1].ToString();
            this.cPIN4.Text = value;
        }

        if ((this.cPIN4).Text.Length == 0)
        {
            _ = this.cPIN3.Focus();
        }
        PINValidateC();
    }

    /// <summary>
    /// Joins each row's four boxes and compares the two strings. For example, new boxes 1,2,3,4
    /// give "1234", so confirmation "1234" enables the button and "1243" disables it. Any empty
    /// confirmation box disables it before the comparison is made.
    /// </summary>
    private void PINValidateC()
    {
        if ((this.cPIN1).Text != null && (this.cPIN1).Text != string.Empty
            && (this.cPIN2).Text != null && (this.cPIN2).Text != string.Empty
            && (this.cPIN3).Text != null && (this.cPIN3).Text != string.Empty
            && (this.cPIN4).Text != null && (this.cPIN4).Text != string.Empty)
        {
            if ((this.cPIN1).Text + (this.cPIN2).Text + (this.cPIN3).Text + (this.cPIN4).Text == (this.nPIN1).Text + (this.nPIN2).Text + (this.nPIN3).Text + (this.nPIN4).Text)
            {
                this.BtnConfirm.IsEnabled = true;

                // Focus is requested on cPIN4 first, and only if that request succeeds is focus
                // passed on to the button.
                if ((this.cPIN4).Focus())
                {
                    this.BtnConfirm.Focus();
                }

            }
            else
            {
                this.BtnConfirm.IsEnabled = false;
            }
        }
        else
        {
            this.BtnConfirm.IsEnabled = false;
        }
    }

    private async void BtnConfirm_Clicked(object sender, EventArgs e)
    {
        // Reads back the view model assigned by the LoginViewModel constructor.
        LoginViewModel? vm = BindingContext as LoginViewModel;

        // IsBusy is set to true for the duration of the awaited tasks, and each of the three
        // outcome branches below resets it to false.
        vm.IsBusy = true;

        // The view model's ValidatePINTask sets IsValidPIN and PINResultPhase, which are read
        // next. Registration is attempted only after this check passes.
        await vm.ValidatePINTask();

        if (vm.IsValidPIN == false)
        {
            // The alert text comes from the view model's PINResultPhase, so the page itself holds
            // no failure wording.
            await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Notification, vm.PINResultPhase, "Ok");
            vm.IsBusy = false;
        }
        else
        {
            // The view model's RegisterTask sets IsRegistered and RegisterResultPhase, which are
            // read next.
            await vm.RegisterTask();

            if (vm.IsRegistered == false)
            {
                await DisplayAlert(TimeEntryV3.Resources.MessageTitle.Notification, vm.RegisterResultPhase, "Ok");
                vm.IsBusy = false;
            }
            else
            {

                vm.IsBusy = false;
                // Replaces the application's root page instead of pushing a page, so this
                // registration page is discarded and the user's name from the view model is handed
                // to LoginPage.
                Application.Current.MainPage = new TimeEntryV3.Views.LoginPage(vm.UserName);
            }
        }
    }

    /// <summary>
    /// Pressing the keyboard's completion key in the last confirmation box runs the same submit
    /// path as a click. It calls the handler directly, so the button's IsEnabled state does not
    /// gate this path.
    /// </summary>
    private void CPIN4_Completed(object sender, EventArgs e)
    {
        BtnConfirm_Clicked(sender, e);
    }
}
