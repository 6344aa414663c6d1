/*
 * Shows the time details of one crew time card and lets the user open a detail, add one, or mark
 * details for deletion. The view model is read from BindingContext, and its CrewTimeCardID drives
 * every reload of the list. Marks are kept on each list item's delete flag, which the delete
 * handler reads to build the IDs to remove. The add and delete floating buttons swap visibility:
 * delete buttons show while marks exist, add buttons otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;
using TimeEntryV3.Resources;

namespace TimeEntryV3.Views.Crew_Functionality;

public partial class CrewTimeCardDetailPage : ContentPage
{
	public CrewTimeCardDetailPage()
	{
		InitializeComponent();
	}
	/// <summary>
	/// The ID is stored on the view model because OnAppearing reloads by vm.CrewTimeCardID, so both
	/// loads target the same card.
	/// </summary>
	public CrewTimeCardDetailPage(int crewTimeCardID)
	{
		InitializeComponent();
        CrewTimeDetailsViewModel vm = BindingContext as CrewTimeDetailsViewModel;
		vm.CrewTimeCardID = crewTimeCardID;
		vm.GetCrewTimeDetails(crewTimeCardID);
	}

	void CrewListView_ItemTapped(System.Object sender, Microsoft.Maui.Controls.ItemTappedEventArgs e)
	{

	}

	/// <summary>
	/// The card is looked up in the view model's list by session company and card ID. A result of 0
	/// means no card matched, since FirstOrDefault then yields the default value.
	/// </summary>
	void fabBtnAddDetail_Clicked(System.Object sender, System.EventArgs e)
	{
		CrewTimeDetailsViewModel vm = BindingContext as CrewTimeDetailsViewModel;
		List<CrewTimeCard> lstTemp = vm.GetCrewTimeCardList();

		var crewCardId = lstTemp.Where(x => x.Company == Session.Company && x.CrewTimeCardID == vm.CrewTimeCardID)
								  .Select(x => x.CrewTimeCardID)
								   .FirstOrDefault();

		if (crewCardId != 0)
		{
			var status = lstTemp.Where(x => x.Company == Session.Company && x.CrewTimeCardID == vm.CrewTimeCardID)
								  .Select(x => x.TimeCardStatus)
								   .FirstOrDefault();
			
			var remainingHours = lstTemp.Where(x => x.Company == Session.Company && x.CrewTimeCardID == vm.CrewTimeCardID)
								  .Select(x => x.RemainingHours)
								   .FirstOrDefault();
			
			var dt= lstTemp.Where(x => x.Company == Session.Company&& x.CrewTimeCardID == vm.CrewTimeCardID)
								  .Select(x => x.ClockInDate)
								   .FirstOrDefault();

			// Cards with status Ready or Submitted block adding. Any other status, including null,
			// opens the add page with the card's clock-in date and remaining hours.
			if (status != "Ready" && status != "Submitted")
			{
				Navigation.PushAsync(new AddTimeDetailsPage(dt.Date, crewCardId, remainingHours,false,"",null));
			}
			else
			{
				DisplayAlert(MessageTitle.Warning, "Time Card Already Submitted", "Ok");
			}
		}
		else
		{
			DisplayAlert(MessageTitle.Warning, "Time Card is not available on this date", "Ok");
		}
    }
    /// <summary>
    /// A null selection, or an item that is not a CrewTimeDetailsListView, is ignored. Otherwise
    /// the chosen detail opens by its ID.
    /// </summary>
    void LsCrewTimeDetails_ItemSelected(System.Object sender, Microsoft.Maui.Controls.SelectedItemChangedEventArgs e)
    {
        CrewTimeDetailsListView detail = (e.SelectedItem as CrewTimeDetailsListView);
        if (detail == null)
            return;
        this.Navigation.PushAsync(new AddTimeDetailsPage(detail.CrewTimeDetailID));
    }

    void chkDeleteAll_CheckedChanged(System.Object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
        CrewTimeDetailsViewModel vm = BindingContext as CrewTimeDetailsViewModel;
        // Every displayed item gets its delete flag set to the box's value. The list is then
        // assigned back to the view model so it carries the same marks.
        var detailList = lsCrewTimeDetails.ItemsSource.Cast<CrewTimeDetailsListView>().ToList();
        if(detailList!=null){
            if (e.Value)
            {
                fabBtnAddDetail.IsVisible = false;
                fabBtnDeleteDetail.IsVisible = true;
                fabBtnAddFrame.IsVisible = false;
                fabBtnDeleteFrame.IsVisible = true;

                foreach (CrewTimeDetailsListView detail in detailList)
                {
                    detail.delete = true;
                }
            }
            else
            {
                fabBtnDeleteDetail.IsVisible = false;
                fabBtnAddDetail.IsVisible = true;
                fabBtnAddFrame.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = false;

                foreach (CrewTimeDetailsListView detail in detailList)
                {
                    detail.delete = false;
                }
            }
            
        }
        vm.CrewTimeDetailsList = detailList;
    }

    /// <summary>
    /// A single row's box keeps delete-all in step with the rows. For example, with three rows
    /// where two are marked, marking the third leaves unmarkedCount at 0, so delete-all is checked.
    /// Unchecking the last marked row clears delete-all and brings back the add buttons.
    /// </summary>
    void ChkDelete_CheckedChanged(System.Object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
        var detailList = lsCrewTimeDetails.ItemsSource.Cast<CrewTimeDetailsListView>().ToList();
        if (e.Value)
        {
            fabBtnAddDetail.IsVisible = false;
            fabBtnDeleteDetail.IsVisible = true;
            fabBtnAddFrame.IsVisible = false;
            fabBtnDeleteFrame.IsVisible = true;

            var unmarkedCount = 0;
            if (detailList != null)
            {
                foreach (CrewTimeDetailsListView detail in detailList)
                {
                    if (detail.delete == false)
                    {
                        unmarkedCount = unmarkedCount + 1;
                    }
                }
            }
            if (unmarkedCount == 0)
            {
                // Checking delete-all also runs chkDeleteAll_CheckedChanged, which marks every row
                // again.
                chkDeleteAll.IsChecked = true;
            }
        }
        else
        {
            var markedCount = 0;
            if (detailList != null)
            {
                foreach (CrewTimeDetailsListView detail in detailList)
                {
                    if (detail.delete == true)
                    {
                        markedCount = markedCount + 1;
                    }
                }
            }
            if (markedCount == 0)
            {
                chkDeleteAll.IsChecked = false;
                fabBtnDeleteDetail.IsVisible = false;
                fabBtnAddDetail.IsVisible = true;
                fabBtnAddFrame.IsVisible = true;
                fabBtnDeleteFrame.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// The details are reloaded each time the page shows, such as after returning from the add
    /// page. The delete state is reset at the same time.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        CrewTimeDetailsViewModel vm = BindingContext as CrewTimeDetailsViewModel;
        vm.CompanySiteName = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
        vm.GetCrewTimeDetails(vm.CrewTimeCardID);
        ClearDeleteButton();
    }

    public void ClearDeleteButton(){
        // If the box was checked, unchecking it runs its handler, which clears every row's delete
        // flag.
        chkDeleteAll.IsChecked = false;
        fabBtnDeleteDetail.IsVisible = false;
        fabBtnAddDetail.IsVisible = true;
        fabBtnAddFrame.IsVisible = true;
        fabBtnDeleteFrame.IsVisible = false;

    }

    /// <summary>
    /// IDs of the marked rows go to the delete command. For example, rows 11, 12 and 13 with 11 and
    /// 13 marked pass [11, 13]. The card's details are then reloaded and the buttons reset.
    /// </summary>
    void fabBtnDeleteDetail_Clicked(System.Object sender, System.EventArgs e)
    {
		CrewTimeDetailsViewModel vm = BindingContext as CrewTimeDetailsViewModel;
        var detailList = lsCrewTimeDetails.ItemsSource.Cast<CrewTimeDetailsListView>().ToList();
        var Checked_list = detailList.Where(x => x.delete == true).Select(x => x.CrewTimeDetailID).ToList();

		vm.DeleteTimeDetailsCommand.Execute(Checked_list);
		vm.GetCrewTimeDetails(vm.CrewTimeCardID);
        vm.Delete = false;
        fabBtnDeleteDetail.IsVisible = false;
        fabBtnAddDetail.IsVisible = true;
        fabBtnAddFrame.IsVisible = true;
        fabBtnDeleteFrame.IsVisible = false;
    }
}
