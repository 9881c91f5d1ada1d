/*
 * ApiModel receives the web API reply, with Data as Base64 text; GonderimModel has the fields
 * ExecProc writes.
 */
namespace AllToolsDll.Model
{
    public class ApiModel
    {
        public int Sonuc { get; set; }
        public string Mesaj { get; set; }
        public string Data { get; set; }
    }
    public class GonderimModel
    {
        public int SonucKodu { get; set; }
        public string SonucMesaji { get; set; }
        public string Detay { get; set; }
    }
}
