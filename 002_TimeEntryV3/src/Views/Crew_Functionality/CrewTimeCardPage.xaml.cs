/*
 * Code-behind for a crew time card page that loads its XAML layout and moves between pages,
 * forward to a detail page and back to the previous page.
 */
using System;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TimeEntryV3.Views.Crew_Functionality;

public partial class CrewTimeCardPage : ContentPage
{
	public CrewTimeCardPage()
	{
		InitializeComponent();
	}

    private void ToolbarItem_Activated(object sender, EventArgs e)
    {

    }

    private void CrewListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {

    }

    private void Search_TextChanged(object sender, TextChangedEventArgs e)
    {

    }

    private void Button_Clicked(object sender, EventArgs e)
    {

    }

    private void Button_Clicked_1(object sender, EventArgs e)
    {

    }

    private void ToolbarItem_Activated_1(object sender, EventArgs e)
    {

    }

    private void Button_Clicked_2(object sender, EventArgs e)
    {
        // Each click builds a new detail page, and the push is not awaited, so the handler returns
        // before the transition completes.
        Navigation.PushAsync(new CrewTimeCardDetailPage());
    }

    private void Button_Clicked_3(object sender, EventArgs e)
    {
        // Removes this page from the navigation stack and shows the page beneath it.
        Navigation.PopAsync();
    }
}
