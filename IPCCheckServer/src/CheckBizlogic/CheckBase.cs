/*
 * Supplies default check and repair methods that report success, plus the result object they
 * return, whose optional extra data uses keys from ExtendKey.
 */
using System.Collections.Generic;

namespace IPCCheckServer.CheckBizlogic
{
    public class CheckBase : ICheck
    {
        /// <summary>
        /// Subclasses override this; the default ignores obj and reports rtnResut true.
        /// </summary>
        public virtual ChkMsg Check(object obj) 
        {
            return new ChkMsg() { rtnResut = true, rtnMsg = "Check方法没有实现" };
        }

        public virtual ChkMsg Repair(object obj)
        {
            return new ChkMsg() { rtnResut = true, rtnMsg = "Check方法没有实现" };
        }
    }
    public class ChkMsg   
    {
        public string msgHead;
        public string msgType;
        public bool rtnResut;
        public string rtnMsg;
        /// <summary>
        /// Stays null unless something assigns it, so test for null before lookups.
        /// </summary>
        public Dictionary<string, string> rtnExtends = null;

        /// <summary>Keys of rtnExtends.</summary>
        public static class ExtendKey
        {
            public const string RepaireMsg = "RepaireMsg";
        }
    }
}
