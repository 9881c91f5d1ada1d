// Stand-in for the remote Web API that ExecSQL posts to; not the real service. It checks the Username and
// Password headers against its own settings, runs the decrypted SqlScript on SQLite (setting Database) and
// answers an ApiModel whose Data is the Base64 of the rows' UTF-8 JSON.
using System.Data;
using System.Text;
using AllToolsDll.Helper;
using AllToolsDll.Model;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

var app = WebApplication.Create(args);

app.MapPost("/element", async (HttpRequest request) =>
{
    if (request.Headers["Username"] != app.Configuration["Username"] || request.Headers["Password"] != app.Configuration["Password"])
    {
        return Results.Unauthorized();
    }
    var form = await request.ReadFormAsync();
    ApiModel answer;
    try
    {
        using var connection = new SqliteConnection(app.Configuration["Database"] ?? "Data Source=webapi.db");
        connection.Open();
        using var command = new SqliteCommand(PelvavioCryptoUtils.AES128_Decrypt(form["SqlScript"]), connection);
        var rows = new DataTable();
        rows.Load(command.ExecuteReader());
        answer = new ApiModel { Sonuc = 1, Mesaj = "OK", Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rows))) };
    }
    catch (SqliteException e)
    {
        answer = new ApiModel { Sonuc = 0, Mesaj = e.Message };
    }
    return Results.Text(JsonConvert.SerializeObject(answer), "application/json");
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("WebApiUrlEnc=" + PelvavioCryptoUtils.AES128_Encrypt(app.Urls.First() + "/")));
app.Run();
