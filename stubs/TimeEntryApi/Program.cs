// Stands in for the remote TimeEntry API that the app reaches through HttpPackage.Consume.
// Routes under /{BaseAPI}/api/{Controller}/, Basic credentials from appsettings.json, one SQLite
// table a controller (columns made from the JSON keys as rows arrive), filled from seed.json when
// the store is new. Start: dotnet run --project stubs/TimeEntryApi -- --urls http://127.0.0.1:5080
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var app = WebApplication.CreateBuilder(args).Build();
var config = app.Configuration;
string dataDir = string.IsNullOrEmpty(config["DataDir"]) ? app.Environment.ContentRootPath : config["DataDir"]!;
Directory.CreateDirectory(dataDir);
string storeFile = Path.Combine(dataDir, "timeentry-api.db"), mailFile = Path.Combine(dataDir, "otp-mail.txt");
var db = new SqliteConnection($"Data Source={storeFile}");
SqliteTransaction? tx = null; // the one open while rows are added, which every command must name
db.Open();
using var tables = Command("SELECT count(*) FROM sqlite_master");
if (tables.ExecuteScalar() is 0L) // a new store: fill it from seed.json
{
    using var seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "seed.json")),
        new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
    foreach (var table in seed.RootElement.EnumerateObject())
        Insert(table.Name, table.Value.EnumerateArray());
}

string credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{config["UserName"]}:{config["Password"]}"));
app.Use(async (ctx, next) =>
{
    if (!AuthenticationHeaderValue.TryParse(ctx.Request.Headers.Authorization, out var auth)
        || !auth.Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase) || auth.Parameter != credentials)
    {
        ctx.Response.StatusCode = 401;
        ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"TimeEntry\"";
        return;
    }
    try { await next(); }
    catch (Exception ex) when (ex is SqliteException or JsonException or ArgumentException or InvalidOperationException)
    {
        Console.Error.WriteLine($"{ctx.Request.Path}: {ex.Message}");
        ctx.Response.StatusCode = 400;
    }
});

var api = app.MapGroup($"/{config["BaseAPI"]}/api/{{controller}}");
api.MapGet("GetAllRecords", (string controller) => Json(Select(controller, "")));
api.MapGet("GetByFilter/{*whereClause}", (string controller, string whereClause) => Json(Select(controller, Where(whereClause))));
// A condition ("UserID = 'x'") runs as a where clause, a bare value matches the table's first
// column; the first row that matches comes back as one object, {} when none does.
api.MapGet("GetByID/{*id}", (string controller, string id) =>
    Json(Select(controller, Where(ById(controller, id, out var value)) + " ORDER BY rowid LIMIT 1", value).FirstOrDefault() ?? new JsonObject()));
api.MapPost("AddRecords", (string controller, JsonElement row) =>
{
    Insert(controller, [row]);
    return Results.Ok();
});
api.MapPost("AddRecordList", (string controller, JsonElement rows) =>
{
    Insert(controller, rows.EnumerateArray());
    return Results.Ok();
});
api.MapDelete("DeleteByID/{*id}", (string controller, string id) =>
{
    if (!Exists(controller)) return Results.NotFound();
    lock (db)
    {
        using var cmd = Command($"DELETE FROM {Quote(controller)} {Where(ById(controller, id, out var value))}", value);
        return cmd.ExecuteNonQuery() > 0 ? Results.Ok() : Results.NotFound();
    }
});
// Stands in for the mail server: "UserID~address without dots~code"; the address is looked up in
// Users by the UserID, and the mail is written to the console and appended to otp-mail.txt.
api.MapGet("SendOTPEmail/{*info}", (string info) =>
{
    var parts = info.Split('~');
    if (parts.Length != 3) return Results.BadRequest();
    var user = Select("Users", "WHERE UserID = $v", parts[0]).FirstOrDefault();
    string? address = user?["EmailID"]?.ToString();
    if (address == null) return Results.NotFound();
    string mail = $"--- {DateTime.Now:yyyy-MM-dd HH:mm:ss}\nTo: {address}\nSubject: Your TimeEntry one-time code\n\n"
        + $"Hello {user!["FirstName"]},\nyour one-time code is {parts[2]}.\n\n";
    Console.Write(mail);
    lock (db) File.AppendAllText(mailFile, mail);
    return Results.Ok();
});

app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"TimeEntry API stand-in listening on {string.Join(" ", app.Urls)} (store {storeFile})"));
app.Run();

IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

string Where(string clause) => Regex.IsMatch(clause, @"^\s*where\s", RegexOptions.IgnoreCase) ? clause : "WHERE " + clause;

string Quote(string name) => Regex.IsMatch(name, @"^\w+$") ? $"\"{name}\"" : throw new ArgumentException($"bad name {name}");

bool Exists(string table)
{
    lock (db)
    {
        using var cmd = Command("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $v COLLATE NOCASE", table);
        return cmd.ExecuteScalar() is > 0L;
    }
}

List<string> Columns(string table)
{
    var names = new List<string>();
    lock (db)
    {
        using var cmd = Command($"PRAGMA table_info({Quote(table)})");
        using var reader = cmd.ExecuteReader();
        while (reader.Read()) names.Add(reader.GetString(1));
    }
    return names;
}

string ById(string table, string id, out string? value)
{
    value = null;
    if (Regex.IsMatch(id, @"[=<>]|\s(like|in|is)\s", RegexOptions.IgnoreCase)) return id;
    value = id;
    return $"{Quote(Columns(table).FirstOrDefault() ?? "ID")} = $v";
}

SqliteCommand Command(string sql, string? value = null)
{
    var cmd = db.CreateCommand();
    cmd.CommandText = sql;
    cmd.Transaction = tx;
    if (value != null) cmd.Parameters.AddWithValue("$v", value);
    return cmd;
}

JsonArray Select(string table, string where, string? value = null)
{
    var rows = new JsonArray();
    if (!Exists(table)) return rows;
    lock (db)
    {
        using var cmd = Command($"SELECT * FROM {Quote(table)} {where}", value);
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            var row = new JsonObject();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i)) continue;
                row[reader.GetName(i)] = reader.GetValue(i) switch
                {
                    long n when reader.GetDataTypeName(i) == "BOOLEAN" => JsonValue.Create(n != 0),
                    long n => JsonValue.Create(n),
                    double d => JsonValue.Create(d),
                    var other => JsonValue.Create(other.ToString()),
                };
            }
            rows.Add(row);
        }
    }
    return rows;
}

void Insert(string table, IEnumerable<JsonElement> rows)
{
    lock (db)
    {
        try
        {
            tx = db.BeginTransaction();
            foreach (var row in rows)
            {
                if (row.ValueKind != JsonValueKind.Object) throw new ArgumentException("a row must be a JSON object");
                var fields = row.EnumerateObject().ToList();
                var known = new HashSet<string>(Columns(table), StringComparer.OrdinalIgnoreCase);
                foreach (var f in fields.Where(f => !known.Contains(f.Name)))
                {
                    string type = f.Value.ValueKind switch
                    {
                        JsonValueKind.String => "TEXT",
                        JsonValueKind.Number => "NUMERIC",
                        JsonValueKind.True or JsonValueKind.False => "BOOLEAN",
                        _ => "",
                    };
                    using var create = Command(known.Count == 0 ? $"CREATE TABLE {Quote(table)} ({Quote(f.Name)} {type})"
                        : $"ALTER TABLE {Quote(table)} ADD COLUMN {Quote(f.Name)} {type}");
                    create.ExecuteNonQuery();
                    known.Add(f.Name);
                }
                if (fields.Count == 0) continue;
                using var insert = Command($"INSERT INTO {Quote(table)} ({string.Join(",", fields.Select(f => Quote(f.Name)))}) "
                    + $"VALUES ({string.Join(",", fields.Select((_, i) => "$p" + i))})");
                for (int i = 0; i < fields.Count; i++)
                {
                    var v = fields[i].Value;
                    insert.Parameters.AddWithValue("$p" + i, v.ValueKind switch
                    {
                        JsonValueKind.String => v.GetString(),
                        JsonValueKind.Number => v.TryGetInt64(out var n) ? n : v.GetDouble(),
                        JsonValueKind.True => 1L,
                        JsonValueKind.False => 0L,
                        JsonValueKind.Null => DBNull.Value,
                        _ => v.GetRawText(),
                    });
                }
                insert.ExecuteNonQuery();
            }
            tx.Commit();
        }
        finally
        {
            tx?.Dispose();
            tx = null;
        }
    }
}
