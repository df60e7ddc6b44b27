/*
 * Builds a one-item list that describes the current bid section. GetBidFeatureInfo runs two
 * queries through the helper's database layer. The first unions the section row from
 * PingBiao_BiaoDuan with its bidder rows from PingBiao_KaiBiaoTouBiao, tagged RowKind 0 and 1. The
 * second joins the opening-unit table to the section to get the builder name. Fields from the
 * first row of each view are copied onto one BidFeatureEntity, so a missing row just leaves those
 * fields unset.
 */
using Alvorio.PingBiao.QingBiao;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    public  class BidFeature
    {
        /// <summary>
        /// Supplies DBOptBase for every query and is set only by the constructor.
        /// </summary>
        private ZTBIntelEvalHelper ztbHelper;
        public BidFeature(ZTBIntelEvalHelper helper)
        {
            ztbHelper = helper;
        }

        public DataView GetBidFeatureDataView1()
        {
            // In a union the column names come from the first select, so a bidder's DanWeiName and
            // DanWeiGuid appear under BiaoDuanName and BiaoDuanGuid. UNION also drops duplicate
            // rows.
            string sourceSql = 
            @"
            select 
                pb.BiaoDuanName,pb.BiaoDuanGuid
                ,pb.ZhaoBiaoFileIsEncrypt,pb.BiaoDuanNo,pb.PrjName,pb.ZhaoJingFileUploadCreateName,pb.BiaoDuanOpenDate,pb.KaiBiaoDate,pb.TenderProjectCode
                ,pb.ZhaoJingFileUploadCreateGuid
                   ,DaoYiFileIsEncrypt,CreateTime,DaoyiIsLostName,pb.GetMoneyStatus,pb.ShenHeStatus,0 as RowKind
                   from ""PingBiao_BiaoDuan"" pb
            where BiaoDuanGuid=';BiaoDuanGuid;'
            union 
            select 
                DanWeiName,DanWeiGuid
                , null as ZhaoBiaoFileIsEncrypt,null as BiaoDuanNo,null as PrjName,null as ZhaoJingFileUploadCreateName,null as BiaoDuanOpenDate,null as KaiBiaoDate,null as TenderProjectCode
                ,null as ZhaoJingFileUploadCreateGuid
                   ,null as DaoYiFileIsEncrypt, null as CreateTime,null as DaoyiIsLostName,null as GetMoneyStatus,null as ShenHeStatus,1 as RowKind
                   from ""PingBiao_KaiBiaoTouBiao""
            where BiaoDuanGuid=';BiaoDuanGuid;'
            order by RowKind
            ";
            return this.ztbHelper.DBOptBase.ExecuteDataView(sourceSql);
        }
        public DataView GetBidFeatureDataView2()
        {
            string sourceSql =
            @"
            select a.*,b.JianSheDanWei from ""GLOBAL_KaiBiaoDanWei"" a
            left join ""PingBiao_BiaoDuan"" b on  a.""BiaoDuanGuid"" = b.""BiaoDuanGuid""	
            where a.BiaoDuanGuid=';BiaoDuanGuid;'

            ";
            return this.ztbHelper.DBOptBase.ExecuteDataView(sourceSql);
        }

        /// <summary>
        /// 获取标书特征信息
        /// </summary>
        /// <returns></returns>
        public List<BidFeatureEntity> GetBidFeatureInfo()
        {
            List<BidFeatureEntity> features = new List<BidFeatureEntity>();
            DataView dv1 = GetBidFeatureDataView1();
            BidFeatureEntity result = new BidFeatureEntity();
            if (dv1.Count > 0)
            {
                // Only the first row is read. The union is ordered so that the section row, when
                // present, comes first.
                result.DanweiGuid = dv1[0]["BiaoDuanGuid"].ToString();
                result.DanWeiName = dv1[0]["BiaoDuanName"].ToString();
                result.EndBiaoShuDate= dv1[0]["BiaoDuanOpenDate"].ToString();
                // The first query selects no such column, so this guard stops the read from
                // throwing and gives an empty string.
                result.TBMakeMacAddress = dv1.Table.Columns.Contains("TBMakeMacAddress") ? dv1[0]["TBMakeMacAddress"].ToString() : string.Empty;
                result.CreateGuid = dv1[0]["ZhaoJingFileUploadCreateGuid"].ToString();


            }
            // Only the first row of the joined view is used. The left join keeps opening-unit rows
            // even when no section matches, which leaves JianSheDanWei as DBNull, and ToString
            // turns that into an empty string.
            DataView dv2 = GetBidFeatureDataView2();
            if (dv2.Count > 0)
            {
                result.JianSheDanWei = dv2[0]["JianSheDanWei"].ToString();
                result.BiaoDuanName = dv2[0]["BiaoDuanName"].ToString();
                result.BiaoDuanNo = dv2[0]["BiaoDuanNo"].ToString();
                result.DaiLiName = dv2[0]["OtherAgentName"].ToString();
                result.PrjName = dv2[0]["PrjName"].ToString();
            }
        
            // The list always holds exactly one entity, even when both views are empty.
            features.Add(result);

            return features;

        }
    }
}
