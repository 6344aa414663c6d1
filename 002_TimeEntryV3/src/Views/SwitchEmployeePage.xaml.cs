/*
 * Filters the bound view model's employee list as search text changes and switches the current
 * employee before returning to the previous page. Search results are assigned straight to the list
 * view's items source.
 */
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views
{
    public partial class SwitchEmployeePage : ContentPage
    {
        public SwitchEmployeePage()
        {
            InitializeComponent();
        }

        private void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            var list = (this.BindingContext as SwitchEmployeeViewModel).EmployeeList;

            // Case-insensitive substring match on Display, so typing "AN" keeps "Dana".
            MasterListView.ItemsSource = list.Where(x => x.Display.ToLower().Contains(e.NewTextValue.ToLower())).ToList();
        }

        private void SwitchButton_Clicked(object sender, EventArgs e)
        {
            var vm = (BindingContext as SwitchEmployeeViewModel);
            // With no selection, the button does nothing and the page stays open.
            if(vm.SelectedEmployeeItem != null)
            {
                vm.SwitchEmployeeCommand.Execute(null);
                this.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Leaves the page without running the switch command.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync(); 
        }
    }
}
