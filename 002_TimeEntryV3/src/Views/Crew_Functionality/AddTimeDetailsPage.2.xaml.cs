using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views.Crew_Functionality;

public partial class AddTimeDetailsPage : TabbedPage
{
	
	CrewTimeDetailsViewModel viewModel;
	
	public AddTimeDetailsPage()
	{
		InitializeComponent();
	}

	/// <summary>
	/// This model is passed to SaveAndConfirm; nothing on this page writes to it.
	/// </summary>
	setct_TimeModel timeDetailsModel = new setct_TimeModel();
	
	#region "Property Screen"

	protected override async void OnAppearing()
	{
		try
		{
			base.OnAppearing();
			// The view model is the shared Instance, not the one declared in XAML; BindingContext
			// is replaced only after the employee, initial values and date setting have loaded,
			// and in that order.
			this.viewModel = CrewTimeDetailsViewModel.Instance;
			await viewModel.GetEmployeeNo();
			await viewModel.LoadInitValues();
			await viewModel.DecideLoadDateSetting();
			BindingContext = this.viewModel;
		}
		catch (Exception ex)
		{
			// Any failure during loading is shown as an alert and leaves the XAML binding context
			// in place.
			await Shell.Current.DisplayAlert("Exception in OnAppearing", ex.Message, "OK");
		}

	}

	#endregion
	
	#region Project
	
	private void TimeClkinHoursProj_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			
			if (Application.Current != null)
			{
				// The update is queued through the dispatcher and not run inline, so the view
				// model is changed after the picker's own change notification has finished.
				Application.Current.Dispatcher.Dispatch(async () =>
				{
					CrewTimeDetailsViewModel.Instance.Clkintime = (TimeSpan)TimeClkinHoursProj.Time;
					// A zero time is treated as unset, so neither recalculation runs while the
					// picker still reads 00:00.
					if (CrewTimeDetailsViewModel.Instance.Clkintime.ToString() == "00:00:00")
						return;
					else
					{
						// The clock-in step runs before onCalculateSheetHours, so the sheet totals
						// are computed from the updated in time.
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHoursClkIn();
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHours();
					}

				});
			}
		}

		if (e.PropertyName == "IsFocused")
		{
			// Focus sets IsClkin; the Time branch does not read it.
			CrewTimeDetailsViewModel.Instance.IsClkin = true;
		}
	}


	private void TimeClkoutHoursProj_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			if (Application.Current != null)
			{
				Application.Current.Dispatcher.Dispatch(async () =>
				{
					
					CrewTimeDetailsViewModel.Instance.Clkouttime = (TimeSpan)TimeClkoutHoursProj.Time;
					// A zero time is treated as unset, so neither recalculation runs while the
					// picker still reads 00:00.
					if (CrewTimeDetailsViewModel.Instance.Clkouttime.ToString() == "00:00:00")
						return;
					else
					{
						// The clock-out step runs before onCalculateSheetHours, so the sheet
						// totals are computed from the updated out time.
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHoursClkOut();
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHours();
					}
				});
			}
		}

		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsClkOut = true;
		}
	}

	private void TimeBkdHoursProj_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		
		if (e.PropertyName == "Time")
		{
			// Until a booked picker gains focus, IsBooked stays false and any Time change is
			// pushed back to the view model's BookedHours, so binding updates cannot trigger a
			// recalculation loop.
			if (!CrewTimeDetailsViewModel.Instance.IsBooked)
			{
				TimeBkdHoursProj.Time = (TimeSpan)CrewTimeDetailsViewModel.Instance.BookedHours;
			}
			else
			{
				if (Application.Current != null)
				{
					Application.Current.Dispatcher.Dispatch(async () =>
					{
						CrewTimeDetailsViewModel.Instance.BookedHours = (TimeSpan)TimeBkdHoursProj.Time;
						await CrewTimeDetailsViewModel.Instance.onCalculateBookedHours();
					});
				}
				
			}
		}
		if (e.PropertyName == "IsFocused")
        {
            // Focus marks the booked value as user-driven; after this, Time changes flow into
            // BookedHours and onCalculateBookedHours.
            CrewTimeDetailsViewModel.Instance.IsBooked = true;
        }
	}

    private async void Button_Clicked_1(object? sender, EventArgs e)
    {
        // An empty project name falls back to the label text "Project ID" as the initial search
        // text.
        string searchtext = this.txtProjectIDName.Text == null || this.txtProjectIDName.Text == "" ? "Project ID" : this.txtProjectIDName.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        searchBarModal.OpenSearchModalProjectDetails(searchtext);
    }

    private async void Button_Clicked(object? sender, EventArgs e)
    {
        string searchtext = this.txtPhaseName.Text == null || this.txtPhaseName.Text == "" ? "Phase ID" : this.txtPhaseName.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        searchBarModal.OpenSearchModalPhaseDetails(searchtext);
    }

    private async void Button_Clicked_2(object? sender, EventArgs e)
    {
        // Operation search starts from an empty string when no operation is shown; there is no
        // label fallback.
        string searchtext = this.txtOperationDesc.Text == null ? "" : this.txtOperationDesc.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        searchBarModal.OpenSearchModalOperationDetails(searchtext);
    }

    #endregion

    #region Job
    private void TimeClkinHoursJob_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			
			if (Application.Current != null)
			{
				Application.Current.Dispatcher.Dispatch(async () =>
				{
					CrewTimeDetailsViewModel.Instance.Clkintime = (TimeSpan)TimeClkinHoursJob.Time;
					if (CrewTimeDetailsViewModel.Instance.Clkintime.ToString() == "00:00:00")
						return;
					else
					{
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHoursClkIn();
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHours();
					}
				});
			}
		}

		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsClkin = true;
		}
	}


	private void TimeClkoutHoursJob_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			
			if (Application.Current != null)
			{
				Application.Current.Dispatcher.Dispatch(async () =>
				{
					CrewTimeDetailsViewModel.Instance.Clkouttime = (TimeSpan)TimeClkoutHoursJob.Time;
					if (CrewTimeDetailsViewModel.Instance.Clkouttime.ToString() == "00:00:00")
						return;
					else
					{
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHoursClkOut();
						await CrewTimeDetailsViewModel.Instance.onCalculateSheetHours();
					}
				});
			}
		}

		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsClkOut = true;
		}
	}

	private void TimeBkdHoursJob_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Time")
		{
			if (!CrewTimeDetailsViewModel.Instance.IsBooked)
			{
				TimeBkdHoursJob.Time = (TimeSpan)CrewTimeDetailsViewModel.Instance.BookedHours;
			}
            else
            {
				
				if (Application.Current != null)
				{
					Application.Current.Dispatcher.Dispatch(async () =>
					{
						CrewTimeDetailsViewModel.Instance.BookedHours = (TimeSpan)TimeBkdHoursJob.Time;
						await CrewTimeDetailsViewModel.Instance.onCalculateBookedHours();
					});
				}
				
			}
		}

		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsBooked = true;
		}
	}

    private async void Button_Clicked_3(object? sender, EventArgs e)
    {
        string searchtext = this.txtJobDesc.Text == null || this.txtJobDesc.Text == "" ? "Job ID" : this.txtJobDesc.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        searchBarModal.OpenSearchModalJobDetails(searchtext);
    }

    private async void Button_Clicked_4(object? sender, EventArgs e)
    {
        string searchtext = this.txtJobAsmDesc.Text == null || this.txtJobAsmDesc.Text == "" ? "Assembly ID" : this.txtJobAsmDesc.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        // Assembly search is scoped to the currently selected job ID, so a job should be picked
        // first.
        searchBarModal.OpenSearchModalJobAssembly(searchtext, this.viewModel.SelectedJobID);
    }

    private async void Button_Clicked_5(object? sender, EventArgs e)
    {
        string searchtext = this.txtJobOperDesc.Text == null ? "" : this.txtJobOperDesc.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        // Operation search is scoped to the currently selected assembly ID, so an assembly should
        // be picked first.
        searchBarModal.OpenSearchModalJobOperation(searchtext, this.viewModel.SelectedJobAsmID);
    }
    #endregion

    #region Indirect
    private void TimeClkinHoursInD_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Time")
		{
			
			if (Application.Current != null)
			{
				Application.Current.Dispatcher.Dispatch(async () =>
				{
                    CrewTimeDetailsViewModel.Instance.Clkintime = (TimeSpan)TimeClkinHoursInD.Time;
                    if (CrewTimeDetailsViewModel.Instance.Clkintime.ToString() == "00:00:00")
                        return;
                    else
                    {
                        await CrewTimeDetailsViewModel.Instance.onCalculateSheetHoursClkIn();
                        await CrewTimeDetailsViewModel.Instance.onCalculateSheetHours();
                    }
                });
			}


		}

		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsClkin = true;
		}
    }

    private void TimeClkoutHoursInD_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Time")
		{
			
			if (Application.Current != null)
			{
				Application.Current.Dispatcher.Dispatch(async () =>
				{
                    CrewTimeDetailsViewModel.Instance.Clkouttime = (TimeSpan)TimeClkoutHoursInD.Time;
                    if (CrewTimeDetailsViewModel.Instance.Clkouttime.ToString() == "00:00:00")
                        return;
                    else
                    {
                        await CrewTimeDetailsViewModel.Instance.onCalculateSheetHoursClkOut();
                        await CrewTimeDetailsViewModel.Instance.onCalculateSheetHours();
                    }
                });
			}

        }

		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsClkOut = true;
		}
    }

    private void TimeBkdHoursInD_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Time")
		{
			if (!CrewTimeDetailsViewModel.Instance.IsBooked)
			{
				TimeBkdHoursInD.Time = (TimeSpan)CrewTimeDetailsViewModel.Instance.BookedHours;
			}
            else
            {
				
				if (Application.Current != null)
				{
					Application.Current.Dispatcher.Dispatch(async () =>
					{
						CrewTimeDetailsViewModel.Instance.BookedHours = (TimeSpan)TimeBkdHoursInD.Time;
						await CrewTimeDetailsViewModel.Instance.onCalculateBookedHours();
					});
				}
				
            }
		}
		if (e.PropertyName == "IsFocused")
		{
			CrewTimeDetailsViewModel.Instance.IsBooked = true;
		}
		
    }

    private async void Button_Clicked_8(object? sender, EventArgs e)
    {
        // Indirect type search starts from an empty string when no type is shown.
        string searchtext = this.txtIndirectTypeDescInD.Text == null ? "" : this.txtIndirectTypeDescInD.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        searchBarModal.OpenSearchModalIndirectTypeDetails(searchtext);
    }
	#endregion
	
	#region Toolbar
	
	async void ToolbarItem_Activated(object? sender, System.EventArgs e)
	{
		try
		{
			await viewModel.SaveAndConfirm(timeDetailsModel);
			// The page is popped only if SaveAndConfirm completes without throwing.
			await Shell.Current.Navigation.PopAsync();
		}
		catch (Exception ex)
		{
			// A save failure keeps the page open and reports it under the same alert title used in
			// OnAppearing.
			await Shell.Current.DisplayAlert("Exception in OnAppearing", ex.Message, "OK");
		}
		
	}

    /// <summary>
    /// All three tabs share this handler, and it always seeds the search from the Job tab's time
    /// type entry; these show the same value because all three entries bind to
    /// SelectedTimeTypeDesc.
    /// </summary>
    private async void Button_Clicked_7(object? sender, EventArgs e)
    {
        string searchtext = this.txtTimeTypeDescJob.Text == null ? "" : this.txtTimeTypeDescJob.Text;
        var searchBarModal = new SearchBarModel(Navigation);
        searchBarModal.viewModel = this.viewModel;
        // IsFromProject is set to false for every tab, including Project.
        searchBarModal.IsFromProject = false;
        searchBarModal.OpenSearchModalTimeTypeDetails(searchtext,(int)EnumList.SearchType.TimeType);
    }
	#endregion
}
