using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System.Dynamic;
using Microsoft.Maui.Storage;
using System.Text.Json;
using TimeEntryV3.ViewModels;
using Microsoft.Maui.Controls.Xaml;
using TimeEntryV3.Services;
using Microsoft.Maui.Platform;

using Microsoft.Maui.Devices;

namespace TimeEntryV3.Views;

public partial class TimeDetailViews : ContentPage
{
}
