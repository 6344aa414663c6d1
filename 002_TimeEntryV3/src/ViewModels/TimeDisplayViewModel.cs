/*
 * Loads the signed-in employee's time cards and time-detail rows for display, and deletes selected
 * detail rows while keeping each parent card's remaining hours current. The constructor fills both
 * lists once, each from a new repository, keeping only rows whose company and employee match
 * Session. Deletion runs through DeleteTimeDetailsCommand, which takes a list of detail IDs.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3.ViewModels
{
    public class TimeDisplayViewModel : BaseViewModel
    {
        public TimeDisplayViewModel()
        {
            // Session.Company and Session.EmpID must already be set here, because the filters read
            // them at construction.
            TimeCardList =this.GetTimeCardList();
            TimeDetailsList = GetTimeDetailsList();
          
        }
        public List<TimeCard> TimeCardList { get; set; }
        public List<TimeCard> GetTimeCardList()
        {          
            DatabaseRepositary<TimeCard> DatabaseRepositary = new DatabaseRepositary<TimeCard>();
           return DatabaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID).Cast<TimeCard>().ToList();
        }

        public List<TimeDetails> TimeDetailsList { get; set; }
        public List<TimeDetails> GetTimeDetailsList()
        {
           
            DatabaseRepositary<TimeDetails> DatabaseRepositary = new DatabaseRepositary<TimeDetails>();
            return DatabaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID).Cast<TimeDetails>().ToList();
        }


        /// <summary>
        /// The getter builds a new Command on every read, so each binding that reads it gets its
        /// own instance.
        /// </summary>
        public Command DeleteTimeDetailsCommand
        {
            get
            {
                return new Command<List<int>>(DeleteTimeDetails);
            }
        }
        /// <summary>
        /// For each ID: find the parent card, delete the row, total the hours still on that card,
        /// then store the card's new remaining balance.
        /// </summary>
        private void DeleteTimeDetails(List<int> delList)
        {
            DatabaseRepositary<TimeDetails> DatabaseRepositary = new DatabaseRepositary<TimeDetails>();
            foreach(int id in delList)
            {
                // Reloaded for every ID so that the lookup sees rows removed earlier in the same
                // loop.
                List<TimeDetails> ld = DatabaseRepositary.GetAllContactsData();

                // When no row in the session's company has this ID, FirstOrDefault gives 0, and
                // the sum and card lookup below then use card ID 0.
                int timeCardId = ld.Where(x => x.Company == Session.Company && x.TimeDetailID == id).Select(x => x.TimeCardID).FirstOrDefault();

                DatabaseRepositary.DeleteContact(id);

                 // Runs after the delete, so only the rows still on the card count. For example,
                 // remaining rows of 2.00 and 1.25 give 3.25, and a card with no rows left gives
                 // 0.
                 decimal hours = DatabaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.TimeCardID == timeCardId).Select(x => x.LaborHours).Sum();
                DatabaseRepositary<TimeCard> DatabaseRepositary2 = new DatabaseRepositary<TimeCard> ();
                TimeCard update = DatabaseRepositary2.GetAllContactsData().Where(x => x.Company == Session.Company && x.TimeCardID == timeCardId).FirstOrDefault();
                // Remaining hours are duration minus logged hours, e.g. 8.00 - 5.50 = 2.50. With
                // no card for the captured ID there is nothing to update, and the next id follows.
                if (update == null)
                    continue;
                update.RemainingHours = update.Duration - hours;
                 DatabaseRepositary2.UpdateContact(update);


            }

        }
    }
}
