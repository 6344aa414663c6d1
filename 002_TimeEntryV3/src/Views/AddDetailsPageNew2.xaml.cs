using TimeEntryV3.ViewModels;
using System;
using Microsoft.Maui.Controls;

namespace TimeEntryV3.Views
{
    public partial class AddDetailsPageNew2 : TabbedPage
    {


        /// <summary>
        /// Each handler opens the same search page; the string tells it which list to search.
        /// BindingContext is passed with an "as" cast, so anything other than a
        /// TimeDetailsViewModel reaches the page as null.
        /// </summary>
        private void Button_Clicked_4(object sender, EventArgs e)
        {
            
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Job Assembly"));
        }

        private void Button_Clicked_5(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Job Operation"));
        }

        private void Button_Clicked_6(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Role Code"));
        }
        private void Button_Clicked_7(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Time Type"));
        }
        private void Button_Clicked_8(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchBarPage(BindingContext as TimeDetailsViewModel, "Indirect Type"));
        }
    }

}
