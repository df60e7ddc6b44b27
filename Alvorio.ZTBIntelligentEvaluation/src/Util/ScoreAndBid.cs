/*
 * Builds the list of score and bid reference sources for review file codes 5 and 13 from
 * configuration tables. It first reads the distinct pairs of code and map ID. For each new key it
 * runs a second query that joins the source map to its catalog entry, and it turns each row into a
 * PFDEntity. IfQueryDic is a seen-set that stops repeated queries for the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    public class ScoreAndBid
    {
        private ZTBIntelEvalHelper ztbHelper;
        public ScoreAndBid(ZTBIntelEvalHelper helper)
        {
            this.ztbHelper = helper;
        }

        public List<PFDEntity> GetScoreAndBidInfo()
        {
            List<PFDEntity> rtnList = new List<PFDEntity>();

            Dictionary<string, string> IfQueryDic = new Dictionary<string, string>();

            string FileCodeSql = " SELECT reviewFileCodeW,reviewFileCode_MapIDW FROM epointztbpz.T_SYS"
                               + " WHERE reviewFileCodeW IN ( '5','13' ) "
                               + " GROUP BY reviewFileCodeW, reviewFileCode_MapIDW ";
            DataView view = ztbHelper.DBOptBase.ExecuteDataView(FileCodeSql);
            if (view != null)
            {
                foreach (DataRowView rowView in view)
                {
                    string ReviewFileCode = rowView["reviewFileCodeW"].ToString();
                    string mapId = rowView["reviewFileCode_MapIDW"].ToString();

                    if (!string.IsNullOrEmpty(mapId))
                    {
                        // The key is the first character of the map ID plus the code; for example,
                        // map ID A17 with code 5 gives A5. Only the first map ID per key is
                        // queried, so a later ID sharing that letter and code adds nothing.
                        if (!IfQueryDic.ContainsKey(mapId.Substring(0, 1) + ReviewFileCode))
                        {
                            IfQueryDic.Add(mapId.Substring(0, 1) + ReviewFileCode, "0");

                            string sql = "select map.sourceW,map.sourcenameW,map.usefulurlW,cat.pathCodeX from epointztbpz.T_SYS sys "
                                       + "left join epointztbpz.pq_sourcemap map on sys.reviewFileCodeW = map.sourceW "
                                       + "left join epointztbpz.cs_mapcata map2cat on map.mapIdW = map2cat.mapIDW "
                                       + "left join epointztbpz.cs_objectcatalog cat on map2cat.catalogguidW = cat.catalognumberx "
                                       + "where map.mapIdW = '" + mapId.Replace("'", "''") + "' "
                                       + "group by map.sourcenameW,map.usefulurlW;";
                            DataView tempView = ztbHelper.DBOptBase.ExecuteDataView(sql);

                            if (tempView != null)
                            {
                                foreach (DataRowView tempRowView in tempView)
                                {
                                    PFDEntity entity = new PFDEntity();
                                    // PFDType carries the review file code (5 or 13) from the
                                    // outer row, not a value from the joined tables.
                                    entity.PFDType = ReviewFileCode;
                                    entity.PFDName = tempRowView["sourcenameW"].ToString();
                                    entity.PFDMapUrl = tempRowView["usefulurlW"].ToString();
                                    entity.PFDMapPath = tempRowView["pathCodeX"].ToString();
                                    rtnList.Add(entity);
                                }
                            }
                        }
                    }
                }
            }

            return rtnList;
        }

    }

}
