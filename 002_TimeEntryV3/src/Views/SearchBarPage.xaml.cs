/*
 * Provides a searchable pick-list page that several time-entry view models share for choosing one
 * code, such as a project, phase, job, crew or TIL code. Each constructor binds the page to the
 * given view model and, based on a control-name string, copies one of that view model's lists into
 * searchList entries. For lists that depend on an earlier choice, it first calls the view model's
 * filter methods. Typing narrows the shown entries by their display text. Tapping an entry writes
 * its id and text back into the bound view model's selected properties, clears dependent
 * selections, and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TimeEntryV3.Models;
using TimeEntryV3.ViewModels;

namespace TimeEntryV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchBarPage : ContentPage
    {
        Dictionary<string, string> Itemlist { get; set; }

        /// <summary>
        /// Set by every constructor except the parameterless one, and read again in
        /// PickerList_ItemSelected to pick which view model properties get the chosen value. The
        /// handler matches it with case-sensitive string cases, so the spellings here and there
        /// must match exactly.
        /// </summary>
        string ControlName;

        /// <summary>
        /// The full, unfiltered list built by the constructor. search_TextChanged filters from this
        /// list and restores it when the search text is cleared, so it must not be replaced by a
        /// filtered sequence.
        /// </summary>
        List<searchList> searchItem;

        /// <summary>
        /// Only loads the XAML. No binding context, control name or list is set, so the selection
        /// handler matches none of its view model branches.
        /// </summary>
        public SearchBarPage()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Builds the list from a CrewTimeDetailsViewModel. Dependent lists (Phase, Phase
        /// Operation, Job Assembly, Job Operation) are filtered by the view model using the parent
        /// ids it currently holds, so the user must pick the parent first to get a useful list.
        /// </summary>
        public SearchBarPage(CrewTimeDetailsViewModel crewTimeDetailsViewModel, string _ControlName)
        {
            InitializeComponent();


            // The page title is built from the control name, e.g. "Project" gives "Select
            // Project".
            Title = "Select " + _ControlName;
            ControlName = _ControlName;

            // The selection handler later tests this binding context's runtime type to decide
            // which branch writes the result back.
            this.BindingContext = crewTimeDetailsViewModel;

            searchItem = new List<searchList>();

            // A control name that matches no case leaves searchItem empty, so the page shows an
            // empty list.
            if (_ControlName is not null)
            {
                switch (_ControlName)
                {
                    // Item holds the bare project id and ItemName the display text, e.g. id "P100"
                    // and name "Main" give "P100 - Main". The search box matches against that
                    // combined text, so users can search by id or name.
                    case "Project":
                        foreach (var entry in crewTimeDetailsViewModel.ProjectList)
                            searchItem.Add(new searchList(entry.ProjectID, entry.ProjectID + " - " + entry.Name));
                        break;
                    case "Phase":
                        // FilterPhase is called before ProjectPhaseList is read, so the phases
                        // offered belong to the currently selected project.
                        crewTimeDetailsViewModel.FilterPhase(crewTimeDetailsViewModel.SelectedProjectID);


                        if (crewTimeDetailsViewModel.ProjectPhaseList is not null)
                        {
                            foreach (var entry in crewTimeDetailsViewModel.ProjectPhaseList)
                                searchItem.Add(new searchList(entry.PhaseID, entry.PhaseID + " - " + entry.Name));
                        }
                        break;

                    case "Phase Operation":
                        // Phase operations are filtered by both the selected project and phase.
                        // Item is the operation sequence as text, e.g. sequence 10 with code "A"
                        // shows "10 - A" and returns "10".
                        crewTimeDetailsViewModel.FilterPhaseOperation(crewTimeDetailsViewModel.SelectedProjectID, crewTimeDetailsViewModel.SelectedPhaseID);


                        if (crewTimeDetailsViewModel.PhaseOperationList is not null)
                        {
                            foreach (var entry in crewTimeDetailsViewModel.PhaseOperationList)
                                searchItem.Add(new searchList(entry.PhaseOpSeq.ToString(), entry.PhaseOpSeq.ToString() + " - " + entry.PhaseOpCode.ToString()));
                        }
                        break;

                    // Jobs display only their description, unlike projects and phases, so a search
                    // by job id matches only if the id appears in the description.
                    case "Job":
                        foreach (var entry in crewTimeDetailsViewModel.JobList)
                            searchItem.Add(new searchList(entry.JobID, entry.Description));

                        break;
                    case "Job Assembly":
                        // Assemblies are filtered by the selected job. The assembly number is
                        // converted to text for Item and prefixed to its description for display.
                        crewTimeDetailsViewModel.FilterJobAssembly(crewTimeDetailsViewModel.SelectedJobID);

                        if (crewTimeDetailsViewModel.JobAsmList is not null)
                        {
                            foreach (var entry in crewTimeDetailsViewModel.JobAsmList)
                                searchItem.Add(new searchList(entry.JobAssembly.ToString(), entry.JobAssembly.ToString() + " - " + entry.JobAsmDesc.ToString()));
                        }
                        break;
                    case "Job Operation":
                        // int.TryParse leaves jobAssembly at 0 when SelectedJobAsmID is not a
                        // number. For example, "3" filters operations for assembly 3, while an
                        // empty id, as left after a new job is chosen, filters with 0.
                        int jobAssembly = 0;
                        int.TryParse(crewTimeDetailsViewModel.SelectedJobAsmID, out jobAssembly);
                        crewTimeDetailsViewModel.FilterJobOperation(crewTimeDetailsViewModel.SelectedJobID, jobAssembly);


                        if (crewTimeDetailsViewModel.JobOperList is not null)
                        {
                            foreach (var entry in crewTimeDetailsViewModel.JobOperList)
                                searchItem.Add(new searchList(entry.JobOpSeq.ToString(), entry.JobOpSeq.ToString() + " - " + entry.JobOpCode.ToString()));
                        }

                        break;
                    // Indirect types, role codes and time types are not filtered by any earlier
                    // selection. Each entry pairs its code with its description.
                    case "Indirect Type":
                        foreach (var entry in crewTimeDetailsViewModel.IndirectCodeList)
                        {
                            searchItem.Add(new searchList(entry.IndirectCodeID, entry.Description));
                        }
                        break;
                    case "Role Code":
                        foreach (var entry in crewTimeDetailsViewModel.RoleCodeList)
                        {
                            searchItem.Add(new searchList(entry.RoleCode, entry.Description));
                        }
                        break;
                    case "Time Type":
                        foreach (var entry in crewTimeDetailsViewModel.TimeTypeCodeList)
                        {
                            searchItem.Add(new searchList(entry.TimeTypeCodeID, entry.Description));
                        }
                        break;

                }


            }


            // The full list is assigned after the switch, so a name that matched no case still
            // gives the view an empty, non-null source.
            PickerList.ItemsSource = searchItem;


        }

        /// <summary>
        /// Mirrors the CrewTimeDetailsViewModel constructor for a TimeDetailsViewModel, using the
        /// same control names, filter calls and display formats. The selection handler has a
        /// matching branch for this type.
        /// </summary>
        public SearchBarPage(TimeDetailsViewModel timeDetailsViewModel, string _ControlName)
        {
            InitializeComponent();


            Title = "Select " + _ControlName;
            ControlName = _ControlName;
            this.BindingContext = timeDetailsViewModel;

            searchItem = new List<searchList>();

            if (_ControlName is not null)
            {
                switch (_ControlName)
                {
                    case "Project":
                        foreach (var entry in timeDetailsViewModel.ProjectList)
                            searchItem.Add(new searchList(entry.ProjectID, entry.ProjectID + " - " + entry.Name));
                        break;
                    case "Phase":
                        timeDetailsViewModel.FilterPhase(timeDetailsViewModel.SelectedProjectID);


                        if (timeDetailsViewModel.ProjectPhaseList is not null)
                        {
                            foreach (var entry in timeDetailsViewModel.ProjectPhaseList)
                                searchItem.Add(new searchList(entry.PhaseID, entry.PhaseID + " - " + entry.Name));
                        }
                        break;

                    case "Phase Operation":
                        timeDetailsViewModel.FilterPhaseOperation(timeDetailsViewModel.SelectedProjectID, timeDetailsViewModel.SelectedPhaseID);


                        if (timeDetailsViewModel.PhaseOperationList is not null)
                        {
                            foreach (var entry in timeDetailsViewModel.PhaseOperationList)
                                searchItem.Add(new searchList(entry.PhaseOpSeq.ToString(), entry.PhaseOpSeq.ToString() + " - " + entry.PhaseOpCode.ToString()));
                        }
                        break;

                    case "Job":
                        foreach (var entry in timeDetailsViewModel.JobList)
                            searchItem.Add(new searchList(entry.JobID, entry.Description));

                        break;
                    case "Job Assembly":
                        timeDetailsViewModel.FilterJobAssembly(timeDetailsViewModel.SelectedJobID);

                        if (timeDetailsViewModel.JobAsmList is not null)
                        {
                            foreach (var entry in timeDetailsViewModel.JobAsmList)
                                searchItem.Add(new searchList(entry.JobAssembly.ToString(), entry.JobAssembly.ToString() + " - " + entry.JobAsmDesc.ToString()));
                        }
                        break;
                    case "Job Operation":
                        int jobAssembly = 0;
                        int.TryParse(timeDetailsViewModel.SelectedJobAsmID, out jobAssembly);
                        timeDetailsViewModel.FilterJobOperation(timeDetailsViewModel.SelectedJobID, jobAssembly);


                        if (timeDetailsViewModel.JobOperList is not null)
                        {
                            foreach (var entry in timeDetailsViewModel.JobOperList)
                                searchItem.Add(new searchList(entry.JobOpSeq.ToString(), entry.JobOpSeq.ToString() + " - " + entry.JobOpCode.ToString()));
                        }

                        break;
                    case "Indirect Type":
                        foreach (var entry in timeDetailsViewModel.IndirectCodeList)
                        {
                            searchItem.Add(new searchList(entry.IndirectCodeID, entry.Description));
                        }
                        break;
                    case "Role Code":
                        foreach (var entry in timeDetailsViewModel.RoleCodeList)
                        {
                            searchItem.Add(new searchList(entry.RoleCode, entry.Description));
                        }
                        break;
                    case "Time Type":
                        foreach (var entry in timeDetailsViewModel.TimeTypeCodeList)
                        {
                            searchItem.Add(new searchList(entry.TimeTypeCodeID, entry.Description));
                        }
                        break;

                }


            }


            PickerList.ItemsSource = searchItem;
        }

        /// <summary>
        /// Serves a TimeCardViewModel. Only the "TIL Code" name loads anything; any other name
        /// leaves the list empty.
        /// </summary>
        public SearchBarPage(TimeCardViewModel timeCardViewModel, string _ControlName)
        {
            InitializeComponent();
            Title = "Select " + _ControlName;
            ControlName = _ControlName;
            this.BindingContext = timeCardViewModel;


            searchItem = new List<searchList>();
#pragma warning disable CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
            // The list is filled only when the name is exactly "TIL Code" and TILList is present.
            // Otherwise the page opens with no entries.
            if (_ControlName is not null && _ControlName == "TIL Code" && timeCardViewModel.TILList is not null)
            {
                foreach (var entry in timeCardViewModel.TILList)
                {
                    searchItem.Add(new searchList(entry.TILCodeID, entry.Description));
                }
            }
#pragma warning restore CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'


            PickerList.ItemsSource = searchItem;
        }

        /// <summary>
        /// Serves a CrewTimeBookingViewModel, where only "Crew Code" loads entries from
        /// CrewCodeList, each showing its description.
        /// </summary>
        public SearchBarPage(CrewTimeBookingViewModel crewTimeBookingViewModel, string _ControlName)
        {
            InitializeComponent();
            Title = "Select " + _ControlName;
            ControlName = _ControlName;
            this.BindingContext = crewTimeBookingViewModel;


            searchItem = new List<searchList>();
#pragma warning disable CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
            // Both the exact name "Crew Code" and a non-null CrewCodeList are required before any
            // entry is added.
            if (_ControlName is not null && _ControlName == "Crew Code" && crewTimeBookingViewModel.CrewCodeList is not null)
            {
                foreach (var entry in crewTimeBookingViewModel.CrewCodeList)
                {
                    searchItem.Add(new searchList(entry.CrewID, entry.Description));
                }
            }
#pragma warning restore CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'


            PickerList.ItemsSource = searchItem;
        }

        /// <summary>
        /// Serves a CrewEmployeeViewModel for "Role Code" or "TIL Code". currentEmpID restricts
        /// role codes to one employee, and defaults to an empty string when the caller omits it.
        /// </summary>
        public SearchBarPage(CrewEmployeeViewModel crewEmployeeViewModel, string _ControlName, string currentEmpID = "")
        {
            InitializeComponent();
            Title = "Select " + _ControlName;
            ControlName = _ControlName;
            this.BindingContext = crewEmployeeViewModel;

            searchItem = new List<searchList>();

            // A null or unknown name matches no case here, so the list stays empty.
            switch (_ControlName)
            {
                case "Role Code":
                    if (crewEmployeeViewModel.RoleCodeList is not null)
                    {
                        foreach (var entry in crewEmployeeViewModel.RoleCodeList)
                        {
                            // Only role codes whose EmpID equals currentEmpID are offered. For
                            // example, with currentEmpID "E7", entries for "E7" are added and
                            // entries for any other employee are skipped.
                            if (entry.EmpID == currentEmpID)
                                searchItem.Add(new searchList(entry.RoleCode, entry.Description));
                        }
                    }
                    break;
                // TIL codes are not filtered by employee.
                case "TIL Code":
                    if (crewEmployeeViewModel.TILList is not null)
                    {
                        foreach (var entry in crewEmployeeViewModel.TILList)
                        {
                            searchItem.Add(new searchList(entry.TILCodeID, entry.Description));
                        }
                    }
                    break;
            }

            PickerList.ItemsSource = searchItem;
        }

        /// <summary>
        /// Writes the tapped entry back to the bound view model and closes the page. e.SelectedItem
        /// is cast to searchList because the list's items always come from searchItem or a filtered
        /// subset of it.
        /// </summary>
        private void PickerList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // Each view model type has its own block, and within it the ControlName chosen in the
            // constructor selects which pair of properties receives Item (the id) and ItemName
            // (the display text).
            if (this.BindingContext is CrewTimeDetailsViewModel)
            {
                var viewModel = this.BindingContext as CrewTimeDetailsViewModel;

                switch (ControlName)
                {
                    case "Project":
                        viewModel!.SelectedProjectID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedProjectName = ((searchList)e.SelectedItem).ItemName;
                        // Choosing a project clears the phase and phase operation, because those
                        // lists were filtered by the old project and their ids may not exist under
                        // the new one.
                        viewModel.SelectedPhaseID = "";
                        viewModel.SelectedPhaseName = "";
                        viewModel.SelectedPhaseOperation = "";
                        viewModel.SelectedPhaseOperDesc = "";

                        break;

                    // A new phase clears only the phase operation, which depends on it; the
                    // project stays as chosen.
                    case "Phase":
                        viewModel!.SelectedPhaseID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedPhaseName = ((searchList)e.SelectedItem).ItemName;

                        viewModel.SelectedPhaseOperation = "";
                        viewModel.SelectedPhaseOperDesc = "";
                        break;

                    case "Phase Operation":
                        viewModel!.SelectedPhaseOperation = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedPhaseOperDesc = ((searchList)e.SelectedItem).ItemName;

                        break;

                    // A new job clears the assembly and the operation. The later "Job Operation"
                    // lookup then parses an empty assembly id and filters with 0.
                    case "Job":
                        viewModel!.SelectedJobID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedJobDesc = ((searchList)e.SelectedItem).ItemName;

                        // The stored job description is the ItemName from the list, which for jobs
                        // is the bare description without the id prefix.
                        viewModel.SelectedJobAsmID = "";
                        viewModel.SelectedJobAsmDesc = "";

                        viewModel.SelectedJobOperID = "";
                        viewModel.SelectedJobOperDesc = "";
                        break;

                    // A new assembly clears only the job operation, which is filtered by job and
                    // assembly.
                    case "Job Assembly":
                        viewModel!.SelectedJobAsmID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedJobAsmDesc = ((searchList)e.SelectedItem).ItemName;

                        viewModel.SelectedJobOperID = "";
                        viewModel.SelectedJobOperDesc = "";
                        break;

                    case "Job Operation":
                        viewModel!.SelectedJobOperID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedJobOperDesc = ((searchList)e.SelectedItem).ItemName;
                        break;

                    // Indirect type, role code and time type have no dependents, so nothing else
                    // is cleared.
                    case "Indirect Type":
                        viewModel!.SelectedIndirectTypeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedIndirectTypeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;
                    case "Role Code":
                        viewModel!.SelectedRoleCodeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedRoleCodeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;

                    case "Time Type":
                        viewModel!.SelectedTimeTypeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedTimeTypeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;

                }
            }

            // Same cascade as the CrewTimeDetailsViewModel block: parent selections clear their
            // dependent ids and descriptions.
            if (this.BindingContext is TimeDetailsViewModel)
            {
                var viewModel = this.BindingContext as TimeDetailsViewModel;

                switch (ControlName)
                {
                    case "Project":
                        viewModel!.SelectedProjectID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedProjectName = ((searchList)e.SelectedItem).ItemName;
                        viewModel.SelectedPhaseID = "";
                        viewModel.SelectedPhaseName = "";
                        viewModel.SelectedPhaseOperation = "";
                        viewModel.SelectedPhaseOperDesc = "";

                        break;

                    case "Phase":
                        viewModel!.SelectedPhaseID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedPhaseName = ((searchList)e.SelectedItem).ItemName;

                        viewModel.SelectedPhaseOperation = "";
                        viewModel.SelectedPhaseOperDesc = "";
                        break;

                    case "Phase Operation":
                        viewModel!.SelectedPhaseOperation = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedPhaseOperDesc = ((searchList)e.SelectedItem).ItemName;

                        break;

                    case "Job":
                        viewModel!.SelectedJobID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedJobDesc = ((searchList)e.SelectedItem).ItemName;

                        viewModel.SelectedJobAsmID = "";
                        viewModel.SelectedJobAsmDesc = "";

                        viewModel.SelectedJobOperID = "";
                        viewModel.SelectedJobOperDesc = "";
                        break;

                    case "Job Assembly":
                        viewModel!.SelectedJobAsmID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedJobAsmDesc = ((searchList)e.SelectedItem).ItemName;

                        viewModel.SelectedJobOperID = "";
                        viewModel.SelectedJobOperDesc = "";
                        break;

                    case "Job Operation":
                        viewModel!.SelectedJobOperID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedJobOperDesc = ((searchList)e.SelectedItem).ItemName;
                        break;

                    case "Indirect Type":
                        viewModel!.SelectedIndirectTypeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedIndirectTypeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;
                    case "Role Code":
                        viewModel!.SelectedRoleCodeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedRoleCodeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;

                    case "Time Type":
                        viewModel!.SelectedTimeTypeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedTimeTypeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;

                }
            }

            // For a time card, only the TIL code pair is written. The description lands in
            // SelectedTILDescID.
            if (this.BindingContext is TimeCardViewModel)
            {
                var viewModel = this.BindingContext as TimeCardViewModel;
                switch (ControlName)
                {
                    case "TIL Code":
                        viewModel!.SelectedTILCodeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedTILDescID = ((searchList)e.SelectedItem).ItemName;
                        break;
                }
            }

            // For crew booking, only the crew code and its description are written.
            if (this.BindingContext is CrewTimeBookingViewModel)
            {
                var viewModel = this.BindingContext as CrewTimeBookingViewModel;
                switch (ControlName)
                {
                    case "Crew Code":
                        viewModel!.SelectedCrewCodeID = ((searchList)e.SelectedItem).Item;
                        viewModel!.SelectedCrewDesc = ((searchList)e.SelectedItem).ItemName;
                        break;
                }
            }

            // For crew employees, both TIL code and role code are written. Neither clears any
            // other selection.
            if (this.BindingContext is CrewEmployeeViewModel)
            {
                var viewModel = this.BindingContext as CrewEmployeeViewModel;
                switch (ControlName)
                {
                    case "TIL Code":
                        viewModel.SelectedTILCodeID = ((searchList)e.SelectedItem).Item;
                        viewModel.SelectedTILDescID = ((searchList)e.SelectedItem).ItemName;
                        break;

                    case "Role Code":
                        viewModel.SelectedRoleCodeID = ((searchList)e.SelectedItem).Item;
                        viewModel.SelectedRoleCodeDesc = ((searchList)e.SelectedItem).ItemName;
                        break;
                }
            }

            // The page is popped after the write-back, so the previous page sees the updated view
            // model properties when it reappears.
            Navigation.PopAsync();

        }

        /// <summary>
        /// Filters the shown entries as the search text changes, always starting from the full
        /// searchItem list rather than from the previous filter result.
        /// </summary>
        private void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null or empty search text restores the full list.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                PickerList.ItemsSource = searchItem;
            }
            else
            {
                // The match is a case-insensitive substring test on ItemName only, done by
                // lowering both sides. For example, "mai" matches "P100 - Main". The Where result
                // is assigned directly, without being copied into a list.
                PickerList.ItemsSource = searchItem.Where(x => (x.ItemName.ToLower().Contains(e.NewTextValue.ToLower())));
            }
        }
        /// <summary>
        /// One row of the pick list. Item is the value written back to the view model, ItemName is
        /// the displayed and searched text, and Value is stored alongside them.
        /// </summary>
        public class searchList
        {
            /// <summary>
            /// Value defaults to "0"; no caller passes it.
            /// </summary>
            public searchList(string _item, string _itemName, string _value = "0")
            {
                Item = _item;
                ItemName = _itemName;
                Value = _value;
            }

            public string Item { get; set; }
            public string ItemName { get; set; }
            public string Value { get; set; }
        }

    }
}
