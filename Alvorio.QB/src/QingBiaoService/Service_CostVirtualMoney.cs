/*
 * Calls the remote Cost/CostVirtualMoney method with UID, GGBH and TDBH from the arguments; the
 * task's result is true only when the reply's resultInfo is exactly "true", and false on an empty
 * reply or an exception.
 */
using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.QB.QingBiaoService
{
    public class Service_CostVirtualMoney:Service_Base
    {
        public Service_CostVirtualMoney(Dictionary<string, object> arguments)
            : base(arguments)
        {

        }
        protected override bool Do()
        {
            try
            {
                Dictionary<string, string> paras = new Dictionary<string, string>
                {
                    { "UID" , Convert.ToString(_arguments["UID"]) },
                    { "GGBH" ,_arguments["GGBH"].ToString()},
                    { "TDBH" ,_arguments["TDBH"].ToString()}
                };
                Dictionary<string, object> returnvalue = GetUserArea("Cost", "CostVirtualMoney", paras);
                if (returnvalue.Count > 0)
                {
                    // A reply without resultInfo throws here, so the catch records the full
                    // exception text in _exceptionInfo.
                    return returnvalue["resultInfo"].ToString() == "true" ? true : false;
                }
                // Empty means DoHttpPost logged and swallowed the cause.
                _exceptionInfo = "扣除失败";
                return false;
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                Log.Write2LogFiles("系统扣虚拟币发生错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return false;
            }
        }
    }
}
