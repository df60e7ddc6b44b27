using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    /// <summary>
    /// The maker's lookup of the bidder's project manager (项目经理施工情况, missing from the first commit):
    /// the projects the credit platform lists for the project manager of the current section's bidder,
    /// asked the way EnterpriseCredit asks for the company's misconduct. The platform's address is the
    /// setting ZTBIntelligentEvaluation.PMProjectUrl (the first commit names none).
    /// </summary>
    public class ManagerConstruction
    {
        private ZTBIntelEvalHelper ztbHelper;
        public ManagerConstruction(ZTBIntelEvalHelper helper)
        {
            ztbHelper = helper;
        }

        /// <summary>
        /// Sends the project manager's name and a page size of 12; each row of custom.rows in the
        /// reply is one project. Network or parse errors are not caught here.
        /// </summary>
        public List<PMProjectEntity> GetPMProjectsInfo(string pmName)
        {
            string url = ConfigurationManager.AppSettings["ZTBIntelligentEvaluation.PMProjectUrl"];

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("token", "");
            param.Add("pmname", pmName);
            param.Add("pagesize", "12");
            string baseParam = "{\"pageparams\":" + JsonConvert.SerializeObject(param) + "}";
            dynamic jsonObject = JsonConvert.DeserializeObject(new Http().Post(url, baseParam, "application/json; charset=utf-8"));
            List<PMProjectEntity> projects = new List<PMProjectEntity>();
            foreach (var item in jsonObject.custom.rows)
            {
                projects.Add(new PMProjectEntity()
                {
                    ProjectName = item.projectname,
                    PMName = item.pmname,
                    ZhongBiaoDate = item.zhongbiaodate,
                    PubDate = item.pubdate,
                    ZhongBiaoMoneyDes = item.zhongbiaomoney,
                    GongQi = item.gongqi,
                    AreaName = item.areaname
                });
            }
            return projects;
        }

        /// <summary>
        /// Looks up the project manager (XiangMuJL) of the current section's bidder and numbers the
        /// projects from 1. With no bidder row or no project manager the list is empty and the
        /// platform is not asked.
        /// </summary>
        public List<PMProjectEntity> GetPMProjectsInfo()
        {
            List<PMProjectEntity> projects = new List<PMProjectEntity>();
            List<PingBiao_KaiBiaoTouBiao> lstKaiBiaoTouBiao = PingBiao_KaiBiaoTouBiao.QueryList(ztbHelper.DBOptBase, "", new DBCmdParameter[]
            {
                new DBCmdParameter { FieldName = "BiaoDuanGuid", DbType = DbType.String, Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid }
            });
            if (lstKaiBiaoTouBiao.Count > 0 && !string.IsNullOrEmpty(lstKaiBiaoTouBiao[0].XiangMuJL))
            {
                projects = GetPMProjectsInfo(lstKaiBiaoTouBiao[0].XiangMuJL);
                for (int i = 0; i < projects.Count; i++)
                {
                    projects[i].Xu = i + 1;
                }
            }
            return projects;
        }
    }
}
