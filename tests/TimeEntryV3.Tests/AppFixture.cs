#nullable enable
using System;
using Xunit;

/// <summary>
/// One API stand-in for all the app's tests, which run one after another. Registered is a phone's
/// storage once anna.baker@example.com has registered it with the PIN 1234; Synced, once she has
/// then synced all masters and switched to FLS309's first site (each made on first use).
/// </summary>
public sealed class AppFixture : IDisposable
{
    public const string User = "anna.baker@example.com", Pin = "1234";

    public ApiServer Api { get; } = new ApiServer();

    /// <summary>The commands that log the registered user in from the start.</summary>
    public static readonly string[] Login = { "wait 3", "type a1 1", "type a2 2", "type a3 3", "type a4 4", "tap BtnLogin" };

    Phone? registered, synced;

    public string Registered => (registered ??= Register()).Home;

    public string Synced => (synced ??= Sync()).Home;

    Phone Sync()
    {
        var phone = new Phone(Api, Registered);
        phone.Until("TimeWeeklyView", Login);
        // The weekly view's "Synchronization process is not done yet" warning comes first.
        phone.Until("Sync process", "answer Ok", "pick menu 2", "toggle #2", "tap Sync Masters");
        phone.Until("Fieldline Services Main Depot", "answer OK", "pick menu 1", "pick MasterListView 0", "tap Switch");
        phone.Quit();
        return phone;
    }

    Phone Register()
    {
        var phone = new Phone(Api);
        phone.Until("RegisterOTPPage", "wait 3", $"type EmailID {User}", "tap BtnRegister");
        string code = Phone.LastCode(Api);
        phone.Until("RegisterPINPage", $"type OTP1 {code[0]}", $"type OTP2 {code[1]}", $"type OTP3 {code[2]}", $"type OTP4 {code[3]}", "tap BtnTest");
        phone.Quit("type nPIN1 1", "type nPIN2 2", "type nPIN3 3", "type nPIN4 4",
            "type cPIN1 1", "type cPIN2 2", "type cPIN3 3", "type cPIN4 4", "tap BtnConfirm", "answer Ok");
        return phone;
    }

    public void Dispose()
    {
        registered?.Dispose();
        synced?.Dispose();
        Api.Dispose();
    }
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }
