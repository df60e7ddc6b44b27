/*
 * Opens tender-related files in a viewer form, unpacks packaged tender, control-price and bid
 * files into folders the user picks, and builds merged preview PDFs of a bid and its scanned
 * attachments. Each export method unpacks into a GUID-named folder under FileViewTemp beside the
 * application, copies selected parts into a time-stamped folder inside the chosen directory, shows
 * a message, deletes the work folder and opens Explorer on the result. ViewBSFile calls
 * GenTBFilePDF, which merges a generated table-of-contents PDF with the bid's own PDFs, and
 * GenScanFilePDF, which downloads missing scans from a web service in chunks, groups them by
 * category and merges them. Callers must set frmHomeBase, TempPathAll, tbFileInfo and dvScanFile
 * before using the members that read them.
 */
using NorvoBex;
using AlvorioCtlDSkin.Controls;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Common;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DirectoryOpi = ElnoLia.DirectoryOpi;

namespace TorveRex.Bizlogic.Helper
{

    /// <summary>
    /// The TempPathAll field is the working folder for every generated preview file; GenTBFilePDF,
    /// GenDirectoryPDFFile and GenScanFilePDF write there and read bid PDFs from its BiaoShu
    /// subfolder, so it must be set before they run.
    /// </summary>
    public class FileViewHelper
    {
        //文件查看目录的物理路径
        public string TempPathAll;

        #region Build
        public FileViewHelper()
        {
        }

        #endregion
        #region 属性

        /// <summary>
        /// Owner of the error dialog in OpenFile and the host that opens the viewer form, so
        /// OpenFile needs it set before a file is opened.
        /// </summary>
        public EpHomeBase frmHomeBase { get; set; }

        /// <summary>
        /// 打开的文件信息
        /// </summary>
        public TBFileInfo tbFileInfo { get; set; }

        /// <summary>
        /// 打开的文件的诚信库电子件信息
        /// </summary>
        public DataView dvScanFile { get; set; }
        #endregion


        /// <summary>
        /// 选择需要查看或办理的文件
        /// </summary>
        public virtual void SelectFile()
        {
            // The filter string comes from the shared file-type list for the listed type codes;
            // only an OK result passes the chosen path on to OpenFile.
            OpenFileDialogEx theDialog = new OpenFileDialogEx();
            theDialog.Title = "打开文件";
            string strfilter = BasicDB.Instance.GetAllFileFilter(new string[] { "ZF", "ZS", "QF", "CF", "CS", "TF","SF", "BF" },true);
            theDialog.Filter = "支持文件|" + strfilter;
            theDialog.FileName = "";
            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                OpenFile(theDialog.FileName);
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public virtual void OpenFile(string filePath)
        {
            // A missing path only shows an error; nothing is opened and no exception is thrown.
            if (!File.Exists(filePath))
            {
                MsgBox.ShowError("文件不存在！", frmHomeBase);
            }
            else
            {
                // The viewer is not created directly but described as a module: the assembly and
                // full class name pick the form, ModuleCode and Introduce both carry the full
                // path, and ModuleName shows the bare file name, then the home form opens it as a
                // sub form.
                EpModule module = new EpModule();
                module.AssemblyName_Form = "TorveRex.Pro";
                module.FullClassName_Form = "TorveRex.Pro.ProForm.FileView.FileViewForm";
                module.ModuleCode = filePath;
                module.ModuleName = Path.GetFileName(filePath);
                module.Introduce = filePath;
                module.Target = ZaldaLio.Common.Enum.FormTarget.SubForm;
                frmHomeBase.OpenCustomForm(module, new object[] { });
            }
        }

        /// <summary>
        /// 导出招标文件/答疑文件
        /// </summary>
        /// <param name="fileName">招标文件绝对路径</param>
        public virtual void ExpZBOrDYFile(string fileName)
        {
            // Cancelling the folder dialog skips everything, so no work folder is created.
            FolderBrowserDialog theDialog = new FolderBrowserDialog();
            theDialog.Description = "请选择解开后招标文件存放目录";
            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                // A fresh GUID folder per call keeps parallel or repeated exports from sharing
                // unpacked files; it is removed again after the success message.
                string tmpPath = TBContext.Instance.GetApplicationStartupPath() + @"\FileViewTemp\" + Guid.NewGuid().ToString();

                Directory.CreateDirectory(tmpPath);
                // InitFormFile must load the package before SeparateZBFile splits it, because the
                // later reads of ZB\PBZB.xml, ZB\EcoMain.xml and the tender list depend on what
                // the split writes under tmpPath.
                ZBFileInfo zbFileInfo = ZBFileInfo.CreateInstance(BasicDB.Instance.SoftWareArea, tmpPath);
                zbFileInfo.InitFormFile(fileName);
                zbFileInfo.SeparateZBFile();

                // Destination name is the current time plus the project name cut down by
                // ReplaceAndSubFileName to at most 50 characters, e.g. an export at 14:05:09 goes
                // to "140509-<project>" inside the chosen folder, so exports made in different
                // seconds do not collide.
                string path = Path.Combine(theDialog.SelectedPath, DateTime.Now.ToString("HHmmss") + "-" + ComFunction.ReplaceAndSubFileName(zbFileInfo.XiangMuMC, 50));
                DirectoryOpi.Exists(path, true);

                #region 经济部分
                // The bill-of-quantities export runs only for section type "1"; for other types
                // only the listed tender files and the body document are copied.
                if (zbFileInfo.BiaoDuanType == "1")
                {
                    // An unset filter falls back to "xml" and a missing dot is added, so "xml"
                    // becomes ".xml" and the copied file is named 工程量清单.xml.
                    string ecoFileFilter = BasicDB.Instance.EconZBFileFilter;
                    if (ecoFileFilter == null) ecoFileFilter = "xml";
                    if (!ecoFileFilter.StartsWith(".")) ecoFileFilter = "." + ecoFileFilter;
                    XmlDocument doc = new XmlDocument();
                    // PBZB.xml lists the tender files; a ZBFile entry with TenderLx 99 means the
                    // bill is already among them and is copied by the loop further down.
                    doc.Load(tmpPath + "\\ZB\\PBZB.xml");

                    XmlNode node = doc.SelectSingleNode("XiangMuInfo/BiaoShu/ZBFileTender/ZBFile[@TenderLx='99']");
                    if (node == null)//没有工程量清单
                    {
                        // Without a TenderLx 99 entry the bill is taken from EcoMain.xml, whose
                        // JingJiBiao node may sit under XiangMuInfo or be the document root.
                        doc.Load(tmpPath + "\\ZB\\EcoMain.xml");

                        node = doc.SelectSingleNode("XiangMuInfo/JingJiBiao");
                        if (node == null) node = doc.SelectSingleNode("JingJiBiao");
                                                   
                        // A DataType attribute marks an embedded payload: only the value "zip" is
                        // decoded from Base64 and written as a zip; any other DataType value
                        // writes nothing.
                        if (node.Attributes["DataType"] != null)
                        {
                            if (node.Attributes["DataType"].Value == "zip")
                            {
                                byte[] Data = Convert.FromBase64String(node.InnerText);
                                File.WriteAllBytes(path + @"\工程量清单.zip", Data);
                            }
                        }
                        else
                        {
                            // Plain XML is loaded into a DataSet only to inspect the JingJiBiao
                            // table; the file itself is copied unchanged.
                            DataSet ds = new DataSet();
                            ds.ReadXml(tmpPath + "\\ZB\\EcoMain.xml");
                            
                            if (ds.Tables["JingJiBiao"] != null)
                            {
                                // A JingJiBiao table holding just the QdCS column is treated as
                                // carrying no bill and is not copied; this copy does not
                                // overwrite, so an existing target throws.
                                if (!(ds.Tables["JingJiBiao"].Columns.Count == 1 && ds.Tables["JingJiBiao"].Columns.Contains("QdCS")))
                                    File.Copy(tmpPath + "\\ZB\\EcoMain.xml", path + @"\工程量清单" + ecoFileFilter);
                            }
                        }
                    }
                    
                }
                #endregion

                // Every listed tender file is copied from the unpacked ZB folder; CombineInFolder
                // rejects names that would leave the destination folder.
                DataView dvZBTender=   zbFileInfo.GetZBFileTender();
                foreach (DataRowView dr in dvZBTender)
                {
                    File.Copy(tmpPath + "\\ZB\\" + dr["FileName"]?.ToString(), CombineInFolder(path, dr["FileName"]?.ToString()));
                }
                // The body document is optional, and unlike the other copies this one overwrites
                // an existing file.
                if (File.Exists(tmpPath + "\\ZB\\招标文件正文.doc"))
                {
                    File.Copy(tmpPath + "\\ZB\\招标文件正文.doc", path + "\\招标文件正文.doc", true);
                }
                // The message is shown before the work folder is deleted, so the deletion waits
                // until the user closes it.
                MsgBox.ShowInformation("文件解开成功!\r\n请查看" + path + "目录");
                Directory.Delete(tmpPath, true);
                Process.Start("Explorer", path);
            }
        }

        /// <summary>
        /// 导出标底文件
        /// </summary>
        /// <param name="fileName">标底文件绝对路径</param>
        public virtual void ExpBDFile(string fileName)
        {
            // Cancelling the folder dialog skips all unpacking.
            FolderBrowserDialog theDialog = new FolderBrowserDialog();
            theDialog.Description = "请选择解开后招标文件存放目录";
            if (theDialog.ShowDialog() == DialogResult.OK)
            {

                // Same work-folder scheme as the tender export: a GUID folder under FileViewTemp
                // beside the application.
                string tmpPath = TBContext.Instance.GetApplicationStartupPath() + @"\FileViewTemp\" + Guid.NewGuid().ToString();
                Directory.CreateDirectory(tmpPath);
                ZBFileInfo bdFileInfo = ZBFileInfo.CreateInstance(BasicDB.Instance.SoftWareArea, tmpPath);
                bdFileInfo.InitFormFile(fileName);
                bdFileInfo.SeparateBDFile();

                // Destination is "<HHmmss>-<project name, at most 50 characters>" inside the
                // chosen folder.
                string path = Path.Combine(theDialog.SelectedPath, DateTime.Now.ToString("HHmmss") + "-" + ComFunction.ReplaceAndSubFileName(bdFileInfo.XiangMuMC, 50));
                DirectoryOpi.Exists(path, true);
                //取过滤条件
                string ecoFileFilter = BasicDB.Instance.EconBDFileFilter;
                // An empty control-price filter falls back to the bid file filter; the dot is then
                // added, so "xml" becomes ".xml".
                if (string.IsNullOrEmpty(ecoFileFilter))
                {
                    ecoFileFilter = BasicDB.Instance.EconTBFileFilter;
                }
                if (!ecoFileFilter.StartsWith(".")) ecoFileFilter = "." + ecoFileFilter;

                //当存在bd.xml为统一XML文件标底时
                if (File.Exists(tmpPath + "\\BD\\bd.xml"))
                {
                    // From here on tmpPath points at the BD subfolder, so bd.xml, BiaoShu and
                    // JingJibiao are all read relative to it and the final delete acts on this
                    // path.
                    tmpPath += "\\BD";
                    DataView dv = bdFileInfo.GetBDFileTender(tmpPath + "\\bd.xml");
                    foreach (DataRowView dr in dv)
                    {
                        var src = tmpPath + "\\BiaoShu\\" + dr["FileName"]?.ToString();
                        File.Copy(src, CombineInFolder(path, dr["FileName"].ToString()));
                    }
                    //当存在标底文件时，才需要判断经济文件
                    dv.RowFilter = "TenderLx='99'";//取清单标底
                    // Filtering the same view to TenderLx 99 after the copy loop checks whether a
                    // bill-type entry exists; when none does, the economic XML JingJibiao\Echo.xml
                    // is copied as 标底文件 with the filter's extension, overwriting.
                    if (dv.Count == 0) //没有清单标底
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(tmpPath + "\\JingJibiao\\Echo.xml");

                        XmlNode node = doc.SelectSingleNode("JingJiBiao");
                        XmlElement xe = (XmlElement)node;

                        File.Copy(tmpPath + "\\JingJibiao\\Echo.xml", path + @"\标底文件" + ecoFileFilter, true);
                    }
                }
                else //标底不存在bd.xml时
                {
                    // Without the unified bd.xml, the tender rows are read from bd.xml directly
                    // under the work folder and the row filter is cleared afterwards so the loop
                    // sees every row.
                    DataView dvBtf = bdFileInfo.GetBDFileTender(tmpPath + "\\bd.xml");
                    dvBtf.RowFilter = "TenderLx='99'";//清单标底
                    if (dvBtf.Count == 0)
                    {
                        File.Copy(tmpPath + "\\bd.xml", path + @"\标底文件.xml", true);
                    }
                    dvBtf.RowFilter = "";
                    string MergeFileName = "";
                    foreach (DataRowView dr in dvBtf)
                    {
                        // Each row's BinFile bytes are written under the row's FileName in the
                        // work folder and then unzipped straight into the destination.
                        byte[] Data = dr["BinFile"] as byte[];
                        MergeFileName = dr["FileName"].ToString().Replace(".pdf", ".zip");
                        string ZbFilePath = CombineInFolder(tmpPath, dr["FileName"]?.ToString());
                        File.WriteAllBytes(ZbFilePath, Data);
                        new ZipFile().UnZipFile(ZbFilePath, path, "");
                    }

                }

                // The message is shown before the work folder is removed and Explorer opens.
                MsgBox.ShowInformation("控制价文件解开成功!\r\n请查看" + path + "目录");
                Directory.Delete(tmpPath, true);
                Process.Start("Explorer", path);
            }
        }

        /// <summary>
        /// 导出投标文件
        /// </summary>
        /// <param name="fileName">投标文件绝对路径</param>
        public virtual void ExpTBFile(string fileName)
        {
            // Cancelling the dialog skips all unpacking.
            FolderBrowserDialog theDialog = new FolderBrowserDialog();
            theDialog.Description = "请选择解开后投标文件存放目录";
            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                //投标文件包的临时目录
                string tmpPath = TBContext.Instance.GetApplicationStartupPath() + @"\FileViewTemp\" + Guid.NewGuid().ToString();
                Directory.CreateDirectory(tmpPath);
                // This local variable hides the tbFileInfo property, so unpacking a bid file here
                // leaves the property used by ViewBSFile unchanged.
                TBFileInfo tbFileInfo = TBFileInfo.CreateInstance(BasicDB.Instance.SoftWareArea, tmpPath + @"\zb.zip");
                tbFileInfo.InitTBInfo(fileName);

                //解开存放目录：选择的目录+时间
                string path = Path.Combine(theDialog.SelectedPath, DateTime.Now.ToString("HHmmss") + "-" + ComFunction.ReplaceAndSubFileName(tbFileInfo.XiangMuMC, 50));
                DirectoryOpi.Exists(path, true);
                
                DataView dvTBFileTender = tbFileInfo.GetTBFileTender();
                foreach (DataRowView dr in dvTBFileTender)
                {
                    // FileLx "-1" rows are folder entries with no content and are skipped.
                    if (dr["FileLx"].ToString() == "-1")//目录
                    {
                        continue;
                    }

                    //投标人的文件以zip形式存在数据库里面,需解压
                    byte[] zpdata = dr["BinFile"] as byte[];
                    // Rows with BinFile bytes hold a zip per file; rows without bytes are looked
                    // up as loose files in the BiaoShu folder instead.
                    if (zpdata != null && zpdata.Length != 0)
                    {
                        var fn = dr["FileName"]?.ToString();
                        string zipFilePath = fn + ".zip";
                        File.WriteAllBytes(CombineInFolder(tmpPath, zipFilePath), zpdata);
                        // Every zip is extracted into the same ZB folder, so later files with
                        // equal names replace earlier ones there.
                        new ZipFile().UnZipFile(tmpPath + "\\" + zipFilePath, tmpPath + "\\ZB", "");
                        // Drawings keep their own file name; all other content is expected in ZB
                        // under the file name plus an added extension chosen by the branches
                        // below.
                        if (fn.ToLower().EndsWith(".dwg") || fn.ToLower().EndsWith(".dwf"))
                            File.Copy(tmpPath + "\\ZB\\" + fn, CombineInFolder(path, fn));
                        else
                        {
                            // For FileLx 7 rows with a three-segment catalog such as "3.2.1", the
                            // extracted file is copied under its plain name without an added
                            // extension.
                            if (dr["FileLx"].ToString() == "7" && dr["FileCatalog"].ToString().Split('.').Length == 3)//商务标二级目录大类
                            {
                                if (fn.ToLower().EndsWith(".dwg") || fn.ToLower().EndsWith(".dwf"))
                                    File.Copy(tmpPath + "\\ZB\\" + fn + ".dwg", CombineInFolder(path, fn + ".dwg"));
                                else
                                    File.Copy(tmpPath + "\\ZB\\" + fn, CombineInFolder(path, fn));
                            }
                            else if (dr["FileLx"].ToString() == "3" && dr["FileType"].ToString() == "3")
                            {
                                //电子表格手动存成xls
                                File.Copy(tmpPath + "\\ZB\\" + fn + ".xls", CombineInFolder(path, fn + ".xls"));
                            }
                            else
                            {
                                // Remaining rows are taken as PDFs: fn + ".pdf" must exist in ZB
                                // or File.Copy throws and the export stops.
                                File.Copy(tmpPath + "\\ZB\\" + fn + ".pdf", CombineInFolder(path, fn + ".pdf"));
                            }
                        }
                    }
                    else //投标人的文件以pdf形式存放在临时目录中BiaoShu中
                    {
                        // The loose file is addressed by TenderName inside the bid info's own
                        // TmpPath; rows whose file is missing are skipped silently.
                        string tbbFilePath = tbFileInfo.TmpPath + "\\BiaoShu\\" + dr["TenderName"]?.ToString();
                        if (File.Exists(tbbFilePath))
                        {
                            var fn = dr["TenderName"].ToString();
                            // For TBFileLx 7 rows with a three- or four-segment catalog whose
                            // TenderName stem differs from FileName, the copy is renamed to
                            // FileName plus the TenderName extension, e.g. TenderName "a1b2.pdf"
                            // with FileName "业绩" gives "业绩.pdf".
                            if (dr["TBFileLx"].ToString() == "7" &&
                                (dr["FileCatalog"].ToString().Split('.').Length == 3 ||
                                 dr["FileCatalog"].ToString().Split('.').Length == 4) &&
                                dr["TenderName"].ToString().Split('.')[0] != dr["FileName"].ToString()) //商务标二级目录大类
                            {
                                // Only the second dot-separated part of TenderName is used as
                                // extension, so a TenderName like "x.y.pdf" gives "y".
                                fn = dr["FileName"].ToString() + "." + dr["TenderName"].ToString().Split('.')[1];
                            }
                            // The target name passes through FileOpi.GetAvailableFileName before
                            // an overwriting copy.
                            File.Copy(tbbFilePath, FileOpi.GetAvailableFileName(CombineInFolder(path, fn)), true);
                        }
                    }
                }

                MsgBox.ShowInformation("投标文件解开成功!\r\n请查看" + path + "目录");
                // This export removes its work folder through ComFunction.DeleteFolder rather than
                // Directory.Delete.
                ComFunction.DeleteFolder(tmpPath);
                Process.Start("Explorer", path);
            }
        }

        /// <summary>
        /// Resolves name inside folder and throws IOException when the result is outside folder or
        /// is the folder itself, e.g. "..\\x.pdf" resolves above the root and "" resolves to the
        /// root, and both throw; case is ignored in the comparison.
        /// </summary>
        private static string CombineInFolder(string folder, string name)
        {
            string root = Path.GetFullPath(folder).TrimEnd('\\') + "\\";
            string full = Path.GetFullPath(Path.Combine(root, name));
            // The root always ends with one backslash, so a sibling such as "C:\\out2" does not
            // pass a prefix check meant for "C:\\out".
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length == root.Length)
                throw new IOException("文件名无效：" + name);
            return full;
        }

        /// <summary>
        /// 查看BS文件
        /// </summary>
        /// <param name="IsExportTBFile">是否导出投标文件</param>
        /// <param name="IsExportScanFile">是否导出电子件</param>
        public virtual void ViewBSFile(bool IsExportTBFile = true, bool IsExportScanFile = false)
        {
            // With both flags off nothing is generated and the user is told that no content was
            // chosen.
            if (!IsExportTBFile && !IsExportScanFile)
            {
                MsgBox.ShowInformation("未选择导出内容！");
                return;
            }
            //1、先生成
            TBContext.Instance.FireInitProcessBar("准备导出投标文件", 0, 100, ProcessEventArgs.SowType.Popup, false,"",null);
            string TBFilePath = "";
            if (IsExportTBFile)
                TBFilePath = GenTBFilePDF();
            string ScanFilePath = "";
            if (IsExportScanFile)
                ScanFilePath = GenScanFilePDF();

            TBContext.Instance.FireProcessEnd();
            // Both generators return "" on failure or cancellation; when neither produced a path,
            // no folder dialog is shown.
            if (string.IsNullOrEmpty(TBFilePath) && string.IsNullOrEmpty(ScanFilePath)) return;

            //2、复制临时文件到选择的目录
            FolderBrowserDialog theDialog = new FolderBrowserDialog();
            theDialog.Description = "请选择解开后投标文件存放目录";
            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                // The folder name uses the tbFileInfo property's project name, so tbFileInfo must
                // be set even when only the scan PDF is exported.
                string path = Path.Combine(theDialog.SelectedPath, DateTime.Now.ToString("HHmmss") + "-" + ComFunction.ReplaceAndSubFileName(tbFileInfo.XiangMuMC, 50));
                DirectoryOpi.TruncateDirPath(path, true);
                // Each generated PDF is copied only if it exists, so a failed or skipped step
                // simply leaves its file out of the export.
                if (File.Exists(TBFilePath))
                    File.Copy(TBFilePath, FileOpi.GetAvailableFileName(path + "\\" + Path.GetFileName(TBFilePath)), true);
                if (File.Exists(ScanFilePath))
                    File.Copy(ScanFilePath, FileOpi.GetAvailableFileName(path + "\\" + Path.GetFileName(ScanFilePath)), true);

                MsgBox.ShowOK("导出成功!\r\n请查看" + path + "目录");
                Process.Start("Explorer", path);
            }
        }
        /// <summary>
        /// 生成投标文件（包括目录）
        /// </summary>
        /// <returns></returns>
        protected virtual string GenTBFilePDF()
        {
            // All tender rows are read first; they drive both the table of contents and the merge
            // list.
            DataView dv = tbFileInfo.GetTBFileTender();
            string sFileName = "投标文件(预览).pdf";
            string filePath = TempPathAll + "\\" + sFileName;
            // An existing preview PDF in TempPathAll is reused as is; nothing below runs and its
            // path is returned, so stale content remains until that file is removed.
            if (!File.Exists(filePath))
            {
                TBContext.Instance.FireDoProcess("生成投标文件目录中...", 20, "", -1, false);
                //生成投标文件目录
                var directoryFilePath = GenDirectoryPDFFile(dv);
                var filesInfo = "<files>";
                if (File.Exists(directoryFilePath))
                    filesInfo += @"<file id='" + 0 + "' bname='目录'>" + directoryFilePath + "</file>";

                TBContext.Instance.FireDoProcess("准备生成投标文件内容...", 30, "", -1, false);
                ArrayList FileHeadList = new ArrayList();
                string fileName = "";
                for (int i = 0; i < dv.Count; i++)
                {
                    // A TBFileLx 7 row with empty TenderName and a two-segment catalog is a
                    // business-bid heading; its PDF children are collected from rows whose catalog
                    // starts with its own.
                    if (dv[i]["TBFileLx"].ToString() == "7" && dv[i]["TenderName"].ToString().Trim() == ""
                        && dv[i]["FileCatalog"].ToString().Split('.').Length == 2) //商务标一级目录大类
                    {
                        var head = dv[i]["FileName"].ToString();
                        //处理商务标一级目录加载了多种文件的情况
                        DataView dvTemp1 = dv.ToTable().Copy().DefaultView;
                        dvTemp1.RowFilter = "TBFileLx=7 and FileCatalog like '" + dv[i]["FileCatalog"].ToString() + "%'";
                        foreach (DataRowView childrenDR in dvTemp1)
                        {
                            // Only children with a PDF TenderName are merged; the heading row
                            // itself has no TenderName and is never added.
                            if (childrenDR["TenderName"].ToString().Contains(".pdf"))
                            {
                                string parentFileCatalog = childrenDR["FileCatalog"].ToString();
                                string temp = "";
                                foreach (DataRowView parentDV in dvTemp1)
                                {
                                    if (parentDV["FileCatalog"].ToString() ==
                                        parentFileCatalog.Substring(0, parentFileCatalog.LastIndexOf('.')))
                                    {
                                        temp = parentDV["FileName"].ToString();
                                        break;
                                    }
                                }

                                var path = TempPathAll + "\\BiaoShu\\" + childrenDR["TenderName"].ToString();
                                //处理文件名中是否含有特殊字符
                                fileName = head + "-" + (temp != "" ? temp + "-" : temp) + childrenDR["FileName"].ToString().Replace("|", "");
                                // Both the bookmark name and the path pass through
                                // ReplaceZhunYiFileName before being placed inside the XML; all
                                // children of one heading share the heading's index as id.
                                filesInfo += @"<file id='" + i + "' bname='" + ComFunction.ReplaceZhunYiFileName(fileName) + "'>" + ComFunction.ReplaceZhunYiFileName(path) + "</file>";
                            }
                        }
                    }
                    else if (dv[i]["TenderName"].ToString().Contains(".pdf") && dv[i]["FileCatalog"].ToString().Split('.').Length == 2)
                    {
                        // Any other row with a PDF TenderName and a two-segment catalog is added
                        // once, bookmarked by its FileName.
                        var path = TempPathAll + "\\BiaoShu\\" + dv[i]["TenderName"]?.ToString();
                        //处理文件名中是否含有特殊字符
                        fileName = ComFunction.ReplaceZhunYiFileName(dv[i]["FileName"].ToString());
                        filesInfo += @"<file id='" + i + "' bname='" + ComFunction.ReplaceZhunYiFileName(fileName) + "'>" + ComFunction.ReplaceZhunYiFileName(path) + "</file>";
                        FileHeadList.Add(dv[i]["FileName"].ToString());
                    }
                    // Progress runs from 30 toward 80 in integer steps: with 12 rows 50/12 is 4,
                    // so row 11 reports 74; with more than 50 rows the step is 0 and it stays at
                    // 30.
                    TBContext.Instance.FireDoProcess(fileName + "生成中...", 30 + 50 / dv.Count * i, "", -1, false);
                }
                filesInfo += "</files>";

                //如果没办法获取到所有文件的签章类型，就直接走默认格式合成
                TBContext.Instance.FireDoProcess("投标文件合成中，请耐心等待...", 80, "", -1, false);
                // The signature types decide which merge routine can keep the signatures;
                // GetAllSignatureType leaves dv filtered, which is harmless here because dv is no
                // longer read.
                HashSet<string> signTypeSet = GetAllSignatureType(dv);
                string Mesage = "";
                // With zero or one type, a single type is chosen: the configured PdfOpenType when
                // no row carries a type, otherwise the one found, and it picks the XS, DJ or H5
                // routine or the plain merge.
                if (!(signTypeSet.Count > 1))
                {
                    string signType = signTypeSet.Count == 0 ? BasicDB.Instance.PdfOpenType : signTypeSet.ElementAt(0);
                    if (MergePdfFiles.IsXSPDF(signType))
                    {
                        Mesage = MergePdfFiles.MergePDFWidhQZandLog(filePath, filesInfo, false, true, "", "");
                    }
                    else if (MergePdfFiles.IsDJPDF(signType))
                    {
                        Mesage = MergePdfFiles.MergePDFWidhQZ4DJ(filePath, filesInfo, false, true, "", "");
                    }
                    else if (MergePdfFiles.IsH5PDF(signType))
                    {
                        Mesage = MergePdfFiles.MergePdfFilesOverloadXML(filePath, filesInfo, false, true, "", "");
                    }
                    else
                        Mesage = MergePdfFiles.MergePDF(filePath, filesInfo, false, true, "", "");
                }
                else if (signTypeSet.Count == 2)
                {
                    // With exactly two types the H5 routine is used only when both are H5 or XS
                    // types; any other mix uses the plain merge.
                    if (SupportH5MergeMethod(signTypeSet))
                    {
                        Mesage = MergePdfFiles.MergePdfFilesOverloadXML(filePath, filesInfo, false, true, "", "");
                    }
                    else
                        Mesage = MergePdfFiles.MergePDF(filePath, filesInfo, false, true, "", "");
                }
                
                // Three or more types reach no merge call, so Mesage stays empty and the path is
                // returned; a non-empty Mesage is shown with tip code GZ012 and "" is returned so
                // ViewBSFile skips that file.
                if (!string.IsNullOrEmpty(Mesage))
                {
                    MsgTips msg = new MsgTips("GZ012", new Dictionary<string, string> { { "Message", Mesage }, { "_solutionTitle", "解决方法：" }});
                    msg.ShowDialog();
                    return "";
                }
            }
            return filePath;
        }

        /// <summary>
        /// 获取文件数据集的 所有签章类型集合
        /// </summary>
        /// <param name="dv"></param>
        /// <returns></returns>
        protected virtual HashSet<string> GetAllSignatureType(DataView dv)
        {
            // Distinct non-empty SignatureType values; an empty set means no row carries a
            // signature type.
            HashSet<string> hs = new HashSet<string>();
            // The filter is set on the caller's view and left in place, so the caller sees only
            // typed rows afterwards.
            dv.RowFilter = "SignatureType is not null and SignatureType <> ''";
            foreach (DataRowView dr in dv)
            {
                hs.Add(dr["SignatureType"].ToString());
            }
            return hs;
        }
        /// <summary>
        /// 支持h5的签章类型合并方法
        /// </summary>
        /// <param name="allSignatureTypes"></param>
        /// <returns></returns>
        protected virtual bool SupportH5MergeMethod(HashSet<string> allSignatureTypes)
        {
            // True only when every type is H5 or XS; the loop stops at the first other type, and
            // an empty set returns false because the loop never runs.
            bool allH5orXSPDFSupport = false;
            foreach (string item in allSignatureTypes)
            {
                allH5orXSPDFSupport = MergePdfFiles.IsH5PDF(item) || MergePdfFiles.IsXSPDF(item);
                if (!allH5orXSPDFSupport)
                {
                    break;
                }
            }
            return allH5orXSPDFSupport;
        }
        /// <summary>
        /// 判断是否为混合的签章类型
        /// dv为当前数据集
        /// 只有一种签章类型时，记录为PDF打开类型
        /// </summary>
        /// <param name="dv"></param>
        /// <returns></returns>
        protected virtual bool MixedSignature(DataView dv)
        {
            // Returns true at the first row whose type differs from the previous one; otherwise
            // the single type found, if any, is stored as the global PdfOpenType as a side effect.
            string tempType = "";
            dv.RowFilter = "SignatureType is not null and SignatureType <> ''";
            foreach (DataRowView dr in dv)
            {
                // Empty types are filtered out above, so only real type changes count as mixing;
                // dv keeps this filter afterwards.
                if (!string.IsNullOrEmpty(tempType) && !tempType.Equals(dr["SignatureType"].ToString()))
                    return true;
                tempType = dr["SignatureType"].ToString();
            }
            if (!string.IsNullOrEmpty(tempType))
                BasicDB.Instance.PdfOpenType = tempType;
            return false;
        }
        /// <summary>
        /// 生成投标文件目录
        /// </summary>
        /// <param name="dv"></param>
        /// <returns></returns>
        public virtual string GenDirectoryPDFFile(DataView dv)
        {
            // Builds an HTML contents page, writes it as UTF-8 to a GUID-named file in
            // TempPathAll, converts it to PDF and returns the PDF path, or "" when conversion
            // reports an error.
            StringBuilder sbDH = new StringBuilder();
            sbDH.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3c.org/TR/1999/REC-html401-19991224/loose.dtd\">\r\n");
            sbDH.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");

            sbDH.Append("<head id=\"ctl00_Head1\">\r\n");
            sbDH.Append("    <meta content=\"text/html; charset=utf-8\" http-equiv=\"Content-Type\">\r\n");
            sbDH.Append("    <link type=\"text/css\" href=\"form.css\" rel=\"stylesheet\" media=\"screen\" />\r\n");
            sbDH.Append("    <link type=\"text/css\" href=\"form_print.css\" rel=\"stylesheet\" media=\"screen\"/>\r\n");
            sbDH.Append("    <script type=\"text/javascript\" src=\"dtPicker/WdatePicker.js\"></script>\r\n");
            sbDH.Append("    <script type=\"text/javascript\" src=\"form.js\"></script>\r\n");
            sbDH.Append("</head>\r\n");

            sbDH.Append("<body>\r\n");
            sbDH.Append("<p> &nbsp;</p>\r\n");
            sbDH.Append("<p> &nbsp;</p>\r\n");
            sbDH.Append("<p> &nbsp;</p>\r\n");
            sbDH.Append("<p style =\"text-align: center; font-family: '黑体'; font-size: 22pt;\"> 目录</p>\r\n");
            string p = "<p style =\"text-align: left;margin-left: 160px;FONT-SIZE: 16pt;\">";
            string page = "<p class=\"newPage\"></p>";
            int totalCount = 0;
            int seq = 1;
            
            for (int i = 0; i < dv.Count; i++)
            {
                // The setting chooses between numbering from the catalog values and a plain
                // running number.
                if (BasicDB.Instance.GenDirectoryByFileCatalog)//最新的目录生成方式
                {
                    //商务标二级目录不列入目录
                    if (dv[i]["TBFileLx"].ToString() == "7" && dv[i]["FileCatalog"].ToString().Split('.').Length > 2)
                    {
                    }
                    else
                    {
                        string newFileCatalog = "";
                        // A one-segment catalog like "3" prints as "3" and restarts the
                        // sub-number; two-segment rows print as the parent number plus a running
                        // sub-number, e.g. "3.7" and "3.9" after "3" print as "3.1" and "3.2";
                        // rows with more segments that are not type 7 get an empty number.
                        if (dv[i]["FileCatalog"].ToString().Split('.').Length == 1)
                        {
                            newFileCatalog = dv[i]["FileCatalog"].ToString();
                            seq = 1;
                        }
                        else if (dv[i]["FileCatalog"].ToString().Split('.').Length == 2)
                        {
                            newFileCatalog = dv[i]["FileCatalog"].ToString().Split('.')[0] + "." + seq;
                            seq++;
                        }

                        //计算在当前页已经填进去多少个字节
                        //直接计算到当前字符在多少字节之前，而不计算当前字符是几个字节
                        int firstByteLocation = Encoding.Default.GetByteCount(newFileCatalog + "." + dv[i]["FileName"].ToString());
                        //计算当前字符在第多少页
                        int firstPageLocation = Convert.ToInt32(Math.Ceiling((double)firstByteLocation / 55)) + 1;
                        // Each entry costs ceil(bytes/55)+1 units of the default encoding's byte
                        // count, e.g. a 60-byte line costs 3; once the sum exceeds 39 a page-break
                        // paragraph is inserted and the count restarts at 0 before this entry is
                        // written.
                        totalCount += firstPageLocation;
                        if (totalCount > 39) //已经超过当前页的最大长度
                        {
                            sbDH.Append(page);
                            totalCount = 0;
                        }
                        string temp = p + newFileCatalog + "." + dv[i]["FileName"]?.ToString() + "</p>\r\n";
                        sbDH.Append(temp);
                    }
                }
                else
                {
                    // In the plain mode folder rows, rows whose catalog has no dot and type-7 rows
                    // deeper than two segments are left out.
                    if (dv[i]["TBFileLx"].ToString() == "-1" || !dv[i]["FileCatalog"].ToString().Contains("."))//目录
                    {
                        continue;
                    }

                    //商务标二级目录不列入目录
                    if (dv[i]["TBFileLx"].ToString() == "7" && dv[i]["FileCatalog"].ToString().Split('.').Length > 2)
                    {
                        continue;
                    }
                    //计算在当前页已经填进去多少个字节
                    //直接计算到当前字符在多少字节之前，而不计算当前字符是几个字节
                    int firstByteLocation = Encoding.Default.GetByteCount(seq.ToString() + "." + dv[i]["FileName"].ToString());
                    //计算当前字符在第多少页
                    int firstPageLocation = Convert.ToInt32(Math.Ceiling((double)firstByteLocation / 55)) + 1;
                    // Same page-break rule as above: units of ceil(bytes/55)+1 summed, break when
                    // over 39.
                    totalCount += firstPageLocation;
                    if (totalCount > 39) //已经超过当前页的最大长度
                    {
                        sbDH.Append(page);
                        totalCount = 0;
                    }
                    string temp = p + seq.ToString() + "." + dv[i]["FileName"]?.ToString() + "</p>\r\n";
                    sbDH.Append(temp);

                    // The number advances only for listed rows, so entries read 1, 2, 3 without
                    // gaps.
                    seq += 1;
                }
                
            }

            sbDH.Append("</body>\r\n");
            sbDH.Append("</html>\r\n");

            string content = sbDH.ToString();
            // FileMode.CreateNew fails if the file exists, and the GUID name keeps each call's
            // page separate.
            string htmlFilePath = TempPathAll + "\\" + System.Guid.NewGuid().ToString() + ".html";
            FileStream f = new FileStream(htmlFilePath, FileMode.CreateNew, FileAccess.Write);
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(content);//先以UTF8格式将字符串转为字节数组
            f.Write(buf, 0, buf.Length);//再写入文件流
            f.Close();

            string pdfFile = TempPathAll + "\\目录PDF" + System.Guid.NewGuid().ToString() + ".pdf";

            // The relative CSS and script links in the page resolve against TempPathAll, since the
            // HTML file is written there.
            var error = new ZtbFileExternalProxy().ConvertFile2PDF(htmlFilePath, pdfFile, true, true);
            if (!string.IsNullOrEmpty(error))
            {
                return "";
            }
            return pdfFile;
        }
        /// <summary>
        /// 生成电子件
        /// </summary>
        /// <returns></returns>
        public virtual string GenScanFilePDF(bool SavePDF = false)
        {
            // Returns "" when there is nothing to export, the download check fails, or the service
            // reports downloads unsupported; other failures throw.
            string filePath = "";
            DataView dvzj = dvScanFile;
            // A set tbFileInfo takes precedence: its scan list replaces dvScanFile as the source.
            if (tbFileInfo != null) dvzj = tbFileInfo.GetTBScanFileMX();
            // An empty list tells the user there are no scans; a failed availability check returns
            // "" without a message.
            if (dvzj.Count == 0)
            {
                MsgBox.ShowInformation("该文件不存在诚信库电子件！");
                return filePath;
            }
            else if (!CheckCanDonloadPackage())
                return filePath;

            // The merged result always lands at this fixed name in TempPathAll.
            filePath = TempPathAll + "\\诚信库电子件.pdf";
            //扫描件下载目录
            string DownLoadPath = TempPathAll + "\\ScanFileDownloads";
            DirectoryOpi.Exists(DownLoadPath, true);

            string ScanFilePDFPath = TempPathAll + "\\ScanFilePDFPath";
            // With SavePDF each category PDF is also kept in ScanFilePDFPath, which is prepared
            // here before the copies below.
            if (SavePDF)
            {
                DirectoryOpi.TruncateDirPath(ScanFilePDFPath, true);
            }

            // Only scans whose .jpg is not already in the download folder are requested, grouped
            // by category code.
            Hashtable htzj = GetScanFileNeedDownload(DownLoadPath, dvzj);
            if (htzj.Count > 0)
            {
                // Progress spans 40 to 80: with 3 categories the step is 40/4 = 10, so they report
                // 50, 60 and 70.
                int i = 1, Process = 40 / (htzj.Count + 1);
                try
                {
                    // Each category's id list is sent in groups of at most 20 ids per download
                    // call.
                    foreach (string key in htzj.Keys)
                    {
                        TBContext.Instance.FireDoProcess("下载扫描件" + GetCLBM(key), i++ * Process + 40, "", -1, false);
                        // The id list ends with a comma, so Split yields an empty last element,
                        // which GetScanFileGroup drops.
                        List<string> idGroups = GetScanFileGroup(htzj[key].ToString().Split(','));
                        foreach (string s in idGroups) DownLoadPackage(s, key, DownLoadPath);
                    }
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                    throw ex;
                }
                catch (System.Exception ex) 
                {
                    // Other download errors are logged and shown, but the merge continues with
                    // whatever files already exist locally.
                    Golobal.Log.Error(ex.ToString());
                    MsgBox.ShowError(ex.Message);
                    // This text comes from the exception DownLoadPackage throws when the service
                    // call fails; only that case aborts with "".
                    if (ex.Message.Contains("系统暂且不支持下载扫描件"))
                    {
                        return "";
                    }
                }
            }

            // Files found on disk are grouped by their category's display name, keeping the row
            // order within each group.
            Dictionary<string, ArrayList> dc = new Dictionary<string, ArrayList>();
            //将类别相同的文件放到数组中
            foreach (DataRowView dr in dvzj)
            {
                // The raw Type is shortened to the category code before building the folder path,
                // matching the folder names used by the download.
                var Type = GetScanFileType(dr["Type"].ToString());
                var key = GetCLBM(Type);
                // A scan with none of the probed extensions on disk is left out of every group.
                var FilePath = GetFileCode(DownLoadPath, Type, dr["Fileid"].ToString());
                if (System.IO.File.Exists(FilePath))
                {
                    if (dc.ContainsKey(key))
                    {
                        ArrayList fileArr = dc[key];
                        fileArr.Add(FilePath);
                    }
                    else
                    {
                        ArrayList fileArr = new ArrayList();
                        fileArr.Add(FilePath);
                        dc.Add(key, fileArr);
                    }

                }
            }

            var typeStrFileDic = new Dictionary<string, string>();
            string filesInfo = "";

            //根据相同key里面arraylist进行合并
            foreach (var item in dc)
            {
                // fl collects consecutive image paths separated by semicolons so each run of
                // images becomes one converted PDF.
                string fl = "";
                ArrayList tmpImglistItems = new ArrayList();
                filesInfo = "<files>";

                // Each category gets its own GUID-named PDF, which becomes one bookmarked section
                // of the final file.
                var mixPDFFilePath = TempPathAll + "\\扫描件PDF" + System.Guid.NewGuid().ToString() + ".pdf";
                ArrayList slist = item.Value;
                for (int i = 0; i < slist.Count; i++)
                {
                    // PDFs go into the list directly, in their original position.
                    if (slist[i].ToString().ToLower().EndsWith(".pdf"))
                    {
                        filesInfo += @"<file id='' bname='' NodePage='0'>" + slist[i] + "</file>";
                    }
                    else
                    {
                        // An image run is converted when it ends, either at the list's end or
                        // before a PDF, e.g. [a.jpg, b.png, c.pdf, d.jpg] yields PDF(a,b), c.pdf,
                        // PDF(d).
                        fl += slist[i] + ";";
                        // Because fl is not cleared on this branch, it relies on being the last
                        // item in the list.
                        if (i + 1 == slist.Count)
                        {
                            string pdfPath = "";
                            pdfPath = TempPathAll + "\\扫描件IMG" + System.Guid.NewGuid().ToString() + ".pdf";
                            
                            // An image conversion error is shown and then thrown, so one bad image
                            // stops the whole scan export.
                            var imgErr = new ZtbFileExternalProxy().ConvertFile2PDF(fl.TrimEnd(';'), pdfPath, false, true);
                            if (!string.IsNullOrEmpty(imgErr))
                            {
                                MsgBox.ShowError(imgErr);
                                throw new Exception(imgErr);
                            }
                            filesInfo += @"<file id='' bname='' NodePage='0'>" + pdfPath + "</file>";
                        }
                        else
                        {
                            // A following PDF closes the current run; the run is converted and fl
                            // is reset for the next one.
                            if (slist[i + 1].ToString().ToLower().EndsWith(".pdf"))
                            {
                                string pdfPath = "";
                                pdfPath = TempPathAll + "\\扫描件IMG" + System.Guid.NewGuid().ToString() + ".pdf";
                                
                                var imgErr = new ZtbFileExternalProxy().ConvertFile2PDF(fl.TrimEnd(';'), pdfPath, false, true);
                                if (!string.IsNullOrEmpty(imgErr))
                                {
                                    MsgBox.ShowError(imgErr);
                                    throw new Exception(imgErr);
                                }
                                filesInfo += @"<file id='' bname='' NodePage='0'>" + pdfPath + "</file>";
                                fl = "";
                            }
                        }
                    }

                }

                filesInfo += "</files>";
                // The per-category merge result is not checked here; the final merge below reports
                // errors.
                MergePdfFiles.MergePDF(mixPDFFilePath, filesInfo, false, false, "", "");
                if (!string.IsNullOrEmpty(mixPDFFilePath))
                    typeStrFileDic.Add(item.Key.ToString(), mixPDFFilePath);

                // The saved copy is named by category display name, so two categories with the
                // same name overwrite each other.
                if (SavePDF && !string.IsNullOrEmpty(mixPDFFilePath))
                {
                    System.IO.File.Copy(mixPDFFilePath, ScanFilePDFPath + "\\" + item.Key + ".pdf", true);
                }


            }
            // When no category had any file on disk there is nothing to merge and "" is returned.
            if (typeStrFileDic.Count == 0)
                return "";
            
            // Category PDFs are merged in dictionary order, numbered from 0, each bookmarked with
            // its category name.
            filesInfo = "<files>";
            var cnt = 0;
            foreach (var item in typeStrFileDic)
            {
                filesInfo += "<file id='" + (cnt++) + @"' bname='" + item.Key + "' NodePage='0'>";
                filesInfo += item.Value + "</file>";
            }
            filesInfo += "</files>";
            // A non-empty message from the final merge is thrown rather than shown.
            var Meg = MergePdfFiles.MergePDF(filePath, filesInfo, false, false, "", "");
            if (!string.IsNullOrEmpty(Meg))
            {
                throw new Exception(Meg);
            }
            return filePath;
        }


        /// <summary>
        /// 获得一个扫描件附件
        /// </summary>
        /// <param name="DownLoadPath">下载目录</param>
        /// <param name="Type">扫描件类型</param>
        /// <param name="Fileid">扫描件ID</param>
        /// <returns></returns>
        public string GetFileCode(string DownLoadPath, string Type, string Fileid)
        {
            // Probes the extensions in the order jpg, gif, png, jpeg, bmp, pdf, tif and returns
            // the first that exists; when none exists the .tif path is still returned, so callers
            // must check existence themselves.
            var filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".jpg";
            if (!System.IO.File.Exists(filePath)) filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".gif";
            if (!System.IO.File.Exists(filePath)) filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".png";
            if (!System.IO.File.Exists(filePath)) filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".jpeg";
            if (!System.IO.File.Exists(filePath)) filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".bmp";
            if (!System.IO.File.Exists(filePath)) filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".pdf";
            if (!System.IO.File.Exists(filePath)) filePath = DownLoadPath + "\\" + Type + "\\" + Fileid + ".tif";
            return filePath;
        }

        /// <summary>
        /// 检查是否可以下载扫描件
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckCanDonloadPackage()
        {
            // Returns true only when the connectivity check passes and both the proxy object and
            // the method looked up for GetHyScanFileOnServer are non-null; any exception counts as
            // unavailable.
            try
            {
                int ping = 0;
                if (!ComFunction.InternetGetConnectedState(ref ping, 0))
                {
                    return false;
                }
                object WebService = null;
                // Only the method lookup is done here; GetHyScanFileOnServer is not invoked.
                object Obj = ComFunction.BeginInvokeWebService(TBContext.Instance.PrefecturePlatformInfo.webserviceurl, "WebService", "GetHyScanFileOnServer", out WebService);
                if (WebService == null) return false;
                if (Obj == null) return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 取得需要下载扫描件的地址（根据当前计算机是否存在对应文件）
        /// </summary>
        /// <param name="DownLoadPath"></param>
        /// <param name="dzjDV"></param>
        /// <returns></returns>
        public Hashtable GetScanFileNeedDownload(string DownLoadPath, DataView dzjDV)
        {
            // Maps category code to a comma-terminated id list, e.g. two missing scans of category
            // "A1" give "12,15,".
            Hashtable htzj = new Hashtable();

            foreach (DataRowView drzj in dzjDV)
            {
                string Type = GetScanFileType(drzj["Type"].ToString());
                // Only the .jpg name is checked, so a scan stored with another extension still
                // counts as missing here and is requested again.
                string path = DownLoadPath + @"\" + Type + @"\" + drzj["Fileid"].ToString() + ".jpg";
                if (File.Exists(path))
                {
                    continue;
                }
                else
                {
                    string ids = "";
                    if (htzj.Contains(Type)) ids = htzj[Type].ToString();
                    // Each id is appended with a trailing comma, which the caller's Split turns
                    // into an empty last element.
                    ids = ids + drzj["Fileid"].ToString() + ",";
                    htzj[Type] = ids;
                }
            }
            return htzj;
        }
        /// <summary>
        /// Turns a raw scan type into its category code: text after the last underscore is dropped
        /// (unless the underscore is first), then codes longer than 3 characters lose their last 2,
        /// e.g. "A101_3" becomes "A101" then "A1", while "A10" stays.
        /// </summary>
        public string GetScanFileType(string type)
        {
            int i = type.LastIndexOf('_');
            if (i > 0) type = type.Substring(0, i);
            if (type.Length > 3) type = type.Substring(0, type.Length - 2);
            return type;
        }

        /// <summary>
        /// Maps a category code to its display name, falling back to the code itself; a matching
        /// Type row in dvScanFile overrides the built-in name.
        /// </summary>
        public string GetCLBM(string CLBM)
        {
            string retStr;
            switch (CLBM)
            {
                case "A0":
                    retStr = "投标人基本情况信息";
                    break;
                case "A1":
                    retStr = "项目经理基本信息";
                    break;
                case "A2":
                    retStr = "安全生产考核合格信息";
                    break;
                case "A3":
                    retStr = "项目管理人员信息";
                    break;
                case "A4":
                    retStr = "注册造价师或造价员信息";
                    break;
                case "A5":
                    retStr = "业绩信息";
                    break;
                case "A6":
                    retStr = "财务信息";
                    break;
                case "A7":
                    retStr = "信誉相关材料";
                    break;
                case "A8":
                    retStr = "诉讼及仲裁情况";
                    break;
                case "A9":
                    retStr = "在建项目和新承接项目信息";
                    break;
                case "A10":
                    retStr = "企业各类证书";
                    break;
                case "A11":
                    retStr = "总监理工程师资格信息";
                    break;
                case "A12":
                    retStr = "其他投标材料需要证明的信息";
                    break;
                default:
                    retStr = CLBM;
                    break;
            }

            //电子件信息中有对应类型时，取其类型名称
            if (dvScanFile != null)
            {
                // The filter runs on a copied table so dvScanFile's own view and row filter stay
                // untouched.
                DataTable dtablescanDV = dvScanFile.Table.Copy();
                DataView dv = dtablescanDV.DefaultView;
                dv.RowFilter = "Type='" + CLBM + "'";
                if (dv.Count > 0)
                    retStr = dv[0]["TypeName"].ToString();

            }

            return retStr;
        }

        /// <summary>
        /// Joins ids into comma-separated groups of groupNum, e.g. 45 ids give groups of 20, 20 and
        /// 5.
        /// </summary>
        public virtual List<string> GetScanFileGroup(string[] str, int groupNum = 20)
        {
            List<string> groups = new List<string>();
            string s = "";
            int count = 1;
            // The loop stops before the last element because the input ends with an empty element
            // from the trailing comma; an input without that empty tail loses its last id here.
            for (int n = 0; n < str.Length - 1; n++)
            {
                s = s + str[n] + ",";
                if (count % groupNum == 0)
                {
                    groups.Add(s.TrimEnd(','));
                    s = "";
                }
                count++;
            }
            // A partly filled last group is added only when it holds at least one id.
            if (!string.IsNullOrEmpty(s.TrimEnd(','))) groups.Add(s.TrimEnd(','));
            return groups;
        }

        /// <summary>
        /// Asks the service to package the ids, downloads the package in 512 KiB chunks into
        /// &lt;Type&gt;.zip, tells the service it is finished, unzips it into the category folder
        /// and flattens the unpacked subfolder.
        /// </summary>
        public virtual void DownLoadPackage(string Ids, string Type, string DownLoadPath)
        {
            string Url = TBContext.Instance.PrefecturePlatformInfo.webserviceurl;
            object Obj = null;
            try
            {
                Golobal.Log.Info("WebServiceIP:" + Url + " GetHyScanFileOnServer FileIds:" + Ids);
                // A null reply ends the call quietly with nothing downloaded.
                Obj = ComFunction.InvokeWebService(Url, "WebService", "GetHyScanFileOnServer", new object[] { Ids });
                if (Obj == null) return;
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Any service failure is logged and rethrown with a fixed message that
                // GenScanFilePDF checks for to abort the whole export.
                Golobal.Log.Error("系统暂且不支持下载扫描件", ex);
                throw new Exception("系统暂且不支持下载扫描件!");
            }
            // The reply is "<package name>★<byte length>"; a reply without the separator makes the
            // index or parse throw.
            string FileName = Obj.ToString().Split('★')[0];
            long filelen = long.Parse(Obj.ToString().Split('★')[1]);
            string zbPath = DownLoadPath + "\\" + Type + ".zip";

            // With 512 KiB chunks, a 1,300,000-byte package gives nums = 2 full chunks at offsets
            // 0 and 524,288 and a 251,424-byte remainder at 1,048,576.
            int i = 512 * 1024;
            long nums = filelen / i;
            long lastlen = filelen - nums * i;
            object WebService = null;
            MethodInfo m = ComFunction.BeginInvokeWebService(Url, "WebService", "GetHyScanFileStepsByte", out WebService);
            for (long n = 0; n < nums; n++)
            {
                Application.DoEvents();
                Golobal.Log.Info("WebServiceIP:" + Url + " GetHyScanFileStepsByte FileName:" + FileName + ";length:" + i + ";index:" + n * i);
                byte[] Bytes = m.Invoke(WebService, new object[] { FileName, i, n * i }) as byte[];
                // The stream is reopened for each chunk and positioned at the chunk's offset;
                // OpenOrCreate does not truncate, which is why the zip is deleted at the end
                // before the next group reuses the same name.
                Stream myStream = new System.IO.FileStream(zbPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                myStream.Position = n * i;
                myStream.Write(Bytes, 0, Bytes.Length);
                myStream.Close();
            }
            // The remainder is fetched separately so the final request asks only for the bytes
            // that exist.
            if (lastlen > 0)
            {
                Application.DoEvents();
                Golobal.Log.Info("WebServiceIP:" + Url + " GetHyScanFileStepsByte FileName:" + FileName + ";length:" + lastlen + ";index:" + nums * i);
                byte[] Bytes = m.Invoke(WebService, new object[] { FileName, lastlen, nums * i }) as byte[];
                Stream myStream = new System.IO.FileStream(zbPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                myStream.Position = nums * i;
                myStream.Write(Bytes, 0, Bytes.Length);
                myStream.Close();
            }
            Golobal.Log.Info("WebServiceIP:" + Url + " HyScanFileDownFinish FileName:" + FileName);
            // The finish notice is sent before unzipping, so it does not depend on the package
            // unzipping successfully.
            ComFunction.InvokeWebService(Url, "WebService", "HyScanFileDownFinish", new object[] { FileName });
            string workPath = DownLoadPath + "\\" + Type;
            DirectoryOpi.Exists(workPath, true);
            //下载文件
            if (!File.Exists(zbPath)) return;
            //解压文件
            new ZipFile().UnZipFile(zbPath, workPath, "");
            // The package unzips into a subfolder named after the package; its files are moved up
            // into the category folder, where GetFileCode and GetScanFileNeedDownload look for
            // them.
            foreach (string f in Directory.GetFiles(workPath + "\\" + FileName))
            {
                var file = f.Substring(f.LastIndexOf("\\") + 1);
                FileOpi.Move(f, workPath + "\\" + file);
            }
            // The emptied subfolder and the zip are removed so the next group for this category
            // starts from a clean zip path.
            Directory.Delete(workPath + "\\" + FileName, true);
            FileOpi.Delete(zbPath);
        }
    }


}
