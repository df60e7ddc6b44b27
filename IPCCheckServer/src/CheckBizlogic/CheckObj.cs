/*
 * Pairs a success flag with result text through plain get and set properties over their fields,
 * with no validation.
 */
namespace IPCCheckServer.CheckBizlogic
{
    public class CheckObj
    {
        private bool result;

        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
        private string resultInfo;

        public string ResultInfo
        {
            get { return resultInfo; }
            set { resultInfo = value; }
        }

    }
}
