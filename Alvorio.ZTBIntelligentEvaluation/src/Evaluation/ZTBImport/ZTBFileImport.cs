/*
 * Imports tender (ZB) and bid (TB) files for one bid section into the evaluation database and into
 * a working directory for that user and section. Tender import decodes an embedded base64 archive
 * and splits the extracted XML into an economic part and a technical part. It then records
 * attachments, the evaluation settings, scoring items and rejection reasons from the technical
 * part. Bid import splits a zip or XML bid into technical and economic XML, then records bidder
 * metadata and attachment rows; section-based import restores an embedded attachment and hands its
 * economic part to a helper assembly loaded at run time. Every public file import first deletes
 * and recreates the same Temp directory, so two imports for the same user and section cannot run
 * side by side without disturbing each other.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Alvorio.ZTBIntelligentEvaluation.Evaluation.ZTBImport
{
    /// <summary>
    /// Section GUID, user GUID, user name and working directory are copied from the global cache
    /// once, in the constructor. Several methods still read BiaoDuanGuid and UserGuid from the
    /// cache directly. The cache must therefore not switch section or user while an instance is in
    /// use, or one import would write rows carrying both the old and the new values.
    /// </summary>
    public class ZTBFileImport
    {
        #region 成员
        /// <summary>
        /// 智能评标业务类
        /// </summary>
        protected ZTBIntelEvalHelper ziEvalHelper;

        /// <summary>
        /// 评标项目目录
        /// </summary>
        protected string m_sRootDirPath;

        /// <summary>
        /// 标段GUID
        /// </summary>
        protected string m_sBiaoDuanGuid;

        /// <summary>
        /// 单位GUID
        /// </summary>
        protected string m_sDanWeiGuid;

        /// <summary>
        /// 单位名称
        /// </summary>
        protected string m_sDanWeiName;
        #endregion
        #region 构造函数
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="p_ztbIntelEvalHelper"></param>
        public ZTBFileImport(ZTBIntelEvalHelper p_ztbIntelEvalHelper)
        {
            // The helper's DBOptBase is the database object that every delete, insert, query and
            // update in this class goes through, except ImportEchoFile, which opens its own
            // connection.
            ziEvalHelper = p_ztbIntelEvalHelper;
            // These are snapshots taken once. Inserts such as those in BeginImportZB and the
            // Project_Info update read the section GUID from the cache again, so both must
            // describe the same section.
            m_sBiaoDuanGuid = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid;
            // The user GUID doubles as the bidder unit GUID: ImportTechFile uses it as DanWeiGuid
            // both to find the bidder row and to delete that bidder's old attachment rows.
            m_sDanWeiGuid = ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid;
            m_sDanWeiName = ZTBIntelligentEvaluationGlobalCache.Instance.UserName;
            // Working directory: the startup path, a fixed project folder literal, the user GUID
            // and the section GUID, joined with '/'. Example: startup "D:\App", user "u1" and
            // section "s9" give "D:\App/<literal>/u1/s9". Every Temp path below hangs off this
            // value.
            m_sRootDirPath = ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + "/评标项目/" + ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid + "/" + m_sBiaoDuanGuid;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="p_sValue">原始值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlValue(string p_sValue)
        {
            // Doubles single quotes so a value can sit inside a '...' SQL literal, and turns null
            // into an empty string. Example: "O'Brien" becomes "O''Brien", so the query reads
            // where BiaoDuanGuid='O''Brien'.
            return (p_sValue ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 拼接附件路径，并确认其位于指定目录之内
        /// </summary>
        /// <param name="p_sDirPath">目录路径</param>
        /// <param name="p_sFileName">附件名称</param>
        /// <returns>附件路径</returns>
        private static string CombineInDirectory(string p_sDirPath, string p_sFileName)
        {
            // The returned path is this raw concatenation, not the normalized full path. No
            // separator is inserted, so callers must pass a directory that already ends in one;
            // both callers here do.
            string sFilePath = p_sDirPath + p_sFileName;
            // Normalizing the directory and appending exactly one separator makes the prefix test
            // match whole folder names. For "C:\d\X" the prefix becomes "C:\d\X\", so a path under
            // "C:\d\X2" does not pass.
            string sFullDir = Path.GetFullPath(p_sDirPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string sFullPath = Path.GetFullPath(sFilePath);
            // Example: directory "C:\d\X\" with name "..\y.zb" resolves to "C:\d\y.zb", which
            // lacks the prefix, so the method throws. Name "a.zb" resolves to "C:\d\X\a.zb", which
            // passes, and "C:\d\X\a.zb" is returned. The comparison ignores letter case.
            if (!sFullPath.StartsWith(sFullDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("附件名称无效 " + p_sFileName);
            }
            return sFilePath;
        }

        #region 导入招标文件
        /// <summary>
        /// 导入招标文件
        /// </summary>
        /// <param name="p_sZBFilePath">传入的招标文件路径</param>
        public virtual void ImportZBFile(string p_sZBFilePath)
        {
            // Order of steps: check the input, reset Temp, decode and extract with ResolveZBFile,
            // split with SeparateZBFile, write rows with BeginImportZB, then copy header fields
            // into the existing section row.
            if (!File.Exists(p_sZBFilePath))
            {
                throw new Exception("导入招标文件：传入的招标文件不存在 " + p_sZBFilePath);
            }
            // Temp is wiped and recreated on every import. Anything an earlier import left there
            // is removed first, including attachments under Temp\ImportedFile whose relative paths
            // were stored in the database.
            string sTempPath = m_sRootDirPath + @"/Temp";
            if (Directory.Exists(sTempPath))
            {
                Directory.Delete(sTempPath, true);
            }
            Directory.CreateDirectory(sTempPath);
            //招标文件的临时路径
            string sAttachFilePath = ResolveZBFile(p_sZBFilePath, sTempPath);
            // ResolveZBFile only builds the expected path Temp/A/ZBDocInfo.xml. This check is what
            // detects an archive that did not contain that file at its top level.
            if (!File.Exists(sAttachFilePath))
            {
                throw new Exception("导入招标文件：招标文件里的内容无法解析，解析后的招标文件不存在 " + sAttachFilePath);
            }

            string sEco_ZbFilePath = "";
            string sTech_ZbFilePath = "";
            // SeparateZBFile writes the parts under Temp and returns their paths. The economic
            // path can be the extracted file itself, when that file's root element is not
            // TechnicalDocuments.
            SeparateZBFile(sAttachFilePath, sTempPath, out sEco_ZbFilePath, out sTech_ZbFilePath);
            // BeginImportZB writes rows only when the technical file exists. It replaces this
            // section's technical attachments, evaluation settings, scoring items and rejection
            // reasons.
            BeginImportZB(sEco_ZbFilePath, sTech_ZbFilePath);


            // Header fields come from the first Project_Info element anywhere in the economic
            // file. They overwrite the section row found by the cached section GUID.
            if (File.Exists(sEco_ZbFilePath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(sEco_ZbFilePath);

                // Any failure here is caught and ignored: no Project_Info element, a missing
                // attribute, or no section row. The section row is then left as it was, and the
                // rows already written above stay.
                try
                {
                    XmlNode node = xmlDoc.GetElementsByTagName("Project_Info")[0];

                    // The row is looked up by BiaoDuanGuid alone. All five attributes below are
                    // read without a null check, so each must be present for the update to run.
                    var biaoDuan = PingBiao_BiaoDuan.QueryOne(ziEvalHelper.DBOptBase, "", new DBCmdParameter()
                    {
                        FieldName = "BiaoDuanGuid",
                        DbType = System.Data.DbType.String,
                        Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid
                    });
                    biaoDuan.JianSheDw = node.Attributes["JianSheDw"].Value;
                    biaoDuan.BiaoDuanName = node.Attributes["BiaoDuanName"].Value;
                    biaoDuan.BiaoDuanNo = node.Attributes["BiaoDuanNo"].Value;
                    biaoDuan.ZhaoBiaoDL = node.Attributes["ZhaoBiaoDL"].Value;
                    biaoDuan.ProjectName = node.Attributes["ProjectName"].Value;

                    biaoDuan.Update(ziEvalHelper.DBOptBase);


                }
                catch
                {

                }

            }
        }

        /// <summary>
        /// 解析招标文件内容
        /// </summary>
        /// <param name="p_sZBFilePath">招标文件路径</param>
        /// <returns>招标文件存储内容中的附件信息</returns>
        protected virtual string ResolveZBFile(string p_sZBFilePath, string TempPath)
        {
            // Takes the root's child BidEvaluation_SectionFile or, failing that,
            // BidEvaluation_SectionZipFile. That child's text is the whole archive in base64.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(p_sZBFilePath);
            XmlNode sectionNode = xmlDoc.DocumentElement.SelectSingleNode("BidEvaluation_SectionFile");
            if (sectionNode == null)
            {
                sectionNode = xmlDoc.DocumentElement.SelectSingleNode("BidEvaluation_SectionZipFile");
            }
            if (sectionNode == null)
            {
                throw new Exception($@"无法解析通过标段导出的zip文件或标段文件");
            }

            // The decoded archive is written to a file named .zb inside TempPath and extracted
            // from there.
            string sZbAttachZipPath = TempPath + "/.zb";
            // InnerXml must be plain base64. FromBase64String throws FormatException on anything
            // else, which ends the import before any file is written.
            byte[] binary_data = Convert.FromBase64String(sectionNode.InnerXml);
            FileStream fs = null;
            BinaryWriter bw = null;

            try
            {
                // The old file is deleted first because FileMode.OpenOrCreate does not truncate.
                // Writing a shorter archive over a longer one would otherwise keep the old tail
                // bytes.
                if (File.Exists(sZbAttachZipPath))
                {
                    File.Delete(sZbAttachZipPath);
                }
                fs = new FileStream(sZbAttachZipPath, FileMode.OpenOrCreate, FileAccess.Write);
                bw = new BinaryWriter(fs);
                bw.Write(binary_data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closing the writer before the stream flushes the buffered bytes. Both closes run
                // even when the write throws, so the file is released before extraction reads it.
                if (bw != null)
                {
                    bw.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }

            //===================获取包路径===================
            TempPath = TempPath + "/A";

            // Extraction goes into TempPath/A, which is cleared first so no file from an earlier
            // run can pass for part of this archive.
            if (Directory.Exists(TempPath))
            {
                Directory.Delete(TempPath, true);
            }
            ZipFile.UnZipFile(sZbAttachZipPath, TempPath, "");

            // Only a path is built here; the caller checks that ZBDocInfo.xml really came out of
            // the archive.
            return TempPath + "/ZBDocInfo.xml"; ;
        }

        /// <summary>
        /// 分离招标文件内容中的附件信息
        /// </summary>
        /// <param name="p_sAttachFilePath">招标文件内容中的附件信息的路径</param>
        /// <param name="p_sEco_ZbFilePath">经济标的招标文件路径</param>
        /// <param name="p_sTech_ZbFilePath">技术标的招标文件路径</param>
        protected virtual void SeparateZBFile(string p_sAttachFilePath, string p_sTempPath, out string p_sEco_ZbFilePath, out string p_sTech_ZbFilePath)
        {
            // The economic part is chosen in one of three ways. It is the extracted file itself
            // when its root is not TechnicalDocuments. Otherwise it is the file named by the first
            // BDAssets element with Gylx "1", if that file exists. Otherwise it is a saved copy of
            // the document with the TechnicalDocuments children removed.
            XmlDocument xmlDoc_Eco_Zb = new XmlDocument();
            xmlDoc_Eco_Zb.Load(p_sAttachFilePath);
            // SelectSingleNode on the document itself tests only the name of the root element, not
            // any descendant.
            if (xmlDoc_Eco_Zb.SelectSingleNode("TechnicalDocuments") == null)
            {
                XmlDocument tempd = (XmlDocument)xmlDoc_Eco_Zb.Clone();
                p_sEco_ZbFilePath = p_sAttachFilePath;
            }
            else
            {
                //获取经济标的招标文件
                p_sEco_ZbFilePath = "";
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(p_sAttachFilePath);
                XmlNodeList bDAssetsNodes = xmlDoc.GetElementsByTagName("BDAssets");
                foreach (XmlNode bDAssetsNode in bDAssetsNodes)
                {
                    // Every BDAssets element visited before a match must carry Gylx, or reading
                    // Value throws. The break makes the first match win.
                    if (bDAssetsNode.Attributes["Gylx"].Value.Equals("1"))
                    {
                        // This only names a file in Temp; nothing here writes it. The File.Exists
                        // check below decides whether it is used.
                        p_sEco_ZbFilePath = p_sTempPath + @"//" + bDAssetsNode.Attributes["bidAttachZipName"].Value;
                        break;
                    }
                }



                // When the named file is absent, the fallback saves a copy of the extracted
                // document as EcoBD_ZbDocInfo.xml.
                if (!File.Exists(p_sEco_ZbFilePath))
                {

                    XmlNode rNode = xmlDoc.SelectSingleNode("BidEvaluation_SectionFile");
                    XmlNodeList eco_Child = rNode.ChildNodes;
                    // ChildNodes is a live list, so removing a child shifts the next one into
                    // index i, and stepping i back re-checks that slot. Example: children A,T,T,B.
                    // At i=1 the first T goes, i drops to 0 and returns to 1, where the second T
                    // now sits, so it is removed too.
                    for (int i = 0; i < eco_Child.Count; i++)
                    {
                        XmlNode node = eco_Child[i];
                        if (node.Name == "TechnicalDocuments")
                        {

                            node.ParentNode.RemoveChild(node);
                            i--;
                        }
                    }
                    p_sEco_ZbFilePath = p_sTempPath + @"//EcoBD_ZbDocInfo.xml";
                    if (File.Exists(p_sEco_ZbFilePath))
                    {
                        // An older file of the same name is removed before saving.
                        File.Delete(p_sEco_ZbFilePath);
                    }
                    xmlDoc.Save(p_sEco_ZbFilePath);
                }
            }
            //获取技术标的招标文件
            XmlDocument xmlDoc_Tech_Zb = new XmlDocument();
            // The technical part is always rebuilt from a fresh load of the extracted file,
            // whichever economic case applied above.
            xmlDoc_Tech_Zb.Load(p_sAttachFilePath);
            // The root element must be BidEvaluation_SectionFile. For any other root,
            // SelectSingleNode returns null and reading ChildNodes throws.
            XmlNodeList tech_Child = xmlDoc_Tech_Zb.SelectSingleNode("BidEvaluation_SectionFile").ChildNodes;
            for (int i = 0; i < tech_Child.Count; i++)
            {
                XmlNode node = tech_Child[i];
                // Only direct children named EconomicDocuments are dropped. The same index step as
                // above keeps adjacent matches from being skipped.
                if (node.Name == "EconomicDocuments")
                {

                    node.ParentNode.RemoveChild(node);
                    i--;
                }
            }
            // The technical copy is saved as TechBD_ZbDocInfo.xml in Temp, replacing any older
            // file of that name.
            p_sTech_ZbFilePath = p_sTempPath + @"//TechBD_ZbDocInfo.xml";
            if (File.Exists(p_sTech_ZbFilePath))
            {
                File.Delete(p_sTech_ZbFilePath);
            }
            xmlDoc_Tech_Zb.Save(p_sTech_ZbFilePath);
        }

        /// <summary>
        /// 开始导入招标
        /// </summary>
        /// <param name="p_sEco_ZbFilePath">经济标的招标文件路径</param>
        /// <param name="p_sTech_ZbFilePath">技术标的招标文件路径</param>
        protected virtual void BeginImportZB(string p_sEco_ZbFilePath, string p_sTech_ZbFilePath)
        {
            var bEconomic = File.Exists(p_sEco_ZbFilePath);//是否有经济标
            // Everything in this block is keyed to the section. Its earlier technical attachment
            // rows are deleted first, so re-importing a tender replaces rows rather than adding to
            // them.
            if (File.Exists(p_sTech_ZbFilePath))
            {
                //选删除原先存储的附件
                ziEvalHelper.DBOptBase.ExecuteNonQuery("delete from PingBiao_ZB_TechFile where BiaoDuanGuid='" + EscapeSqlValue(m_sBiaoDuanGuid) + "'");

                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(p_sTech_ZbFilePath);
                // Attachments go under Temp\ImportedFile plus a fixed folder name. The trailing
                // backslash is required because CombineInDirectory concatenates without adding a
                // separator.
                string sZBFilePath = m_sRootDirPath + @"\Temp\ImportedFile\招标文件\";
                Directory.CreateDirectory(sZBFilePath);


                // Each BDAssets element anywhere in the document gives one row with nType "101".
                // Only its path is recorded; no file is written for it. Gylx, Cljd, AttachFileName
                // and bidAttachZipName must all be present.
                XmlNodeList fileList = xDoc.GetElementsByTagName("BDAssets");
                for (int i = 0; i < fileList.Count; i++)
                {
                    PingBiao_ZB_TechFile bidAttachs = new PingBiao_ZB_TechFile();
                    Guid guid = Guid.NewGuid();
                    bidAttachs.RowGuid = guid.ToString();
                    bidAttachs.BiaoDuanGuid = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid;
                    bidAttachs.nType = "101";//技术标
                    bidAttachs.TenderLx = fileList[i].Attributes["Gylx"].Value;
                    bidAttachs.FileCatalog =  fileList[i].Attributes["Cljd"].Value;
                    bidAttachs.FileName = fileList[i].Attributes["AttachFileName"].Value;
                    bidAttachs.FilePath = sZBFilePath + @"" + fileList[i].Attributes["bidAttachZipName"].Value;
                    // Stores the path relative to the startup directory. With startup "D:\App",
                    // the path "D:\App/x/Temp\ImportedFile\y" is stored as
                    // "../x/Temp\ImportedFile\y". String.Replace is a plain, case-sensitive
                    // substring replace.
                    bidAttachs.FilePath = bidAttachs.FilePath.Replace(ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath, "..");
                    bidAttachs.Insert(ziEvalHelper.DBOptBase);
                }

                // BidProformAttachs elements carry their file inline. Attach is base64 and is
                // written to BidAttachName plus ".zb", then the row is recorded with nType "201".
                // Gylx and Cljd are optional here, unlike for BDAssets.
                XmlNodeList bidProForms = xDoc.GetElementsByTagName("BidProformAttachs");
                foreach (XmlNode node in bidProForms)
                {
                    PingBiao_ZB_TechFile bidAttachs = new PingBiao_ZB_TechFile();
                    bidAttachs.RowGuid = Guid.NewGuid().ToString();
                    bidAttachs.BiaoDuanGuid = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid;
                    bidAttachs.nType = "201";
                    if (node.Attributes["Gylx"] != null)
                    {
                        bidAttachs.TenderLx = node.Attributes["Gylx"].Value;
                    }
                    if (node.Attributes["Cljd"] != null)
                    {
                        bidAttachs.FileCatalog = node.Attributes["Cljd"].Value;
                    }
                    bidAttachs.FileName = node.Attributes["AttachFileName"].Value;
                    //处理通过标段导出的标书中没有bidAttachZipName的问题
                    bidAttachs.FilePath = CombineInDirectory(sZBFilePath, node.Attributes["BidAttachName"].Value + ".zb");
                    // CombineInDirectory has already thrown if BidAttachName would place the file
                    // outside the attachment folder. An existing file of the same name is
                    // replaced.
                    if (File.Exists(bidAttachs.FilePath))
                    {
                        File.Delete(bidAttachs.FilePath);
                    }
                    byte[] binary_data = Convert.FromBase64String(node.Attributes["Attach"].Value);

                    // WriteAllBytes creates or overwrites the file. Two elements with the same
                    // BidAttachName share one file, where the later content wins, while both rows
                    // are still inserted.
                    File.WriteAllBytes(bidAttachs.FilePath, binary_data);

                    bidAttachs.FilePath = bidAttachs.FilePath.Replace(ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath, "..");
                    bidAttachs.Insert(ziEvalHelper.DBOptBase);
                }
                //处理通过标段导出的 标书中存放在ExamForm的评标表格附件
                XmlNodeList examForm = xDoc.GetElementsByTagName("ExamForm");
                // ExamForm elements are handled like BidProformAttachs, except that TenderLx is
                // fixed to "101" and no FileCatalog is set. Both lists write to the same folder,
                // so names can collide across them.
                foreach (XmlNode node in examForm)
                {
                    PingBiao_ZB_TechFile bidAttachs = new PingBiao_ZB_TechFile();
                    bidAttachs.RowGuid = Guid.NewGuid().ToString();
                    bidAttachs.BiaoDuanGuid = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid;
                    bidAttachs.nType = "201";
                    bidAttachs.TenderLx = "101";
                    bidAttachs.FileName = node.Attributes["AttachFileName"].Value;
                    //处理通过标段导出的标书中没有bidAttachZipName的问题
                    bidAttachs.FilePath = CombineInDirectory(sZBFilePath, node.Attributes["BidAttachName"].Value + ".zb");
                    if (File.Exists(bidAttachs.FilePath))
                    {
                        File.Delete(bidAttachs.FilePath);
                    }
                    byte[] binary_data = Convert.FromBase64String(node.Attributes["Attach"].Value);

                    File.WriteAllBytes(bidAttachs.FilePath, binary_data);

                    bidAttachs.FilePath = bidAttachs.FilePath.Replace(ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath, "..");
                    bidAttachs.Insert(ziEvalHelper.DBOptBase);
                }
            }
            // ImportPBBFSetting and ImportFeiBiaoReason each reload the technical file and replace
            // this section's rows in their own tables.
            if (File.Exists(p_sTech_ZbFilePath))
            {
                ImportPBBFSetting(p_sTech_ZbFilePath);
                ImportFeiBiaoReason(p_sTech_ZbFilePath);
                ImportZBInfoMx(p_sTech_ZbFilePath);
            }
        }

        /// <summary>
        /// 导入评标办法设置
        /// </summary>
        /// <param name="p_sTech_ZbFilePath">技术标的招标文件路径</param>
        protected virtual void ImportPBBFSetting(string p_sTech_ZbFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(p_sTech_ZbFilePath);
            //--------导入评标办法-------

            var xmlbiddingMethodsDetail = xmlDoc.DocumentElement.SelectSingleNode("PingBiaoSetting");//评标办法详细数据
            // Without a PingBiaoSetting element directly under the root, the method returns before
            // deleting anything. Both the parameter row and the scoring items from the previous
            // import then stay in place.
            if (xmlbiddingMethodsDetail == null)
            {
                return;
            }
            // The section has one parameter row: the old one is deleted here and a new one with a
            // fresh RowGuid is inserted below.
            ziEvalHelper.DBOptBase.ExecuteNonQuery("delete from PingBiao_Parameter where BiaoDuanGuid = '" + EscapeSqlValue(this.m_sBiaoDuanGuid) + "'");

            PingBiao_Parameter paraMeter = new PingBiao_Parameter();
            paraMeter.RowGuid = System.Guid.NewGuid().ToString();
            if (xmlbiddingMethodsDetail.Attributes["PingBiaoBF"] != null)
            {
                paraMeter.PingBiaoBF = xmlbiddingMethodsDetail.Attributes["PingBiaoBF"].Value;
            }

            paraMeter.BiaoDuanGuid = this.m_sBiaoDuanGuid;
            // IsFirstItems, Tech_IsAnBiao, Tech_PingFenMethod, EconomicPWS and ZhPWS are read
            // without a null check, so PingBiaoSetting must carry them. Every other attribute is
            // optional and leaves the entity's default when absent.
            paraMeter.YuShenIsNeed = xmlbiddingMethodsDetail.Attributes["IsFirstItems"].Value;
            paraMeter.Tech_IsAnBiao = xmlbiddingMethodsDetail.Attributes["Tech_IsAnBiao"].Value;
            paraMeter.Tech_PingFenMethod = xmlbiddingMethodsDetail.Attributes["Tech_PingFenMethod"].Value;
            if (xmlbiddingMethodsDetail.Attributes["Econ_PingFenMethod"] != null)
            {
                paraMeter.Econ_PingFenMethod = xmlbiddingMethodsDetail.Attributes["Econ_PingFenMethod"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["ZongHePFMethod"] != null)
            {
                paraMeter.ZongHePFMethod = xmlbiddingMethodsDetail.Attributes["ZongHePFMethod"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["QT_PingFenMethod"] != null)
            {
                paraMeter.QT_PingFenMethod = xmlbiddingMethodsDetail.Attributes["QT_PingFenMethod"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["TechPWS"] != null)
            {
                paraMeter.TechPWS = xmlbiddingMethodsDetail.Attributes["TechPWS"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["TechPWS"] != null)
            {
                paraMeter.TechPWS = xmlbiddingMethodsDetail.Attributes["TechPWS"].Value;
            }
            // The four PWS settings are kept as strings. They are compared with "0" and "3" later,
            // when the scoring items are inserted.
            paraMeter.EconomicPWS = xmlbiddingMethodsDetail.Attributes["EconomicPWS"].Value;
            paraMeter.ZhPWS = xmlbiddingMethodsDetail.Attributes["ZhPWS"].Value;
            if (xmlbiddingMethodsDetail.Attributes["QTPWS"] != null)
            {
                paraMeter.QTPWS = xmlbiddingMethodsDetail.Attributes["QTPWS"].Value;
            }

            if (xmlbiddingMethodsDetail.Attributes["Tech_PassPoint"] != null)
            {
                // decimal.Parse uses the current culture and throws on empty or malformed text. A
                // throw here ends the import after the old parameter row has already been deleted.
                paraMeter.Tech_PassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Tech_PassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["Tech_LastPassPoint"] != null)
            {
                paraMeter.Tech_LastPassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Tech_LastPassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["IsDaFenPanDingPass"] != null)
            {
                paraMeter.IsDaFenPanDingPass = xmlbiddingMethodsDetail.Attributes["IsDaFenPanDingPass"].Value;
            }

            if (xmlbiddingMethodsDetail.Attributes["PBJCalcType"] != null)
            {
                paraMeter.PBJCalcType = xmlbiddingMethodsDetail.Attributes["PBJCalcType"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["TechDFType"] != null)
            {
                paraMeter.TechDFType = xmlbiddingMethodsDetail.Attributes["TechDFType"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["EconomicDFType"] != null)
            {
                paraMeter.EconomicDFType = xmlbiddingMethodsDetail.Attributes["EconomicDFType"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["ZhDFType"] != null)
            {
                paraMeter.ZhDFType = xmlbiddingMethodsDetail.Attributes["ZhDFType"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["QTDFType"] != null)
            {
                paraMeter.QTDFType = xmlbiddingMethodsDetail.Attributes["QTDFType"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["Zgj"] != null)
            {
                paraMeter.Zgj = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Zgj"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["Zlje"] != null)
            {
                paraMeter.Zlje = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Zlje"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["TBRCalcJZZType"] != null)
            {
                paraMeter.TBRCalcJZZType = xmlbiddingMethodsDetail.Attributes["TBRCalcJZZType"].Value;
            }
            if (xmlbiddingMethodsDetail.Attributes["Eco_PassPoint"] != null)
            {
                paraMeter.Eco_PassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Eco_PassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["Eco_LastPassPoint"] != null)
            {
                paraMeter.Eco_LastPassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Eco_LastPassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["Zh_PassPoint"] != null)
            {
                paraMeter.Zh_PassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Zh_PassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["Zh_LastPassPoint"] != null)
            {
                paraMeter.Zh_LastPassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["Zh_LastPassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["QT_PassPoint"] != null)
            {
                paraMeter.QT_PassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["QT_PassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["QT_LastPassPoint"] != null)
            {
                paraMeter.QT_LastPassPoint = decimal.Parse(xmlbiddingMethodsDetail.Attributes["QT_LastPassPoint"].Value);
            }
            if (xmlbiddingMethodsDetail.Attributes["ChuBuPWS"] != null)
            {
                // This uses int.Parse, so a value such as "3.0" throws.
                paraMeter.ChuBuPWS = int.Parse(xmlbiddingMethodsDetail.Attributes["ChuBuPWS"].Value);
            }
            // Each WeightedFeatures element anywhere in the document sets one of four weights,
            // chosen by FeaturePart: Eco, Tech, ZongHe or QiTa. Other parts are ignored and an
            // empty Weight leaves that weight unset. A later element with the same part overwrites
            // an earlier one. FeaturePart and Weight must both exist.
            XmlNodeList wqf = xmlDoc.GetElementsByTagName("WeightedFeatures");
            foreach (XmlNode xn in wqf)
            {
                if (xn.Attributes["FeaturePart"].Value.ToString() == "Eco" && !string.IsNullOrEmpty(xn.Attributes["Weight"].Value))
                {
                    paraMeter.Eco_Heavyweights = decimal.Parse(xn.Attributes["Weight"].Value);
                }
                if (xn.Attributes["FeaturePart"].Value.ToString() == "Tech" && !string.IsNullOrEmpty(xn.Attributes["Weight"].Value))
                {
                    paraMeter.Tech_Heavyweights = decimal.Parse(xn.Attributes["Weight"].Value);
                }
                if (xn.Attributes["FeaturePart"].Value.ToString() == "ZongHe" && !string.IsNullOrEmpty(xn.Attributes["Weight"].Value))
                {
                    paraMeter.ZhongHe_Heavyweights = decimal.Parse(xn.Attributes["Weight"].Value);
                }
                if (xn.Attributes["FeaturePart"].Value.ToString() == "QiTa" && !string.IsNullOrEmpty(xn.Attributes["Weight"].Value))
                {
                    paraMeter.QiTa_Heavyweights = decimal.Parse(xn.Attributes["Weight"].Value);
                }
            }

            // The parameter row is inserted before the scoring items, and their PWS handling below
            // reads the PWS settings from this same object.
            paraMeter.Insert(ziEvalHelper.DBOptBase);


            //--------导入评分项-------

            //先删除原有的评分项
            ziEvalHelper.DBOptBase.ExecuteNonQuery("delete from dbo.PingBiao_PFD where BiaoDuanGuid = '" + EscapeSqlValue(this.m_sBiaoDuanGuid) + "'");

            //经济标
            XmlNodeList econFeatures = xmlDoc.GetElementsByTagName("EconFeatures");

            //经济标评分项
            XmlNodeList economicFeatures = xmlDoc.GetElementsByTagName("EconomicFeatures");

            //技术标
            XmlNodeList techFeatures = xmlDoc.GetElementsByTagName("TechnicalFeatures");

            //综合标
            XmlNodeList zongHeFeatures = xmlDoc.GetElementsByTagName("ZongHeFeature");

            //其他评分
            XmlNodeList qiTaFeatures = xmlDoc.GetElementsByTagName("QiTaPFD");
            // GetElementsByTagName matches at any depth, so nested elements with these names are
            // imported too. Each of the six lists becomes rows of a single PFDType.
            XmlNodeList qiTaFeatures2 = xmlDoc.GetElementsByTagName("QiTaPFD2");//标准招标文件中的评分办法
            //经济标
            foreach (XmlNode temp in econFeatures)
            {
                // EconFeatures elements are groups, and each child is one item. PFDType comes from
                // the group's Type attribute, which is required and must be an integer. The
                // child's Name attribute replaces the ItemTitle value that InitReadPFDInfo set.
                // PWS keeps the HeavyWeight value from InitReadPFDInfo.
                foreach (XmlNode tempChlidNode in temp.ChildNodes)
                {
                    PingBiao_PFD bidfeatures = InitReadPFDInfo(tempChlidNode);
                    bidfeatures.PFDType = int.Parse(temp.Attributes["Type"].Value);
                    bidfeatures.PFDName = CommonFunctions.GetAttributeName(tempChlidNode, "Name", "");
                    bidfeatures.Insert(ziEvalHelper.DBOptBase);
                }
            }

            //经济标评分项
            foreach (XmlNode economicFeature in economicFeatures)
            {
                // EconomicFeatures items are stored as PFDType 1. The technical list uses 2,
                // ZongHe 3 and both QiTa lists 9.
                PingBiao_PFD bidfeatures = InitReadPFDInfo(economicFeature);

                bidfeatures.PFDType = 1;
                if (economicFeature.Attributes["DangCi"] != null && economicFeature.Attributes["DangCi"].Value != null)
                {
                    bidfeatures.PFDDangCi = economicFeature.Attributes["DangCi"].Value;
                }
                // PWS here replaces the HeavyWeight value: a missing or empty PWS gives -100,
                // anything else goes through int.Parse. A section setting of "0" or "3" then
                // forces -100. Example: PWS="5" stores 5 when EconomicPWS is "2", and -100 when
                // EconomicPWS is "3".
                bidfeatures.PWS = (economicFeature.Attributes["PWS"] == null || String.IsNullOrEmpty(economicFeature.Attributes["PWS"].Value)) ? -100 : int.Parse(economicFeature.Attributes["PWS"].Value);
                if (paraMeter.EconomicPWS == "0" || paraMeter.EconomicPWS == "3")
                {
                    bidfeatures.PWS = -100;
                }
                bidfeatures.Insert(ziEvalHelper.DBOptBase);
            }

            //技术标
            foreach (XmlNode techFeature in techFeatures)
            {
                PingBiao_PFD bidfeatures = InitReadPFDInfo(techFeature);

                bidfeatures.PFDType = 2;
                if (techFeature.Attributes["DangCi"] != null && techFeature.Attributes["DangCi"].Value != null)
                {
                    bidfeatures.PFDDangCi = techFeature.Attributes["DangCi"].Value;
                }
                bidfeatures.PWS = (techFeature.Attributes["PWS"] == null || String.IsNullOrEmpty(techFeature.Attributes["PWS"].Value)) ? -100 : int.Parse(techFeature.Attributes["PWS"].Value);
                // Same rule as for economic items, governed by TechPWS. TechPWS stays null when
                // the setting lacked it, so neither comparison matches and the item keeps its own
                // PWS.
                if (paraMeter.TechPWS == "0" || paraMeter.TechPWS == "3")
                {
                    bidfeatures.PWS = -100;
                }
                bidfeatures.Insert(ziEvalHelper.DBOptBase);
            }

            //综合
            foreach (XmlNode zongHeFeature in zongHeFeatures)
            {
                PingBiao_PFD bidfeatures = InitReadPFDInfo(zongHeFeature);

                bidfeatures.PFDType = 3;
                if (zongHeFeature.Attributes["DangCi"] != null && zongHeFeature.Attributes["DangCi"].Value != null)
                {
                    bidfeatures.PFDDangCi = zongHeFeature.Attributes["DangCi"].Value;
                }
                bidfeatures.PWS = (zongHeFeature.Attributes["PWS"] == null || String.IsNullOrEmpty(zongHeFeature.Attributes["PWS"].Value)) ? -100 : int.Parse(zongHeFeature.Attributes["PWS"].Value);
                // Governed by ZhPWS, which is always set because it comes from a required
                // attribute.
                if (paraMeter.ZhPWS == "0" || paraMeter.ZhPWS == "3")
                {
                    bidfeatures.PWS = -100;
                }
                bidfeatures.Insert(ziEvalHelper.DBOptBase);
            }


            //其他标
            foreach (XmlNode qiTaFeature in qiTaFeatures)
            {
                PingBiao_PFD bidfeatures = InitReadPFDInfo(qiTaFeature);

                bidfeatures.PFDType = 9;
                if (qiTaFeature.Attributes["DangCi"] != null && qiTaFeature.Attributes["DangCi"].Value != null)
                {
                    bidfeatures.PFDDangCi = qiTaFeature.Attributes["DangCi"].Value;
                }
                bidfeatures.PWS = (qiTaFeature.Attributes["PWS"] == null || String.IsNullOrEmpty(qiTaFeature.Attributes["PWS"].Value)) ? -100 : int.Parse(qiTaFeature.Attributes["PWS"].Value);
                // QTPWS is optional; when it is absent, the item keeps its own PWS.
                if (paraMeter.QTPWS == "0" || paraMeter.QTPWS == "3")
                {
                    bidfeatures.PWS = -100;
                }
                bidfeatures.Insert(ziEvalHelper.DBOptBase);
            }


            // QiTaPFD2 items are stored exactly like QiTaPFD items, also as PFDType 9 and under
            // QTPWS, so the two lists merge in the table.
            foreach (XmlNode qiTaFeature in qiTaFeatures2)
            {
                PingBiao_PFD bidfeatures = InitReadPFDInfo(qiTaFeature);

                bidfeatures.PFDType = 9;
                if (qiTaFeature.Attributes["DangCi"] != null && qiTaFeature.Attributes["DangCi"].Value != null)
                {
                    bidfeatures.PFDDangCi = qiTaFeature.Attributes["DangCi"].Value;
                }
                bidfeatures.PWS = (qiTaFeature.Attributes["PWS"] == null || String.IsNullOrEmpty(qiTaFeature.Attributes["PWS"].Value)) ? -100 : int.Parse(qiTaFeature.Attributes["PWS"].Value);
                if (paraMeter.QTPWS == "0" || paraMeter.QTPWS == "3")
                {
                    bidfeatures.PWS = -100;
                }
                bidfeatures.Insert(ziEvalHelper.DBOptBase);
            }
        }

        /// <summary>
        /// 初始化读取PFD
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected virtual PingBiao_PFD InitReadPFDInfo(XmlNode node)
        {
            // Builds an unsaved item holding the fields common to every list. Callers set PFDType
            // and may replace PFDName and PWS before inserting.
            PingBiao_PFD bidfeatures = new PingBiao_PFD();
            bidfeatures.RowGuid = System.Guid.NewGuid().ToString();
            // PFDGuid equals RowGuid, so each item is its own PFD identifier.
            bidfeatures.PFDGuid = bidfeatures.RowGuid;
            bidfeatures.BiaoDuanGuid = System.Convert.ToString(this.m_sBiaoDuanGuid);
            bidfeatures.XH = CommonFunctions.GetAttributeName(node, "ItemSN", "");
            bidfeatures.PFDName = CommonFunctions.GetAttributeName(node, "ItemTitle", "");
            // int.Parse and decimal.Parse run on whatever GetAttributeName returns. A non-numeric
            // value throws FormatException and stops the import partway through the items.
            bidfeatures.IsZJF = int.Parse(CommonFunctions.GetAttributeName(node, "IsZJF", "0"));
            bidfeatures.AutoCalc = int.Parse(CommonFunctions.GetAttributeName(node, "IfUseAuto", "0"));
            bidfeatures.D1Min = decimal.Parse(CommonFunctions.GetAttributeName(node, "Min", "0"));
            bidfeatures.D1Max = decimal.Parse(CommonFunctions.GetAttributeName(node, "Max", "0"));
            bidfeatures.BidFormula = CommonFunctions.GetAttributeName(node, "PriceFormula", "");
            bidfeatures.BidFormulaParams = CommonFunctions.GetAttributeName(node, "Biaoduanjiacanshu", "");
            bidfeatures.FormulaKouFen = CommonFunctions.GetAttributeName(node, "KouFenFormula", "");
            bidfeatures.FormulaKouFenParams = CommonFunctions.GetAttributeName(node, "Kouduijiacanshu", "");
            bidfeatures.ZongHeUnitPriceFormula = CommonFunctions.GetAttributeName(node, "ZongHeUnitPriceFormula", "");
            bidfeatures.ZongHeUnitPrice_Params = CommonFunctions.GetAttributeName(node, "ZongHeUnitPrice_Parms", "");

            bidfeatures.IsMustPass = int.Parse(CommonFunctions.GetAttributeName(node, "Isbanding", "0"));


            // A non-empty Explain wins. Otherwise ItemDesc is used, or an empty string when
            // ItemDesc is missing.
            if (node.Attributes["Explain"] != null && !String.IsNullOrEmpty(node.Attributes["Explain"].Value))
            {
                bidfeatures.PFDReMark = node.Attributes["Explain"].Value;
            }
            else
            {
                bidfeatures.PFDReMark = node.Attributes["ItemDesc"] == null ? "" : node.Attributes["ItemDesc"].Value;
            }
            // Weight is kept as text in EconomicPWS, while HeavyWeight becomes the integer PWS.
            bidfeatures.EconomicPWS = CommonFunctions.GetAttributeName(node, "Weight", "0");
            bidfeatures.PWS = int.Parse(CommonFunctions.GetAttributeName(node, "HeavyWeight", "0"));
            bidfeatures.PingFenMethod = CommonFunctions.GetAttributeName(node, "PingFenMethod", "");

            bidfeatures.PFDMapUrl = CommonFunctions.GetAttributeName(node, "FormulaPicPath", "");//公式图片地址
            return bidfeatures;
        }

        /// <summary>
        /// 导入废标理由
        /// </summary>
        /// <param name="p_sTech_ZbFilePath">技术标的招标文件路径</param>
        protected virtual void ImportFeiBiaoReason(string p_sTech_ZbFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(p_sTech_ZbFilePath);
            // Rejection reasons are replaced as a whole. The section's rows are deleted even when
            // the file has no FBTK elements, which leaves the table empty for this section.
            XmlNodeList fbtkNodes = xmlDoc.GetElementsByTagName("FBTK");
            ziEvalHelper.DBOptBase.ExecuteNonQuery(@"delete 
                                                     from PingBiao_ZB_FBTK
                                                     where BiaoDuanGuid='"
                                                     + EscapeSqlValue(this.m_sBiaoDuanGuid) + "'");
            for (int i = 0; i < fbtkNodes.Count; i++)
            {
                PingBiao_ZB_FBTK fbtkEntity = new PingBiao_ZB_FBTK();
                fbtkEntity.RowGuid = Guid.NewGuid().ToString();
                fbtkEntity.BiaoDuanGuid = this.m_sBiaoDuanGuid;
                // Every FBTK element needs an integer OrderNum and a FeiBiaoReason attribute.
                fbtkEntity.OrderNum = int.Parse(fbtkNodes[i].Attributes["OrderNum"].Value);
                fbtkEntity.FeiBiaoReason = fbtkNodes[i].Attributes["FeiBiaoReason"].Value;
                fbtkEntity.Insert(ziEvalHelper.DBOptBase);

            }
        }

        /// <summary>
        /// 导入预算清单信息
        /// </summary>
        /// <param name="p_sTech_ZbFilePath">技术标的招标文件路径</param>
        protected virtual void ImportZBInfoMx(string p_sTech_ZbFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(p_sTech_ZbFilePath);

            foreach (XmlNode bdbqInfoNode in xmlDoc.GetElementsByTagName("Bill_Item"))
            {
            }
        }

        #endregion 导入招标文件

        #region 导入投标文件
        /// <summary>
        /// 导入投标文件
        /// </summary>
        /// <param name="p_sTBFilePath">投标文件路径</param>
        public virtual void ImportTBFile(string p_sTBFilePath)
        {
            // Order of steps: check the input, reset Temp, split the bid into parts, import the
            // technical metadata and attachments, then update the bidder name from the technical
            // part.
            if (!File.Exists(p_sTBFilePath))
            {
                throw new Exception("导入投标文件：传入的投标文件不存在 " + p_sTBFilePath);
            }

            // This is the same Temp directory that ImportZBFile and ImportBDFile use. Wiping it
            // also removes attachment files that a tender import wrote under Temp\ImportedFile.
            string sTempPath = m_sRootDirPath + @"/Temp";
            if (Directory.Exists(sTempPath))
            {
                Directory.Delete(sTempPath, true);
            }
            Directory.CreateDirectory(sTempPath);

            string Eco_TbFilePath = "";
            string Tech_TbFilePath = "";
            string BiaoShuFilePath = "";
            SeparateTBFile(p_sTBFilePath, sTempPath, out Eco_TbFilePath, out Tech_TbFilePath, out BiaoShuFilePath);

            // ImportTechFile runs without an existence check. XmlReader.Create throws if no
            // technical file was produced, for example from a zip without TechnicalDocument.xml.
            ImportTechFile(Tech_TbFilePath, BiaoShuFilePath);
            if (File.Exists(Tech_TbFilePath))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(Tech_TbFilePath);
                try
                {
                    // BuilderName of the first TechnicalProposeBasicInfo becomes the bidder row's
                    // DanWeiName. The row is found by the cached section and user GUIDs. Any
                    // failure is ignored and the name stays unchanged.
                    string DanWeiName = xDoc.GetElementsByTagName("TechnicalProposeBasicInfo")[0].Attributes["BuilderName"].Value;


                    var touBiao = PingBiao_KaiBiaoTouBiao.QueryOne(ziEvalHelper.DBOptBase, "", new DBCmdParameter()
                    {
                        FieldName = "BiaoDuanGuid",
                        DbType = System.Data.DbType.String,
                        Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid
                    }, new DBCmdParameter()
                    {
                        FieldName = "DanWeiGuid",
                        DbType = System.Data.DbType.String,
                        Value = ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid
                    });
                    touBiao.DanWeiName = DanWeiName;
                    touBiao.Update(ziEvalHelper.DBOptBase);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 分离投标文件
        /// </summary>
        /// <param name="p_sTBFilePath">投标文件路径</param>
        /// <param name="Eco_TbFilePath">经济标的投标文件路径</param>
        /// <param name="Tech_TbFilePath">技术标的投标文件路径</param>
        /// <param name="BiaoShuFilePath">票草文件对应的路径</param>
        protected virtual void SeparateTBFile(string p_sTBFilePath, string TempPath, out string Eco_TbFilePath, out string Tech_TbFilePath, out string BiaoShuFilePath)
        {
            // All outputs start as empty strings. BiaoShuFilePath is set only for zip input.
            Eco_TbFilePath = "";
            Tech_TbFilePath = "";
            BiaoShuFilePath = "";
            //判断是zip格式还是xml
            FileStream fs = File.OpenRead(p_sTBFilePath);
            byte[] byte_file = new byte[2];
            // The first two bytes decide the format, since a zip archive begins with the letters
            // PK. A file shorter than two bytes leaves zeros in the buffer and is treated as XML.
            fs.Read(byte_file, 0, 2);
            fs.Close();
            if (byte_file[0] == 'P' && byte_file[1] == 'K')
            {
                // Zip input is extracted straight into Temp, and the part names are fixed:
                // TechnicalDocument.xml, EconomicDocument.xml and a FullText folder. Nothing here
                // checks that they exist.
                ZipFile.UnZipFile(p_sTBFilePath, TempPath, "");
                Tech_TbFilePath = TempPath + @"/TechnicalDocument.xml";
                BiaoShuFilePath = TempPath + @"/FullText";
                Eco_TbFilePath = TempPath + @"/EconomicDocument.xml";
            }
            else
            {
                //获取经济标
                Eco_TbFilePath = TempPath + @"/EcoBD_TbDocInfo.xml";
                if (File.Exists(Eco_TbFilePath))
                {
                    File.Delete(Eco_TbFilePath);
                }
                //获取技术标
                Tech_TbFilePath = TempPath + @"/TechBD_TbDocInfo.xml";
                if (File.Exists(Tech_TbFilePath))
                {
                    File.Delete(Tech_TbFilePath);
                }

                // XML input is split in one streaming pass instead of being loaded whole. Fragment
                // conformance lets the reader accept input that is not a single-rooted document.
                XmlReaderSettings xrs = new XmlReaderSettings();
                xrs.ConformanceLevel = ConformanceLevel.Fragment;
                xrs.IgnoreWhitespace = true;
                xrs.IgnoreComments = true;
                XmlReader xmlReader = XmlReader.Create(p_sTBFilePath, xrs);
                // macWriter collects the economic part and allWriter the technical part, both in
                // UTF-8.
                XmlTextWriter macWriter = new XmlTextWriter(Eco_TbFilePath, System.Text.Encoding.UTF8);
                XmlTextWriter allWriter = new XmlTextWriter(Tech_TbFilePath, System.Text.Encoding.UTF8);
                try
                {
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            switch (xmlReader.Name)
                            {
                                // BidDocDetailInfo opens a same-named element in both outputs,
                                // with all its attributes copied in source order. It is left open
                                // and is closed by the end element written after each part's
                                // subtree, so it must come before TechnicalInfoXml and
                                // EconomicInfoXml.
                                case "BidDocDetailInfo":
                                    {
                                        string strName = xmlReader.Name;
                                        NameValueCollection strAttibutes = new NameValueCollection();
                                        while (xmlReader.MoveToNextAttribute())
                                        {
                                            string attributeName = xmlReader.Name;
                                            string attributeValue = xmlReader.Value;
                                            strAttibutes.Add(attributeName, attributeValue);
                                        }
                                        macWriter.WriteStartElement(strName);
                                        allWriter.WriteStartElement(strName);
                                        foreach (string key in strAttibutes)
                                        {
                                            allWriter.WriteAttributeString(key, strAttibutes[key]);
                                            macWriter.WriteAttributeString(key, strAttibutes[key]);
                                        }
                                        break;
                                    }
                                case "TechnicalInfoXml":
                                    {
                                        // WriteNode copies the whole TechnicalInfoXml subtree and
                                        // moves the reader past it, so the outer loop resumes
                                        // after that element.
                                        allWriter.WriteNode(xmlReader.ReadSubtree(), true);
                                        // A second reader rescans the file from the start for
                                        // TechnicalProposeBasicInfo and BidEncryptCode, wherever
                                        // they sit. It appends their subtrees inside the technical
                                        // output's open element.
                                        using (XmlReader mactReader = XmlReader.Create(p_sTBFilePath, xrs))
                                        {
                                            while (mactReader.Read())
                                            {
                                                if (mactReader.Name == "TechnicalProposeBasicInfo")
                                                {
                                                    allWriter.WriteNode(mactReader.ReadSubtree(), true);
                                                }
                                                if (mactReader.Name == "BidEncryptCode")
                                                {
                                                    allWriter.WriteNode(mactReader.ReadSubtree(), true);
                                                }
                                            }
                                        }
                                        // Closes the BidDocDetailInfo element that is open in the
                                        // technical output.
                                        allWriter.WriteEndElement();
                                        break;
                                    }
                                case "EconomicInfoXml":
                                    {
                                        // The economic output gets only the EconomicInfoXml
                                        // subtree under its BidDocDetailInfo element, and the next
                                        // line closes that element.
                                        macWriter.WriteNode(xmlReader.ReadSubtree(), true);
                                        macWriter.WriteEndElement();
                                        break;
                                    }

                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // All three are closed even on failure, which releases the source and both
                    // output files.
                    xmlReader.Close();
                    macWriter.Close();
                    allWriter.Close();
                }
            }
        }

        /// <summary>
        /// 导入投标文件中的清标文件
        /// </summary>
        /// <param name="p_sImportType">导入类型ImportEcho CreateBD</param>
        /// <param name="p_sBiaoDuanGuid">标段GUID</param>
        /// <param name="p_sDanWeiGuid">单位GUID</param>
        /// <param name="p_sDanWeiName">单位名称</param>
        /// <param name="p_sQDFilePath">清标文件路径</param>
        public virtual void ImportEchoFile(string p_sImportType, string p_sBiaoDuanGuid, string p_sDanWeiGuid, string p_sDanWeiName, string p_sQDFilePath, string ProjectType = "1", string BiaoDuanType = "1")
        {
            // Opens its own connection from the global connection string rather than using the
            // helper's DBOptBase. The dynamic helper receives both the Database and this open
            // connection.
            Database dbOptBase = DatabaseFactory.CreateDatabase(ZTBIntelligentEvaluationGlobalCache.Instance.GetConnectionString(), "System.Data.SqlClient");
            DbConnection targetDbConn = dbOptBase.CreateConnection();

            try
            {
                targetDbConn.Open();
                // The helper assembly is chosen by area code: bin\<AreaCode>.Web.Qingbiao.BLL.dll
                // under the startup path.
                string sPBPath = ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + @"\bin\" + ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode + @".Web.Qingbiao.BLL.dll";
                if (!File.Exists(sPBPath))
                {
                    throw new Exception("导入清标文件中，文件路径不存在" + sPBPath);
                }

                // The assembly is loaded from that exact path and stored in the static
                // QingBiaoFactory.QDassembly before any helper call.
                Assembly assembly = Assembly.LoadFile(sPBPath);
                PingBiao.QingBiao.QingBiaoFactory.QDassembly = assembly;

                // The import type picks the call sequence. "ImportEcho" calls Init and then Import
                // with the file bytes. "CreateBD" calls CreateBD and then an eight-argument Init
                // with the bytes. "ImportTB" calls Init with the file path itself. Any other value
                // creates the helper but calls nothing on it.
                if (p_sImportType.Equals("ImportEcho"))
                {
                    // GetType returns null when the named type is missing, and
                    // Activator.CreateInstance then throws ArgumentNullException.
                    Type type = assembly.GetType("Alvorio.ZTBIntelligentEvaluation.BLL.Qingbiao.ZTBImportHelper");
                    // dynamic defers overload choice to run time. Each Init call is matched
                    // against the helper's methods by its argument list, and a mismatch shows up
                    // as a runtime binder exception.
                    dynamic importHelper = Activator.CreateInstance(type);//创建类型的实例

                    // AreaCode is assigned only when the helper type declares a property of that
                    // name.
                    if (type.GetProperty("AreaCode") != null)
                    {
                        importHelper.AreaCode = ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode;
                    }
                    importHelper.Init(p_sBiaoDuanGuid, dbOptBase, targetDbConn);

                    importHelper.Import(p_sBiaoDuanGuid, File.ReadAllBytes(p_sQDFilePath), dbOptBase, targetDbConn, ProjectType, BiaoDuanType);
                }
                else
                {
                    Type[] types = assembly.GetTypes();
                    Type type = assembly.GetType("Alvorio.ZTBIntelligentEvaluation.BLL.Qingbiao.ZTBImportHelper");
                    dynamic importHelper = Activator.CreateInstance(type);//创建类型的实例
                    if (type.GetProperty("AreaCode") != null)
                    {
                        importHelper.AreaCode = ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode;
                    }
                    if (p_sImportType.Equals("CreateBD"))
                    {
                        importHelper.CreateBD(p_sBiaoDuanGuid, p_sDanWeiGuid, dbOptBase, targetDbConn);
                        importHelper.Init(p_sBiaoDuanGuid, p_sDanWeiGuid, p_sDanWeiName, File.ReadAllBytes(p_sQDFilePath), dbOptBase, targetDbConn, ProjectType, BiaoDuanType);
                    }
                    else if (p_sImportType.Equals("ImportTB"))
                    {
                        // ProjectType and BiaoDuanType are not passed on this path.
                        importHelper.Init(p_sBiaoDuanGuid, p_sDanWeiGuid, p_sDanWeiName, p_sQDFilePath, dbOptBase, targetDbConn);
                    }

                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // The connection is closed on success and on failure alike.
                targetDbConn.Close();
            }
        }

        /// <summary>
        /// 导入技术标
        /// </summary>
        /// <param name="p_sTechFilePath">技术标文件路径</param>
        /// <param name="p_sBiaoShuDirPath">票草文件夹路径</param>
        protected virtual void ImportTechFile(string p_sTechFilePath, string p_sBiaoShuDirPath)
        {
            //加载标书填入投标人信息
            PingBiao_KaiBiaoTouBiao kaiBiaoTouBiaoEntity = PingBiao_KaiBiaoTouBiao.QueryOne(ziEvalHelper.DBOptBase, "",
                                                new DBCmdParameter(){ FieldName = "BiaoDuanGuid",
                                                                      DbType = System.Data.DbType.String,
                                                                      Value = this.m_sBiaoDuanGuid},
                                                new DBCmdParameter(){ FieldName = "DanWeiGuid",
                                                                      DbType = System.Data.DbType.String,
                                                                      Value = this.m_sDanWeiGuid}
                                                );
            // The bidder row fetched above, found by the section and this instance's DanWeiGuid,
            // is filled from the technical file and updated before any attachment is read.
            XmlReaderSettings xrs = new XmlReaderSettings();
            xrs.ConformanceLevel = ConformanceLevel.Fragment;
            xrs.IgnoreWhitespace = true;
            xrs.IgnoreComments = true;
            // The reader is forward-only, so elements must appear in the order read: DocMakeInfo,
            // then BidDocDetailInfo, then the BidAttachment elements. If one is missing,
            // ReadToFollowing runs to the end and the later reads find nothing.
            using (XmlReader myReader = XmlReader.Create(p_sTechFilePath, xrs))
            {
                //读取描述投标机器码
                myReader.ReadToFollowing("DocMakeInfo");
                // Only the MacAddress attribute of DocMakeInfo is taken. When it is absent,
                // TBMakeMacAddress keeps the value loaded from the database.
                while (myReader.MoveToNextAttribute())
                {
                    if (myReader.Name == "MacAddress")
                    {
                        kaiBiaoTouBiaoEntity.TBMakeMacAddress = myReader.Value;
                        break;
                    }
                }

                //读取描述时间
                NameValueCollection nvc = new NameValueCollection();
                myReader.ReadToFollowing("BidDocDetailInfo");
                while (myReader.MoveToNextAttribute())
                {
                    nvc.Add(myReader.Name, myReader.Value);
                }
                // The text of DateTime.MinValue is stored as 1900-01-01. Other values go through
                // Convert.ToDateTime with the current culture. A missing CreateDate makes nvc
                // return null, which Convert.ToDateTime turns into DateTime.MinValue.
                if (nvc["CreateDate"] == "0001-01-01 00:00:00")
                {
                    kaiBiaoTouBiaoEntity.TBCreateDate = Convert.ToDateTime("1900-01-01");
                }
                else
                {
                    kaiBiaoTouBiaoEntity.TBCreateDate = Convert.ToDateTime(nvc["CreateDate"]);
                }
                if (nvc["BuilderTime"] == "0001-01-01 00:00:00")
                {
                    kaiBiaoTouBiaoEntity.EndBiaoShuDate = Convert.ToDateTime("1900-01-01");
                }
                else
                {
                    kaiBiaoTouBiaoEntity.EndBiaoShuDate = Convert.ToDateTime(nvc["BuilderTime"]);
                }
                // MarkNumber, VerifyMark and CreateGuid are copied as they are; missing ones
                // become null.
                kaiBiaoTouBiaoEntity.SuoNumber = nvc["MarkNumber"];
                kaiBiaoTouBiaoEntity.JiaoYanNumber = nvc["VerifyMark"];
                kaiBiaoTouBiaoEntity.CreateGuid = nvc["CreateGuid"];
                // Updating here saves the bidder metadata even if reading the attachments later
                // throws.
                kaiBiaoTouBiaoEntity.Update(ziEvalHelper.DBOptBase);

                //先删除原先的附件
                ziEvalHelper.DBOptBase.ExecuteNonQuery(@"delete 
                                                     from PingBiao_TB_TechFile 
                                                     where BiaoDuanGuid='"
                                                     + EscapeSqlValue(m_sBiaoDuanGuid) + @"' and DanWeiGuid='" + EscapeSqlValue(m_sDanWeiGuid) + @"' and nType not in (111,110)
                                                    ");

                // Old attachment rows for this section and bidder are deleted first, except rows
                // with nType 111 or 110, which survive a re-import. Each BidAttachment then yields
                // one summary row. Files with nType 210 also add one row per matching
                // SubmitAttach.
                while (myReader.ReadToFollowing("BidAttachment"))
                {
                    Dictionary<string, string> lnvc = new Dictionary<string, string>();
                    while (myReader.MoveToNextAttribute())
                    {
                        // An empty Attach attribute is left out of the dictionary, so reading
                        // lnvc["Attach"] later throws for it. A virtual attachment therefore needs
                        // non-empty Attach data.
                        if (myReader.Name == "Attach" && myReader.Value.Length == 0) continue;
                        lnvc.Add(myReader.Name, myReader.Value);
                    }

                    // BidAttachName is required. When it formats to blank, a new GUID becomes the
                    // local name.
                    string oldName = Alvorio.ZTBIntelligentEvaluation.Common.CommonFunctions.FormatString(lnvc["BidAttachName"]);
                    if (string.IsNullOrEmpty(oldName.Trim()))
                    {
                        oldName = System.Guid.NewGuid().ToString();
                    }
                    string fileName = "";
                    // Any nType containing "21" as a substring enters this block, for example
                    // "21", "210" or "121". Other types get a summary row with an empty file path.
                    if ((lnvc["nType"] + "").Contains("21"))
                    {
                        // Virtual attachments carry their file inline. The base64 Attach data is
                        // written to <name>.xml in the folder and unzipped. The first file found
                        // in the folder named after the attachment becomes the result, and the
                        // temporary .xml is then deleted.
                        if (lnvc.ContainsKey("IfVirualBidAttach"))
                        {
                            string attachXmlPath = CombineInDirectory(p_sBiaoShuDirPath + @"\", oldName + ".xml");
                            if (File.Exists(attachXmlPath))
                            {
                                File.Delete(attachXmlPath);
                            }
                            byte[] byte_file = System.Convert.FromBase64String(lnvc["Attach"]);
                            File.WriteAllBytes(attachXmlPath, byte_file);
                            // BidJGZipPath is required. Its file is deleted only when it exists
                            // and its full path lies inside the folder, checked with the same
                            // prefix test that CombineInDirectory uses.
                            if (File.Exists(lnvc["BidJGZipPath"]) && Path.GetFullPath(lnvc["BidJGZipPath"]).StartsWith(Path.GetFullPath(p_sBiaoShuDirPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                            {
                                File.Delete(lnvc["BidJGZipPath"]);
                            }
                            ZipFile zc = new ZipFile();
                            zc.UnZip(ZipFile.UnzipType.ToNewDirctory, new string[] { attachXmlPath });
                            // Directory.GetFiles throws if the unzip step created no folder of
                            // that name, and [0] throws if the folder is empty. Trailing spaces
                            // are trimmed from the name before it is used as the folder.
                            fileName = Directory.GetFiles(p_sBiaoShuDirPath + "\\" + oldName.TrimEnd())[0];
                            File.Delete(attachXmlPath);
                        }
                        else
                        {
                            // Non-virtual attachments must already be in the folder under their
                            // BidAttachName.
                            fileName = p_sBiaoShuDirPath + @"\" + lnvc["BidAttachName"];
                        }

                        // An nType 210 file is XML with TechData and configinfo root elements.
                        // Each TechData child's ID links it to SubmitAttach elements, and each of
                        // those becomes its own row.
                        if (lnvc["nType"].ToString() == "210")
                        {
                            XmlDocument xDoc = new XmlDocument();
                            xDoc.Load(fileName);
                            XmlNode TechData = xDoc.SelectSingleNode("TechData");
                            XmlNode config = xDoc.SelectSingleNode("configinfo");
                            if (TechData == null)
                            {
                                // Without TechData the loop moves straight to the next
                                // BidAttachment, so this attachment gets no summary row either.
                                continue;
                            }
                            // Any failure inside, such as a missing attribute, silently stops the
                            // remaining items of this file. The summary row below is still
                            // inserted.
                            try
                            {
                                foreach (XmlNode tn in TechData.ChildNodes)
                                {
                                    // Each TechData child needs an ID attribute and a first child
                                    // holding base64 text. Text that is not base64 throws into the
                                    // catch.
                                    string ctnAttr = tn.Attributes["ID"].Value;
                                    byte[] TechDatas = Convert.FromBase64String(tn.FirstChild.InnerXml);
                                    string datatype;
                                    foreach (XmlNode ctn in config.ChildNodes)
                                    {
                                        if (ctn.Attributes["ObjType"].Value == "1" && ctn.Attributes["XMID"].Value == ctnAttr)
                                        {
                                            datatype = ctn.Attributes["Type"].Value;
                                            break;
                                        }
                                        else if (ctn.Attributes["ID"].Value == ctnAttr)
                                        {
                                            datatype = ctn.Attributes["DataType"].Value;
                                            break;
                                        }

                                    }
                                    PingBiao_TB_TechFile tbTechFile = new PingBiao_TB_TechFile();
                                    foreach (XmlNode attach in xDoc.GetElementsByTagName("SubmitAttach"))
                                    {
                                        if (attach.Attributes["ID"].Value == ctnAttr)
                                        {
                                            tbTechFile.RowGuid = System.Guid.NewGuid().ToString();
                                            tbTechFile.DanWeiName = kaiBiaoTouBiaoEntity.DanWeiName;
                                            // ObjType "1" takes the catalog from TechFileName, any
                                            // other value from EconFileName, each with a fixed
                                            // suffix. FileType is the containing attachment's
                                            // nType either way.
                                            if (attach.Attributes["ObjType"].Value == "1")
                                            {
                                                tbTechFile.FileCatalog = lnvc["TechFileName"] + @"对应附件";
                                                tbTechFile.FileType = int.Parse(lnvc["nType"].ToString());
                                            }
                                            else
                                            {
                                                tbTechFile.FileCatalog = lnvc["EconFileName"] + @"对应附件";
                                                tbTechFile.FileType = int.Parse(lnvc["nType"].ToString());
                                            }
                                            tbTechFile.BiaoDuanGuid = m_sBiaoDuanGuid;
                                            tbTechFile.DanWeiGuid = m_sDanWeiGuid;
                                            tbTechFile.FileGuid = tbTechFile.RowGuid;
                                            tbTechFile.FileName = attach.Attributes["AttachName"].Value;
                                            tbTechFile.PFCSID = attach.Attributes["DataID"].Value;
                                            tbTechFile.nType = attach.Attributes["ObjType"].Value;
                                            // AttachHash and BidPage are optional and default to
                                            // an empty string and 0. BidPage must be an integer
                                            // when present.
                                            if (attach.Attributes["AttachHash"] != null)
                                            {
                                                tbTechFile.FileHash = attach.Attributes["AttachHash"].Value;
                                            }
                                            else
                                            {
                                                tbTechFile.FileHash = "";
                                            }
                                            if (attach.Attributes["BidPage"] != null)
                                            {
                                                tbTechFile.NodePage = Int32.Parse(attach.Attributes["BidPage"].Value);
                                            }
                                            else
                                            {
                                                tbTechFile.NodePage = 0;
                                            }

                                            tbTechFile.Insert(ziEvalHelper.DBOptBase);
                                        }

                                    }
                                }
                            }
                            catch
                            {

                            }

                        }

                    }
                    // The summary row stores the raw BidAttachName in FileCatalog and the
                    // formatted or generated name in FileName.
                    PingBiao_TB_TechFile tempEntity = new PingBiao_TB_TechFile();
                    tempEntity.RowGuid = System.Guid.NewGuid().ToString();
                    tempEntity.BiaoDuanGuid = m_sBiaoDuanGuid;
                    tempEntity.DanWeiGuid = m_sDanWeiGuid;
                    tempEntity.DanWeiName = m_sDanWeiName;
                    tempEntity.FileCatalog = lnvc["BidAttachName"];
                    tempEntity.FileGuid = tempEntity.RowGuid;
                    tempEntity.FileName = oldName;
                    tempEntity.FileType = int.Parse(lnvc["nType"]);
                    // Only the presence of IfCaSign is checked, not its value. When it is present,
                    // CaSignData and CaSignPbSignatureKey must both be there.
                    if (lnvc.ContainsKey("IfCaSign"))
                    {
                        tempEntity.FileSignature = lnvc["CaSignData"];
                    }
                    if (lnvc.ContainsKey("IfCaSign"))
                    {
                        tempEntity.PbSignatureKey = lnvc["CaSignPbSignatureKey"];
                    }
                    // ObjType and nType are required, and nType must parse as an integer.
                    tempEntity.nType = lnvc["ObjType"];
                    if (lnvc.ContainsKey("BidAttachHash") && !string.IsNullOrEmpty(lnvc["BidAttachHash"]))
                    {
                        tempEntity.FileHash = lnvc["BidAttachHash"];
                    }
                    // fileName is empty for types outside the "21" block, so FilePath is stored
                    // empty for them.
                    tempEntity.FilePath = fileName.Replace(ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath, "..");
                    tempEntity.Insert(ziEvalHelper.DBOptBase);
                }
            }
        }

        /// <summary>
        /// 导入标段文件
        /// </summary>
        /// <param name="p_sTBFilePath"></param>
        public virtual void ImportBDFile(string p_sTBFilePath)
        {
            // A section file bundles a tender-style archive with a bid attachment. Only the
            // economic part of that attachment ends up imported, through the helper assembly.
            if (!File.Exists(p_sTBFilePath))
            {
                throw new Exception("通过标段导入投标文件：传入的投标文件不存在 " + p_sTBFilePath);
            }
            string sTempPath = m_sRootDirPath + @"/Temp";
            if (Directory.Exists(sTempPath))
            {
                Directory.Delete(sTempPath, true);
            }
            Directory.CreateDirectory(sTempPath);
            //md文件的临时路径
            string sAttachFilePath = ResolveZBFile(p_sTBFilePath, sTempPath);
            // The file is first run through ResolveZBFile like a tender, which extracts it under
            // Temp/A. Only the presence of ZBDocInfo.xml is checked; the extracted file is not
            // used further here.
            if (!File.Exists(sAttachFilePath))
            {
                throw new Exception("通过标段导入投标文件：投标文件里的内容无法解析，解析后的投标文件不存在 " + sAttachFilePath);
            }
            string tempPath = m_sRootDirPath + @"/Temp";
            string sBDAttachPath = tempPath + @"/BidAttachment";
            string Eco_TbFilePath = "";
            string Tech_TbFilePath = "";
            string BiaoShuFilePath = "";
            // The same input is read again as a stream, and every node named BidAttachment is
            // handed to RestoreFileFromXtr. Each call recreates Temp/BidAttachment, so when
            // several are read, only the last one's content remains.
            using (XmlTextReader xmlReader = new XmlTextReader(p_sTBFilePath))
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.Name == "BidAttachment")
                    {
                        RestoreFileFromXtr(sBDAttachPath, xmlReader);
                    }
                }
            }
            // SeparateBDFile splits the restored attachment into technical and economic XML. Only
            // the economic part is used below.
            SeparateBDFile(sBDAttachPath, out Eco_TbFilePath, out Tech_TbFilePath, out BiaoShuFilePath);
            if (File.Exists(Eco_TbFilePath))
            {
                string BiaoDuanGuid = m_sBiaoDuanGuid;
                string btype = "1";
                string types = "1";
                // The helper runs in ImportTB mode with an empty bidder GUID and name, and
                // receives the economic file's path rather than its bytes.
                ImportEchoFile("ImportTB", BiaoDuanGuid, "", "", Eco_TbFilePath, btype, types);
            }


        }

        /// <summary>
        /// 根据标段说明书导入标段内容
        /// </summary>
        /// <param name="AttachFilePath">附件保存路径</param>
        /// <param name="xtr">标段文件读取器</param>
        protected virtual int RestoreFileFromXtr(string AttachFilePath, XmlTextReader xtr)
        {
            FileStream fs = null;
            BinaryWriter bw = null;
            // Decodes base64 element text in chunks of 2048 characters. 2048 is a multiple of 4,
            // so every full chunk ends on a base64 group boundary and can be decoded on its own,
            // as long as the text holds no whitespace.
            const int charsize = 2048;
            char[] copyBuffer = new char[charsize];
            byte[] binary_data = new byte[charsize];
            int count = 0;
            int total = 0;
            string oldname = xtr.Name;
            try
            {
                // FileMode.Create truncates an existing file, so earlier content at this path is
                // lost.
                fs = new FileStream(AttachFilePath, FileMode.Create, FileAccess.Write);
                bw = new BinaryWriter(fs);
                while ((count = xtr.ReadChars(copyBuffer, 0, charsize)) > 0)
                {
                    total += count;
                    binary_data = System.Convert.FromBase64String(new string(copyBuffer, 0, count));
                    bw.Write(binary_data);
                    bw.Flush();
                    // ReadChars returns 0 at the end of the element text, which ends the loop. The
                    // name check also stops it once the reader sits on a different named node.
                    if (xtr.Name != oldname && xtr.Name != "")
                    {
                        break;
                    }
                }
                // Returns the number of base64 characters read, not bytes written. Example: 5000
                // characters are read as 2048, 2048 and 904, giving a return of 5000 and
                // 1536+1536+678 = 3750 bytes written.
                return total;
            }
            catch
            {
                // Any error, including bad base64, is replaced by one exception with a fixed
                // message.
                throw new Exception("投标人信息文件损坏");
            }
            finally
            {
                if (bw != null) { bw.Close(); }
                if (fs != null) { fs.Close(); }
            }
        }

        /// <summary>
        /// 分离标段内容
        /// </summary>
        /// <param name="p_sBDFilePath">标段附件路径</param>
        /// <param name="Eco_TbFilePath">经济文件路径</param>
        /// <param name="Tech_TbFilePath">技术文件路径</param>
        protected virtual void SeparateBDFile(string p_sBDFilePath, out string Eco_TbFilePath, out string Tech_TbFilePath,out string BiaoShuFilePath)
        {
            // Same split as SeparateTBFile, but the source is the restored attachment and the
            // output directory is always this instance's Temp.
            string tempPath = m_sRootDirPath + @"/Temp";
            Eco_TbFilePath = "";
            Tech_TbFilePath = "";
            BiaoShuFilePath = "";
            //判断是zip格式还是xml
            FileStream fs = File.OpenRead(p_sBDFilePath);
            byte[] byte_file = new byte[2];
            fs.Read(byte_file, 0, 2);
            fs.Close();
            if (byte_file[0] == 'P' && byte_file[1] == 'K')
            {
                // Zip content is extracted into Temp next to the earlier Temp/A extraction, with
                // the same fixed part names as in SeparateTBFile.
                ZipFile.UnZipFile(p_sBDFilePath, tempPath, "");
                Tech_TbFilePath = tempPath + @"/TechnicalDocument.xml";
                BiaoShuFilePath = tempPath + @"/FullText";
                Eco_TbFilePath = tempPath + @"/EconomicDocument.xml";
            }
            else
            {
                //获取经济标
                Eco_TbFilePath = tempPath + @"/EcoBD_TbDocInfo.xml";
                if (File.Exists(Eco_TbFilePath))
                {
                    File.Delete(Eco_TbFilePath);
                }
                //获取技术标
                Tech_TbFilePath = tempPath + @"/TechBD_TbDocInfo.xml";
                if (File.Exists(Tech_TbFilePath))
                {
                    File.Delete(Tech_TbFilePath);
                }

                XmlReaderSettings xrs = new XmlReaderSettings();
                xrs.ConformanceLevel = ConformanceLevel.Fragment;
                xrs.IgnoreWhitespace = true;
                xrs.IgnoreComments = true;
                // The streaming split below repeats SeparateTBFile step for step and produces the
                // same two outputs.
                XmlReader xmlReader = XmlReader.Create(p_sBDFilePath, xrs);
                XmlTextWriter macWriter = new XmlTextWriter(Eco_TbFilePath, System.Text.Encoding.UTF8);
                XmlTextWriter allWriter = new XmlTextWriter(Tech_TbFilePath, System.Text.Encoding.UTF8);
                try
                {
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            switch (xmlReader.Name)
                            {
                                case "BidDocDetailInfo":
                                    {
                                        string strName = xmlReader.Name;
                                        NameValueCollection strAttibutes = new NameValueCollection();
                                        while (xmlReader.MoveToNextAttribute())
                                        {
                                            string attributeName = xmlReader.Name;
                                            string attributeValue = xmlReader.Value;
                                            strAttibutes.Add(attributeName, attributeValue);
                                        }
                                        macWriter.WriteStartElement(strName);
                                        allWriter.WriteStartElement(strName);
                                        foreach (string key in strAttibutes)
                                        {
                                            allWriter.WriteAttributeString(key, strAttibutes[key]);
                                            macWriter.WriteAttributeString(key, strAttibutes[key]);
                                        }
                                        break;
                                    }
                                case "TechnicalInfoXml":
                                    {
                                        // As in SeparateTBFile, the technical output also gets
                                        // TechnicalProposeBasicInfo and BidEncryptCode from a
                                        // second scan of the whole file.
                                        allWriter.WriteNode(xmlReader.ReadSubtree(), true);
                                        using (XmlReader mactReader = XmlReader.Create(p_sBDFilePath, xrs))
                                        {
                                            while (mactReader.Read())
                                            {
                                                if (mactReader.Name == "TechnicalProposeBasicInfo")
                                                {
                                                    allWriter.WriteNode(mactReader.ReadSubtree(), true);
                                                }
                                                if (mactReader.Name == "BidEncryptCode")
                                                {
                                                    allWriter.WriteNode(mactReader.ReadSubtree(), true);
                                                }
                                            }
                                        }
                                        allWriter.WriteEndElement();
                                        break;
                                    }
                                case "EconomicInfoXml":
                                    {
                                        macWriter.WriteNode(xmlReader.ReadSubtree(), true);
                                        macWriter.WriteEndElement();
                                        break;
                                    }

                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The reader and both writers are closed even on failure, releasing all three
                    // files.
                    xmlReader.Close();
                    macWriter.Close();
                    allWriter.Close();
                }
            }
        }
        #endregion 导入投标文件
    }
}
