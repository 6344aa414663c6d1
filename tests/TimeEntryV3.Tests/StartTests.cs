/*
 * Starts the app as its own process, on either an empty phone storage or a copy of the registered
 * or synced one, and checks the screens printed on start: a splash then email registration, the
 * login for a stored user, and a weekly view rebuilt from the kept session.
 */
using Xunit;

[Collection("App")]
public class StartTests
{
    readonly AppFixture app;

    public StartTests(AppFixture app) => this.app = app;

    [Fact]
    public void FirstStartShowsSplashThenRegistrationAndAStoredUserGetsTheLogin()
    {
        using (var fresh = new Phone(app.Api))
        {
            string shown = fresh.Quit("wait 3");
            Assert.Matches(@"SplashPage[\s\S]*> wait 3[\s\S]*RegisterEmailPage[\s\S]*entry EmailID", shown);
        }
        using var known = new Phone(app.Api, app.Registered);
        Assert.Matches(@"LoginPage[\s\S]*Welcome Anna", known.Quit("wait 3"));
    }

    [Fact]
    public void TheSessionThatOnSleepKeepsIsReadBackOnStart()
    {
        // Synced quit (OnSleep) on FLS309's first site; the next start's weekly view shows it.
        using var phone = new Phone(app.Api, app.Synced);
        Assert.Contains("Fieldline Services Main Depot", phone.Until("TimeWeeklyView", AppFixture.Login));
    }
}
