/*
 * Request data of four public string fields and no behavior.
 */
namespace NorvoBex.Signing
{
    public class GetDataRequest
    {
        public string appid;

        public string time;
        public string hashdata;
        public string uuid;
    }
}
