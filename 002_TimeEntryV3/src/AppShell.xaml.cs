/*
 * Shell subclass whose content comes from its XAML, loaded by InitializeComponent.
 */
using Microsoft.Maui.Controls;

namespace TimeEntryV3;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
