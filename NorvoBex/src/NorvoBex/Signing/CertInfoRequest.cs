/*
 * Plain request data: four public string fields, with no logic, all null until assigned.
 */
namespace NorvoBex.Signing
{
    public class CertInfoRequest
    {
        public string appid;

        public string time;

        public string hashdata;

        public string cert;

    }
}
