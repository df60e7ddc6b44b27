// The code names this one bean RtnMsg in some files and ResultMessage in others (CABase declares
// ResultMessage, CommonCA overrides the same members with RtnMsg); both names stand for this class.
global using ResultMessage = NorvoBex.TBFile.RtnMsg;

using System.Collections.Generic;

namespace NorvoBex.TBFile
{
    /// <summary>
    /// Result of a bid-file or CA request: a code ("0" is success) and a text. Same bean as
    /// 016's DetectionTool2 MPCAhelper RtnMsg.
    /// </summary>
    public class RtnMsg
    {
        public string RtnCode = "";

        public string RtnContent = "";

        public RtnMsg()
        {
        }

        public RtnMsg(string code, string content)
        {
            RtnCode = code;
            RtnContent = content;
        }

        public bool IsGood
        {
            get { return RtnCode.Equals("0"); }
        }

        public static RtnMsg Good
        {
            get { return new RtnMsg("0", ""); }
        }

        public static RtnMsg Error(string code, string content)
        {
            return new RtnMsg(code, content);
        }

        public Dictionary<string, string> Dic
        {
            get
            {
                return new Dictionary<string, string> { { "RtnCode", RtnCode }, { "RtnContent", RtnContent } };
            }
        }

        public override string ToString()
        {
            return string.Format("RtnCode:{0},RtnContent:{1}", RtnCode, RtnContent);
        }
    }
}
