/*
 * Runs the Consume client against the ApiServer that xUnit shares across this class, covering the
 * success path first and then the refusals. The first test depends on its own order: it posts N1
 * to N3, reads and filters them, deletes N1 and then checks what is left. It ends by posting a
 * Users row, sending a mail and reading the mail file. The second test checks that refused calls
 * return an empty string or false, with the status code and reason in the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HttpPackage;
using Newtonsoft.Json;
using Xunit;

public class Note
{
    public string? NoteID { get; set; }
    public string? Company { get; set; }
    public decimal Hours { get; set; }
    public bool Done { get; set; }
    public DateTime Day { get; set; }
}

/// <summary>Each public call of Consume against the API stand-in, and its error path.</summary>
public class ConsumeTests : IClassFixture<ApiServer>
{
    readonly ApiServer server;

    public ConsumeTests(ApiServer server) => this.server = server;

    /// <summary>
    /// Builds a fresh client for each use; passing any password other than ApiServer.Password gives
    /// the 401 path.
    /// </summary>
    Consume Client(string password = ApiServer.Password) => new Consume(server.BaseUrl, true)
    {
        Scheme = "Basic",
        UserName = ApiServer.UserName,
        Password = password,
        BaseAPI = ApiServer.BaseAPI,
    };

    /// <summary>
    /// The null-forgiving operator assumes every Get or GetByFilter body is a JSON array.
    /// </summary>
    static List<Note> Notes(string json) => JsonConvert.DeserializeObject<List<Note>>(json)!;

    [Fact]
    public void EachCallReachesTheApi()
    {
        var api = Client();
        // The fixed time of day lets the assert on all[1].Day check that DateTime survives the
        // round trip exactly.
        var day = new DateTime(2024, 3, 4, 7, 30, 0);
        Assert.True(api.Post(new Note { NoteID = "N1", Company = "A", Hours = 7.5m, Day = day }, "Note", out string message));
        Assert.Equal("Success", message);
        Assert.True(api.Post(new List<Note> { new() { NoteID = "N2", Company = "B", Hours = 8, Done = true, Day = day },
            new() { NoteID = "N3", Company = "B", Hours = 1.25m, Day = day } }, "Note", out message));
        Assert.Equal("Success", message);

        var all = Notes(api.Get("Note", out message));
        Assert.Equal("Success", message);
        // The rows are expected back in the order they were posted.
        Assert.Equal(new[] { "N1", "N2", "N3" }, all.Select(n => n.NoteID));
        Assert.Equal(7.5m, all[0].Hours);
        Assert.Equal(day, all[1].Day);
        Assert.True(all[1].Done);

        Assert.Equal(new[] { "N2", "N3" }, Notes(api.GetByFilter("Note", "where Company = 'B'", out message)).Select(n => n.NoteID));
        Assert.Equal(1.25m, JsonConvert.DeserializeObject<Note>(api.GetByID("Note", "N3", out message))!.Hours);
        // GetByID takes either a bare ID or a condition, as here.
        Assert.Equal("A", JsonConvert.DeserializeObject<Note>(api.GetByID("Note", "NoteID = 'N1'", out message))!.Company);
        // An unknown ID still yields a JSON object, so the result is a Note with a null NoteID
        // rather than a null.
        Assert.Null(JsonConvert.DeserializeObject<Note>(api.GetByID("Note", "N9", out message))!.NoteID);

        Assert.True(api.DeleteByID("Note", "N1", out message));
        Assert.Equal("Success", message);
        Assert.Equal(new[] { "N2", "N3" }, Notes(api.Get("Note", out message)).Select(n => n.NoteID));

        Assert.True(api.Post(new Users { UserID = "kim.lee@example.org", FirstName = "Kim", EmailID = "kim.lee@example.org" }, "Users", out message));
        // The second argument is split by '~'; the test checks only that the mail goes to the
        // first field and contains the last.
        api.SendEmail("RegisterUser", "kim.lee@example.org~kimlee@exampleorg~4821", out message);
        Assert.Equal("Success", message);
        string mail = File.ReadAllText(server.MailFile);
        Assert.Contains("To: kim.lee@example.org", mail);
        Assert.Contains("4821", mail);
    }

    public class Users
    {
        public string? UserID { get; set; }
        public string? FirstName { get; set; }
        public string? EmailID { get; set; }
    }

    [Fact]
    public void RefusedCallsSayCodeAndReason()
    {
        var refused = Client("wrong");
        Assert.Equal("", refused.Get("CompanySite", out string message));
        Assert.Equal("401 (Unauthorized)", message);
        Assert.False(refused.Post(new Note(), "Note", out message));
        Assert.Equal("401 (Unauthorized)", message);

        var api = Client();
        Assert.Equal("", api.GetByFilter("CompanySite", "where NoSuchColumn = 1", out message));
        Assert.Equal("400 (Bad Request)", message);
        // A delete whose condition matches no row is reported as 404.
        Assert.False(api.DeleteByID("Note", "NoteID = 'none'", out message));
        Assert.Equal("404 (Not Found)", message);
    }
}
