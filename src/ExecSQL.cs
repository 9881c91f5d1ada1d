/*
 * Sends SQL text to a remote web API and wraps the reply in a JSON string. ExecProc decrypts the
 * credentials and stores them, with the client code and application name, in thread-static fields.
 * It then calls SqlQueryTask, which encrypts the SQL and has ServiceRequest POST it with those
 * fields as headers. The reply is parsed as ApiModel.
 */
using AllToolsDll.Model;
using AllToolsDll.Helper;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Text;

namespace AllToolsDll
{
    public class ExecSQL
    {

        /// <summary>
        /// The base URL is held encrypted, taken from the WebApiUrlEnc environment variable when
        /// set, and decrypted on every request.
        /// </summary>
        public static readonly string WebApiUrlEnc = Environment.GetEnvironmentVariable("WebApiUrlEnc") ?? "+LBx/xfw0WZEtdDvJEtP2pZ3skmB6emj/Qhlq5DpVkn4QMYg+44RKRh5xcLl2R/wYq1EOhA4KqAybPplbi01PTWmYuH+lAwtosuqOND3+UA=";
        /// <summary>
        /// Each thread keeps its own copy of these fields, so SqlQueryTask sees null headers on a
        /// thread where ExecProc never ran.
        /// </summary>
        [ThreadStatic]
        public static string WebApiUsername;
        [ThreadStatic]
        public static string WebApiPassword;
        [ThreadStatic]
        public static string Application;
        [ThreadStatic]
        public static string ClientId;

        public string ExecProc(string sqlProc, string ahKodu, string userNameEnc, string passwordEnc, string application)
        {
           
            try
            {
                WebApiUsername = PelvavioCryptoUtils.AES128_Decrypt(userNameEnc);
                WebApiPassword = PelvavioCryptoUtils.AES128_Decrypt(passwordEnc);
                Application = application;
                ClientId = ahKodu;
                var  resultData = JsonConvert.DeserializeObject<ApiModel>(this.SqlQueryTask(sqlProc));
                // Data is Base64 of UTF-8 text spliced in unescaped, so it must itself be JSON; a
                // null reply or Sonuc other than 1 gives SonucKodu 0.
                return resultData is null ? "{\"SonucKodu\":0, \"SonucMesaji\":\"Failed\",\"Detay\": [\"Hata\"] }" : resultData.Sonuc == 1 ? "{\"SonucKodu\":1, \"SonucMesaji\":\"OK\",\"Detay\": " + Encoding.UTF8.GetString(Convert.FromBase64String(resultData.Data)) + " }" : "{\"SonucKodu\":0, \"SonucMesaji\":\"Failed\",\"Detay\": [\"Hata\"] }";
            }
            catch(Exception)
            {
                // Bad ciphertext, null content or invalid Base64 Data all end here as SonucKodu 2.
                return "{\"SonucKodu\":2, \"SonucMesaji\":\"FailedException\",\"Detay\": [\"Hata\"] }";
            }
        }
        public string SqlQueryTask(string sqlquery)
        {  
            var sqlEnc = PelvavioCryptoUtils.AES128_Encrypt(sqlquery);
            var response = ServiceRequest(sqlEnc);
            // On a failed request Content can be empty or an error body, which ExecProc then fails
            // to parse.
            return response.Content;
        }      
        private IRestResponse ServiceRequest(string sqlEnc)
        {
            var  webApiUrl = PelvavioCryptoUtils.AES128_Decrypt(WebApiUrlEnc);
            var client = new RestClient(webApiUrl + "element");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("ClientId", ClientId);
            request.AddHeader("Username", WebApiUsername);
            request.AddHeader("Password", WebApiPassword);
            request.AddHeader("Application", Application);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("EncryptData", "false");
            request.AddParameter("SqlScript", sqlEnc);
            return client.Execute(request);
        }
    }
}
