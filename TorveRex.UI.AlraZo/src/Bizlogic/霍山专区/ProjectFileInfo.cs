/*
 * Builds and opens bid project packages for one regional variant by overriding the global
 * ProjectFileInfo. CreateProject copies a template database into TemplatePath and fills it from a
 * ZBFileInfo: the project row, tender and format files, public keys, CAD and network material
 * lists, technical and BIM tree rows, and extra attributes. It then zips the database into the
 * project file and reads the ProjectInfor row back into m_currentProject. OpenProject reverses
 * this: it unzips the package, checks region, template code, database version and CA type, moves
 * the database into TemplatePath and writes stored binaries out to a saveData folder. Both share
 * the inherited context, ProjectFile and m_currentProject, and report progress through context
 * events. IsUnderFolder keeps paths built from stored names inside their base folder before CAD
 * bodies are read and saveData files are written.
 */
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.Entities;
using Alvorio.Data;
using TorveRex.Bizlogic.Common;
using Alvorio.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TorveRex.Bizlogic.@global;
using ElnoLia;
using TorveRex.Bizlogic.Entities;
using ZBFileInfo = TorveRex.Bizlogic.@global.ZBFileInfo;
using ElnoLia;

namespace TorveRex.Bizlogic.霍山专区
{
    /// <summary>
    /// Regional subclass whose overrides of CreateProject, OpenProject and GetZBFileForm keep the
    /// base signatures, so callers holding the base ProjectFileInfo type get this behaviour.
    /// </summary>
    public class ProjectFileInfo : TorveRex.Bizlogic.@global.ProjectFileInfo
    {
        /// <summary>
        /// Builds a new project package at ProjectName from an opened tender file, in a fixed order
        /// over one open connection: project row, tender files, format files, form rows, FileGuid
        /// update, public keys, CAD list, network list, tree rows, attributes, then packaging. The
        /// FileGuid update must follow every InsertFiles call, and the database copy used for
        /// packaging must follow every insert, or the package would miss data. Any exception
        /// reaches the caller after the connection is closed; zbInfo is closed only when every step
        /// succeeds.
        /// </summary>
        public override void CreateProject(string ProjectName, ZBFileInfo zbInfo)
        {
            // Progress is reported as a percentage under one caption, rising from 20 to 100 as the
            // steps complete.
            context.FireDoProcess("新建工程", 20);
            // ProjectFilePathName holds the final package path, the same ProjectName that the
            // zipped database replaces at the end.
            context.ProjectFilePathName = ProjectName;
            // Only these four fields are set here; the whole entity is replaced at the end by
            // reading the stored ProjectInfor row back.
            m_currentProject = new Bizlogic.Entities.ProjectInfor();
            m_currentProject.XiangMuMC = zbInfo.XiangMuMC;
            m_currentProject.XiangMuBM = zbInfo.XiangMuBM;
            m_currentProject.GCBH = zbInfo.BiaoDuanBM;
            m_currentProject.GCMC = zbInfo.BiaoDuanMC;

            // The template database and the temporary packaging files are all built inside
            // TemplatePath.
            DirectoryOpi.TruncateDirPath(context.TemplatePath, true);
            ProjectFile = context.TemplatePath + "\\Project.db3";
            // The template copy is retried every 100 ms until Project.db3 exists; DoEvents keeps
            // the window responsive while waiting.
            while (!File.Exists(ProjectFile))
            {
                context.CopyTemplateDB(ProjectFile);
                System.Threading.Thread.Sleep(100);
                System.Windows.Forms.Application.DoEvents();
            }
            // This connection is shared by every GetCommonDataRow and InsertFiles call below and
            // is closed in finally, also when a step throws.
            Database db = GetDataBase();
            DbConnection conn = db.CreateConnection();
            try
            {
                conn.Open();

                // appFile keeps the bytes of the tender bill XML, if present, so a copy can be
                // written to TemplatePath after the package is built.
                byte[] appFile = null;
                CommonDataRow crProjectInfor = GetCommonDataRow("ProjectInfor", db, conn);
                crProjectInfor["XiangMuMC"] = m_currentProject.XiangMuMC;
                crProjectInfor["XiangMuBM"] = m_currentProject.XiangMuBM;
                crProjectInfor["GCBH"] = zbInfo.BiaoDuanBM;
                crProjectInfor["GCMC"] = m_currentProject.GCMC;
                crProjectInfor["JSDW"] = zbInfo.JianSheDW;
                crProjectInfor["ZBDL"] = zbInfo.ZhaoBiaoDL;
                crProjectInfor["AreaName"] = zbInfo.AreaName;
                crProjectInfor["XMType"] = zbInfo.ProjectType;
                crProjectInfor["BiaoDuanType"] = zbInfo.BiaoDuanType;
                crProjectInfor["UseZBTempCode"] = zbInfo.UseZBTempCode;
                crProjectInfor["UseZBTempName"] = zbInfo.UseZBTempName;
                // OpenProject later reads DBVersion from this row and passes it to CheckDBVersion.
                crProjectInfor["DBVersion"] = BasicDB.Instance.BanBenHao;
                // IsZGYS is "1" when the template name contains either of the two phrases,
                // otherwise "0"; OpenProject sets context.IsNoZGYS from it. A null UseZBTempName
                // throws NullReferenceException here.
                if (zbInfo.UseZBTempName.Contains("资格预审") || zbInfo.UseZBTempName.Contains("资格审查"))
                {
                    crProjectInfor["IsZGYS"] = "1";
                }
                else
                {
                    crProjectInfor["IsZGYS"] = "0";
                }
                crProjectInfor["BanBenHao"] = zbInfo.Version;
                crProjectInfor["UseZBFileGuid"] = zbInfo.ZBGuid;
                // Invariant culture and a fixed pattern keep the stored text the same whatever the
                // machine's regional settings, with two-digit fields and 24-hour time.
                crProjectInfor["CreateDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                // TechAB is written only when it is not the empty string; any other value than
                // "1", including null, is stored as "0".
                if (zbInfo.TechAB != "")
                {
                    crProjectInfor["TechAB"] = zbInfo.TechAB == "1" ? "1" : "0";//技术标是否AB形式,1:AB  0:不分AB
                }
                // IsZGHS is left unset when IsAllowZGYS is null or empty.
                if (!string.IsNullOrEmpty(zbInfo.IsAllowZGYS))
                {
                    crProjectInfor["IsZGHS"] = zbInfo.IsAllowZGYS;//是否允许资格后审0，是，1否
                }
                crProjectInfor["TechPFLX"] = zbInfo.TechPFLX;//评标类型 1-暗标、121-清单和暗标、122-清单和图形、123-图形和暗标
                crProjectInfor["ZBMoBanFileName"] = zbInfo.ZBMoBanFileName;//招标文件模板编号.zbt
                crProjectInfor["ZBQDFileName"] = zbInfo.ZBQDFileName;//招标清单文件名名称
                crProjectInfor["ZBQDPDFFileName"] = zbInfo.ZBQDPDFFileName;//招标清单PDF文件名名称
                crProjectInfor["ZBDYFileName"] = zbInfo.ZBDYFileName;//招标文件一览表文件名名称

                // A fresh GUID marks this creation, except in NoSaveProject mode, where the GUID
                // already held by the context is stored instead.
                Guid gCreateGuid = Guid.NewGuid();
                string sCreateGuid = gCreateGuid.ToString();
                if (context.OpenModel == TBContext.OCType.NoSaveProject)
                {
                    sCreateGuid = context.CreateGuid;
                }
                crProjectInfor["CreateGuid"] = sCreateGuid;
                crProjectInfor["PlatFormCode"] = zbInfo.PlatFormCode;
                crProjectInfor["ZBFileCAType"] = zbInfo.ZBFileCAType;

                // This writes the single ProjectInfor row; the read-back at the end looks it up by
                // ID 1.
                crProjectInfor.Insert();
                context.FireDoProcess("新建工程", 30);

                //复制招标文件数据
                DataView dvLoop = zbInfo.GetZBFileTender();
                // Each tender file is stored from TmpPath/ZB with FileCatalog "-1" and ZBDYTimes 0
                // plus its signature type, which is the selection GetZBFileForm later lists back.
                foreach (DataRowView drvLoop in dvLoop)
                {
                    this.InsertFiles(drvLoop["FileName"].ToString(), drvLoop["RealName"].ToString(), zbInfo.TmpPath + "/ZB/" + drvLoop["FileName"],
                        drvLoop["FileType"].ToString(), drvLoop["FileLX"].ToString(), "-1", db, conn, zbInfo.ZBGuid, 0, drvLoop["SignatureType"].ToString()); 
                }
                // PBZB.xml is always inserted with FileType "199", and the optional bill and
                // format files below use "99" and "912"; GetZBFileForm excludes these types, so
                // they never appear in the tender file list.
                this.InsertFiles("PBZB.xml", "PBZB.xml", zbInfo.TmpPath + "/ZB/PBZB.xml", "199", "0", "-1", db, conn, zbInfo.ZBGuid, 0, "");
                //插入经济标招标原始文件
                if (File.Exists(zbInfo.TmpPath + "/ZB/EcoMain.xml"))
                {
                    this.InsertFiles("工程量清单.xml", "工程量清单.xml", zbInfo.TmpPath + "/ZB/EcoMain.xml", "99", "0", "-1", db, conn, zbInfo.ZBGuid, 0, "");
                    // The bill is stored under a fixed display name, and its bytes are also kept
                    // for the copy written after packaging.
                    appFile = File.ReadAllBytes(zbInfo.TmpPath + "/ZB/EcoMain.xml");
                }
                //插入暗标格式信息 txt
                if (File.Exists(zbInfo.TmpPath + "/ZB/anbiaoformat.txt"))
                {
                    // The text and JSON format files share FileType "912" and are checked
                    // independently, so a tender may contribute neither, one or both.
                    this.InsertFiles("anbiaoformat.txt", "anbiaoformat.txt", zbInfo.TmpPath + "/ZB/anbiaoformat.txt", "912", "0", "-1", db, conn, zbInfo.ZBGuid, 0, "");
                }
                //插入暗标格式信息 json
                if (File.Exists(zbInfo.TmpPath + "/ZB/anbiaoformat.json"))
                {
                    this.InsertFiles("anbiaoformat.json", "anbiaoformat.json", zbInfo.TmpPath + "/ZB/anbiaoformat.json", "912", "0", "-1", db, conn, zbInfo.ZBGuid, 0, "");
                }


                context.FireDoProcess("新建工程", 35);
                // WeakenDelay pauses only when the weakened-function flag is set; otherwise each
                // of these calls returns at once.
                WeakenDelay();
                //复制招标文件格式数据
                DataView dvTBFileForm = zbInfo.GetTBFileTender();
                // The "Other" format rows decide whether DisplayType 10 rows are used: with none
                // present, DisplayType 10 is skipped here and in the TBFileForm loop below.
                DataView dvTBFileFormOther = zbInfo.GetTBFileTenderOther();
                foreach (DataRowView drv in dvTBFileForm)
                {
                    if (drv["DisplayType"].ToString() == "10" && dvTBFileFormOther.Count == 0)
                    {
                        continue;
                    }
                    // DisplayType 31 gets no file row here, but the TBFileForm loop below still
                    // writes a form row for it.
                    if (drv["DisplayType"].ToString() == "31")
                    {
                        continue;
                    }
                    byte[] appFileLoop = null;
                    // DisplayType 3 rows are inserted without content, so only their names and
                    // catalog are recorded.
                    if (drv["DisplayType"].ToString() != "3")
                    {
                        appFileLoop = drv["BinFile"] as byte[];
                    }

                    // Format files go through the overload that takes bytes, with FileType "0",
                    // which keeps them out of the FileGuid update further down.
                    this.InsertFiles(drv["FileName"].ToString(), drv["RealName"].ToString(),
                        appFileLoop, "0", drv["FileLX"].ToString(), drv["FileCatalog"].ToString(), db, conn);
                }
                foreach (DataRowView drv in dvTBFileFormOther)
                {
                    byte[] appFileLoop = null;
                    appFileLoop = drv["BinFile"] as byte[];
                    // Other format rows are stored the same way, but with FileLX forced to "0".
                    this.InsertFiles(drv["FileName"].ToString(), drv["RealName"].ToString(),
                        appFileLoop, "0", "0", drv["FileCatalog"].ToString(), db, conn);
                }
                context.FireDoProcess("新建工程", 40);
                //TBFileForm
                dvTBFileForm = zbInfo.GetTBFileTender();
                foreach (DataRowView drv in dvTBFileForm)
                {
                    if (drv["DisplayType"].ToString() == "10"
                        && dvTBFileFormOther.Count == 0)
                    {
                        continue;
                    }
                    // crProjectInfor is reused for every table from here on; each GetCommonDataRow
                    // call yields the row that the following Insert writes.
                    crProjectInfor = GetCommonDataRow("TBFileForm", db, conn);
                    // OpenProject matches TBFileForm.FileName against TBFiles.RealName, so the
                    // RealName is stored here as FileName.
                    crProjectInfor["FileName"] = drv["RealName"];
                    crProjectInfor["FileLX"] = drv["FileLx"];
                    crProjectInfor["FileCatalog"] = drv["FileCatalog"];
                    crProjectInfor["DisplayType"] = drv["DisplayType"];
                    crProjectInfor["IsNeedQianZhang"] = drv["IsNeedQianZhang"];//是否需要签章
                    crProjectInfor.Insert();
                }

                //更改招标文件的FileGuid
                this.ExecuteNonQuery("update TBFiles set FileGuid='" + (zbInfo.ZBGuid ?? "").Replace("'", "''") + "' where ZBDYTimes=0 and FileType<>0");
                // The update just before gives every tender-side row (ZBDYTimes 0, FileType not 0)
                // the tender's ZBGuid, with any quote doubled. OpenProject unpacks such files into
                // a saveData subfolder named by that GUID. Rows with FileType 0 are left as
                // inserted.
                WeakenDelay();
                context.FireDoProcess("新建工程", 50);
                //ZBRPubKey表
                crProjectInfor = GetCommonDataRow("ZBRPubKey", db, conn);
                // When BasicDB.Instance.JiaMi is 2 or more, an encryption public key is required,
                // and creation stops here before ZBRPubKey is written.
                if (BasicDB.Instance.JiaMi >= 2 && string.IsNullOrEmpty(zbInfo.ZBREncryptPublicKey))
                {
                    throw new Exception("您使用的招标文件加密证书有误，请联系代理！");
                }
                // All three values are Base64 text decoded to bytes. Malformed text raises
                // FormatException and null raises ArgumentNullException, and either one ends
                // creation. An empty string decodes to an empty array.
                crProjectInfor["ZBREncryptPubKey"] = System.Convert.FromBase64String(zbInfo.ZBREncryptPublicKey);
                crProjectInfor["ZBRPubKey"] = System.Convert.FromBase64String(zbInfo.ZBRPublicKey);
                crProjectInfor["ZBRQianMingBase64"] = System.Convert.FromBase64String(zbInfo.ZBRQianMingBase64);
                crProjectInfor.Insert();
                context.FireDoProcess("新建工程", 60);
                WeakenDelay();
                //附件文件数据
                XmlNode xFileInfo = zbInfo.GetZBFileCAD();
                //清空原先所有数据
                this.ExecuteNonQuery("delete from CADFile");
                // CADFile is emptied just before, so only this tender's entries remain. Each
                // top-level node becomes a depth-1 folder row keyed by its Xh, and each child
                // becomes a depth-2 file row whose Realxh joins folder and file numbers, e.g. Xh 2
                // and NO 3 give "2.3".
                foreach (XmlNode xMuLu in xFileInfo.ChildNodes)
                {
                    crProjectInfor = GetCommonDataRow("CADFile", "RealName", db, conn);
                    crProjectInfor["RealName"] = xMuLu.Attributes["MuLuName"].Value;
                    crProjectInfor["NodeDepth"] = "1";
                    crProjectInfor["IsDaoRu"] = "0";
                    crProjectInfor["MotherXh"] = xMuLu.Attributes["Xh"].InnerText;
                    crProjectInfor["Realxh"] = xMuLu.Attributes["Xh"].InnerText;
                    crProjectInfor["ZBDYTimes"] = 0;
                    crProjectInfor.Insert();
                    foreach (XmlNode xWJ in xMuLu.ChildNodes)
                    {
                        crProjectInfor = GetCommonDataRow("CADFile", "RealName", db, conn);
                        crProjectInfor["RealName"] = xWJ.Attributes["CADTenderName"].Value;
                        crProjectInfor["FileName"] = xWJ.Attributes["CADFileName"].Value;
                        crProjectInfor["NodeDepth"] = "2";
                        crProjectInfor["IsDaoRu"] = "1";
                        crProjectInfor["MotherXh"] = xMuLu.Attributes["Xh"].InnerText;
                        crProjectInfor["Realxh"] = xMuLu.Attributes["Xh"].InnerText + '.' + xWJ.Attributes["NO"].InnerText;
                        crProjectInfor["ZBDYTimes"] = 0;
                        // CADFileLx "9" marks the entry as a link (IsUrl "1"); only non-link
                        // entries try to load a file body.
                        crProjectInfor["IsUrl"] = xWJ.Attributes["CADFileLx"].InnerText == "9" ? "1" : "0";
                        if (crProjectInfor["IsUrl"] == "0")
                        {
                            byte[] tempFile = null;
                            // The body is read from TmpPath/ZB only if the file exists and its
                            // resolved path stays under that folder; otherwise BinFile is stored
                            // as null.
                            if (File.Exists(zbInfo.TmpPath + "/ZB/" + xWJ.Attributes["CADTenderName"].InnerText)
                                && IsUnderFolder(zbInfo.TmpPath + "/ZB/", zbInfo.TmpPath + "/ZB/" + xWJ.Attributes["CADTenderName"].InnerText))
                            {
                                tempFile = File.ReadAllBytes(zbInfo.TmpPath + "/ZB/" + xWJ.Attributes["CADTenderName"].InnerText);
                            }
                            crProjectInfor["BinFile"] = tempFile;
                        }
                        crProjectInfor.Insert();
                    }
                }

                context.FireDoProcess("新建工程", 70);
                WeakenDelay();
                //插入网上资料
                xFileInfo = zbInfo.GetNetFile();
                // Network material is stored on two levels: group rows at Depth 1 carry NetType,
                // and item rows at Depth 2 carry Remark as BeiZhu. A missing attribute yields null
                // from Attributes, and reading it then throws NullReferenceException.
                foreach (XmlNode xMuLu in xFileInfo.ChildNodes)
                {
                    crProjectInfor = crProjectInfor = GetCommonDataRow("NetZiLiao", "CLMC", db, conn);
                    crProjectInfor["CLMC"] = xMuLu.Attributes["ZLMC"].InnerText;
                    crProjectInfor["CLBM"] = xMuLu.Attributes["ZLLX"].InnerText;
                    crProjectInfor["Depth"] = "1";
                    crProjectInfor["NetType"] = xMuLu.Attributes["NetType"].Value;
                    crProjectInfor["BeiZhu"] = "";
                    crProjectInfor.Insert();
                    foreach (XmlNode xWJ in xMuLu.ChildNodes)
                    {
                        crProjectInfor = GetCommonDataRow("NetZiLiao", "CLMC", db, conn);
                        crProjectInfor["CLMC"] = xWJ.Attributes["ZLMC"].InnerText;
                        crProjectInfor["CLBM"] = xWJ.Attributes["ZLLX"].Value;
                        crProjectInfor["Depth"] = "2";
                        crProjectInfor["BeiZhu"] = xWJ.Attributes["Remark"].InnerText;
                        crProjectInfor.Insert();
                    }
                }
                context.FireDoProcess("新建工程", 80);
                //插入技术部分目录树
                DataView dv = zbInfo.GetTBFileTender();
                dv.RowFilter = "DisplayType ='1' or DisplayType ='17' or DisplayType ='37'";
                string ZhengWenName = "施工组织设计";
                if (dv.Count > 0)
                {
                    ZhengWenName = dv[0]["RealName"].ToString(); //正文名称
                }
                // These rows carry no parent column, so the tree shape comes only from NodeDepth
                // and insertion order: root at depth 0, sections 1 and 2, the rating items under
                // section 2 at depth 2, then sections 3 and 4. Each node gets a new GUID as
                // BookMark.
                crProjectInfor = GetCommonDataRow("TechTreeList", "BookMark", db, conn);
                crProjectInfor["NodeName"] = ZhengWenName;
                crProjectInfor["NodeType"] = "0";
                crProjectInfor["NodeDepth"] = "0";
                crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                crProjectInfor["FileType"] = "1"; //正式技术文件
                crProjectInfor["NodePage"] = "0";
                crProjectInfor["IsZBHave"] = "1";
                crProjectInfor.Insert();

                crProjectInfor = GetCommonDataRow("TechTreeList", "BookMark", db, conn);
                crProjectInfor["NodeName"] = "编制说明";
                crProjectInfor["NodeType"] = "1";
                crProjectInfor["NodeDepth"] = "1";
                crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                crProjectInfor["FileType"] = "1"; //正式技术文件
                crProjectInfor["NodePage"] = "0";
                crProjectInfor["IsZBHave"] = "1";
                crProjectInfor.Insert();

                crProjectInfor = GetCommonDataRow("TechTreeList", "BookMark", db, conn);
                crProjectInfor["NodeName"] = "正文内容";
                crProjectInfor["NodeType"] = "2";
                crProjectInfor["NodeDepth"] = "1";
                crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                crProjectInfor["FileType"] = "1"; //正式技术文件
                crProjectInfor["NodePage"] = "0";
                crProjectInfor["IsZBHave"] = "1";
                crProjectInfor.Insert();

                DataView dvPS = zbInfo.GetTechPS();
                // FileCatalog is read back from the TBFileForm rows just inserted. When it is
                // found, rating items are limited to those whose MapUrl contains it and that are
                // not marked PFDMapDesp '1'. With no catalog the view stays unfiltered, so every
                // item, including those marked '1', becomes a depth-2 node.
                string wordCatalog = ExecuteToString("select FileCatalog from TBFileForm where DisplayType in (1,17,37)");
                if (!string.IsNullOrEmpty(wordCatalog))
                {
                    dvPS.RowFilter = string.Format("MapUrl like '%{0}%' and PFDMapDesp<>'1'", wordCatalog);
                }
                foreach (DataRowView drvPS in dvPS)
                {
                    crProjectInfor = GetCommonDataRow("TechTreeList", "BookMark", db, conn);
                    crProjectInfor["NodeName"] = drvPS["PSYS"];
                    crProjectInfor["NodeType"] = "2";
                    crProjectInfor["NodeDepth"] = "2";
                    crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                    crProjectInfor["FileType"] = "1"; //正式技术文件
                    crProjectInfor["NodePage"] = "0";
                    crProjectInfor["IsZBHave"] = "1";
                    crProjectInfor.Insert();
                }

                crProjectInfor = GetCommonDataRow("TechTreeList", "BookMark", db, conn);
                crProjectInfor["NodeName"] = "其他内容";
                crProjectInfor["NodeType"] = "3";
                crProjectInfor["NodeDepth"] = "1";
                crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                crProjectInfor["FileType"] = "1"; //正式技术文件
                crProjectInfor["NodePage"] = "0";
                crProjectInfor["IsZBHave"] = "1";
                crProjectInfor.Insert();

                crProjectInfor = GetCommonDataRow("TechTreeList", "BookMark", db, conn);
                crProjectInfor["NodeName"] = "附件部分";
                crProjectInfor["NodeType"] = "4";
                crProjectInfor["NodeDepth"] = "1";
                crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                // Only the attachment section uses FileType "2".
                crProjectInfor["FileType"] = "2"; //附件
                crProjectInfor["NodePage"] = "0";
                crProjectInfor["IsZBHave"] = "1";
                crProjectInfor.Insert();

                // The BIM root is added only when a DisplayType 30 format row exists.
                dv.RowFilter = "DisplayType ='30'";
                if (dv.Count > 0)
                {
                    string bimRootName = dv[0]["RealName"].ToString();
                    crProjectInfor = GetCommonDataRow("BIMTreeList", "BookMark", db, conn);
                    crProjectInfor["NodeName"] = bimRootName;
                    crProjectInfor["NodeType"] = "0";
                    crProjectInfor["NodeDepth"] = "0";
                    crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                    crProjectInfor["FileType"] = "1"; //正式技术文件
                    crProjectInfor["NodePage"] = "0";
                    crProjectInfor["IsZBHave"] = "1";
                    crProjectInfor.Insert();
                }
                // Setting RowFilter replaces the earlier MapUrl filter, so every item marked
                // PFDMapDesp '1' becomes a depth-1 BIM node, even when no BIM root was inserted.
                dvPS.RowFilter = "PFDMapDesp='1'";
                foreach (DataRowView drvPS in dvPS)
                {
                    crProjectInfor = GetCommonDataRow("BIMTreeList", "BookMark", db, conn);
                    crProjectInfor["NodeName"] = drvPS["PSYS"];
                    crProjectInfor["NodeType"] = "2";
                    crProjectInfor["NodeDepth"] = "1";
                    crProjectInfor["BookMark"] = Guid.NewGuid().ToString();
                    crProjectInfor["FileType"] = "1"; //正式技术文件
                    crProjectInfor["NodePage"] = "0";
                    crProjectInfor["IsZBHave"] = "1";
                    crProjectInfor.Insert();
                }

                context.FireDoProcess("新建工程", 85);
                // TBYiLanBiao is cleared and refilled only when the tender supplies this node;
                // when it is null, the rows already in the table are kept.
                xFileInfo = zbInfo.GetKBInfo();
                if (xFileInfo != null)
                {
                    this.ExecuteNonQuery("delete from TBYiLanBiao");
                    foreach (XmlNode xAttribute in xFileInfo.ChildNodes)
                    {
                        crProjectInfor = GetCommonDataRow("TBYiLanBiao", db, conn);
                        crProjectInfor["MC"] = xAttribute.Attributes["MC"].Value;
                        crProjectInfor["DW"] = xAttribute.Attributes["DW"].Value;
                        crProjectInfor["Type"] = xAttribute.Attributes["Type"].Value;
                        crProjectInfor["AttributeBeiZhu"] = xAttribute.Attributes["AttributeBeiZhu"].Value;
                        crProjectInfor.Insert();
                    }
                }
                //招标文件其他属性信息
                dv = zbInfo.GetZBExInfo();
                // Each extra attribute is saved as a key/value pair through SaveProjectExInfor.
                foreach (DataRowView drvAttribute in dv)
                {
                    this.SaveProjectExInfor(drvAttribute["KeyName"].ToString(), drvAttribute["Value"].ToString());
                }
                // For packaging, the filled database is copied as ZTBProjectDB.db3 and zipped
                // alone into tmp.zip, which then replaces ProjectName. OpenProject unzips it with
                // the same password and finds the database by its .db3 extension.
                context.FileOpi.Copy(context.TemplatePath + "\\Project.db3", context.TemplatePath + "\\ZTBProjectDB.db3", false);
                context.ZipFile.MakeZipFile(context.TemplatePath + "\\", new string[] { context.TemplatePath + "\\ZTBProjectDB.db3" }, context.TemplatePath + "\\tmp.zip", 6, "ZIP_PASSWORD_PLACEHOLDER", "", true, false);
                context.FireDoProcess("新建工程", 90);
                // Any existing file at ProjectName is deleted before the copy, so a failure
                // between these two calls leaves no package at that path.
                Bizlogic.Common.FileOpi.Delete(ProjectName);
                context.FileOpi.Copy(context.TemplatePath + "\\tmp.zip", ProjectName, false);
                Bizlogic.Common.FileOpi.Delete(context.TemplatePath + "\\tmp.zip");
                Bizlogic.Common.FileOpi.Delete(context.TemplatePath + "\\ZTBProjectDB.db3");
                //read back to set the value of m_currentProject
                Bizlogic.@global.ProjectDB2<ProjectInfor> pdb = new Bizlogic.@global.ProjectDB2<ProjectInfor>(ProjectFile);
                CommonDataRow2<ProjectInfor> tempdr = pdb.GetCommonDataRow("ProjectInfor", new DataField("ID", typeof(String), 1));
                tempdr.Init();
                m_currentProject = tempdr.POCO_Entity;
                zbInfo.Close();
                // The bill copy is written only when EcoMain.xml existed and had content.
                if (appFile != null && appFile.Length > 0)
                {
                    System.IO.File.WriteAllBytes(context.TemplatePath + "\\招标工程量清单.xml", appFile);
                }
                context.CanExpQD = true;
                WeakenDelay();
                context.FireDoProcess("打开工程文件中，请稍候", 100);

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // This runs on success and on failure alike.
                conn.Close();
            }
        }

        /// <summary>
        /// Opens a package built by CreateProject and returns true on success, or false when a
        /// check rejects the file. The order matters. The database must be unpacked and its
        /// ProjectInfor row read before the region and template checks. It must sit in TemplatePath
        /// before CheckDBVersion. Stored binaries are written out only after the version and CA
        /// checks pass. Exceptions propagate, and FireProcessEnd runs in every case.
        /// </summary>
        public override bool OpenProject(string FileName)
        {
            try
            {
                context.FireInitProcessBar("打开工程", 0, 100, ProcessEventArgs.SowType.Default, false);
                context.ProjectFilePathName = FileName;
                string FileTmpPath = context.FileTmpPath;
                DirectoryOpi.TruncateDirPath(FileTmpPath, true);
                try
                {
                    // A failed unzip is reported as a damaged file, with the original error as the
                    // inner exception.
                    context.ZipFile.UnZipFile(FileName, FileTmpPath, "ZIP_PASSWORD_PLACEHOLDER");
                }
                catch (Exception e)
                {
                    throw new Exception("文件已经损坏!", e);
                }

                string saveFileName = "";
                string[] s = System.IO.Directory.GetFiles(FileTmpPath);
                // Any path containing ".zip" after its first character becomes the saved-data
                // archive, and .db3 or .accdb files become ProjectFile; with several databases,
                // the last one listed wins.
                foreach (string fl in s)
                {
                    int index = fl.ToLower().IndexOf(".zip");
                    if (index > 0)
                    {
                        saveFileName = fl;
                    }
                    else if (fl.ToLower().EndsWith(".db3"))
                    {
                        ProjectFile = fl;
                    }
                    else if (fl.ToLower().EndsWith(".accdb"))
                    {
                        ProjectFile = fl;
                    }
                }
                //把project.db3换成guid.db3
                if (System.IO.File.Exists(ProjectFile))
                {
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(ProjectFile);
                    string newFilename = ProjectFile.Replace(fileName, System.Guid.NewGuid().ToString());
                    System.IO.File.Copy(ProjectFile, newFilename);
                    ProjectFile = newFilename;
                }
                // Without an archive, saved data is expected as a saveData folder beside the
                // database.
                if (string.IsNullOrEmpty(saveFileName))
                {
                    saveFileName = FileTmpPath + "\\saveData";
                }
                // Row ID 1 of ProjectInfor supplies m_currentProject, which the template-code and
                // version checks below read.
                Bizlogic.@global.ProjectDB2<ProjectInfor> pdb = new Bizlogic.@global.ProjectDB2<ProjectInfor>(ProjectFile);
                Alvorio.Data.CommonDataRow2<ProjectInfor> tempdr = pdb.GetCommonDataRow("ProjectInfor", new Alvorio.Data.DataField("ID", typeof(String), 1));
                tempdr.Init();
                m_currentProject = tempdr.POCO_Entity;

                //检查是否可以打开该工程文件
                DataView dvArea = TorveRex.Bizlogic.@global.BasicDB.GetdvAreaSouse();
                // The region check passes when context.DQInfo matches, ignoring case, the
                // software's area or its alias, or is listed as a SoftWare entry. Otherwise the
                // user is told which software to use when its name is known, and the method
                // returns false.
                string areaName = context.DQInfo; //加载工程文件中的地区信息

                string sArea = TorveRex.Bizlogic.@global.BasicDB.GetSoftWareArea(context.Area, dvArea);
                string areaAliasName = TorveRex.Bizlogic.@global.BasicDB.GetSoftWareArea(context.BasicDB.AreaAliasName, dvArea);

                DataView dvSoftWare = context.BasicDB.GetSoftWares();
                dvSoftWare.RowFilter = "SoftWare ='" + areaName + "'";

                if (areaName.ToUpper() != sArea.ToUpper() &&
                    areaName.ToUpper() != areaAliasName.ToUpper() && dvSoftWare.Count <= 0)
                {
                    Golobal.Log.Error("此投标文件制作软件不能打开此文件 - 招标文件地区:" + areaName);
                    string sSoftWareName = TorveRex.Bizlogic.@global.BasicDB.GetSoftWareName(areaName, dvArea);
                    if (string.IsNullOrEmpty(sSoftWareName))
                    {
                        MsgBoxA.ShowInformation("此投标文件制作软件不能打开此文件，请选择对应的投标文件制作软件!");
                    }
                    else
                    {
                        MsgBoxA.ShowInformation("此投标文件制作软件不能打开此文件，请选择【" + sSoftWareName + "】投标文件制作软件!");
                    }
                    context.FireDoProcess("", 100);
                    return false;
                }

                // An empty OpenFBList means no restriction; otherwise the project's UseZBTempCode
                // must be one of its FBCode values.
                DataView dv = BasicDB.Instance.OpenFBList();
                if (dv.Count != 0)
                {
                    dv.RowFilter = "FBCode='" + context.ProjectFileInfo.CurrentProject.UseZBTempCode + "'";
                    if (dv.Count == 0)
                    {
                        Golobal.Log.Info("UseZBTempCode：" + context.ProjectFileInfo.CurrentProject.UseZBTempCode);
                        MsgBoxA.ShowInformation("目前版本不支持接受该招标文件，请联系客服人员！");
                        context.FireDoProcess("", 100);
                        return false;
                    }
                }

                //实际打开ZTB文件
                FileTmpPath = context.TemplatePath;
                DirectoryOpi.Exists(context.TemplateSavaPath, true); //建立下载投标文件使用的文件夹
                DirectoryOpi.Exists(context.TemplateTmpPath, true);
                // From here FileTmpPath refers to TemplatePath. The moved database is renamed
                // Project plus its original extension, e.g. a .db3 file becomes Project.db3, and
                // ProjectFile is pointed at it before the version check.
                string newDBFilename = "Project" + System.IO.Path.GetExtension(ProjectFile);
                context.FireDoProcess("打开工程", 40);

                WeakenDelay(100);
                DirectoryOpi.TruncateDirPath(FileTmpPath, true);
                System.IO.File.Move(ProjectFile, FileTmpPath + "\\" + newDBFilename);
                // A saved-data archive is moved to saveDate.zip, unzipped without a password into
                // saveData, and deleted. Otherwise an existing saveData folder is copied into
                // TemplatePath after TemplatePath\saveData is truncated.
                if (!string.IsNullOrEmpty(saveFileName) && saveFileName.ToLower().IndexOf(".zip") > 0)
                {
                    if (Bizlogic.Common.FileOpi.Exists(saveFileName))
                    {
                        Bizlogic.Common.FileOpi.Delete(FileTmpPath + "\\saveDate.zip");
                        System.IO.File.Move(saveFileName, FileTmpPath + "\\saveDate.zip");
                        try
                        {
                            context.ZipFile.UnZipFile(FileTmpPath + "\\saveDate.zip", FileTmpPath + "\\saveData", "");
                            Application.DoEvents();
                            System.IO.File.Delete(FileTmpPath + "\\saveDate.zip");
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                else if (System.IO.Directory.Exists(saveFileName))
                {
                    DirectoryOpi.TruncateDirPath(FileTmpPath + "\\saveData", false);
                    DirectoryOpi.Copy(saveFileName, FileTmpPath, true);
                }
                Bizlogic.Common.FileOpi.Delete(ProjectFile);
                context.FireDoProcess("检查工程文件版本", 60);
                ProjectFile = context.TemplatePath + "\\" + newDBFilename;
                // CheckDBVersion receives the version stored at creation. A false
                // CheckZBFileCAType ends the open with false after the files are already in
                // TemplatePath.
                this.CheckDBVersion(ProjectFile, m_currentProject.DBVersion);
                if (!this.CheckZBFileCAType())
                {
                    return false;
                }
                // A separate DB handle reads TBFiles and TBFileForm, while the updates go through
                // this class's ExecuteNonQuery; the handle is closed after a fixed two-second
                // pause below.
                Alvorio.Data.DB dbProject = new Bizlogic.@global.ProjectDB(ProjectFile).GetProjectDB();
                DirectoryOpi.Exists(FileTmpPath + "\\tmp", true); //建立下载投标文件使用的文件夹
                DirectoryOpi.Exists(FileTmpPath + "\\saveData\\Tech", true); //建立技术标相关文件夹使用的文件夹
                DirectoryOpi.Exists(FileTmpPath + "\\saveData\\BIM", true); //建立BIM相关文件夹使用的文件夹

                WeakenDelay(100);
                context.FireDoProcess("打开工程", 80);
                string FilePath = FileTmpPath + "\\saveData";
                // Rows are visited in descending ZBDYTimes order. Each file goes to saveData, or
                // to saveData\FileGuid when a FileGuid is set. A row is skipped if its folder,
                // file, PDF or root-level path would resolve outside saveData, e.g. a RealName of
                // ..\x.
                DataView dvLoop = dbProject.ExecuteDataView("select ID,FileName,RealName,FileGuid,BinFile,PDFFile from TBFiles order by ZBDYTimes desc");
                foreach (DataRowView drvLoop in dvLoop)
                {
                    string filtPath = FilePath;
                    //文件夹
                    if (string.IsNullOrEmpty(drvLoop["FileGuid"].ToString()))
                    {
                        filtPath = FilePath;
                    }
                    else
                    {
                        filtPath = FilePath + "\\" + drvLoop["FileGuid"].ToString();
                        if (!IsUnderFolder(FilePath, filtPath))
                        {
                            continue;
                        }
                    }
                    if (!IsUnderFolder(FilePath, filtPath + "\\" + drvLoop["RealName"])
                        || !IsUnderFolder(FilePath, filtPath + "\\" + drvLoop["RealName"] + ".pdf")
                        || !IsUnderFolder(FilePath, FilePath + "\\" + drvLoop["RealName"]))
                    {
                        continue;
                    }
                    DirectoryOpi.Exists(filtPath, true);
                    //投标文件
                    byte[] appFile = drvLoop["BinFile"] as byte[];
                    if (appFile != null && appFile.Length > 0)
                    {
                        string tmpFileName = filtPath + "\\" + drvLoop["RealName"];
                        System.IO.File.WriteAllBytes(tmpFileName, appFile);
                        this.ExecuteNonQuery("update TBFiles set BinFile=null where ID=" + drvLoop["ID"]);
                    }
                    else
                    {
                        // Without a stored body, a file with a FileGuid that exists only at the
                        // saveData root is moved into its GUID folder.
                        if (!string.IsNullOrEmpty(drvLoop["FileGuid"].ToString())
                            && !File.Exists(filtPath + "\\" + drvLoop["RealName"])
                            && File.Exists(FilePath + "\\" + drvLoop["RealName"]))
                        {
                            //投标文件要移到下面的文件夹中，
                            Bizlogic.Common.FileOpi.Move(FilePath + "\\" + drvLoop["RealName"], filtPath + "\\" + drvLoop["RealName"]);
                        }
                    }
                    //PDF文件
                    appFile = drvLoop["PDFFile"] as byte[];
                    if (appFile != null && appFile.Length > 0)
                    {
                        string tmpFileName = filtPath + "\\" + drvLoop["RealName"] + ".pdf";
                        System.IO.File.WriteAllBytes(tmpFileName, appFile);
                        this.ExecuteNonQuery("update TBFiles set PDFFile=null where ID=" + drvLoop["ID"]);
                    }
                }

                // DisplayType 11 form rows are handled only when TBFiles has a file with the same
                // RealName and catalog. In that case a folder named after the file plus a suffix
                // is created, and the XML is looked for under saveData\catalog first, then under
                // saveData.
                dvLoop = dbProject.ExecuteDataView("select * from TBFileForm where DisplayType=11");
                foreach (DataRowView drvLoop in dvLoop)
                {
                    string fileName = drvLoop["FileName"].ToString();
                    string fileCatalog = drvLoop["FileCatalog"].ToString();
                    if (dbProject.ExecuteToInt("select count(*) from TBFiles where RealName='" + fileName.Replace("'", "''") + "' and FileCatalog='" + fileCatalog.Replace("'", "''") + "'") == 0)
                    {
                        continue;
                    }

                    string filPath = FilePath + "\\" + fileName + "库";
                    if (!IsUnderFolder(FilePath, filPath)
                        || !IsUnderFolder(FilePath, FilePath + "\\" + fileCatalog + "\\" + fileName)
                        || !IsUnderFolder(FilePath, FilePath + "\\" + fileName))
                    {
                        continue;
                    }
                    DirectoryOpi.Exists(filPath, true); //建库时自动加关联库文件夹
                    string filtTmpPath = FilePath + "\\" + fileCatalog + "\\" + fileName;
                    if (!System.IO.File.Exists(filtTmpPath))
                    {
                        filtTmpPath = FilePath + "\\" + fileName;
                    }
                    if (System.IO.File.Exists(filtTmpPath))
                    {
                        try
                        {
                            DataTable tbTmpLHTInfo = new DataTable();
                            tbTmpLHTInfo.ReadXml(filtTmpPath);
                            // Only tables with a bin column are rebuilt by GetLHTTable and written
                            // back with schema to the catalog path, even when the source was found
                            // at the saveData root. A failure while reading or rewriting is
                            // ignored, and the next row is processed.
                            if (tbTmpLHTInfo.Columns.Contains("bin"))
                            {
                                DataTable tbLHTInfo = this.GetLHTTable(filPath, filtTmpPath);
                                MemoryStream ms = new MemoryStream();
                                tbLHTInfo.WriteXml(ms, XmlWriteMode.WriteSchema);
                                // The stream is rewound before reading, so the whole serialized
                                // table is copied into LHTInfo.
                                ms.Position = 0;
                                byte[] LHTInfo = new byte[ms.Length];
                                ms.Read(LHTInfo, 0, LHTInfo.Length);
                                System.IO.File.WriteAllBytes(FilePath + "\\" + fileCatalog + "\\" + fileName, LHTInfo);//保存关联库String数据
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                WeakenDelay(100);
                System.Threading.Thread.Sleep(2000);
                dbProject.CloseConn();

                WeakenDelay(100);
                // In NoSaveProject mode the project is pushed to TalmeLiaContext and the mode
                // returns to Normal, so the push is not repeated while the mode stays Normal.
                if (context.OpenModel == TBContext.OCType.NoSaveProject)
                {
                    context.TalmeLiaContext.PushTBPrjPath(m_currentProject);
                    context.OpenModel = TBContext.OCType.Normal;
                }
                this.InitFileNameEhashTable();
                this.GetXiangMuBMFromPBZB();
                this.WeakenOpenProject();
                context.BasicDB.ReloadBasinInfo(context.DQInfo);
                context.IsOpened = true;
                // IsZGYS 1, written at creation from the template name, turns IsNoZGYS off; any
                // other value turns it on.
                if (m_currentProject.IsZGYS == 1)
                {
                    context.IsNoZGYS = false;
                }
                else
                {
                    context.IsNoZGYS = true;
                }
                context.CanExpQD = true;
                context.CopyTempCtyle(); //复制所有的模板文件
                this.GenProjectInfoLog(TBContext.OperateStep.None, "");

                context.FireDoProcess("打开成功", 100);

                //*************************处理投标文件工程地区设置哪些功能失效**************************//
                DataView dvProjectInfoEx = this.GetProjectInforEx();
                foreach (DataRowView drvProjectInfoEx in dvProjectInfoEx)
                {
                    string value = drvProjectInfoEx["KeyValue"].ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        string key = drvProjectInfoEx["KeyName"].ToString();
                        switch (key)
                        {
                            case "XSDCode":
                                context.BasicDB.XSDCheckArea = value;
                                break;
                            case "CAType":
                                context.BasicDB.Bid_CAType = Convert.ToInt32(value);
                                break;
                            case "PDFType":
                                context.BasicDB.PdfOpenType = value;
                                context.BasicDB.OrgPdfOpenType = value;
                                break;
                            case "ZBQDFile":
                                context.BasicDB.EconZBFileFilter = value;
                                break;
                            case "TBQDFile":
                                context.BasicDB.EconTBFileFilter = value;
                                break;
                        }

                    }
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                context.FireProcessEnd();
            }
        }

        /// <summary>
        /// Lists the tender-side files (FileCatalog '-1') for one ZBDYTimes value, leaving out the
        /// auxiliary types 99, 199, 911, 912 and 913, or returns null when none match. Value 0 also
        /// matches rows whose ZBDYTimes is null; e.g. 2 adds only "and ZBDYTimes=2". The query runs
        /// again for the returned view, so a non-null result is a fresh view.
        /// </summary>
        public override DataView GetZBFileForm(int ZBDYTimes = 0)
        {
            //取所有招标文件
            string sql = "select FileName,RealName,FileType,FileLX,SignatureType from TBFiles where FileType<>99 and FileType<>199 and FileType<>911 and FileType<>912 and FileCatalog='-1' and FileType<>913";
            if (ZBDYTimes == 0)
            {
                sql += " and (ZBDYTimes=" + ZBDYTimes + " or ZBDYTimes is null) ";
            }
            else
            {
                sql += " and ZBDYTimes=" + ZBDYTimes + " ";
            }
            sql += " order by ZBDYTimes desc";
            var dvFiles = this.ExecuteDataView(sql);
            if (dvFiles.Count == 0)
            {
                return null;
            }
            return this.ExecuteDataView(sql);
        }

        /// <summary>
        /// Returns true only when path resolves strictly inside baseFolder, after both are made
        /// absolute and .. segments are resolved. The root gets exactly one trailing separator, so
        /// C:\a\ZB does not accept C:\a\ZB2\f, and baseFolder itself without a trailing separator
        /// returns false. The comparison ignores case; invalid path characters make GetFullPath
        /// throw.
        /// </summary>
        private static bool IsUnderFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 弱化功能开启时延时
        /// </summary>
        /// <param name="Time">转造延时时长,默认50ms</param>
        public void WeakenDelay(int Time = 50)
        {
            // Feature type "3" being present in BasicDB turns the pause on; otherwise the call
            // returns at once.
            var openfunc = context.BasicDB.ExistsWeakenedFunctionType("3");

            if (openfunc)
            {
                ComFunction.Delay(Time);
            }
        }
    }
}
