/*
 * Code-behind for the sync log page; it only loads its XAML.
 */
namespace TimeEntryV3.Views;

public partial class SyncLog : ContentPage
{
    public SyncLog()
    {
        InitializeComponent();
    }
}
