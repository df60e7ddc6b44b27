/*
 * Records an automatic QingBiao use through "AutoUseQingBiao" with type "4". It takes the
 * declaration, project and code details from the arguments, and the user, machine and UseMoneyType
 * values from GlobalQingBiao's gUser, gInfo and gPro. Compared with Service_UseQBForTBYS, it adds
 * UseMoneyType and reads the global state from GlobalQingBiao. Success means only that the request
 * completed without an exception.
 */
using System;
using System.Collections.Generic;
using Alvorio.QB.QingBiaoModel;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 启动-投标人在开标前发起-时，如果投标人已认可且当前登录账户不同时（之后的版本改变为72小时后）调用，另外重新生成开标一览表和开标记录表后上传时调用
    /// </summary>
    public class Service_UseQingBiao:Service_Base
    {
        public Service_UseQingBiao(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        protected override bool Do()
        {
            try
            {
                // gUser, gInfo and gPro must all be set before Do runs; a null one throws here and
                // ends in the catch with no request sent.
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"user_guid", GlobalQingBiao.gUser.UserGuid},
                    {"type", "4"},
                    {"BiaoDuanDeclareGguid", Convert.ToString(_arguments["BiaoDuanDeclareGguid"])},
                    {"BiaoDuanName", Convert.ToString(_arguments["BiaoDuanName"])},
                    {"TenderProjectName", Convert.ToString(_arguments["TenderProjectName"])},
                    {"Code", Convert.ToString(_arguments["Code"])},
                    {"DeclareTime", Convert.ToString(_arguments["DeclareTime"])},
                    {"BiaoDuanID", Convert.ToString(_arguments["BiaoDuanID"])},
                    {"IP", GlobalQingBiao.gInfo.IP},
                    {"IPAreaName", GlobalQingBiao.gInfo.IPAreaName},
                    {"OSVersion", GlobalQingBiao.gInfo.OSVersion},
                    {"SoftwareVersion", GlobalQingBiao.gInfo.SoftwareVersion},
                    {"UseSoftwareType", Convert.ToString(_arguments["UseSoftwareType"])},
                    {"UseMoneyType", GlobalQingBiao.gPro.UseMoneyType},
                    {"MAC", GlobalQingBiao.gInfo.Mac}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx", "AutoUseQingBiao", dic);
                // The reply is ignored, so success does not depend on what the server answers.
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
