/*
 * Request data: SignRequest holds five strings and nests a reqData object, which carries two more
 * strings.
 */
namespace NorvoBex.Signing
{
    public class reqData
    {
        public string hashData;

        public string toBeSign;
    }
    public class SignRequest
    {
        public string appid;

        public string time;

        public string hashdata;

        public string type;

        public string certSn;

        public reqData reqData;
    }
}
