using System;
using System.Collections.Generic;

namespace MessageObject
{
    /// <summary>
    /// One message of the check worker (IPCCheckServer) to the checking tool (DetectionTool2)
    /// over .NET Remoting: which request it answers (msgHead), which check (msgType), the result
    /// as "0" for success and "1" for failure (rtnResut), a text and optional extra values.
    /// </summary>
    [Serializable]
    public class IpcMsg
    {
        public string msgHead;
        public string msgType;
        public string rtnResut;
        public string rtnMsg;
        public Dictionary<string, string> rtnExtends;

        /// <summary>True when the result is "0", the workers' code for success.</summary>
        public bool IsTrue()
        {
            return rtnResut == "0";
        }
    }
}
