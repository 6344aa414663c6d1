/*
 * Builds the row template for the weekly time list. Each item becomes a ViewCell holding a
 * horizontal row with a delete checkbox, the project name and the hours, each bound to a property
 * of that row's item. Toggling the checkbox updates the bound value and also raises the page's
 * CheckBox_CheckedChanged handler.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views
{
    public partial class TimeWeeklyView : ContentPage
    {
        private DataTemplate CreateWeeklyEntryTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls,
            // name scope and handler subscription.
            return new DataTemplate(() =>
            {
                var chkDelete = new CheckBox
                {
                    VerticalOptions = LayoutOptions.Center
                };
                var projectLabel = new Label
                {
                    TextColor = Colors.Gray,
                    FontSize = 15d,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // EndAndExpand pushes the hours to the row's right edge, keeping at least 100
                // units of width.
                var hoursLabel = new Label
                {
                    TextColor = new Color(0.2f, 0.2f, 0.2f, 1f),
                    FontSize = 13d,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    MinimumWidthRequest = 100d
                };
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5d, 2d, 10d, 5d),
                    BackgroundColor = Colors.White
                };
                var cell = new ViewCell();

                // Each cell gets its own name scope, so "chkDelete" can be registered in every row
                // without the names clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("chkDelete", chkDelete);
                // StyleId is filled in only when it is unset, so any existing value is kept.
                if (chkDelete.StyleId == null)
                {
                    chkDelete.StyleId = "chkDelete";
                }

                chkDelete.SetBinding(CheckBox.IsCheckedProperty, "delete");
                chkDelete.CheckedChanged += CheckBox_CheckedChanged;
                row.Children.Add(chkDelete);

                projectLabel.SetBinding(Label.TextProperty, "Project");
                row.Children.Add(projectLabel);

                hoursLabel.SetBinding(Label.TextProperty, "Hours");
                row.Children.Add(hoursLabel);

                cell.View = row;
                return cell;
            });
        }
    }
}
