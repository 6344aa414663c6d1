/*
 * Manages the crew time booking screen for the company in Session.Company. On construction it
 * first deletes that company's submitted crew time cards older than 30 days, along with their
 * CrewTimeDetails and CrewEmployee rows. It then loads the remaining cards and a distinct list of
 * crew codes. Deleting a card through the command removes the card and its child rows, then
 * reloads the card list. Each list property is replaced as a whole, and its setter raises
 * OnPropertyChanged with the property's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Maui.Controls;
using System.ComponentModel;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels
{
    public class CrewTimeBookingViewModel : BaseViewModel
    {
        private string _selectedCrewCodeID;
        public bool IsValidTC { get; set; }
        public string ValidTCResultPhase { get; set; }
        public bool IsTCSaved { get; set; }
        public string TCSavedResultPhase { get; set; }

        public bool IsValidTD { get; set; }
        public string ValidTDResultPhase { get; set; }
        public bool IsTDSaved { get; set; }
        public string TDSavedResultPhase { get; set; }

        public bool CanSubmit { get; set; }
        public string CanSubmitResultPhase { get; set; }

        private string _selectedCrewDesc;
        private List<CrewTimeCardListView> _crewTimeCardsList;
        private List<CrewListView> _crewListView;

        public string SelectedCrewCodeID
        {
            get
            {
                return _selectedCrewCodeID;
            }
            set
            {
                _selectedCrewCodeID = value;
                // The setter raises the notification on every assignment, even when the value is
                // unchanged; the string must match the property name exactly.
                OnPropertyChanged("SelectedCrewCodeID");
            }
        }
        public string SelectedCrewDesc
        {
            get
            {
                return _selectedCrewDesc;
            }
            set
            {
                _selectedCrewDesc = value;
                OnPropertyChanged("SelectedCrewDesc");
            }
        }

        /// <summary>
        /// Adding items to the existing List&lt;T&gt; raises no notification, so callers assign a
        /// new list, as GetCrewTimeCard does.
        /// </summary>
        public List<CrewTimeCardListView> CrewTimeCardsList
        {
            get
            {
                return _crewTimeCardsList;
            }
            set
            {
                _crewTimeCardsList = value;
                OnPropertyChanged("CrewTimeCardsList");
            }
        }
        public List<CrewListView> CrewCodeList
        {
            get
            {
                return _crewListView;
            }
            set
            {
                _crewListView = value;
                OnPropertyChanged("CrewCodeList");
            }
        }
        /// <summary>
        /// Holds every CrewCode row for all companies; the constructor filters it by company.
        /// </summary>
        List<CrewCode> CrewCodeDB = new List<CrewCode>();
        /// <summary>
        /// Old cards are purged before the list is built, so deleted cards never appear in
        /// CrewTimeCardsList.
        /// </summary>
        public CrewTimeBookingViewModel()
        {
            var tcDB = new DatabaseRepositary<CrewTimeCard>();
            // Days counts whole days from ClockInDate to midnight today. For example, a card
            // clocked in at 08:00 thirty-one days ago gives 30 days 16 hours, so Days is 30, the
            // test fails and the card is kept.
            var TCDelete = tcDB.GetAllContactsData()
               .Where(x => 
               x.Company == Session.Company
               && x.TimeCardStatus == "Submitted"
               && (DateTime.Now.Date - x.ClockInDate).Days > 30
               ).Select(x => x.CrewTimeCardID)
               .ToList();
            if (TCDelete != null && TCDelete.Count > 0)
            {
                foreach(var id in TCDelete)
                {
                    // DeleteCTC does not refresh the list, so the loop can delete many cards and
                    // the list is loaded only once below.
                    DeleteCTC(id);
                }
            }
            // The store is read again after the purge, so only surviving cards are listed.
            var TCDetails = tcDB.GetAllContactsData()
                .Where(x => x.Company == Session.Company)
                ;
            var list = new List<CrewTimeCardListView>();
            foreach (var element in TCDetails)
            {
                
                list.Add(new CrewTimeCardListView(element.CrewTimeCardID, element.CrewCode, element.CrewDescription, element.ClockInDate, element.TimeCardStatus));
            }
            CrewTimeCardsList = list;
            CrewCodeDB = new DatabaseRepositary<CrewCode>().GetAllContactsData();
            // Distinct compares the anonymous objects by both values, so one CrewID with two
            // different descriptions yields two entries.
            var CrewIDDistinct = CrewCodeDB.Where(x => x.Company == Session.Company)
                .Select(x => new { CrewID = x.CrewID, Description = x.Description })
                .ToList().Distinct();
            var CrewCodeView = new List<CrewListView>();
            foreach (var element in CrewIDDistinct)
            {
                CrewCodeView.Add(new CrewListView(element.CrewID, element.Description));
            }
            CrewCodeList = CrewCodeView;

        }

        /// <summary>
        /// Each read builds a new Command; the bound parameter must convert to the int card ID.
        /// </summary>
        public Command DeleteCrewTimeCardCommand { get { return new Command<int>(DeleteCrewTimeCard); } }
        /// <summary>
        /// Deletes the card, then every detail row and crew employee row with that CrewTimeCardID
        /// for the current company, then rebuilds CrewTimeCardsList.
        /// </summary>
        public void DeleteCrewTimeCard(int crewTimeCardID)
        {
            var TCDelete = new DatabaseRepositary<CrewTimeCard>();
            TCDelete.DeleteContact(crewTimeCardID);
            var TDDelete = new DatabaseRepositary<CrewTimeDetails>();
            var TDList = TDDelete.GetAllContactsData().Where(x => x.Company == Session.Company 
            && x.CrewTimeCardID == crewTimeCardID
            ).ToList();
            foreach (var TD in TDList)
            {
                // Detail rows are deleted by their own CrewTimeDetailID key, not by the card ID.
                TDDelete.DeleteContact(TD.CrewTimeDetailID);
            }
            var CED = new DatabaseRepositary<CrewEmployee>();
            var CEDList = CED.GetAllContactsData().Where(x => x.Company == Session.Company 
            && x.CrewTimeCardID == crewTimeCardID
            ).ToList();
            foreach (var crew in CEDList)
            {
                CED.DeleteContact(crew.AutoID);
            }
            // The refresh makes the deleted card disappear from the bound list.
            GetCrewTimeCard();
        }
        /// <summary>
        /// Rebuilds the card list from the store with the same company filter the constructor uses.
        /// </summary>
        public void GetCrewTimeCard()
        {
            var tcDB = new DatabaseRepositary<CrewTimeCard>();
            var TCDetails = tcDB.GetAllContactsData()
                .Where(x => x.Company == Session.Company)
                ;
            var list = new List<CrewTimeCardListView>();
            foreach (var element in TCDetails)
            {
                list.Add(new CrewTimeCardListView(element.CrewTimeCardID, element.CrewCode, element.CrewDescription, element.ClockInDate, element.TimeCardStatus));
            }
            CrewTimeCardsList = list;
        }

        /// <summary>
        /// Runs the same three-step deletion as DeleteCrewTimeCard but skips the refresh, for the
        /// constructor's batch purge.
        /// </summary>
        private void DeleteCTC(int crewTimeCardID)
        { 
            var TCDelete = new DatabaseRepositary<CrewTimeCard>();
            TCDelete.DeleteContact(crewTimeCardID);
            var TDDelete = new DatabaseRepositary<CrewTimeDetails>();
            var TDList = TDDelete.GetAllContactsData().Where(x => x.Company == Session.Company
            && x.CrewTimeCardID == crewTimeCardID
            ).ToList();
            foreach (var TD in TDList)
            {
                TDDelete.DeleteContact(TD.CrewTimeDetailID);
            }
            var CED = new DatabaseRepositary<CrewEmployee>();
            var CEDList = CED.GetAllContactsData().Where(x => x.Company == Session.Company 
            && x.CrewTimeCardID == crewTimeCardID
            ).ToList();
            foreach (var crew in CEDList)
            {
                CED.DeleteContact(crew.AutoID);
            }
        }
    }
}
