/*
 * A registration screen that takes an email, then a four-digit emailed one-time code, then a new
 * four-digit passcode entered twice. Each digit has its own entry box. The text-changed handlers
 * keep each box to one character, move focus forward when a digit is typed and back when a box is
 * emptied, and call the validators. Tapping the get-OTP button reveals the code boxes, and filling
 * all four code boxes reveals the new and confirm passcode boxes. PINValidateC enables the
 * register button only when the confirm digits match the new digits, and register swaps the main
 * page for the login page.
 */
using System;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views;

public partial class RegisterPage : ContentPage
{
    public RegisterPage()
    {
        InitializeComponent();
        // These named controls exist only after InitializeComponent runs, so the theme colour,
        // logo and title text are applied after it.
        TitleImage.BackgroundColor = StyleConfig.ThemeBaseColor;
        TitleImage.Source = StyleConfig.LogoSouceFile;
        lblTitle.Text = UIConstants.RegisterTitle;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so the email box takes focus each time the page is shown.
        EmailID.Focus();
    }
    private void Pin_TextChangeda1(object sender, TextChangedEventArgs e)
    {
        // A single digit moves focus on to the next box, and the code boxes are then checked for
        // completeness.
        if (OTP1.Text.Length == 1)
        {
            OTP2.Focus();
            PINValidate();
        }
        // Keeps only the newest character: a box holding "3" that receives "7" becomes "37" and is
        // reset to "7". Setting Text raises TextChanged again, and that pass sees length 1 and
        // advances focus.
        if (OTP1.Text.Length > 1)
        {
            string x = OTP1.Text[^1].ToString();
            OTP1.Text = x;
        }
    }
    private void Pin_TextChangeda2(object sender, TextChangedEventArgs e)
    {
        if (OTP2.Text.Length == 1)
        {
            OTP3.Focus();
            PINValidate();
        }
        if (OTP2.Text.Length > 1)
        {
            string x = OTP2.Text[^1].ToString();
            OTP2.Text = x;
        }
        // An emptied box, as after a backspace, sends focus back to the previous box. The first
        // box has no earlier box, so it has no such branch.
        if (OTP2.Text.Length == 0)
        {
            OTP1.Focus();
        }
    }
    private void Pin_TextChangeda3(object sender, TextChangedEventArgs e)
    {
        if (OTP3.Text.Length == 1)
        {
            OTP4.Focus();
            PINValidate();
        }
        if (OTP3.Text.Length > 1)
        {
            string x = OTP3.Text[^1].ToString();
            OTP3.Text = x;
        }
        if (OTP3.Text.Length == 0)
        {
            OTP2.Focus();
        }
    }
    private void Pin_TextChangeda4(object sender, TextChangedEventArgs e)
    {
        if (OTP4.Text.Length == 1)
        {
            // The last code box moves no focus itself; PINValidate moves on to the first
            // new-passcode box while this box is focused.
            PINValidate();
        }
        if (OTP4.Text.Length > 1)
        {
            string x = OTP4.Text[^1].ToString();
            OTP4.Text = x;
        }
        if (OTP4.Text.Length == 0)
        {
            OTP3.Focus();
        }
    }
    private void Pin_TextChangedb1(object sender, TextChangedEventArgs e)
    {
        if (nPIN1.Text.Length == 1)
        {
            nPIN2.Focus();
        }
        if (nPIN1.Text.Length > 1)
        {
            string x = nPIN1.Text[^1].ToString();
            nPIN1.Text = x;
        }
        // Unlike the code handlers, the passcode handlers revalidate on every change, so editing
        // or clearing any digit re-evaluates the register button.
        PINValidateC();
    }
    private void Pin_TextChangedb2(object sender, TextChangedEventArgs e)
    {
        if (nPIN2.Text.Length == 1)
        {
            nPIN3.Focus();
        }
        if (nPIN2.Text.Length > 1)
        {
            string x = nPIN2.Text[^1].ToString();
            nPIN2.Text = x;
        }
        if (nPIN2.Text.Length == 0)
        {
            nPIN1.Focus();
        }
        PINValidateC();
    }
    private void Pin_TextChangedb3(object sender, TextChangedEventArgs e)
    {
        if (nPIN3.Text.Length == 1)
        {
            nPIN4.Focus();
        }
        if (nPIN3.Text.Length > 1)
        {
            string x = nPIN3.Text[^1].ToString();
            nPIN3.Text = x;
        }
        if (nPIN3.Text.Length == 0)
        {
            nPIN2.Focus();
        }
        PINValidateC();
    }
    private void Pin_TextChangedb4(object sender, TextChangedEventArgs e)
    {
        // A complete fourth new-passcode digit hands focus to the first confirm box.
        if (nPIN4.Text.Length == 1 && nPIN1.Text != null && nPIN2.Text != null && nPIN3.Text != null && nPIN4.Text != null)
        {
            cPIN1.Focus();
        }
        if (nPIN4.Text.Length > 1)
        {
            string x = nPIN4.Text[^1].ToString();
            nPIN4.Text = x;
        }
        if (nPIN4.Text.Length == 0)
        {
            nPIN3.Focus();
        }
        PINValidateC();
    }
    private void Pin_TextChangedc1(object sender, TextChangedEventArgs e)
    {
        if (cPIN1.Text.Length == 1)
        {
            cPIN2.Focus();
        }
        if (cPIN1.Text.Length > 1)
        {
            string x = cPIN1.Text[^1].ToString();
            cPIN1.Text = x;
        }
        PINValidateC();
    }
    private void Pin_TextChangedc2(object sender, TextChangedEventArgs e)
    {
        if (cPIN2.Text.Length == 1)
        {
            cPIN3.Focus();
        }
        if (cPIN2.Text.Length > 1)
        {
            string x = cPIN2.Text[^1].ToString();
            cPIN2.Text = x;
        }
        if (cPIN2.Text.Length == 0)
        {
            cPIN1.Focus();
        }
        PINValidateC();
    }
    private void Pin_TextChangedc3(object sender, TextChangedEventArgs e)
    {
        if (cPIN3.Text.Length == 1)
        {
            cPIN4.Focus();
        }
        if (cPIN3.Text.Length > 1)
        {
            string x = cPIN3.Text[^1].ToString();
            cPIN3.Text = x;
        }
        if (cPIN3.Text.Length == 0)
        {
            cPIN2.Focus();
        }
        PINValidateC();
    }
    private void Pin_TextChangedc4(object sender, TextChangedEventArgs e)
    {
        // As the last box, this one only trims and steps back; focus goes on to the register
        // button from PINValidateC when the two passcodes match.
        if (cPIN4.Text.Length > 1)
        {
            string x = cPIN4.Text[^1].ToString();
            cPIN4.Text = x;
        }
        if (cPIN4.Text.Length == 0)
        {
            cPIN3.Focus();
        }
        PINValidateC();
    }
    void BtnGetOTP_Clicked(object sender, EventArgs e)
    {
        // Reveals and enables the code boxes and swaps the get-OTP button for the register button.
        // The register button's enabled state is still governed by PINValidateC.
        OTP1.IsEnabled = true;
        OTP2.IsEnabled = true;
        OTP3.IsEnabled = true;
        OTP4.IsEnabled = true;
        OTP1.IsVisible = true;
        OTP2.IsVisible = true;
        OTP3.IsVisible = true;
        OTP4.IsVisible = true;
        lblPasscode.IsVisible = true;
        BtnGetOTP.IsEnabled = false;
        BtnGetOTP.IsVisible = false;
        BtnRegister.IsVisible = true;
        OTP1.Focus();
        DependencyService.Get<IToast>().Show("The OTP has been sent to your email");
    }
    void BtnRegister_Clicked(object sender, EventArgs e)
    {
        // Assigning MainPage replaces the root page instead of pushing, so this page is not left
        // on a back stack.
        Application.Current.MainPage = new LoginPage("User");
    }
    void PINValidate()
    {
        // All four code boxes must be non-null and non-empty. The passcode boxes are only ever
        // shown here, never hidden again.
        if (OTP1.Text != null && OTP1.Text != string.Empty && OTP2.Text != null && OTP2.Text != string.Empty &&
            OTP3.Text != null && OTP3.Text != string.Empty && OTP4.Text != null && OTP4.Text != string.Empty)
        {
            nPIN1.IsEnabled = true;
            nPIN2.IsEnabled = true;
            nPIN3.IsEnabled = true;
            nPIN4.IsEnabled = true;
            nPIN1.IsVisible = true;
            nPIN2.IsVisible = true;
            nPIN3.IsVisible = true;
            nPIN4.IsVisible = true;
            lblNPasscode.IsVisible = true;
            cPIN1.IsEnabled = true;
            cPIN2.IsEnabled = true;
            cPIN3.IsEnabled = true;
            cPIN4.IsEnabled = true;
            cPIN1.IsVisible = true;
            cPIN2.IsVisible = true;
            cPIN3.IsVisible = true;
            cPIN4.IsVisible = true;
            lblCPasscode.IsVisible = true;
            // Focus jumps only when the last code box is the one just filled. Filling an earlier
            // box moves focus to its next box first, so that path leaves focus alone.
            if (OTP4.IsFocused)
            {
                nPIN1.Focus();
            }
        }
    }
    void PINValidateC()
    {
        if (cPIN1.Text != null && cPIN1.Text != string.Empty && cPIN2.Text != null && cPIN2.Text != string.Empty &&
            cPIN3.Text != null && cPIN3.Text != string.Empty && cPIN4.Text != null && cPIN4.Text != string.Empty)
        {
            // The digits are compared as joined strings: confirm 1,2,3,4 gives "1234", which
            // matches new 1,2,3,4. If one new box is empty, the new string has three characters
            // and can never equal the four-character confirm string.
            if (cPIN1.Text + cPIN2.Text + cPIN3.Text + cPIN4.Text == nPIN1.Text + nPIN2.Text + nPIN3.Text + nPIN4.Text)
            {
                BtnRegister.IsEnabled= true;
                BtnRegister.Focus();
            }
            else
            {
                BtnRegister.IsEnabled = false;
            }
        }
        else
        {
            // Any empty confirm box disables register, so a match must be re-established after any
            // deletion.
            BtnRegister.IsEnabled = false;
        }

    }
}
