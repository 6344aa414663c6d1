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
