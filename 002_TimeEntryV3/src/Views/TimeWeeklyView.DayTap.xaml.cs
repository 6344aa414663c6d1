/*
 * Opens the add-time-card page for a tapped day of the weekly view, but only when that day's frame
 * is currently at the scale held in scaleValue. Before pushing, it requires a non-empty company in
 * Session and a page that reports a shift for the date; otherwise it shows a warning alert
 * instead.
 */
namespace TimeEntryV3.Views;

using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using TimeEntryV3.ViewModels;

public partial class TimeWeeklyView : ContentPage
{
    public void tapCountFunc(int currentTap, DateTime dt)
    {
        // A local function lets every case share the captured dt and the same checks.
        void nextPage()
        {
            // Both null and an empty string count as no company selected.
            if (Session.Company != null && Session.Company != "")
            {
                // Pushes only when this page is the top of its stack, wherever it was pushed from,
                // so a repeated tap while a card is already open adds no second page.
                if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] == this)
                {
                    // HasShift can only be read after the page is built, so the page is
                    // constructed even when it is not shown; dt.Date drops the time part.
                    AddTimeCardPageNew2 itemDetailPage = new AddTimeCardPageNew2(dt.Date, false, "", (List<CrewEmployeeListView>)null);
                    if (itemDetailPage.HasShift)
                    {
                        Navigation.PushAsync(itemDetailPage);
                    }
                    else
                    {
                         DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "Shift not available for the Employee. Please sync the Employee & Shift", "ok");
                    }
                }
            }
            else
            {
                DisplayAlert(TimeEntryV3.Resources.MessageTitle.Warning, "Please select the Company - Site", "ok");
            }
        }

        // Taps 1 to 5 check StkFrameDay1 to StkFrameDay5; any other value does nothing.
        switch (currentTap)
        {
            case 1:
                if (StkFrameDay1.Scale == scaleValue)
                {
                    nextPage();
                }
                break;
            case 2:
                if (StkFrameDay2.Scale == scaleValue)
                {
                    nextPage();
                }
                break;
            case 3:
                if (StkFrameDay3.Scale == scaleValue)
                {
                    nextPage();
                }
                break;
            case 4:
                if (StkFrameDay4.Scale == scaleValue)
                {
                    nextPage();
                }
                break;
            case 5:
                if (StkFrameDay5.Scale == scaleValue)
                {
                    nextPage();
                }
                break;
            default:
                break;
        }
    }
}
