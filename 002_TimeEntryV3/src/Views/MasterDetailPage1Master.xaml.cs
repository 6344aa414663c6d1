namespace TimeEntryV3.Views;

public partial class MasterDetailPage1Master : ContentPage
{
    public MasterDetailPage1Master()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The employee whose cards are shown, written by MasterDetailPage1.
    /// </summary>
    public string EmployeeID
    {
        get => lblEmployeeID.Text;
        set => lblEmployeeID.Text = value;
    }
}
