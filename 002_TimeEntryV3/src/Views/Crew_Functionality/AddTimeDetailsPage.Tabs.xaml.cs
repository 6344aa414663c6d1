using TimeEntryV3.Resources;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views.Crew_Functionality;

public partial class AddTimeDetailsPage : TabbedPage
{
	
	CrewTimeDetailsViewModel viewModel;
	
	public AddTimeDetailsPage()
	{
		InitializeComponent();
		this.viewModel = BindingContext as CrewTimeDetailsViewModel;
	}

	/// <summary>
	/// A new detail on the crew card crewTimeCardID, dated date; remainingHours are the card's
	/// remaining hours, shown as zero when the card is overbooked.
	/// </summary>
	public AddTimeDetailsPage(DateTime date, int crewTimeCardID, decimal remainingHours, bool isCrewMode, string selectedCrewID, List<CrewEmployeeListView> selectedEmployeeList)
	{
		InitializeComponent();
		// The view model is the one the XAML sets as BindingContext; it loads the pick lists when
		// built.
		this.viewModel = BindingContext as CrewTimeDetailsViewModel;
		SetCompanySite();
		viewModel.IsCrewMode = isCrewMode;
		viewModel.SelectedCrewID = selectedCrewID;
		viewModel.EmployeeList = selectedEmployeeList;
		viewModel.TimeCardID = crewTimeCardID;
		viewModel.ClockInDate = date;
		viewModel.RemainingHours = remainingHours >= 0 ? TimeSpan.FromMinutes(Math.Round((double)remainingHours * 60)) : TimeSpan.FromHours(0);
		// The save copies stand-down and TIL from the card header read here.
		viewModel.FillHeaderValues();
	}

	/// <summary>
	/// An existing detail, loaded by its CrewTimeDetailID; the page opens on the tab of its kind.
	/// </summary>
	public AddTimeDetailsPage(int crewTimeDetailID)
	{
		InitializeComponent();
		this.viewModel = BindingContext as CrewTimeDetailsViewModel;
		SetCompanySite();
		viewModel.GetTimeDetailsCommand.Execute(crewTimeDetailID);
		viewModel.FillHeaderValues();
		// The loaded clock times set the booked hours before the card's lunch was read.
		SetBookedHours();
		CurrentPage = Children[viewModel.TimeDetailType];
	}

	void SetCompanySite()
	{
		lblpCompanySite.Text = viewModel.CompanySiteName;
		lbljCompanySite.Text = viewModel.CompanySiteName;
		lbliCompanySite.Text = viewModel.CompanySiteName;
	}

	/// <summary>
	/// Booked hours come from the clock in and out that the pickers are bound to, worked out as the
	/// crew card's save recalculates each detail's labour hours: across midnight for a night crew,
	/// less the card's lunch read by FillHeaderValues. Equal times book nothing, which the view
	/// model's validation refuses as zero.
	/// </summary>
	void SetBookedHours()
	{
		viewModel.BookedHours = CrewTimeCardViewModel.GetDuration(viewModel.ClockInTime, viewModel.ClockOutTime,
			TimeSpan.FromMinutes(Math.Round((double)viewModel.HeaderLunchStart * 60)), TimeSpan.FromMinutes(Math.Round((double)viewModel.HeaderLunchEnd * 60)), viewModel.HeaderLunchStatus);
	}
	
	#region Project
	
	private void TimeClkinHoursProj_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			SetBookedHours();
		}
	}


	private void TimeClkoutHoursProj_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			SetBookedHours();
		}
	}

	/// <summary>
	/// The booked picker is disabled and bound to BookedHours, which the clock handlers set;
	/// nothing is computed from it.
	/// </summary>
	private void TimeBkdHoursProj_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
	}

    private void Button_Clicked_1(object? sender, EventArgs e)
    {
        Navigation.PushAsync(new SearchBarPage(this.viewModel, "Project"));
    }

    private void Button_Clicked(object? sender, EventArgs e)
    {
        Navigation.PushAsync(new SearchBarPage(this.viewModel, "Phase"));
    }

    private void Button_Clicked_2(object? sender, EventArgs e)
    {
        Navigation.PushAsync(new SearchBarPage(this.viewModel, "Phase Operation"));
    }

    #endregion

    #region Job
    private void TimeClkinHoursJob_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			SetBookedHours();
		}
	}


	private void TimeClkoutHoursJob_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			SetBookedHours();
		}
	}

	private void TimeBkdHoursJob_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
	}

    private void Button_Clicked_3(object? sender, EventArgs e)
    {
        Navigation.PushAsync(new SearchBarPage(this.viewModel, "Job"));
    }

    private void Button_Clicked_4(object? sender, EventArgs e)
    {
        // Assembly search is scoped to the currently selected job ID, so a job should be picked
        // first.
        Navigation.PushAsync(new SearchBarPage(this.viewModel, "Job Assembly"));
    }

    private void Button_Clicked_5(object? sender, EventArgs e)
    {
        // Operation search is scoped to the currently selected assembly ID, so an assembly should
        // be picked first.
        Navigation.PushAsync(new SearchBarPage(this.viewModel, "Job Operation"));
    }
    #endregion

    #region Indirect
    private void TimeClkinHoursInD_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Time")
		{
			SetBookedHours();
		}
    }

    private void TimeClkoutHoursInD_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Time")
		{
			SetBookedHours();
		}
    }

    private void TimeBkdHoursInD_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }
	#endregion
	
	#region Toolbar
	
	/// <summary>
	/// The open tab's title ("Project", "Job" or "Indirect") is the page name that the view
	/// model's validate and save commands switch on. A refusal keeps the page open with the
	/// reason; a saved detail closes it.
	/// </summary>
	async void ToolbarItem_Activated(object? sender, System.EventArgs e)
	{
		try
		{
			string pageName = CurrentPage.Title;
			viewModel.ValidateTimeDetailCommand.Execute(pageName);
			if (!viewModel.IsValidTimeDetails)
			{
				await DisplayAlert(MessageTitle.Warning, viewModel.TimeDetailsResultPhase, "Ok");
				return;
			}
			viewModel.SaveTimeDetailsCommand.Execute(pageName);
			// In crew mode the page stays open and shows the crew result message.
			if (!viewModel.IsCrewMode)
			{
				if (!viewModel.IsTDSaved)
				{
					await DisplayAlert(MessageTitle.Information, viewModel.SaveTDResultPhase, "Ok");
				}
				else
				{
					await Navigation.PopAsync();
				}
			}
			else
			{
				await DisplayAlert(MessageTitle.Warning, viewModel.SaveTDCrewResultPhase, "Ok");
			}
		}
		catch (Exception ex)
		{
			// A failure keeps the page open and is reported.
			await DisplayAlert(MessageTitle.Warning, ex.Message, "OK");
		}
		
	}
	#endregion
}
