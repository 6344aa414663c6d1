/*
 * Shows a themed screen where the user enters an id and asks for a one-time code, either to
 * register or, when built with isForget true, to recover an account. The constructor styles each
 * control from StyleConfig. Clicking the button runs three awaited steps on the LoginViewModel
 * taken from BindingContext: email validation, user check, then OTP send. The first step that
 * fails shows its message and stops. On success a toast appears and the app's main page is
 * replaced by the OTP page, which gets the same view model.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using System;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RegisterEmailPage : ContentPage
{
    public RegisterEmailPage(bool isForget = false)
    {
        InitializeComponent();

        this.BackgroundColor = StyleConfig.ThemeBgColor;

        Microsoft.Maui.Graphics.Color fontColor = StyleConfig.ThemeFontColor;

        Microsoft.Maui.Graphics.Color placeholderColor = StyleConfig.ThemePlaceHolderColor;

        BGLogo.Source = ImageSource.FromFile("Splashlogo.png");


        lblEmailHeader.Text = "Create Your  Account";
        lblEmailHeader.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
        lblEmailHeader.TextColor = fontColor;


        EmailID.Placeholder = "Enter User Id";
        EmailID.PlaceholderColor = placeholderColor;
        EmailID.TextColor = fontColor;
        EmailID.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

        BtnRegister.CustomBorderColor = Microsoft.Maui.Graphics.Colors.Black;
        BtnRegister.CustomBackgroundColor = StyleConfig.ThemeBaseColor;
        BtnRegister.Text = "Register";
        BtnRegister.TextColor = StyleConfig.ThemeFontColor2;
        BtnRegister.CustomBorderRadius = 30;
        BtnRegister.CustomBorderWidth = 3;
        BtnRegister.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

        // This runs after the register defaults are set, so recovery changes only the header and
        // button text and keeps all styling.
        if (isForget)
        {
            lblEmailHeader.Text = "Recover Your  Account";
            BtnRegister.Text = "Recover";
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        EmailID.Focus();
    }

    private async void BtnRegister_Clicked(object sender, EventArgs e)
    {

        // IsBusy is raised before the empty check, so every exit path below lowers it again.
        LoginViewModel vm = BindingContext as LoginViewModel;
        //Click button and then show indicator
        vm.IsBusy = true;

        // Null or empty text skips all three steps and only refocuses the field; whitespace-only
        // text still goes through.
        if (EmailID.Text != null && EmailID.Text != string.Empty)
        {

            await vm.ValidateEmailTask();
            if (vm.IsValidEmail == false)
            {
                await DisplayAlert(MessageTitle.Notification, vm.EmailResultPhase, "Ok");
                vm.IsBusy = false;
                return;
            }


            await vm.CheckUserTask();
            if (vm.IsValidUser == false)
            {
                await DisplayAlert(MessageTitle.Notification, vm.UserResultPhase, "Ok");
                vm.IsBusy = false;
                return;
            }


            

            await vm.SendOTPTask();
            if (vm.IsOTPSent == false)
            {
                await DisplayAlert(MessageTitle.Notification, vm.OTPSentResultPhase, "Ok");
                vm.IsBusy = false;
                return;
            }

            vm.IsBusy = false;


            DependencyService.Get<IToast>().Show("The OTP has been sent to your email");

            // Replacing MainPage instead of pushing a page leaves no back navigation to this
            // screen.
            Application.Current.MainPage = new RegisterOTPPage(BindingContext as LoginViewModel);
        }
        else
        {

            vm.IsBusy = false;

            EmailID.Focus();
        }
    }
}
