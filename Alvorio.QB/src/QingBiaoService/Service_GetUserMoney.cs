/*
 * Fetches the account balance and the per-copy price for the bid section named by the "BiaoDuanID"
 * argument in one remote "QingBiao-GetUserMoney" call, and exposes both values as strings. Do
 * handles every failure itself, whether the reply is empty or an exception is thrown: it returns
 * false and leaves the reason in _exceptionInfo.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.QB.QingBiaoModel;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 获取账户余额和该地区的每份青裱单价
    /// </summary>
    public class Service_GetUserMoney:Service_Base
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="arguments"></param>
        public Service_GetUserMoney(Dictionary<string, object> arguments)
            : base(arguments)
        {
        }

        /// <summary>
        /// Stays null until Do succeeds, so read UserMoney and QingBiaoMoney only after Do has
        /// returned true.
        /// </summary>
        private string _UserMoney;
        /// <summary>
        /// 账户余额
        /// </summary>
        public string UserMoney
        {
            get
            {
                return _UserMoney;
            }
            private set
            {
                _UserMoney = value;
            }
        }
        private string _QingBiaoMoney;
        /// <summary>
        /// 该地区的每份青裱单价
        /// </summary>
        public string QingBiaoMoney
        {
            get
            {
                return _QingBiaoMoney;
            }
            private set
            {
                _QingBiaoMoney = value;
            }
        }

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <returns></returns>
        protected override bool Do()
        {
            try
            {                
                // If "BiaoDuanID" is missing from the arguments, the lookup throws and the catch
                // below turns it into a false result before any request is sent; a null value is
                // sent as an empty string by Convert.ToString.
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"BiaoDuanID", Convert.ToString(_arguments["BiaoDuanID"])}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx","QingBiao-GetUserMoney", dic);

                // An empty reply is the only failure that does not raise an exception; a non-empty
                // reply must contain both keys read below, or the indexer throws and the catch
                // reports it.
                if (ResultDic.Count > 0)
                {
                    // UserMoney is assigned before QingBiaoMoney, so if "QingBiaoMoney" is absent,
                    // UserMoney already holds the new value when Do returns false.
                    this.UserMoney = ResultDic["UserMoney"].ToString();
                    this.QingBiaoMoney = ResultDic["QingBiaoMoney"].ToString();

                    return true;
                }
                else
                {
                    _exceptionInfo = "获取用户及供应商验证信息出错！";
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
