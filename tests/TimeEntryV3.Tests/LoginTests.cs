using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Jobs 2-4: register this phone, recover a forgotten PIN, log in; then the refusals on the way.
/// </summary>
[Collection("App")]
public class LoginTests
{
    readonly AppFixture app;

    public LoginTests(AppFixture app) => this.app = app;

    static string[] Code(string code, string box = "OTP") =>
        code.Select((digit, i) => $"type {box}{i + 1} {digit}").ToArray();

    static string[] Then(string[] first, params string[] rest) => first.Concat(rest).ToArray();

    [Fact]
    public void RegisteringWithTheMailedCodeStoresTheChosenPin()
    {
        using var phone = new Phone(app.Api);
        phone.Until("RegisterOTPPage", "wait 3", "type EmailID ben.cole@example.com", "tap BtnRegister");
        phone.Until("RegisterPINPage", Then(Code(Phone.LastCode(app.Api)), "tap BtnTest"));
        phone.Until("LoginPage", Then(Code("2468", "nPIN"), Then(Code("2468", "cPIN"), "tap BtnConfirm")));
        // The Users row now holds the PIN chosen: it logs in.
        phone.Until("TimeWeeklyView", Then(Code("2468", "a"), "tap BtnLogin"));
    }

    [Fact]
    public void ForgotYourPinReplacesTheStoredPin()
    {
        using var phone = new Phone(app.Api, app.Registered);
        Assert.Contains("Recover Your  Account", phone.Until("BtnRegister", "wait 3", "tap Forgot Your PIN?"));
        phone.Until("RegisterOTPPage", $"type EmailID {AppFixture.User}", "tap BtnRegister");
        phone.Until("RegisterPINPage", Then(Code(Phone.LastCode(app.Api)), "tap BtnTest"));
        phone.Until("LoginPage", Then(Code("9753", "nPIN"), Then(Code("9753", "cPIN"), "tap BtnConfirm")));
        phone.Until("Invalid Passcode", Then(Code(AppFixture.Pin, "a"), "tap BtnLogin"));
        phone.Until("TimeWeeklyView", Then(new[] { "answer Ok" }, Then(Code("9753", "a"), "tap BtnLogin")));
    }

    [Fact]
    public void TheRightPinOpensTheFlyoutPageWithItsMenuAndTheWeeklyView()
    {
        using var phone = new Phone(app.Api, app.Registered);
        Assert.Matches(@"> tap BtnLogin\s+── TimeWeeklyView ""Time Entry""  \(MasterDetailPage1[\s\S]*flyout MasterDetailPage1Master[\s\S]*\[0\] Time Entry[\s\S]*\[7\] Log Out",
            phone.Quit(AppFixture.Login));
    }

    [Fact]
    public void EachStepRefusesWithItsOwnMessage()
    {
        using (var phone = new Phone(app.Api))
        {
            phone.Until("BtnRegister", "wait 3");
            // An empty user ID only stays on the page; an unknown one is refused by the server check.
            string shown = phone.Until("Email not authorized", "tap BtnRegister", "type EmailID zed.ward@example.com", "tap BtnRegister");
            string empty = shown.Substring(0, shown.IndexOf("> type EmailID"));
            Assert.Contains("RegisterEmailPage", empty);
            Assert.DoesNotContain("alert", empty);

            phone.Until("RegisterOTPPage", "answer Ok", "type EmailID ben.cole@example.com", "tap BtnRegister");
            string code = Phone.LastCode(app.Api);
            Assert.Contains("RegisterOTPPage", phone.Until("Invalid OTP", Then(Code(code == "1111" ? "2222" : "1111"), "tap BtnTest")));
            phone.Until("RegisterPINPage", Then(Code(code), "answer Ok", "tap BtnTest"));

            // Two PINs that differ leave the button disabled; the keyboard's done key is refused.
            shown = phone.Until("Passcode Doesn't Match", Then(Code("1234", "nPIN"), Then(Code("1243", "cPIN"), "tap BtnConfirm", "done cPIN4")));
            Assert.Contains("BtnConfirm\" is disabled", shown);
            Assert.Contains("RegisterPINPage", shown.Substring(shown.LastIndexOf("> done cPIN4")));
        }
        using (var phone = new Phone(app.Api, app.Registered))
        {
            phone.Until("BtnLogin", "wait 3");
            string shown = phone.Until("Invalid Passcode", Then(Code("9999", "a"), "tap BtnLogin"));
            // The refused PIN's boxes are cleared.
            Assert.Matches(@"entry a1 = \(password\)\s+entry a2 = \(password\)\s+entry a3 = \(password\)\s+entry a4 = \(password\)",
                shown.Substring(shown.LastIndexOf("> tap BtnLogin")));
        }
        // A mail server that fails to send the code: its error is shown and the user ID page stays.
        using (var api = new ApiServer())
        {
            Directory.CreateDirectory(api.MailFile);
            using var phone = new Phone(api);
            string shown = phone.Until("500 (Internal Server Error)", "wait 3", "type EmailID ben.cole@example.com", "tap BtnRegister");
            Assert.Matches(@"── RegisterEmailPage[^─]*$", shown);
        }
    }
}
