/*
 * Fetches how many QingBiao the logged-in user has used and how many remain. It calls
 * "GetQingBiaoUsage" with GlobalQingBiao.gUser.UserGuid and converts both reply values to int.
 * Used and Remain stay 0 until a call succeeds.
 */
using System;
using System.Collections.Generic;
using Alvorio.QB.QingBiaoModel;

namespace Alvorio.QB.QingBiaoService
{
    public class Service_QingBiaoUsage : Service_Base
    {

        public Service_QingBiaoUsage()
            : base(null)
        {
            
        }

        public Service_QingBiaoUsage(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        /// <summary>
        /// Defaults to 0 and is written only by a successful Do.
        /// </summary>
        private int _used;
        public int Used
        {
            get { return this._used; }
        }

        private int _remain;
        public int Remain
        {
            get { return this._remain; }
        }

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <returns></returns>
        protected override bool Do()
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"user_guid",GlobalQingBiao.gUser.UserGuid}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx", "GetQingBiaoUsage", dic);

                if (ResultDic.Count > 0)
                {
                    // Convert.ToInt32 accepts numbers or numeric strings and maps null to 0.
                    // Non-numeric text throws, and if that happens on the second line, _used
                    // already holds the new value while _remain keeps the old one.
                    _used = Convert.ToInt32(ResultDic["UsedQingBiao"]);
                    _remain = Convert.ToInt32(ResultDic["RemainQingBiao"]);
                    return true;
                }
                else
                {
                    _exceptionInfo = "获取评标青裱使用数出错";
                    return false;
                }
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }
        }
    }
}
