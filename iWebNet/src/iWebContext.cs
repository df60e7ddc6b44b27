/*
 * Holds one shared object carrying a logger, a CA handler, a PDF handler and a string parameter
 * table. Instance creates it on first read, and callers must assign the handlers themselves.
 */
using NorvoBex;
using static Alvorio.ZTB.WebControls.EpDocShowCtl;
using log4net;
using System.Collections.Generic;


namespace iWebNet
{
    public class iWebContext
    {
        static iWebContext _instance;

        /// <summary>
        /// 日志功能句柄
        /// </summary>
        public ILog myLogger;

        /// <summary>
        /// CA功能句柄
        /// </summary>
        public CABase Cabase;

        /// <summary>
        /// PDF功能
        /// </summary>
        public IPdf PDFBase;

        public Dictionary<string, string> Dic_Param;

        /// <summary>
        /// Private, so Instance is the only way to obtain the object. Dic_Param starts empty and is
        /// never null.
        /// </summary>
        private iWebContext()
        {
            Dic_Param = new System.Collections.Generic.Dictionary<string, string>();
        }

        public static iWebContext Instance
        {
            get
            {
                // Built on first access; each later read returns that same object.
                if (_instance == null)
                {
                    _instance = new iWebContext();
                }
                return _instance;
            }
        }
    }
}
