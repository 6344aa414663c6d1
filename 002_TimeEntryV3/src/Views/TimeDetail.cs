/*
 * Holds one time entry: a project, its hours and the date.
 */
using System;

namespace TimeEntryV3.Views
{
    public class TimeDetail
    {
        /// <summary>
        /// null! only silences nullable warnings; Project stays null until assigned.
        /// </summary>
        public string Project { get; set; } = null!;
        public decimal Hours { get; set; }
        public DateTime TimeDate { get; set; }
    }
}
