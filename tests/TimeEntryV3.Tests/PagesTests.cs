#nullable enable
using System;
using System.IO;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Xunit;

/// <summary>
/// The pages that nothing reaches, or that repeat a fuller page, opened in the app itself (in this
/// process, with just the platform parts that opening a page needs: a dispatcher and named sizes).
/// </summary>
[Collection("App")]
public class PagesTests
{
    [Fact]
    public void EachPageThatNothingReachesOpens()
    {
        string? home = Environment.GetEnvironmentVariable("HOME");
        string phone = Directory.CreateTempSubdirectory("timeentry-pages-").FullName;
        Directory.CreateDirectory(Path.Combine(phone, "Documents"));
        Environment.SetEnvironmentVariable("HOME", phone);
        try
        {
            DispatcherProvider.SetCurrent(new InlineDispatcher());
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new InlineDispatcher());
            var app = (Application)TimeEntryV3.MauiProgram.CreateMauiApp().Services.GetService(typeof(IApplication))!;
            Func<Page>[] pages =
            {
                () => new TimeEntryV3.Views.TimeDetailViews(), () => new TimeEntryV3.Views.HomePag(),
                () => new TimeEntryV3.Views.AddTimeCard(), () => new TimeEntryV3.Views.AddTimeCardPageNew(),
                () => new TimeEntryV3.Views.AddDetailsPageNew(), () => new TimeEntryV3.Views.AddTimeDetails(),
                () => new TimeEntryV3.Views.Crew_Functionality.CrewTimeCardPage(), () => new TimeEntryV3.Views.RegisterPage(),
                () => new TimeEntryV3.Views.SettingsPage(), () => new TimeEntryV3.Views.MainPage(),
                () => new TimeEntryV3.MainPage(), () => new TimeEntryV3.AppShell(),
                () => new TimeEntryV3.Views.MasterDetailPage1Detail(),
            };
            foreach (var open in pages)
            {
                Page page = open();
                app.MainPage = page;
                ((IPageController)page).SendAppearing();
                Assert.Same(page, app.MainPage);
            }

            // A time card across midnight lasts from clock-in to clock-out on the next day.
            var card = new TimeEntryV3.Views.AddTimeCard();
            card.FindByName<TimePicker>("ClockIn").Time = new TimeSpan(22, 0, 0);
            card.FindByName<TimePicker>("ClockOut").Time = new TimeSpan(6, 0, 0);
            Assert.Equal("8.00", card.FindByName<Label>("lblDuration").Text);
            // On each tab, booked hours run from clock-in to clock-out, whichever end is set last.
            foreach (Page page in new Page[] { new TimeEntryV3.Views.AddDetailsPageNew(), new TimeEntryV3.Views.AddTimeDetails() })
                foreach (string tab in new[] { "Proj", "Job", "InD" })
                {
                    page.FindByName<TimePicker>("TimeClkinHours" + tab).Time = new TimeSpan(9, 0, 0);
                    page.FindByName<TimePicker>("TimeClkoutHours" + tab).Time = new TimeSpan(17, 0, 0);
                    Assert.Equal("08:00", page.FindByName<Label>("lblBkdHours" + tab).Text);
                    page.FindByName<TimePicker>("TimeClkinHours" + tab).Time = new TimeSpan(10, 0, 0);
                    Assert.Equal("07:00", page.FindByName<Label>("lblBkdHours" + tab).Text);
                }

            // RegisterPage's Register, once the PINs match, opens the login with no user stored on the
            // phone: a PIN is refused.
            var register = new TimeEntryV3.Views.RegisterPage();
            app.MainPage = register;
            foreach (string box in new[] { "nPIN1", "nPIN2", "nPIN3", "nPIN4", "cPIN1", "cPIN2", "cPIN3", "cPIN4" })
                register.FindByName<Entry>(box).Text = "1";
            ((IButtonController)register.FindByName<Button>("BtnRegister")).SendClicked();
            var login = Assert.IsType<TimeEntryV3.Views.LoginPage>(app.MainPage);
            foreach (string box in new[] { "a1", "a2", "a3", "a4" }) login.FindByName<Entry>(box).Text = "1";
            ((IButtonController)login.FindByName<Button>("BtnLogin")).SendClicked();
            Assert.Same(login, app.MainPage);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    /// <summary>Runs dispatched work at once, on the calling thread; sizes as a phone names them.</summary>
    sealed class InlineDispatcher : IDispatcherProvider, IDispatcher, IFontNamedSizeService
    {
        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) => true;
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
    }
}
