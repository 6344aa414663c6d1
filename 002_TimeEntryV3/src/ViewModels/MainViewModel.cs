/*
 * Empty view model adding nothing beyond BaseViewModel's own members.
 */
namespace TimeEntryV3.ViewModels
{
    class MainViewModel :BaseViewModel
    {
        public MainViewModel()
        {
        }
    }
}
