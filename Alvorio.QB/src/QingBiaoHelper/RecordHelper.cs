/*
 * Reports one use of the application to a remote service. It takes the version of the
 * QingBiaoApp.zip beside the executable and sends it with the current area code through
 * LogUseAnBiao. A false reply or any exception is caught and written to the log file.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoModel;
using System;
using System.Runtime.CompilerServices;

namespace Alvorio.QB.QingBiaoHelper
{
    public class RecordHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RecordAnBiao()
        {
            try
            {
                string Ver = DownDllHelper.GetVersion(AppDomain.CurrentDomain.BaseDirectory + "QingBiaoApp.zip");
                Boolean ret = new QingBiaoHelper.BridgeInvokeHel().LogUseAnBiao(GlobalQingBiao.gPro.AreaCode, "", Ver, "", "QingBiao");
                if (!ret)
                {
                    // The result of the network check is added to the message so a refused request
                    // can be told apart from a machine that is offline.
                    Log.Write2LogFiles("LogUseAnBiao请求数据服务器失败，SystemHelper.NetWorkStatus()为：" + SystemHelper.NetWorkStatus().ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("LogUseAnBiao请求数据服务器异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
