/*
 * Starts the Web API as a separate dotnet process on a temporary SQLite file, then checks
 * ExecSQL.ExecProc results against it: a statement that returns no rows, inserted non-ASCII rows
 * read back, a bad query, a wrong password, an unencrypted user name, and concurrent calls.
 */
using System.Diagnostics;
using AllToolsDll.Helper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AllToolsDll.Tests
{
    public class ExecSQLTests
    {
        [Fact]
        public void ExecProcRunsSqlThroughTheWebApi()
        {
            var database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // Swaps the tests/bin part of the output path, e.g. .../tests/bin/Debug/net8.0/
            // becomes .../stubs/WebApi/bin/Debug/net8.0/WebApi.dll.
            var webApi = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "WebApi", "bin")) + "WebApi.dll";
            // Port 0 lets the OS pick a free port, so the URL is known only from the server's
            // output.
            var start = new ProcessStartInfo("dotnet", new[] { webApi, "--urls", "http://127.0.0.1:0", "--Username", "test", "--Password", "secret", "--Database", "Data Source=" + database }) { RedirectStandardOutput = true };
            using var server = Process.Start(start);
            try
            {
                string line;
                // Skips other startup output until the line carrying the encrypted URL.
                while (!(line = server.StandardOutput.ReadLine()).StartsWith("WebApiUrlEnc="))
                {
                }
                // Set before the first ExecProc call.
                Environment.SetEnvironmentVariable("WebApiUrlEnc", line.Substring("WebApiUrlEnc=".Length));
                string Run(string sql, string password = "secret") =>
                    new ExecSQL().ExecProc(sql, "1", PelvavioCryptoUtils.AES128_Encrypt("test"), PelvavioCryptoUtils.AES128_Encrypt(password), "tests");

                // A statement that returns no rows gives an empty Detay array in this exact
                // envelope text.
                Assert.Equal("{\"SonucKodu\":1, \"SonucMesaji\":\"OK\",\"Detay\": [] }", Run("CREATE TABLE Kisi (Id INTEGER, Ad TEXT)"));
                Run("INSERT INTO Kisi VALUES (1, 'Ayşe Çelik'), (2, 'Ömer Güneş')");
                var envelope = JObject.Parse(Run("SELECT * FROM Kisi ORDER BY Id"));
                Assert.Equal(1, (int)envelope["SonucKodu"]);
                Assert.Equal(JArray.Parse("[{\"Id\":1,\"Ad\":\"Ayşe Çelik\"},{\"Id\":2,\"Ad\":\"Ömer Güneş\"}]"), envelope["Detay"]);
                Assert.Contains("\"SonucKodu\":0", Run("SELECT * FROM Yok"));
                Assert.Contains("\"SonucKodu\":0", Run("SELECT 1", "wrong"));
                // The user name is passed without encryption here, which yields code 2.
                Assert.Contains("\"SonucKodu\":2", new ExecSQL().ExecProc("SELECT 1", "1", "test", PelvavioCryptoUtils.AES128_Encrypt("secret"), "tests"));
                // Two threads run 100 calls each, one with the right password and one with a wrong
                // one; each result must match its own thread's code (1 or 0).
                Parallel.For(0, 2, j => { for (var i = 0; i < 100; i++) Assert.Contains("\"SonucKodu\":" + (1 - j), Run("SELECT 1", j == 0 ? "secret" : "wrong")); });
            }
            finally
            {
                // Stop the server before deleting the database file it uses.
                server.Kill();
                server.WaitForExit();
                File.Delete(database);
            }
        }
    }
}
