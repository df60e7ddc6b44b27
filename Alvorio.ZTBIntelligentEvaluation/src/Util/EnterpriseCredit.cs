/*
 * Fetches records of bad behaviour for a bidding company from a remote credit service. The
 * parameterless overload finds the bidder registered for the section whose guid is in the global
 * cache. It passes that bidder's name to the other overload, which posts a JSON request and maps
 * each returned row to a BadBehaviorEntity. It then numbers the results.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    public class EnterpriseCredit
    {
        private ZTBIntelEvalHelper ztbHelper;
        public EnterpriseCredit(ZTBIntelEvalHelper helper)
        {
            ztbHelper = helper;
        }

        public List<BadBehaviorEntity> GetBadBehaviorInfo(string EnterPriseName)
        {
            // The configured app setting wins, and a built-in endpoint is used only when it is
            // absent.
            string url = System.Configuration.ConfigurationManager.AppSettings["ZTBIntelligentEvaluation.CreditUrl"] ?? "http://credit.example:8099/api/ztbplatform/ospreturnblackinfo";

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("token", "");
            param.Add("appserial_number", "YOUR_APP_SERIAL_NUMBER");
            param.Add("ospbusinesstype", EnterPriseName);
            param.Add("pagesize", "12");
            // The serialized parameters become the value of a pageparams property, giving a body
            // of the form {"pageparams":{...}}.
            string baseParam = "{\"pageparams\":" + JsonConvert.SerializeObject(param) + "}";
            // The reply is parsed into a dynamic object, so its shape is checked only at run time.
            // Rows must be under custom.rows, and each row's businessname, owner and
            // registeredtime are bound when assigned.
            dynamic jsonObject = JsonConvert.DeserializeObject(new Http().Post(url, baseParam, "content-type: application/json; charset=utf-8"));
            List<BadBehaviorEntity> badBehaviors = new List<BadBehaviorEntity>();
            foreach (var item in jsonObject.custom.rows)
            {
                BadBehaviorEntity newBadBehavior = new BadBehaviorEntity()
                {
                    BadBehaviorTitle = item.businessname,
                    Person = item.owner,
                    PubDate = item.registeredtime,

                };
                badBehaviors.Add(newBadBehavior);
            }
            return badBehaviors;
        }
        public List<BadBehaviorEntity> GetBadBehaviorInfo()
        {
            List<BadBehaviorEntity> lstBadBehaviorInfo = new List<BadBehaviorEntity>();
            //根据标段guid 获取企业名称
            List<PingBiao_KaiBiaoTouBiao> lstKaiBiaoTouBiao = PingBiao_KaiBiaoTouBiao.QueryList(ztbHelper.DBOptBase, "", new Entity.DBCmdParameter[]
            {
                new Entity.DBCmdParameter { FieldName="BiaoDuanGuid",DbType=DbType.String,Value= ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid}
            });
            // Only the first bidder found for the section is looked up. When there is none, the
            // empty list is returned without calling the service.
            if (lstKaiBiaoTouBiao.Count > 0)
            {
                //调用接口反回 不良行为
                lstBadBehaviorInfo = GetBadBehaviorInfo(lstKaiBiaoTouBiao[0].DanWeiName);

                // Xu is a 1-based sequence in the order the service returned the rows; three rows
                // get 1, 2 and 3.
                for (int i = 0; i < lstBadBehaviorInfo.Count; i++)
                {
                    lstBadBehaviorInfo[i].Xu = i + 1;
                }


            }

            return lstBadBehaviorInfo;
        }
    }
}
