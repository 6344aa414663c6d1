/*
 * Login page that greets a named user and takes a PIN typed one character per entry, a1 through
 * a4. Typing moves focus forward, from a4 to the login button; extra characters are trimmed to the
 * newest one; clearing an entry sends focus back. The login button and completing a4 both run the
 * bound LoginViewModel's login command and show its result text in an alert when login fails.
 * Tapping the gesture target swaps the app's main page for a registration page.
 */
using Microsoft.Maui.Controls;
using System;
using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Views;

namespace TimeEntryV3
{
    public partial class MainPage : ContentPage
    {
        int count = 0;

        /// <summary>
        /// This constructor attaches no TextChanged handlers, so focus hopping between PIN entries
        /// only happens on pages built with a user name.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
        }
        public MainPage(string UserName)
        {
            InitializeComponent();

            LoginTitle.Text = "Welcome " + UserName;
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


        void Pin_TextChanged1(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            if (a1.Text.Length == 1)
            {
                a2.Focus();
            }

            // Typing "3" into an entry holding "7" gives "73", which is cut to "3"; setting Text
            // raises TextChanged again with length 1, so focus still moves on.
            if (a1.Text.Length > 1)
            {
                var OneDigit = a1.Text[a1.Text.Length - 1].ToString();
                a1.Text = OneDigit;
            }
        }
        void Pin_TextChanged2(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            if (a2.Text.Length == 1)
            {
                a3.Focus();
            }

            if (a2.Text.Length > 1)
            {
                var OneDigit = a2.Text[a2.Text.Length - 1].ToString();
                a2.Text = OneDigit;
            }

            // a1 has no such branch because no entry comes before it.
            if (a2.Text.Length == 0)
            {
                //on backspace set focus to previous field which is a1
                a1.Focus();
            }
        }
        void Pin_TextChanged3(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            if (a3.Text.Length == 1)
            {
                a4.Focus();
            }

            if (a3.Text.Length > 1)
            {
                var OneDigit = a3.Text[a3.Text.Length - 1].ToString();
                a3.Text = OneDigit;
            }

            if (a3.Text.Length == 0)
            {
                //on backspace set focus to previous field which is a2
                a2.Focus();
            }
        }
        void Pin_TextChanged4(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            if (a4.Text.Length == 1)
            {
                // The last entry hands focus to the login button rather than to another entry.
                BtnLogin.Focus();
            }

            if (a4.Text.Length > 1)
            {
                var OneDigit = a4.Text[a4.Text.Length - 1].ToString();
                a4.Text = OneDigit;
            }

            if (a4.Text.Length == 0)
            {
                //on backspace set focus to previous field which is a3
                a3.Focus();
            }
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            var vm = this.BindingContext as LoginViewModel;
            // IsLoginSuccess and LoginResultPhase are read right after Execute returns.
            vm.Logincommand.Execute(null);

            if (!vm.IsLoginSuccess)
            {
                this.DisplayAlert(MessageTitle.Notification, vm.LoginResultPhase, "Ok");
            }
        }
        void Password_Completed(System.Object sender, System.EventArgs e)
        {
            
        }
        /// <summary>
        /// Completed fires when the user confirms input in a4, so login can start without tapping
        /// the button.
        /// </summary>
        void A4_Completed(System.Object sender, System.EventArgs e)
        {
            var vm = this.BindingContext as LoginViewModel;
            vm.Logincommand.Execute(null);

            if (!vm.IsLoginSuccess)
            {
                this.DisplayAlert(MessageTitle.Notification, vm.LoginResultPhase, "Ok");
            }
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // Replacing MainPage instead of pushing a page leaves no back navigation to this page.
            Microsoft.Maui.Controls.Application.Current.MainPage = new RegisterEmailPage(true);
        }
    }
}
