/*
 * Sends a user id and a cost description to the "CA" area's GetHowMuchCost call. It copies the two
 * returned amounts, CoinQingBiao and CoinWater, into CostQingBiaoMoney and CostAlvorioMoney. An
 * empty reply returns false with a fixed message. Exceptions return false and are also written to
 * the log file.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     获取清标扣费情况
    /// </summary>
    public class Service_GetHowQingBiaoCoin : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">
        ///     Argument1:用户标识
        ///     Argument2:扣费信息
        /// </param>
        public Service_GetHowQingBiaoCoin(Dictionary<string, object> arguments)
            : base(arguments)
        {
        }

        #endregion Constructors

        /// <summary>
        ///     返回清表扣费情况
        /// </summary>
        public string CostQingBiaoMoney { get; private set; }

        /// <summary>
        ///     返回清表扣费情况
        /// </summary>
        public string CostAlvorioMoney { get; private set; }

        #region Overrides of Service_Base

        /// <summary>
        ///     具体服务实现
        /// </summary>
        protected override bool Do()
        {
            try
            {
                // Argument1 goes through Convert.ToString, so a null becomes an empty string.
                // Argument2 is called with ToString directly, so a null there throws into the
                // catch.
                Dictionary<string, string> parameters = new Dictionary<string, string>
                                                            {
                                                                {"userId", Convert.ToString(_arguments["Argument1"])},
                                                                {"costInfo", _arguments["Argument2"].ToString()}
                                                            };

                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetHowMuchCost", parameters);
                // Both keys are read without checking; a reply lacking CoinQingBiao or CoinWater
                // throws KeyNotFoundException and is handled like any other exception.
                if (LSOnRestFulArguments.Count > 0)
                {
                    CostQingBiaoMoney = LSOnRestFulArguments["CoinQingBiao"].ToString();
                    CostAlvorioMoney = LSOnRestFulArguments["CoinWater"].ToString();
                    return true;
                }
                else
                {
                    _exceptionInfo = "获取客户端与账户的WebService地址时出错。";
                    return false;
                }
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                // Only the exception path writes to the log, including the message and stack
                // trace. The empty-reply path sets _exceptionInfo only.
                Log.Write2LogFiles("请求远程服务端断网消扣清标，扣费失败！<" + ex.Message + Environment.NewLine + ex.StackTrace);
                return false;
            }
        }
        #endregion Overrides of Service_Base


    }
}
