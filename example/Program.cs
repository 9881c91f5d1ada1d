// Runs one SQL script through the Web API: dotnet run --project example -- "<sql>" <user name> <password>
using AllToolsDll;
using AllToolsDll.Helper;

System.Console.WriteLine(new ExecSQL().ExecProc(args[0], "1", PelvavioCryptoUtils.AES128_Encrypt(args[1]), PelvavioCryptoUtils.AES128_Encrypt(args[2]), "example"));
