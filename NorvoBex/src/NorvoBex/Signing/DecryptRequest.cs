/*
 * Request data of four strings and one Newtonsoft JArray, with no behavior of its own.
 */
namespace NorvoBex.Signing
{
    public class DecryptRequest
    {
        public string appid;

        public string time;

        public string hashdata;

        public string type;

        public Newtonsoft.Json.Linq.JArray reqData;
    }
}
