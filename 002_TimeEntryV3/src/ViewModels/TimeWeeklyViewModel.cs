/*
 * Drives a strip of five consecutive days ending at a chosen date, each day showing hours, status
 * and a color, plus a list of detail rows for one selected day. The constructor seeds ten empty
 * rows, loads the session employee's cards into TimeCardList and builds the strip for today.
 * SetStack reads only TimeCardList, through getHours, so the cards must be loaded first.
 * RefreshList reloads cards and details, rebuilds the strip for CurrentDate and maps the details
 * into TimeWeeklyPageView items. FilterList narrows those items to SelectedDate and publishes
 * them. Deletion stops at the first row whose card is not Pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;
using TimeEntryV3.Resources;
using Newtonsoft.Json;

namespace TimeEntryV3.ViewModels
{
  /// <summary>
  /// Each bindable property below raises OnPropertyChanged with its own name on every set, even
  /// when the value is unchanged.
  /// </summary>
  public class TimeWeeklyViewModel : BaseViewModel
  {
    /// <summary>
    /// Has no change notification; RefreshList passes it to SetStack as the last day of the strip.
    /// </summary>
    public DateTime CurrentDate
    {
      get;set;
    }

    /// <summary>
    /// FilterList compares this by calendar date only, so its time of day has no effect. Setting it
    /// raises no notification.
    /// </summary>
    public DateTime SelectedDate { get; set; }

    /// <summary>
    /// Rebuilt on each RefreshList and read by FilterList, which calls RefreshList first, so it is
    /// filled before it is used there.
    /// </summary>
    private List<TimeWeeklyPageView> timedetailPageView;
    public TimeWeeklyViewModel()
    {
      CurrentDate = DateTime.Now;
      SelectedDate = CurrentDate;
      // A null session name becomes an empty part through ?., so the result is never null; with
      // both names null it is a single space.
      CompanySiteName = Session.CompanyName?.Trim() + " " + Session.SiteName?.Trim();
      Delete = false;
      var timedetail = new List<TimeWeeklyPageView>();
            // Ten rows with IDs 0 through 9, "0.00" hours and the current time. Assigning them
            // through TimeDetailsSource sets IsEnabled to true.
            for (int i = 0;i < 10;i++)
            {
                timedetail.Add(new TimeWeeklyPageView() { AutoID = i, TimeCardID = i,Project = string.Empty, Hours = "0.00", location=string.Empty,TimeDate=DateTime.Now,delete=false });
            }
            TimeDetailsSource = timedetail;
            // Must come before SetStack, whose getHours queries TimeCardList and would throw on a
            // null list.
            TimeCardList = this.GetTimeCardList();
      SetStack(DateTime.Now);


    }
    private string _companySiteName;
    public string CompanySiteName
    {
      get
      {
        return _companySiteName;
      }
      set
      {
        _companySiteName = value;
        OnPropertyChanged("CompanySiteName");
      }
    }
    /// <summary>
    /// Range label built in SetStack from the month abbreviation and two-digit day of the first and
    /// last slots.
    /// </summary>
    private string _WeekList;
    public string WeekList
    {
      get
      {
        return _WeekList;
      }
      set
      {
        _WeekList = value;
        OnPropertyChanged("WeekList");
      }
    }
    /// <summary>
    /// Slot 1 is the oldest day, four days before the end date, and slot 5 is the end date itself.
    /// DayN holds the abbreviated weekday name.
    /// </summary>
    private string _day1;
    public string Day1
    {
      get
      {
        return _day1;
      }
      set
      {
        _day1 = value;
        OnPropertyChanged("Day1");
      }
    }
    private string _day2;
    public string Day2
    {
      get
      {
        return _day2;
      }
      set
      {
        _day2 = value;
        OnPropertyChanged("Day2");
      }
    }
    private string _day3;
    public string Day3
    {
      get
      {
        return _day3;
      }
      set
      {
        _day3 = value;
        OnPropertyChanged("Day3");
      }
    }
    private string _day4;
    public string Day4
    {
      get
      {
        return _day4;
      }
      set
      {
        _day4 = value;
        OnPropertyChanged("Day4");
      }
    }
    private string _day5;
    public string Day5
    {
      get
      {
        return _day5;
      }
      set
      {
        _day5 = value;
        OnPropertyChanged("Day5");
      }
    }
    /// <summary>
    /// Two-digit day of the month for each slot, in the same order as DayN.
    /// </summary>
    private string _date1;
    public string Date1
    {
      get
      {
        return _date1;
      }
      set
      {
        _date1 = value;
        OnPropertyChanged("Date1");
      }
    }
    private string _date2;
    public string Date2
    {
      get
      {
        return _date2;
      }
      set
      {
        _date2 = value;
        OnPropertyChanged("Date2");
      }
    }
    private string _date3;
    public string Date3
    {
      get
      {
        return _date3;
      }
      set
      {
        _date3 = value;
        OnPropertyChanged("Date3");
      }
    }
    private string _date4;
    public string Date4
    {
      get
      {
        return _date4;
      }
      set
      {
        _date4= value;
        OnPropertyChanged("Date4");
      }
    }
    private string _date5;
    public string Date5
    {
      get
      {
        return _date5;
      }
      set
      {
        _date5 = value;
        OnPropertyChanged("Date5");
      }
    }
    /// <summary>
    /// Hours for each slot as hh:mm text from getHours; for example, a duration of 7.75 gives
    /// "07:45".
    /// </summary>
    private string _hours1;
    public string Hours1
    {
      get
      {
        return _hours1;
      }
      set
      {
        _hours1 = value;
        OnPropertyChanged("Hours1");
      }
    }
    private string _hours2;
    public string Hours2
    {
      get
      {
        return _hours2;
      }
      set
      {
        _hours2 = value;
        OnPropertyChanged("Hours2");
      }
    }
    private string _hours3;
    public string Hours3
    {
      get
      {
        return _hours3;
      }
      set
      {
        _hours3 = value;
        OnPropertyChanged("Hours3");
      }
    }
    private string _hours4;
    public string Hours4
    {
      get
      {
        return _hours4;
      }
      set
      {
        _hours4 = value;
        OnPropertyChanged("Hours4");
      }
    }
    private string _hours5;
    public string Hours5
    {
      get
      {
        return _hours5;
      }
      set
      {
        _hours5 = value;
        OnPropertyChanged("Hours5");
      }
    }
    /// <summary>
    /// SetStack picks this from the slot's status: Orange for Ready, Blue for Submitted, DarkGray
    /// for Pending, any other status, or a day with no card.
    /// </summary>
    private Microsoft.Maui.Graphics.Color _hoursColor1;
    public Microsoft.Maui.Graphics.Color HoursColor1
    {
      get
      {
        return _hoursColor1;
      }
      set
      {
        _hoursColor1 = value;
        OnPropertyChanged("HoursColor1");
      }
    }
    private Microsoft.Maui.Graphics.Color _hoursColor2;
    public Microsoft.Maui.Graphics.Color HoursColor2
    {
      get
      {
        return _hoursColor2;
      }
      set
      {
        _hoursColor2 = value;
        OnPropertyChanged("HoursColor2");
      }
    }
   
    private Microsoft.Maui.Graphics.Color _hoursColor3;
    public Microsoft.Maui.Graphics.Color HoursColor3
    {
      get
      {
        return _hoursColor3;
      }
      set
      {
        _hoursColor3 = value;
        OnPropertyChanged("HoursColor3");
      }
    }
    
    private Microsoft.Maui.Graphics.Color _hoursColor4;
    public Microsoft.Maui.Graphics.Color HoursColor4
    {
      get
      {
        return _hoursColor4;
      }
      set
      {
        _hoursColor4 = value;
        OnPropertyChanged("HoursColor4");
      }
    }
    private Microsoft.Maui.Graphics.Color _hoursColor5;
    public Microsoft.Maui.Graphics.Color HoursColor5
    {
      get
      {
        return _hoursColor5;
      }
      set
      {
        _hoursColor5 = value;
        OnPropertyChanged("HoursColor5");
      }
    }
    /// <summary>
    /// Status of the first card found for that day, or null when the employee has no card dated
    /// that day.
    /// </summary>
    private string _status1;
    public string Status1
    {
      get
      {
        return _status1;
      }
      set
      {
        _status1 = value;
        OnPropertyChanged("Status1");
      }
    }
    private string _status2;
    public string Status2
    {
      get
      {
        return _status2;
      }
      set
      {
        _status2 = value;
        OnPropertyChanged("Status2");
      }
    }
    private string _status3;
    public string Status3
    {
      get
      {
        return _status3;
      }
      set
      {
        _status3 = value;
        OnPropertyChanged("Status3");
      }
    }
    private string _status4;
    public string Status4
    {
      get
      {
        return _status4;
      }
      set
      {
        _status4 = value;
        OnPropertyChanged("Status4");
      }
    }
    private string _status5;
    public string Status5
    {
      get
      {
        return _status5;
      }
      set
      {
        _status5 = value;
        OnPropertyChanged("Status5");
      }
    }
    /// <summary>
    /// Set only by the TimeDetailsSource setter: true when the list is non-null and has at least
    /// one row.
    /// </summary>
    private bool _isEnabled;
    public bool IsEnabled
    {
      get { return _isEnabled; }
      set
      {
        _isEnabled = value;
        OnPropertyChanged("IsEnabled");
      }
    }

    private bool _delete;

    public bool Delete
    {
      get { return _delete; }
      set
      {
        _delete = value;

        OnPropertyChanged("Delete");

      }
    }
    public int CurrentBox { get; set; }
   
    private List<TimeWeeklyPageView> _timeDetailsSource;
    public List<TimeWeeklyPageView> TimeDetailsSource
    {
      get
      {
        return _timeDetailsSource;
      }
      // IsEnabled is updated, and its change raised, before the TimeDetailsSource notification
      // fires.
      set
      {
        _timeDetailsSource = value;
        if (value != null)
        {
          if (_timeDetailsSource.Count() > 0)
          {
            IsEnabled = true;
          }
          else
          {
            IsEnabled = false;
          }
        }
        else
        {
          IsEnabled = false;
        }
        OnPropertyChanged("TimeDetailsSource");
      }
    }

    public List<TimeCard> TimeCardList { get; set; }
    /// <summary>
    /// Reads every stored card and keeps those matching Session.Company and Session.EmpID, so
    /// Session must be populated before this is called.
    /// </summary>
    public List<TimeCard> GetTimeCardList()
    {
      DatabaseRepositary<TimeCard> DatabaseRepositary = new DatabaseRepositary<TimeCard>();
      return DatabaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID).Cast<TimeCard>().ToList();
    }
    public List<TimeDetails> TimeDetailsList { get; set; }
    /// <summary>
    /// Same company and employee filter as GetTimeCardList, applied to detail rows.
    /// </summary>
    public List<TimeDetails> GetTimeDetailsList()
    {
      DatabaseRepositary<TimeDetails> DatabaseRepositary = new DatabaseRepositary<TimeDetails>();
      return DatabaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.EmployeeID == Session.EmpID).Cast<TimeDetails>().ToList();
    }
    /// <summary>
    /// Fills the five slots ending at dateTime. Slot 5 is dateTime and each earlier slot is one
    /// calendar day before the next, so weekends are included; an end date on a Monday makes slot 1
    /// the Thursday before it.
    /// </summary>
    public void SetStack(DateTime dateTime)
    {

      decimal cdate1;
      decimal cdate2;
      decimal cdate3;
      decimal cdate4;
      decimal cdate5;
      cdate1 = 0.0M;
      cdate2 = 0.0M;
      cdate3 = 0.0M;
      cdate4 = 0.0M;
      cdate5 = 0.0M;
      // Formatting uses the current culture, so weekday and month names follow the device's
      // language.
      string strdate5=string.Format("{0}", dateTime.ToString("dd"));
      string strday5 = string.Format("{0}", dateTime.ToString("ddd"));
      string strWeekEnd = string.Format("{0} {1}", dateTime.ToString("MMM"), dateTime.ToString("dd"));
      string strdate4 = string.Format("{0}", dateTime.AddDays(-1).ToString("dd"));
      string strday4 = string.Format("{0}", dateTime.AddDays(-1).ToString("ddd"));
      string strdate3 = string.Format("{0}", dateTime.AddDays(-2).ToString("dd"));
      string strday3 = string.Format("{0}", dateTime.AddDays(-2).ToString("ddd"));
      string strdate2 = string.Format("{0}", dateTime.AddDays(-3).ToString("dd"));
      string strdate1=string.Format("{0}", dateTime.AddDays(-4).ToString("dd"));
      string strWeekStart = string.Format("{0} {1}", dateTime.AddDays(-4).ToString("MMM"), dateTime.AddDays(-4).ToString("dd"));
      string strday1 = string.Format("{0}", dateTime.AddDays(-4).ToString("ddd"));
      string strday2 = string.Format("{0}", dateTime.AddDays(-3).ToString("ddd"));
      string strstatus5 = "";
      string strstatus4 = "";
      string strstatus3 = "";
      string strstatus2 = "";
      string strstatus1 = "";

      // The values come from TimeCardList as it was last loaded; new cards appear only after a
      // reload, as RefreshList does before calling this.
      Hours5 = getHours(dateTime,out cdate1, out strstatus5);
      Status5 = strstatus5;
      HoursColor5 = Microsoft.Maui.Graphics.Colors.DarkGray;
      // The three status checks are mutually exclusive, so at most one overrides the DarkGray
      // default set just above.
      if (strstatus5 == "Ready")
      {
        HoursColor5 = Microsoft.Maui.Graphics.Colors.Orange;
      }
      if (strstatus5 == "Submitted")
      {
        HoursColor5 = Microsoft.Maui.Graphics.Colors.Blue;
      }
      if (strstatus5 == "Pending")
      {
        HoursColor5 = Microsoft.Maui.Graphics.Colors.DarkGray;
      }
      Hours4 = getHours(dateTime.AddDays(-1), out cdate2, out strstatus4);
      Status4 = strstatus4;
      HoursColor4 = Microsoft.Maui.Graphics.Colors.DarkGray;
      if (strstatus4 == "Ready")
      {
        HoursColor4 = Microsoft.Maui.Graphics.Colors.Orange;
      }
      if (strstatus4 == "Submitted")
      {
        HoursColor4 = Microsoft.Maui.Graphics.Colors.Blue;
      }
      if (strstatus4 == "Pending")
      {
        HoursColor4 = Microsoft.Maui.Graphics.Colors.DarkGray;
      }
      Hours3 = getHours(dateTime.AddDays(-2), out cdate3, out strstatus3);
      Status3 = strstatus3;
      HoursColor3 = Microsoft.Maui.Graphics.Colors.DarkGray;
      if (strstatus3 == "Ready")
      {
        HoursColor3 = Microsoft.Maui.Graphics.Colors.Orange;
      }
      if (strstatus3== "Submitted")
      {
        HoursColor3 = Microsoft.Maui.Graphics.Colors.Blue;
      }
      if (strstatus3== "Pending")
      {
        HoursColor3 = Microsoft.Maui.Graphics.Colors.DarkGray;
      }
      Hours2 = getHours(dateTime.AddDays(-3), out cdate4, out strstatus2);
      Status2 = strstatus2;
      HoursColor2 = Microsoft.Maui.Graphics.Colors.DarkGray;
      if (strstatus2 == "Ready")
      {
        HoursColor2 = Microsoft.Maui.Graphics.Colors.Orange;
      }
      if (strstatus2 == "Submitted")
      {
        HoursColor2 = Microsoft.Maui.Graphics.Colors.Blue;
      }
      if (strstatus2 == "Pending")
      {
        HoursColor2 = Microsoft.Maui.Graphics.Colors.DarkGray;
      }
      Hours1 = getHours(dateTime.AddDays(-4), out cdate5, out strstatus1);
      Status1 = strstatus1;
      HoursColor1 = Microsoft.Maui.Graphics.Colors.DarkGray;
      if (strstatus1 == "Ready")
      {
        HoursColor1 = Microsoft.Maui.Graphics.Colors.Orange;
      }
      if (strstatus1 == "Submitted")
      {
        HoursColor1 = Microsoft.Maui.Graphics.Colors.Blue;
      }
      if (strstatus1 == "Pending")
      {
        HoursColor1 = Microsoft.Maui.Graphics.Colors.DarkGray;
      }
      Date5 = strdate5;
      Date4 = strdate4;
      Date3 = strdate3;
      Date2 = strdate2;
      Date1 = strdate1;
      // The start is four days before the end, matching slot 1.
      WeekList = strWeekStart + " - " + strWeekEnd;
      Day1 = strday1;
      Day2 = strday2;
      Day3 = strday3;
      Day4 = strday4;
      Day5 = strday5;

        }
    /// <summary>
    /// Uses the first card whose clock-in falls on the given calendar day, and ignores any later
    /// card on that day. With no match, the hours default to 0 and the status to null, which shows
    /// as "00:00".
    /// </summary>
    private string getHours(DateTime dateTime,out decimal decihours,out string status)
    {
      decihours = 0.0M;
      decimal labourhours = TimeCardList.Where(x => x.ClockInDate.Date == dateTime.Date ).Select(x => x.Duration).FirstOrDefault();
      status = TimeCardList.Where(x => x.ClockInDate.Date == dateTime.Date).Select(x => x.TimeCardStatus).FirstOrDefault();
      decihours = labourhours;
      // Rounds to whole minutes before formatting; for example, 8.333 hours is 499.98 minutes,
      // which rounds to 500 and shows as "08:20".
      TimeSpan timeSpan = TimeSpan.FromMinutes(Math.Round((double)labourhours * 60));
      return timeSpan.ToString(@"hh\:mm");
    }
    /// <summary>
    /// Cards are reloaded before SetStack reads them. This method does not assign
    /// TimeDetailsSource, so the page shows the new rows only after FilterList publishes them.
    /// </summary>
    public void RefreshList()
    {
       TimeCardList = this.GetTimeCardList();
      SetStack(CurrentDate);     
      TimeDetailsList = GetTimeDetailsList();
      timedetailPageView = new List<TimeWeeklyPageView>();
      foreach (var x in TimeDetailsList)
      {
        TimeSpan timeSpan = TimeSpan.FromMinutes(Math.Round((double)x.LaborHours * 60));       
        // Project joins the name, job number and indirect-code description with no separator, and
        // a null part adds nothing. TimeDate keeps only the date so that FilterList can match
        // whole days.
        timedetailPageView.Add(new TimeWeeklyPageView
        {
          AutoID = x.TimeDetailID,
          TimeCardID = x.TimeCardID,
          Project = x.ProjectName + x.JobNum + x.IndirectCodeDesc,
          Hours = timeSpan.ToString(@"hh\:mm"),
          location = x.Company,
          TimeDate = x.ClockInDate.Date,
          delete = false
        });
      }
    }

 
        /// <summary>
        /// Always reloads from storage before filtering. If no row falls on SelectedDate, the empty
        /// result turns IsEnabled off through the TimeDetailsSource setter.
        /// </summary>
        public void FilterList()
        {
            RefreshList();
            TimeDetailsSource = timedetailPageView.Where(x => x.TimeDate.Date == SelectedDate.Date).Cast<TimeWeeklyPageView>().ToList();


        }

    /// <summary>
    /// The getter builds a new Command on every read, as in the display view model.
    /// </summary>
    public Command DeleteTimeDetailsCommand
    {
      get
      {
        return new Command<List<int>>(DeleteTimeDetails);
      }
    }
    /// <summary>
    /// The cards are read once before the loop, so the status check and the updated card both come
    /// from that snapshot. The detail rows are reread for each ID so that each sum reflects earlier
    /// deletions.
    /// </summary>
    private void DeleteTimeDetails( List<int> delList)
    {

      DatabaseRepositary<TimeDetails> DatabaseRepositary = new DatabaseRepositary<TimeDetails>();
      DatabaseRepositary<TimeCard> DatabaseRepositary2 = new DatabaseRepositary<TimeCard>();

      List<TimeCard> timeCards = DatabaseRepositary2.GetAllContactsData();
      foreach (int id in delList)
      {

        List<TimeDetails> ld = DatabaseRepositary.GetAllContactsData();

        int timeCardId = ld.Where(x => x.Company == Session.Company && x.TimeDetailID == id).Select(x => x.TimeCardID).FirstOrDefault();
        // Ends the whole batch, not just this ID, at the first row whose card is not Pending or
        // has no card at all, since a null status is not "Pending". Rows deleted before that point
        // stay deleted.
        if (timeCards.Where(x => x.Company == Session.Company && x.TimeCardID == timeCardId).Select(x => x.TimeCardStatus).FirstOrDefault() != "Pending")
        {
              return;
        }
        DatabaseRepositary.DeleteContact(id);

        // Totals the rows left on the card after the delete; for example, an 8.00 card with 3.00
        // and 1.50 remaining gets RemainingHours 3.50.
        decimal hours = DatabaseRepositary.GetAllContactsData().Where(x => x.Company == Session.Company && x.TimeCardID == timeCardId).Select(x => x.LaborHours).Sum();
        // Cannot be null here, because the status check above has already returned for a card that
        // was not found.
        TimeCard update = timeCards.Where(x => x.Company == Session.Company && x.TimeCardID == timeCardId).FirstOrDefault();
        update.RemainingHours = update.Duration - hours;
        DatabaseRepositary2.UpdateContact(update);
       
      }

    }
  }
  /// <summary>
  /// One row of the weekly list. AutoID holds the TimeDetailID that DeleteTimeDetails matches on,
  /// Hours is preformatted hh:mm text, and location holds the company code.
  /// </summary>
  public class TimeWeeklyPageView
  {
    public int AutoID { get; set; }
    public int TimeCardID { get; set; }
    public string Project { get; set; }
    public string Hours { get; set; }

    public bool delete { get; set; }
    public string location { get; set; }
    public DateTime TimeDate { get; set; }
  }
}
