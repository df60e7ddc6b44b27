/*
 * Request data made of six public string fields; there is no logic, so unset fields stay null.
 */
namespace NorvoBex.Signing
{
    public class CertRequest
    {
        public string appid;

        public string time;

        public string hashdata;

        public string type;

        public string reqdata;
  
        public string certSn;

    }
}
