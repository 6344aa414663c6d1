/*
 * Keeps the static Session fields across app suspension by round-tripping them through a single
 * SessionCache record. OnSleep clears the SessionCache store, then inserts one record copied from
 * Session. OnStart reads the first stored record back into Session and leaves Session unchanged
 * when none exists. The constructor shows SplashPage as the first page.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using TimeEntryV3.Models;
using TimeEntryV3.Services;
using TimeEntryV3.Views;

namespace TimeEntryV3;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        MainPage = new SplashPage();
    }

    protected override void OnStart()
    {
        var repository = new DatabaseRepositary<SessionCache>();
        // FirstOrDefault yields null when the store is empty, such as before any OnSleep has saved
        // a record, so the copy below is skipped.
        SessionCache cache = repository.GetAllContactsData().FirstOrDefault();
        if (cache != null)
        {
            Session.Company = cache.Company;
            Session.CompanyName = cache.CompanyName;
            Session.SiteID = cache.SiteID;
            Session.SiteName = cache.SiteName;
            Session.EmpID = cache.EmpID;
            Session.EmpName = cache.EmpName;
            Session.BaseEmpID = cache.BaseEmpID;
            Session.UserID = cache.UserID;
            Session.UserName = cache.UserName;
            Session.LastSyncDate = cache.LastSyncDate;
            Session.DeviceUniqueID = cache.DeviceUniqueID;
        }
    }

    protected override void OnSleep()
    {
        var repository = new DatabaseRepositary<SessionCache>();
        // Clearing before inserting keeps only the latest snapshot, so OnStart's FirstOrDefault
        // reads that one and not an older record.
        repository.DeleteAllContacts();
        var cache = new SessionCache();
        cache.Company = Session.Company;
        cache.CompanyName = Session.CompanyName;
        cache.SiteID = Session.SiteID;
        cache.SiteName = Session.SiteName;
        cache.EmpID = Session.EmpID;
        cache.EmpName = Session.EmpName;
        cache.UserID = Session.UserID;
        cache.UserName = Session.UserName;
        cache.BaseEmpID = Session.BaseEmpID;
        cache.LastSyncDate = Session.LastSyncDate;
        cache.DeviceUniqueID = Session.DeviceUniqueID;
        repository.InsertContact(cache);
    }

    protected override void OnResume()
    {
    }
}
