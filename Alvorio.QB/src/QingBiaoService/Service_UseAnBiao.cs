/*
 * Reports an AnBiao use through "QingBiao-UseAnBiao". It sends the section name from
 * GlobalQingBiao.gPro.DWName, a fixed UseMoneyType of "3", the caller's code and user details,
 * this machine's IP and software version, and the bid section ID. The outcome depends only on
 * whether the request completes without an exception.
 */
using System;
using System.Collections.Generic;
using Alvorio.QB.QingBiaoModel;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 暗标下载次数论证不通过时调用
    /// </summary>
    public class Service_UseAnBiao : Service_Base
    {
        public Service_UseAnBiao(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        protected override bool Do()
        {
            try
            {
                
                // A missing argument key or an unset gPro or gInfo throws while this dictionary is
                // built, so Do returns false before any request is made.
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"BiaoDuanName", GlobalQingBiao.gPro.DWName},
                    {"UseMoneyType", "3"},
                    {"Code",Convert.ToString(_arguments["Code"])},
                    {"UserGuid", Convert.ToString(_arguments["UserGuid"])},
                    {"UserName", Convert.ToString(_arguments["UserName"])},
                    {"UserType", Convert.ToString(_arguments["UserType"])},
                    {"IP", GlobalQingBiao.gInfo.IP},
                    {"SoftwareVersion", GlobalQingBiao.gInfo.SoftwareVersion},                    
                    {"BiaoDuanID", Convert.ToString(_arguments["BiaoDuanID"])}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx","QingBiao-UseAnBiao", dic);
                // True is returned once GetUserArea returns, whatever the reply contains.
                return true;
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }
        }
    }
}
