using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using HttpPackage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;




namespace TimeEntryV3.Views
{
    /// <summary>
    /// One row of the TimeDetailViews list; the property names are binding paths of its
    /// row template.
    /// </summary>
    public class TimeDetailsPageView
    {

        public int AutoID { get; set; }
        public int TimeCardID { get; set; }
        public string Project { get; set; }
        /// <summary>
        /// Hours stays a string, so callers must parse it before summing.
        /// </summary>
        public string Hours { get; set; }
        public DateTime TimeDate { get; set; }
        /// <summary>
        /// Marks the line for deletion.
        /// </summary>
        public bool delete { get; set; } = false;
        public string location { get; set; }
    }
}
