/*
 * Code-behind for a content page that only loads its XAML layout.
 */
namespace TimeEntryV3.Views;

public partial class MasterDetailPage1Detail : ContentPage
{
    public MasterDetailPage1Detail()
    {
        InitializeComponent();
    }
}
