using TorveRex;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.Entities;
using ZaldaLio;
using ZaldaLio.Common;
using ZaldaLio.Common.Entity;
using Alvorio.CtlSkin;
using Alvorio.Data;
using TorveRex.Bizlogic.Component;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using mshtml;
using System.Xml;
using CCWin;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;
using ElnoLia;

namespace DalleRen
{

    /// <summary>
    /// Everything on this form keys off the tree: one root node with a null Tag, and one child per
    /// document whose Tag is "type★catalogue". The protected fields below are state shared by
    /// loading, rendering, saving and PDF generation, and most are reset only when a node is
    /// selected or its page finishes loading, so handlers that read them depend on the last node
    /// shown.
    /// </summary>
    [TBUIAttribute("23")]
    public class ZDYZiLiaoInfo : BaseForm
    {
        protected Dictionary<string, string> allFields = new Dictionary<string, string>();
        /// <summary>
        /// Rows of TableName with IsChoose=true and IsNode=0, loaded by RefreshHtmlData. Row
        /// positions line up with the [n] suffix in element ids, so "Name[2]" reads and writes
        /// rootdv[2]; table-mode saving returns false when this view is null or empty.
        /// </summary>
        protected DataView rootdv;
        /// <summary>
        /// Chosen IsNode=1 rows of TableName (id, Guid, Type, mc). GetCellValue narrows it with
        /// RowFilter by Guid to find the Types of one root record when it builds a link.
        /// </summary>
        protected DataView zhengItemdv;
        /// <summary>
        /// IsNode=2 rows (id, Type, FileID, Guid) whose Type belongs to some chosen IsNode=1 row;
        /// their FileID values become the comma lists in generated links.
        /// </summary>
        protected DataView PicItemdv;
        protected string docPath = "";
        protected string pdfPath = "";
        /// <summary>
        /// Text of the node last shown by treeView_AfterSelect; together with NodeFileCatalog it
        /// names the node's stored files in GetPDFFile, SaveFile and SavePDF calls.
        /// </summary>
        protected string SubNodeName = "";

        /// <summary>
        /// Builds the controls, applies default styling and the tooltip, then gives the form its
        /// own TBContext. InitializeComponent must run first because the next two calls touch the
        /// controls it creates.
        /// </summary>
        public ZDYZiLiaoInfo()
        {
            InitializeComponent();
            SetControlsDefault();
            this.SetButtonTip();
            // The new context starts with an empty ProjectInfor and points ProjectFile at
            // Template\Template.db3 under the startup folder, so every Execute call on
            // ProjectFileInfo in this form goes to that file until TBContext is assigned again.
            this.TBContext = new TBContext();
            this.TBContext.CurrentBaseForm = this;
            this.TBContext.ProjectFileInfo.CurrentProject = new ProjectInfor();
            this.TBContext.ProjectFileInfo.ProjectFile = Application.StartupPath + "\\Template\\Template.db3";
      
        }

        /// <summary>
        /// Polled by ConvertToPDF's wait loop. It is cleared when ConvertToPDF selects a node and
        /// at the start of webBrowser_DocumentCompleted, and set when a page finishes rendering,
        /// when a completion event is skipped as not belonging to the current page, and when
        /// ShowPDF shows a PDF or the warning page.
        /// </summary>
        protected bool isLoadComplete = false;
        protected Hashtable FillCtrlValues;
        /// <summary>
        /// Cleared before each fill and set when RefreshHtmlData throws inside
        /// webBrowser_DocumentCompleted; ConvertToPDF raises an exception naming a node whose page
        /// has this flag set.
        /// </summary>
        protected bool isWebLoadError = false;
        /// <summary>
        /// Set by ConvertToPDF; while true, webBrowser_DocumentCompleted does not call the page's
        /// AddHeightList script.
        /// </summary>
        protected bool isOnPrint = false;

        #region 窗体事件

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 系统默认加载
        /// <summary>
        /// Starts with the PDF pane hidden so the browser pane is in front until a node chooses
        /// otherwise; the three buttons share one pressed colour and the tree gets its standard
        /// style.
        /// </summary>
        public override void SetControlsDefault()
        {
            this.panelDoc.Visible = false;
            this.epbtnRefresh.DownBaseColor = Color.FromArgb(240, 153, 75);
            this.epbtnSel.DownBaseColor = Color.FromArgb(240, 153, 75);
            this.btnHuiYuan.DownBaseColor = Color.FromArgb(240, 153, 75);
            this.treeView.SetDefaultStyle();
        }

        /// <summary>
        /// Only the refresh button gets a tooltip here; the method is virtual so a derived form can
        /// add its own.
        /// </summary>
        public virtual void SetButtonTip()
        {
            ToolTip tipbtn = new ToolTip();
            tipbtn.SetToolTip(this.epbtnRefresh, "重新同步诚信库");
        }


        #endregion 系统默认加载
        #region 加载
        /// <summary>
        /// Builds the tree for the current project and selects its first document, which loads that
        /// document through treeView_AfterSelect. The overlay shown first covers the main panel
        /// until the selected page has been handled.
        /// </summary>
        public override void ShowLoad()
        {
            this.ShowOpaqueLayer(this.mainPanel, 125, true);
            this.panMsg.Visible = false;
            this.SetbtnStatus();
            TBContext.CopyTempCtyle();

            //加载目录
            if (this.treeView.Nodes.Count > 0)
            {
                // Clearing first keeps a repeated ShowLoad from adding a second root beside the
                // old one.
                this.treeView.Nodes.Clear();
            }
            // The catalogue prefix depends only on projectinfor.danwetype: "14" gives "1.02", any
            // other value including empty gives "1.01". FileCatalog must be set here because the
            // menu queries below filter on it with LIKE 'prefix%', and the close and save paths
            // store the parent record under it.
            string danweiType = TBContext.ProjectFileInfo.ExecuteToString("select danwetype from projectinfor");
            if (string.IsNullOrEmpty(danweiType) || danweiType != "14")
            {
                FileCatalog = "1.01";
            }
            else
            {
                FileCatalog = "1.02";
            }
           

            //加载浏览器
            MemoryStream stream = new MemoryStream();
            // Loads an empty in-memory document into the browser before any node is shown.
            this.webBrowser.DocumentStream = stream;
            stream.Close();

            //加载目录（MENU）

            DataView dv = TBContext.ProjectFileInfo.ExecuteDataView("select FileName,FileCatalog from TBFileForm where DisplayType = 24 and FileCatalog like '"+this.FileCatalog+"%' order by FileCatalog");
            // NetZiLiao rows under the same prefix are read once and then narrowed per menu row
            // with RowFilter instead of being queried per node.
            DataView dv2 = TBContext.ProjectFileInfo.ExecuteDataView("select * from NetZiLiao where CLMC like '"+this.FileCatalog+"%'  order by ClBM");
            // The root carries no Tag; treeView_AfterSelect treats a null Tag as nothing to show.
            TreeNode menuRoot =this.treeView.Nodes.Add("资格审查资料挑选");
            menuRoot.ImageIndex = 0;

            foreach (DataRowView row in dv)
            {
                string name = row["FileName"].ToString();

                // The node's type comes from the NetZiLiao row whose CLMC equals this catalogue,
                // falling back to the form's FileName. Example: FileName "X" and FileCatalog
                // "1.01.03" with a NetZiLiao row CLMC "1.01.03", CLBM "A5" give Tag "A5★1.01.03";
                // without that row the Tag is "X★1.01.03".
                dv2.RowFilter = "CLMC='" + row["FileCatalog"]?.ToString() + "'";
                if (dv2.Count > 0)
                {
                   name = dv2[0]["CLBM"].ToString();
                }
                TreeNode node = new TreeNode();
                node.Text = row["FileName"].ToString();
                node.Tag = name+"★"+row["FileCatalog"]?.ToString();//存放模板类型 + "★" + 模板目录
                node.ImageIndex = 1;
                node.SelectedImageIndex = 1;
                menuRoot.Nodes.Add(node);
            }
            // With no child nodes the user is told no material is defined here and nothing is
            // selected; otherwise selecting the first child raises BeforeSelect and AfterSelect,
            // which saves whatever page was open and loads this one.
            if (this.treeView.Nodes[0].Nodes.Count == 0)
            {
                MsgBox.ShowError("招标文件中未定义该结点的材料，请联系招标代理，或等待答疑文件!");
            }
            else
            {
                this.treeView.SelectedNode = this.treeView.Nodes[0].Nodes[0];
            }

            base.ShowLoad();
        }
        #endregion 加载

        #region 关闭窗体
        /// <summary>
        /// Saves the open page, then makes sure the parent document (OpenNodeName under
        /// FileCatalog) has a TBFiles row, calling SaveFile with an empty path when the count query
        /// finds none. The base class decides whether closing goes ahead.
        /// </summary>
        public override bool OnPrepareClose()
        {
            this.SaveCurrentNode();

            //生成数据库存放表
            if (TBContext.ProjectFileInfo.ExecuteToInt("select count(1) from TBFiles where RealName='" + EscapeSql(this.OpenNodeName) + "' and FileCatalog='" + EscapeSql(this.FileCatalog) + "' ") == 0)
            {
                TBContext.ProjectFileInfo.SaveFile(this.OpenNodeName, this.FileCatalog, "", "0", "");
            }
            return base.OnPrepareClose();
        }
        #endregion 关闭结点的保存

        #region 节点切换
        /// <summary>
        /// Shows the chosen document. The node's type and catalogue are resolved, GetDocPath looks
        /// for a PDF or Word file first and GetHTMLPath for an HTML page second; a non-HTML result
        /// goes to ShowPDF in the document pane, while an HTML result is navigated to in the
        /// browser and finished by webBrowser_DocumentCompleted. RefreshPage and ConvertToPDF call
        /// this directly as well as the tree.
        /// </summary>
        protected virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Closes whatever the PDF pane shows before both panes are hidden.
            if (this.fileShowCtl1 != null)
            {
                this.fileShowCtl1.CloseFile();
            }

            this.webBrowser.Visible = false;
            this.panelDoc.Visible = false;
            

            ShowOpaqueLayer(this.mainPanel, 125, true);
            // Lets the overlay and the hidden panes paint before the database and file lookups
            // below hold the UI thread.
            Application.DoEvents();
            this.webBrowser.Url = null;
            // The root node has no Tag, so selecting it only hides the overlay; ConvertToPDF
            // relies on this when it selects the root first.
            if (e.Node.Tag == null)
            {
                HideOpaqueLayer();
                return;
            }

             // NodeType is the text before '★' and is the stem of template file names; SubNodeName
             // is the node text and names the stored files.
             NodeType = e.Node.Tag.ToString().Split('★')[0];
             SubNodeName = this.treeView.SelectedNode.Text;
            if (this.treeView.SelectedNode.Tag.ToString().Split('★').Length > 1)
            {
                NodeFileCatalog =this.treeView.SelectedNode.Tag.ToString().Split('★')[1];
            }
          
            #region 显示节点的页面
            string tmpFile = TBContext.TemplateTmpPath;

            // Bindings recorded for the previous page are dropped, so page-mode saving only
            // restores ids from the page about to load.
            FillCtrlValues = new Hashtable();

            // Catalogue lookup when the Tag has no '★' part: NetZiLiao CLMC by CLBM, then
            // TBFileForm fileCatalog by Filename, then the type itself. A Tag "A5" with no match
            // in either table gives NodeFileCatalog "A5".
            if (e.Node.Tag.ToString().Split('★').Length > 1)
            {
                NodeFileCatalog = e.Node.Tag.ToString().Split('★')[1];
            }
            else
            {
                NodeFileCatalog = TBContext.ProjectFileInfo.ExecuteToString("select CLMC from NetZiLiao where CLBM = '" + EscapeSql(NodeType) + "'");
                if (NodeFileCatalog == "")
                {
                    NodeFileCatalog = TBContext.ProjectFileInfo.ExecuteToString("select fileCatalog from TBFileForm where Filename = '" + EscapeSql(NodeType) + "'");
                }
                if (string.IsNullOrEmpty(NodeFileCatalog))
                {
                    NodeFileCatalog = NodeType;
                }
            }

            // A stored PDF or Word file for the node takes precedence; an HTML page is prepared
            // only when GetDocPath returns empty.
            string docModel = GetDocPath(this.TBContext.TemplateTmpPath, SubNodeName, NodeType, NodeFileCatalog);
            if (string.IsNullOrEmpty(docModel))
            {
                docModel = GetHTMLPath(this.TBContext.TemplateTmpPath, this.treeView.SelectedNode.Text.ToString(), NodeType, NodeFileCatalog);
            }

            #region word
            // Any path not ending in htm or html goes to the document pane, including the empty
            // path GetHTMLPath returns when it found no template. The overlay is hidden here
            // because no browser completion event follows this branch.
            if (!docModel.EndsWith("htm") && !docModel.EndsWith("html"))
            {
                this.panelDoc.Visible = true;
                this.webBrowser.Visible = false;
                this.ShowPDF(docModel);
                HideOpaqueLayer();
                return;
            }

            #endregion

            if (docModel.EndsWith("htm") || docModel.EndsWith("html"))
            {
                this.webBrowser.Visible = true;
                this.panelDoc.Visible = false;
                // Navigation is asynchronous; filling, isLoadComplete and hiding the overlay
                // happen in webBrowser_DocumentCompleted once the page reports Complete.
                this.webBrowser.Url = new Uri(docModel);
            }

            #endregion
        }
        #endregion

        #endregion 窗体事件

        #region Html操作
        /// <summary>
        /// First part of the selected node's Tag, set in treeView_AfterSelect; as a file stem, "A5"
        /// makes the lookups look for A5.html or A5.doc.
        /// </summary>
        protected string NodeType = "";
        /// <summary>
        /// Opens a material picker for the current node and, when the user confirms, saves the
        /// parent record and reloads the page so RefreshHtmlData reads the new IsChoose flags. It
        /// refuses when the node's file type has a tag or is "6", when QyXinYongList is empty, or
        /// when the node type does not start with "A" and the loaded page declared no TableName.
        /// </summary>
        protected virtual void epbtnSel_Click(object sender, EventArgs e)
        {
            if (this.treeView.SelectedNode == null || this.treeView.SelectedNode.Tag == null)
            {
                return;
            }
            string nodeTag = this.treeView.SelectedNode.Tag.ToString().Split('★')[0];
            // Uses SubNodeName and NodeFileCatalog from the last treeView_AfterSelect, so the
            // check applies to the node currently shown.
            string filetype = TBContext.ProjectFileInfo.GetFileLX(SubNodeName, NodeFileCatalog, 0);

            if (!String.IsNullOrEmpty(TBContext.ProjectFileInfo.GetFileTagByFileLx(filetype))||filetype =="6")
           {
               MsgBox.ShowWarning("此结点不需要挑选，可直接导入！");
                return;
            }

            if (TBContext.ProjectFileInfo.ExecuteToInt("select count(*) from QyXinYongList") == 0)
            {
                MsgBox.ShowWarning("没有相应信息，请先点击【同步诚信库】后，再挑选相应扫描件！");
                return;
            }

            // TableName comes from the body of the last page rendered; a type starting with "A"
            // passes even when it is empty.
            if (String.IsNullOrEmpty(nodeTag) || !nodeTag.StartsWith("A"))
            {
                if (String.IsNullOrEmpty(TableName))
                {
                    MsgBox.ShowWarning("表单不需要挑选，直接填写");
                    return;
                }
            }
            BaseForm zl;
            // The picker follows the configured link base: one containing "mirror" in any case
            // uses ZhiLiaoSelector2, which is not given TagName; both receive the type code, the
            // table and the page's extra where clause.
            if (TBContext.BasicDB.ShowZhiLiaoIP.ToLower().Contains("mirror"))
            {
                zl = new ZhiLiaoSelector2();
                ((ZhiLiaoSelector2)zl).CLBM = nodeTag; ((ZhiLiaoSelector2)zl).TableName = TableName;
                ((ZhiLiaoSelector2)zl).tbwhere = tblwhere;
            }
            else
            {
                zl = new ZhiLiaoSelector();

                ((ZhiLiaoSelector)zl).CLBM = nodeTag;
                ((ZhiLiaoSelector)zl).TagName = this.treeView.SelectedNode.Text;
                ((ZhiLiaoSelector)zl).TableName = TableName;
                ((ZhiLiaoSelector)zl).tbwhere = tblwhere;
            }

            zl.TBContext = TBContext;
            // Nothing is saved or reloaded unless the picker returns OK.
            if (zl.ShowDialog() == DialogResult.OK)
            {
                TBContext.ProjectFileInfo.SaveFile(this.OpenNodeName, this.FileCatalog, "", "0", "");

                string menuType = "";

                if (this.treeView.SelectedNode.Tag.ToString().Split('★').Length > 1)
                {
                    menuType = this.treeView.SelectedNode.Tag.ToString().Split('★')[1];
                }
                else
                {
                    // Same catalogue fallback chain as treeView_AfterSelect: NetZiLiao, then
                    // TBFileForm, then the type code itself.
                    menuType = TBContext.ProjectFileInfo.ExecuteToString("select CLMC from NetZiLiao where CLBM = '" + EscapeSql(nodeTag) + "'");
                    if (menuType == "")
                    {
                        menuType = TBContext.ProjectFileInfo.ExecuteToString("select fileCatalog from TBFileForm where Filename = '" + EscapeSql(nodeTag) + "'");
                    }
                    if (string.IsNullOrEmpty(menuType))
                    {
                        menuType = nodeTag;
                    }
                }

                //加载整页面部分
                string docPath = TBContext.TemplateTmpPath;
                // The temp folder is created if missing before the HTML page is rebuilt in it.
                if (!Directory.Exists(docPath)) Directory.CreateDirectory(docPath);
                string foward = GetHTMLPath(docPath, this.treeView.SelectedNode.Text.ToString(), nodeTag, menuType);

                //初始化样式
                this.TBContext.CopyTempCtyle();
                // Setting Url reloads the page, which re-enters webBrowser_DocumentCompleted and
                // refills the fields from the updated selection.
                this.webBrowser.Url = new Uri(foward);
                
                TBContext.ProjectFileInfo.SaveFile(this.OpenNodeName, this.FileCatalog, "", "0", "");
            }
        }

        /// <summary>
        /// Asks the host shell to open the sync form as a module, named by assembly and class in
        /// the EpModule, instead of showing it here, then resets the button states. Both the sync
        /// and refresh buttons are wired to this handler.
        /// </summary>
        public virtual void btnHuiYuan_Click(object sender, EventArgs e)
        {
            EpModule module = new EpModule();
            module.ModuleCode = "M_GetHYInfo";
            module.AssemblyName_Form = "LorroLin";
            module.FullClassName_Form = "LorroLin.GetHuiYuanInfo";
            module.ModuleName = "同步诚信库";

            this.frmHomeBase.OpenCustomForm(module, null);
            SetbtnStatus();    
        }

        /// <summary>
        /// Runs before the selection moves, so edits on the page still in the browser are saved
        /// before treeView_AfterSelect replaces FillCtrlValues and the document.
        /// </summary>
        private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            this.SaveCurrentNode();
        }

        /// <summary>
        /// Leaves only the picker button visible. Without a WebServiceIP the whole button strip is
        /// hidden and the tree fills its panel.
        /// </summary>
        protected void SetbtnStatus()
        {
            btnHuiYuan.Visible = false;
            epbtnSel.Visible = true;
            epbtnRefresh.Visible = false;

            if (string.IsNullOrEmpty(this.TBContext.BasicDB.WebServiceIP))
            {
                panel3.Visible = false;
                treeView.Dock = DockStyle.Fill;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// 获得文档模板的所在的路径
        /// </summary>
        public virtual string GetHTMLPath(string tmpFile, string RealName,string NodeType,string NodeCatalogy)
        {
            // Target is temp folder plus node text plus ".html", with a doubled backslash from the
            // join collapsed: "C:\tmp\\a.html" becomes "C:\tmp\a.html". The stored project file
            // overwrites it when present and not Word; after that, the template folders, the
            // project XML and the template folders again are tried, each only while the file is
            // still missing.
            string htmlFile = tmpFile + RealName + ".html";
            htmlFile = htmlFile.Replace("\\\\", "\\");
            string desFile = TBContext.ProjectFileInfo.GetFile(RealName, NodeCatalogy, "0", true, 0);
            // A stored non-Word file is copied over the temp copy on every call, so the page shown
            // follows what the project holds rather than an older temp file.
            if (!ComFunction.IsWord(desFile) && FileOpi.Exists(desFile)) 
            {
                TBContext.FileOpi.Copy(desFile, htmlFile,true);
            }

            if (!File.Exists(htmlFile))
            {
                // Template search order under the startup folder:
                // <Area>\TbWordFile\<UseZBTempCode>\<type>.html, then
                // <Area>\TbWordFile\<type>.html, then <Area>\TBNetFileTemplate\<type>.html. This
                // copy does not overwrite.
                string tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TbWordFile\\" + TBContext.ProjectFileInfo.CurrentProject.UseZBTempCode + "\\" + NodeType + ".html";
                if (!File.Exists(tempFile))
                {
                    tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TbWordFile\\" + NodeType + ".html";
                }
                if (!File.Exists(tempFile))
                {
                    tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TBNetFileTemplate\\" + NodeType + ".html";
                }
                TBContext.FileOpi.Copy(tempFile, htmlFile, false);
            }

            #region 从项目文件中读取
            if (!File.Exists(htmlFile))
            {
                // Fallback to the project XML at PbzbPath: the first TBFileMx node whose
                // FileCatalog attribute equals the catalogue supplies its FileBase64 content.
                string cbPath = TBContext.ProjectFileInfo.PbzbPath;
                if (File.Exists(cbPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(cbPath);
                    byte[] base64 = null;
                    foreach (XmlNode curCataNode in doc.SelectNodes("/XiangMuInfo/BiaoShu/TBFileTender/TBFileMx"))
                    {
                        if (curCataNode.Attributes["FileCatalog"] != null && curCataNode.Attributes["FileCatalog"].Value == NodeCatalogy)
                        {
                            base64 = Convert.FromBase64String(curCataNode.Attributes["FileBase64"].Value);
                            break;
                        }
                    }
                    // Only content longer than two bytes that is not a Word document is written as
                    // HTML; Word content is left for GetDocPath.
                    if (base64 != null && base64.Length > 2)
                    {
                        if (!ComFunction.IsWord(base64))
                        {
                            File.WriteAllBytes(htmlFile, base64);
                        }
                    }
                }
            }
            #endregion

            #region 从模板目录下载
            // The last attempt repeats the template search with an existence check; when none of
            // the three files exists the user sees an error and the method returns an empty path.
            if (!File.Exists(htmlFile))
            {
                string tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TbWordFile\\" + TBContext.ProjectFileInfo.CurrentProject.UseZBTempCode + "\\" + NodeType + ".html";
                if (!File.Exists(tempFile))
                {
                    tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TbWordFile\\" + NodeType + ".html";
                }
                if (!File.Exists(tempFile))
                {
                    tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TBNetFileTemplate\\" + NodeType + ".html";
                }

                if (!File.Exists(tempFile))
                {
                    MsgBox.ShowError("该模板类型不存在，请与公司客服联系!");
                    return "";
                }
                File.Copy(tempFile, htmlFile);
            }
            #endregion
            return htmlFile;
        }

        /// <summary>
        /// Finds or prepares a PDF or Word file for the node, returning empty when none is found. A
        /// stored PDF wins outright; otherwise a Word file is looked for in the stored project
        /// file, then the template folders, then the project XML, in that order.
        /// </summary>
        public virtual string GetDocPath(string tmpFile, string RealName, string NodeType, string NodeCatalogy)
        {
            string docFile = TBContext.ProjectFileInfo.GetPDFFile(RealName, NodeCatalogy);
            if (FileOpi.Exists(docFile))
            {
                return docFile;
            }
            // Default target is <temp><node>.doc; a stored Word file keeps the suffix GetDocprefx
            // reports for it instead.
            docFile = tmpFile + RealName + ".doc";
            string desFile = TBContext.ProjectFileInfo.GetFile(RealName, NodeCatalogy, "0", true, 0);
            if (ComFunction.IsWord(desFile))
            {
                docFile = tmpFile + RealName + ComFunction.GetDocprefx(desFile);
                // The stored file is moved, not copied, into the temp folder.
                FileOpi.Move(desFile, docFile);
            }

            if (!File.Exists(docFile))
            {
                // Same three template folders as GetHTMLPath, here looking for <type>.doc.
                string tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TbWordFile\\" + TBContext.ProjectFileInfo.CurrentProject.UseZBTempCode + "\\" + NodeType + ".doc";
                if (!File.Exists(tempFile))
                {
                    tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TbWordFile\\" + NodeType + ".doc";
                }
                if (!File.Exists(tempFile))
                {
                    tempFile = Application.StartupPath + "\\" + TBContext.Area + "\\TBNetFileTemplate\\" + NodeType + ".doc";
                }

                //如果文档模板存在，则复制到一级目录
                if (File.Exists(tempFile))
                {
                    File.Copy(tempFile, docFile);
                }
            }

            #region 从项目文件中读取
            if (!File.Exists(docFile))
            {
                string cbPath = TBContext.ProjectFileInfo.PbzbPath;
                if (File.Exists(cbPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(cbPath);
                    byte[] base64 = null;
                    foreach (XmlNode curCataNode in doc.SelectNodes("/XiangMuInfo/BiaoShu/TBFileTender/TBFileMx"))
                    {
                        if (curCataNode.Attributes["FileCatalog"] != null && curCataNode.Attributes["FileCatalog"].Value == NodeCatalogy)
                        {
                            base64 = Convert.FromBase64String(curCataNode.Attributes["FileBase64"].Value);
                            break;
                        }
                    }
                    // Only Word bytes are written to the .doc target; anything else leaves it
                    // missing and the method returns empty.
                    if (ComFunction.IsWord(base64))
                    {
                        File.WriteAllBytes(docFile, base64);
                    }
                }
            }
            #endregion

            if (!File.Exists(docFile))
            {
                return "";
            }
            return docFile;
        }

        /// <summary>
        /// Returns the stored PDF of the parent document. The temp file
        /// &lt;temp&gt;&lt;OpenNodeName&gt;.pdf, the same path ConvertToPDF merges into, is deleted
        /// before the stored path is looked up. Both failure cases warn and return empty.
        /// </summary>
        public override string GetPDFPath()
        {
            string pdfPath = TBContext.TemplateTmpPath + this.OpenNodeName + ".pdf";
            if (this.TBContext.ProjectFileInfo.PDFIsGen(this.OpenNodeName, this.FileCatalog) == false)
            {
                MsgBox.ShowWarning("PDF还未生成，请重新生成PDF文件");
                return "";
            }

            FileOpi.Delete(pdfPath);
            pdfPath = TBContext.ProjectFileInfo.GetPDFFile(this.OpenNodeName, this.FileCatalog);
            if (string.IsNullOrEmpty(pdfPath))
            {
                MsgBox.ShowWarning("PDF还未生成，请重新生成PDF文件");
                return "";
            }

            return pdfPath;
        }

        /// <summary>
        /// Completes an HTML page: fills it through RefreshHtmlData and the project's extra keys,
        /// then runs the page's own scripts and hides the overlay. Only the event for the browser's
        /// current Url is processed.
        /// </summary>
        protected virtual void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Events for other URLs, such as frames or an earlier page, and events while the
            // browser is hidden outside generation, only mark loading as done so ConvertToPDF's
            // wait can end.
            this.isLoadComplete = false;

            //判断是否是返回了上级的路径，则返回
            if (e.Url.ToString() != this.webBrowser.Url.ToString() || ((!this.webBrowser.Visible) && (!this.IsOnGen)))
            {
                this.isLoadComplete = true;
                return;
            }

           
            // Until the document reports Complete nothing is filled and isLoadComplete stays
            // false.
            if (this.webBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                return;
            }

            try
            {

                // The browser is hidden while the DOM is rewritten and shown again only when
                // filling succeeds.
                this.webBrowser.Visible = false;

                this.isWebLoadError = false;
                this.RefreshHtmlData(this.webBrowser.Document);

                // Each KeyName/KeyValue pair of the project's extra information fills every
                // element named "sys_<KeyName>", after RefreshHtmlData has set the fixed project
                // fields.
                DataView dv1 = TBContext.ProjectFileInfo.GetProjectInforEx();
              
                foreach (DataRowView row in dv1)
                {
                    ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_" + row["KeyName"].ToString(), row["KeyValue"].ToString(),false);
                }
                this.webBrowser.Visible = true;
            }
            catch (Exception ecc)
            {
                // The error flag is read by ConvertToPDF for this node; the page scripts below are
                // not run on this path.
                this.isWebLoadError = true;
                Golobal.Log.Error("显示Html数据出错", ecc);
                MsgBox.ShowError(ecc.ToString());
                this.HideOpaqueLayer();
                return;
            }

            // The page scripts run only after all values are in place; AddHeightList is skipped
            // while printing.
            this.webBrowser.Document.InvokeScript("InitPage");
            //单击增加显示编辑框
            if (!this.isOnPrint)
            {
                this.webBrowser.Document.InvokeScript("AddHeightList");
            }
            this.webBrowser.Document.InvokeScript("clearOperBtn");

            this.isLoadComplete = true;
            this.HideOpaqueLayer();

        }

        /// <summary>
        /// Body attribute TableName of the last page filled; empty means the page is not bound to a
        /// table. epbtnSel_Click uses it to decide whether picking applies.
        /// </summary>
        protected string TableName = "";
        /// <summary>
        /// Body attribute "where" of the last page with " and " prepended, e.g. where="Type='A1'"
        /// gives " and Type='A1'". It is appended to the root query and handed to the picker.
        /// </summary>
        protected string tblwhere = "";
        /// <summary>
        /// 刷新数据
        /// </summary>
        protected virtual void RefreshHtmlData(HtmlDocument htmldoc)
        {
            // Progress is shown only for interactive loading; during generation IsOnGen suppresses
            // it.
            if (!this.IsOnGen)
            {
                //进度条提示打开开始
                TBContext.FireInitProcessBar("正在加载页面", 0, 100, ProcessEventArgs.SowType.Image);
                TBContext.FireDoProcess("正在加载页面...", 40);
            }

            // Filling runs in stages: fixed sys_ project fields, the bidder name, then, when the
            // body names a TableName, root rows are cloned into Repeat regions and every "@"
            // value, href and inner HTML is replaced through GetCellValue, with each binding
            // recorded for saving.
            this.allFields.Clear();
            // The mshtml document is used for cloning, id rewriting and node removal, which
            // HtmlDocument does not offer.
            mshtml.HTMLDocument docHtml = htmldoc.DomDocument as mshtml.HTMLDocument;

            ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_ProjectName", TBContext.ProjectFileInfo.CurrentProject.XiangMuMC, false);
            ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_ProjectNo", TBContext.ProjectFileInfo.CurrentProject.GCBH, false);
            ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_ZBRName", TBContext.ProjectFileInfo.CurrentProject.ZBDL, true);
            ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_JSDW", TBContext.ProjectFileInfo.CurrentProject.JSDW, false);
            ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_BiaoDuanName", TBContext.ProjectFileInfo.CurrentProject.GCMC, false);

            #region 投标单位

            // The bidder name is cached on TBContext. When it is empty or "none" the CA
            // certificate is asked for its unit name; an empty answer stores "none", so the lookup
            // runs again on every fill, and any exception is ignored, leaving the value as it was.
            if (string.IsNullOrEmpty(TBContext.TBDW) || TBContext.TBDW == "none")
            {
                try
                {
                    ZtbCaExternalProxy proxy = new ZtbCaExternalProxy();
                    CaCerInfo info = proxy.GetCertInfo(TBContext.BasicDB.Bid_CAType, TBContext.BasicDB.Bid_KeyType, "GetCertUnitName", null);
                    TBContext.TBDW = info.CertUnitName;
                    if (string.IsNullOrEmpty(TBContext.TBDW))
                    {
                        TBContext.TBDW = "none";
                    }
                }
                catch { }
            }

            // A bidder name stored on the project takes precedence over the certificate's unit
            // name.
            if (string.IsNullOrEmpty(TBContext.ProjectFileInfo.CurrentProject.TBDW))
            {
                ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_TBDW", TBContext.TBDW, false);
            }
            else
            { 
                ComFunction.SetHtmlValueMult(this.webBrowser.Document, "sys_TBDW", TBContext.ProjectFileInfo.CurrentProject.TBDW, false);
            }


            #endregion

            // Without a TableName the page has only the fixed fields; progress ends and the table
            // stages are skipped.
            TableName = htmldoc.Body.GetAttribute("TableName");
            if (String.IsNullOrEmpty(TableName))
            {
                if (!this.IsOnGen)
                {
                     TBContext.FireProcessEnd();
                }
                return;
            }
            string Itemwhere = "";

            tblwhere = htmldoc.Body.GetAttribute("where");
            if (!String.IsNullOrEmpty(tblwhere))
            {
                tblwhere = " and " + tblwhere;
            }

            // Itemwhere falls back to the table where clause, so with no Itemwhere both item
            // queries use the same filter as the root query.
            Itemwhere = htmldoc.Body.GetAttribute("Itemwhere");
            if (!String.IsNullOrEmpty(Itemwhere))
            {
                Itemwhere = " and " + Itemwhere;
            }
            else
            {
                Itemwhere = tblwhere;
            }
            // Three views over the same table: root records (IsNode=0), their chosen type rows
            // (IsNode=1) and the file rows (IsNode=2) whose Type is among the chosen ones. Table
            // name and clauses come straight from the page body.
            rootdv = TBContext.ProjectFileInfo.ExecuteDataView("select * from " + TableName + " where IsChoose=true and IsNode=0" + tblwhere);
            zhengItemdv = TBContext.ProjectFileInfo.ExecuteDataView("select id, Guid,Type,mc from " + TableName + " where IsChoose=true and IsNode=1" + Itemwhere);
            PicItemdv = TBContext.ProjectFileInfo.ExecuteDataView("select  id,Type,FileID,Guid from " + TableName + " where IsNode=2 and Type in (select Type from " + TableName + " where IsChoose=true and IsNode=1)" + Itemwhere);

            // Collects Repeat templates to clone per root row. A div with dataindex other than
            // empty or "0" is a clone from an earlier fill and is removed, so filling again does
            // not duplicate rows; the original, with dataindex empty or "0", is kept as the
            // template.
            ArrayList reList = new ArrayList();
            //晴空重复的数据

            foreach (IHTMLElement ss in docHtml.getElementsByTagName("div"))
            {
                object dic = ss.getAttribute("myType", 0);

                object dataid = ss.getAttribute("dataindex", 0);
                if (dic != null && dic.ToString() == "Repeat")
                {
                    if (dataid != null && dataid.ToString() != "" && dataid.ToString() != "0")
                    {
                        IHTMLDOMNode thdom = ss as IHTMLDOMNode;
                        thdom.parentNode.removeChild(thdom);
                    }
                    else
                    {
                        reList.Add(ss);
                    }

                }
            }

            //晴空重复的数据
            foreach (IHTMLElement ss in docHtml.getElementsByTagName("tr"))
            {
                object dic = ss.getAttribute("myType", 0);

                object dataid = ss.getAttribute("dataindex", 0);
                object where = ss.getAttribute("where", 0);
                if (dic != null && dic.ToString() == "Repeat")
                {
                    // Repeat rows with a where attribute belong to child tables and are left for
                    // the per-element pass below.
                    if (where == null || where.ToString() == "")
                    {
                        if (dataid != null && dataid.ToString() != "" && dataid.ToString() != "0")
                        {
                            IHTMLDOMNode thdom = ss as IHTMLDOMNode;
                            thdom.parentNode.removeChild(thdom);
                        }
                        else
                        {
                            reList.Add(ss);
                        }
                    }
                }
            }

            //处理固定区域的自动赋值
            foreach (IHTMLElement theDom in reList)
            {
                // Only regions bound to "root" repeat per root row. The original stays as row 0
                // and is not renamed; each further row j gets a deep clone whose input, select,
                // textarea, a and tr ids end in [j], appended after the parent's existing
                // children. Example: 3 root rows give the original plus clones suffixed [1] and
                // [2].
                object dic = theDom.getAttribute("bind", 0);

                if (dic != null && dic.ToString() == "root")
                {
                    for (int j = 1; j < rootdv.Count; j++)
                    {
                        IHTMLDOMNode eel = theDom as IHTMLDOMNode;
                        IHTMLDOMNode cloneRepeat = (IHTMLDOMNode)eel.cloneNode(true);
                        IHTMLElement theCloneRepeat = cloneRepeat as IHTMLElement;
                        string arrID = theCloneRepeat.getAttribute("ID", 0).ToString();
                        theCloneRepeat.setAttribute("dataIndex", j.ToString(), 1);

                        //替换子控件的ID
                        foreach (IHTMLElement div1 in theCloneRepeat.all as IHTMLElementCollection)
                        {
                            string typeName = div1.tagName.ToLower();
                            if (typeName == "input" || typeName == "select" || typeName == "textarea" || typeName == "a" || typeName == "tr")
                            {
                                if (div1.getAttribute("ID", 0) != null)
                                {
                                    string ctrlID = div1.getAttribute("ID", 0).ToString();
                                    div1.removeAttribute("id", 1);
                                    div1.setAttribute("id", ctrlID + "[" + j.ToString() + "]");
                                }
                            }
                        }

                        // With autoseparatepage="true" a paragraph of class newPage is appended
                        // before each clone.
                        object applyseperate = theDom.getAttribute("autoseparatepage", 0);
                        if (applyseperate != null && applyseperate.ToString().Equals("true"))
                        {
                            IHTMLElement div1 = docHtml.createElement("p");
                            div1.setAttribute("class", "newPage", 1);
                            div1.innerHTML = "&nbsp;";
                            eel.parentNode.appendChild(div1 as IHTMLDOMNode);
                        }

                        eel.parentNode.appendChild(cloneRepeat);
                    }
                }
            }

            ArrayList alreadyList = new ArrayList();
            //赋值
           
            foreach (System.Windows.Forms.HtmlElement dv1 in htmldoc.All)
            {
                string id = dv1.Id;
                if (!String.IsNullOrEmpty(id) && !alreadyList.Contains(id))
                {
                    int currentRowIndex = 0;
                    // Row index comes from the first [n] in the id: "Name[2]" and "Name[2][1]"
                    // give 2, and an id with no suffix gives 0, so the un-cloned originals read
                    // root row 0.
                    if (!int.TryParse(new Regex("\\[\\d*\\]").Match(id).Value.TrimEnd(']').TrimStart('['), out currentRowIndex))
                    {
                        currentRowIndex = 0;
                    }
                  
                    // A Repeat element not bound to root is a child-table region: its where
                    // attribute is filled from the current root row, the table named by bind is
                    // queried, and the element is repeated once per result row. Clones left from
                    // earlier fills are skipped.
                    if (dv1.GetAttribute("mytype") == "Repeat" && !id.StartsWith("root"))
                    {

                        object dataid = dv1.GetAttribute("dataindex");
                        if (dataid != null && dataid.ToString() != "" && dataid.ToString() != "0")
                        {
                            continue;
                        }


                        string bindNode = dv1.GetAttribute("bind");

                        string where = dv1.GetAttribute("where");

                        // Each "@Column" token in the where text becomes that column of the
                        // current root row; the Url column is skipped because GetCellValue builds
                        // a link for it rather than returning the stored value.
                        foreach (DataColumn col in this.rootdv.Table.Columns)
                        {
                            //排除Url字段
                            if (col.ColumnName.ToLower() == "url")
                                continue;
                            where = where.Replace("@" + col.ColumnName, GetCellValue(rootdv, zhengItemdv, currentRowIndex, "@root." + col.ColumnName));
                        }
                        // An empty clause becomes " 1=1 " so the DanWeiGuid clause can be appended
                        // with " and ". For every table other than QyXinYongList, child rows are
                        // limited to the root row's DanWeiGuid.
                        if (string.IsNullOrEmpty(where))
                        {
                            where = " 1=1 ";
                        }
                        //非会员库，加入单位Guid限制
                        if (!TableName.Equals("QyXinYongList", StringComparison.CurrentCultureIgnoreCase))
                        {
                            where += " and DanWeiGuid='" + EscapeSql(GetCellValue(rootdv, zhengItemdv, currentRowIndex, "@root.DanWeiGuid")) + "'";
                        }
                        DataView dv = TBContext.ProjectFileInfo.ExecuteDataView("select * from " + bindNode + " where " + where);

                        IHTMLElement currentIElement = docHtml.getElementById(id);
                        // Earlier clones among the region's siblings are removed; i is stepped
                        // back after each removal because the children collection shrinks in
                        // place.
                        IHTMLElementCollection currentColsetion = currentIElement.parentElement.children as IHTMLElementCollection;
                        //删除之前可能的存在的同id的tr
                        for (int i = 0; i < currentColsetion.length; i++)
                        {
                            IHTMLElement rrrrrrrrrr = currentColsetion.item(i) as IHTMLElement;
                            object objectID = rrrrrrrrrr.getAttribute("dataindex", 0);
                            if (objectID != null && objectID.ToString() != "" && objectID.ToString() != "0")
                            {
                                IHTMLDOMNode thdom = rrrrrrrrrr as IHTMLDOMNode;
                                thdom.parentNode.removeChild(thdom);
                                i--;
                            }
                        }

                       

                        IHTMLDOMNode ss = null;
                        // A pristine copy is taken before the original's ids are rewritten, so
                        // every later clone starts from the template ids.
                        if (dv.Count > 1)
                        {
                            ss = ((IHTMLDOMNode)currentIElement).cloneNode(true);
                        }
                        // Row 0 reuses the original element; rows 1 and up are clones of the
                        // pristine copy, appended to the parent after their ids are set. Child ids
                        // become base[root][child] with any earlier suffix dropped: root row 1
                        // with three child rows gives "x[1][0]", "x[1][1]" and "x[1][2]".
                        for (int i = 0; i < dv.Count; i++)
                        {
                            IHTMLDOMNode ee = currentIElement as IHTMLDOMNode;
                            IHTMLElement eel = ee as IHTMLElement;
                            IHTMLDOMNode rooteel = null;
                            if (i > 0)
                            {
                                rooteel = ss.cloneNode(true);
                                eel = rooteel as IHTMLElement;
                            }
                            string arrID = eel.getAttribute("ID", 0).ToString();
                            eel.setAttribute("dataIndex", i.ToString(), 1);

                            //替换子控件的ID
                            foreach (IHTMLElement div1 in eel.all as IHTMLElementCollection)
                            {
                                string typeName = div1.tagName.ToLower();
                                if (typeName == "input" || typeName == "select" || typeName == "textarea" || typeName == "a" || typeName == "tr")
                                {
                                    if (div1.getAttribute("ID", 0) != null)
                                    {
                                        string ctrlID = div1.getAttribute("ID", 0).ToString();
                                        if (ctrlID.Contains("["))
                                        {
                                            ctrlID = ctrlID.Substring(0, ctrlID.IndexOf("["));
                                        }
                                        div1.removeAttribute("id", 1);
                                        string nwid = ctrlID + "[" + currentRowIndex + "][" + i + "]";
                                        div1.setAttribute("id", nwid);
                                        // Each renamed element is filled from row i of the child
                                        // result, not from rootdv.
                                        FillIHtmlElement(nwid, dv, i, div1);
                                    }
                                }
                            }
                            if (i > 0)
                            {
                                ee.parentNode.appendChild(rooteel);
                            }
                        }

                        // With no child rows the template stays, its child ids get [0] and filling
                        // uses a null table, so every "@" binding inside becomes empty text.
                        if (dv.Count == 0)
                        {
                            //替换子控件的ID
                            foreach (IHTMLElement div1 in ((((IHTMLDOMNode)currentIElement) as IHTMLElement).all as IHTMLElementCollection))
                            {
                                string typeName = div1.tagName.ToLower();
                                if (typeName == "input" || typeName == "select" || typeName == "textarea" || typeName == "a" || typeName == "tr")
                                {
                                    if (div1.getAttribute("ID", 0) != null)
                                    {
                                        string ctrlID = div1.getAttribute("ID", 0).ToString();
                                        div1.removeAttribute("id", 1);
                                        div1.setAttribute("id", ctrlID + "[0]");
                                        FillIHtmlElement(id, null, 0, div1);
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        // Ordinary element: a value starting with "@", an href containing "@" and
                        // inner HTML starting with "@" are each replaced through GetCellValue for
                        // this element's root row and recorded in allFields and FillCtrlValues,
                        // e.g. value "@root.MC" adds "value:@root.MC;".
                        string val = dv1.GetAttribute("value");
                        if (!string.IsNullOrEmpty(val) && val.StartsWith("@"))
                        {
                            string currentval = GetCellValue(rootdv, zhengItemdv, currentRowIndex, val);
                            dv1.SetAttribute("value", currentval);
                            if (!allFields.ContainsKey(id))
                            {
                                allFields.Add(id, val);
                            }
                            if (!this.FillCtrlValues.ContainsKey(id))
                            {
                                this.FillCtrlValues.Add(id, "");
                            }
                            string cur = this.FillCtrlValues[id].ToString();
                            cur = cur + "value:" + val + ";";
                            this.FillCtrlValues[id] = cur;
                        }
                        val = dv1.GetAttribute("href");
                        // Only the part from the first "@" is the binding, so any prefix before it
                        // is dropped. The computed link may hold several URLs:
                        // ComFunction.SeparateUrl splits them, an extra anchor labelled with its
                        // number and a space span are appended to the parent for each URL after
                        // the first, and the element itself keeps the first URL.
                        if (!string.IsNullOrEmpty(val) && val.Contains("@"))
                        {
                            val = val.Substring(val.IndexOf("@"));
                            string currentval = GetCellValue(rootdv, zhengItemdv, currentRowIndex, val);

                            Collection<string> lstURL = ComFunction.SeparateUrl(currentval);
                            for (int i = 1; i < lstURL.Count; i++)
                            {
                                IHTMLDOMNode rRR = docHtml.getElementById(dv1.Id) as IHTMLDOMNode;

                                IHTMLDOMNode cloneRepeat = rRR.cloneNode(true);



                                ((HTMLAnchorElementClass)cloneRepeat).IHTMLElement_innerText = "链接" + i.ToString();
                                ((HTMLAnchorElementClass)cloneRepeat).href = lstURL[i];
                                rRR.parentNode.appendChild(cloneRepeat);

                                IHTMLElement dom1 = docHtml.createElement("span");
                                dom1.innerText = " ";
                                rRR.parentNode.appendChild(dom1 as IHTMLDOMNode);


                            }
                            if (lstURL.Count > 0)
                            {
                                currentval = lstURL[0];
                            }


                            dv1.SetAttribute("href", currentval);
                            if(currentval.Contains("javascript"))
                            {
                                dv1.SetAttribute("target", "_self");
                            }
                            if (!allFields.ContainsKey(id))
                            {
                                allFields.Add(id, val);
                            }
                            if (!this.FillCtrlValues.ContainsKey(id))
                            {
                                this.FillCtrlValues.Add(id, "");
                            }
                            string cur = this.FillCtrlValues[id].ToString();
                            cur = cur + "href:" + val + ";";
                            this.FillCtrlValues[id] = cur;
                        }
                        val = dv1.InnerHtml;
                        if (!string.IsNullOrEmpty(val) && val.StartsWith("@"))
                        {
                            string currentval = GetCellValue(rootdv, zhengItemdv, currentRowIndex, val);

                            dv1.InnerHtml = currentval;
                            if (!allFields.ContainsKey(id))
                            {
                                allFields.Add(id, val);
                            }
                            if (!this.FillCtrlValues.ContainsKey(id))
                            {
                                this.FillCtrlValues.Add(id, "");
                            }
                            string cur = this.FillCtrlValues[id].ToString();
                            cur = cur + "InnerHtml:" + val + ";";
                            this.FillCtrlValues[id] = cur;

                        }
                    }
                }
            }
           
            if (!this.IsOnGen)
            {
                TBContext.FireProcessEnd();
            }

        }

        protected void FillIHtmlElement(string itemID, DataView ChildTbl, int index, IHTMLElement item)
        {
            object attribute = item.getAttribute("value", 0);
            string value = attribute == null ? "" : attribute.ToString();
            if (!string.IsNullOrEmpty(value) && value.StartsWith("@"))
            {
                string currentval = GetCellValue(ChildTbl, zhengItemdv, index, value);
                item.setAttribute("value", currentval, 1);
                if (!allFields.ContainsKey(itemID))
                {
                    allFields.Add(itemID, value);
                }
                if (!this.FillCtrlValues.ContainsKey(item.id))
                {
                    this.FillCtrlValues.Add(item.id, "");
                }
                string cur = this.FillCtrlValues[item.id].ToString();
                cur = cur + "value:" + value + ";";
                this.FillCtrlValues[item.id] = cur;

            }
            attribute = item.getAttribute("href", 0);
            value = attribute == null ? "" : attribute.ToString();
            if (!string.IsNullOrEmpty(value) && value.Contains("@"))
            {
                value = value.Substring(value.IndexOf("@"));
                string currentval = GetCellValue(ChildTbl, zhengItemdv, index, value);
                item.setAttribute("href", currentval, 1);
                if (!allFields.ContainsKey(itemID))
                {
                    allFields.Add(itemID, value);
                }
                if (!this.FillCtrlValues.ContainsKey(item.id))
                {
                    this.FillCtrlValues.Add(item.id, "");
                }
                string cur = this.FillCtrlValues[item.id].ToString();
                cur = cur + "href:" + value + ";";
                this.FillCtrlValues[item.id] = cur;
            }
            string innerHtml = item.innerHTML;
            if (!string.IsNullOrEmpty(innerHtml) && innerHtml.StartsWith("@"))
            {
                string currentval = GetCellValue(ChildTbl, zhengItemdv, index, innerHtml);

                item.innerHTML = currentval;
                if (!allFields.ContainsKey(item.id))
                {
                    allFields.Add(item.id, innerHtml);
                }
                if (!this.FillCtrlValues.ContainsKey(item.id))
                {
                    this.FillCtrlValues.Add(item.id, "");
                }
                string cur = this.FillCtrlValues[item.id].ToString();
                cur = cur + "InnerHtml:" + innerHtml + ";";
                this.FillCtrlValues[item.id] = cur;
            }
        }

        /// <summary>
        /// 保存当前节点操作
        /// </summary>
        protected virtual bool SaveCurrentNode()
        {
            // Writes the current page's edits back and reports whether anything was saved: false
            // when no node or document is loaded, true after a page-mode save or an exception,
            // otherwise whether any table value changed. Called from BeforeSelect and
            // OnPrepareClose.
            if (this.treeView.SelectedNode == null || this.treeView.SelectedNode.Tag == null)
            {
                return false;
            }
            if (webBrowser == null || webBrowser.Document == null || webBrowser.Document.Body == null || webBrowser.Url.ToString() == "about:blank")
            {
                return false;
            }

            string nodeTag = this.treeView.SelectedNode.Tag.ToString().Split('★')[0];

            TBContext.FireInitProcessBar("正在保存数据", 0, 100, ProcessEventArgs.SowType.Image);
            TBContext.FireDoProcess("正在保存数据...", 20);

            HtmlDocument htmldoc = this.webBrowser.Document;
            // The body's savemode picks the strategy: "page" stores the whole HTML as the node's
            // file; anything else, including a missing attribute, writes field values back to
            // their tables.
            string saveMode = htmldoc.Body.GetAttribute("savemode");
            if (string.IsNullOrEmpty(saveMode))
            {
                saveMode = "table";
            }
            if (saveMode == "page")
            {
                string menuType = "";
      
                // When the Tag has a catalogue part, the node text replaces the type as the file
                // name; otherwise the lookup chain mirrors treeView_AfterSelect except that its
                // last fallback uses the whole Tag as catalogue.
                if (this.treeView.SelectedNode.Tag.ToString().Split('★').Length > 1)
                {
                    menuType = this.treeView.SelectedNode.Tag.ToString().Split('★')[1];
                    nodeTag = this.treeView.SelectedNode.Text;
                    
                }
                else
                {
                    menuType = TBContext.ProjectFileInfo.ExecuteToString("select CLMC from NetZiLiao where CLBM = '" + EscapeSql(nodeTag) + "'");
                    if (menuType == "")
                    {
                        menuType = TBContext.ProjectFileInfo.ExecuteToString("select fileCatalog from TBFileForm where Filename = '" + EscapeSql(nodeTag) + "'");
                    }

                    if (string.IsNullOrEmpty(menuType))
                    {
                        menuType = this.treeView.SelectedNode.Tag.ToString();
                        nodeTag = this.treeView.SelectedNode.Text;
                    }
                }

                string docPath = TBContext.TemplateTmpPath;
                string SaveFilePath = docPath + Guid.NewGuid().ToString() + ".html";
                // Each filled element gets its binding text back from FillCtrlValues, so the
                // stored page holds "@" placeholders rather than this row's values and can be
                // filled again on the next load. Example: "value:@root.MC;href:@root.Url;" sets
                // value to "@root.MC" and href to "@root.Url"; InnerHtml entries are restored as
                // inner text.
                foreach (string ss in this.FillCtrlValues.Keys)
                {
                    string[] cs = this.FillCtrlValues[ss].ToString().Split(new char[] { ';' });
                    foreach (string cc in cs)
                    {
                        if (!string.IsNullOrEmpty(cc))
                        {
                            string att = cc.Split(':')[0];
                            string attValue = cc.Split(':')[1];
                            HtmlElement dom = webBrowser.Document.GetElementById(ss);
                            if (dom != null)
                            {
                                if (att == "InnerHtml")
                                {
                                    dom.InnerText = attValue;
                                }
                                else
                                {
                                    dom.SetAttribute(att, attValue);
                                }
                            }
                        }
                    }
                }

                // The saved file is a fresh UTF-8 page: a fixed doctype, a head linking form.css,
                // form_print.css and the two scripts by relative path, then the live body's outer
                // HTML.
                webBrowser.Document.Encoding = "utf-8";
                StringBuilder sPageContent = new StringBuilder();
                sPageContent.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3c.org/TR/1999/REC-html401-19991224/loose.dtd\">\r\n");
                sPageContent.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");
                sPageContent.Append("<head id=\"ctl00_Head1\">\r\n");
                sPageContent.Append("    <meta content=\"text/html; charset=utf-8\" http-equiv=\"Content-Type\">\r\n");
                sPageContent.Append("    <link type=\"text/css\" href=\"form.css\" rel=\"stylesheet\" media=\"screen\" />\r\n");
                sPageContent.Append("    <link type=\"text/css\" href=\"form_print.css\" rel=\"stylesheet\" media=\"print\"/>\r\n");
                sPageContent.Append("    <script type=\"text/javascript\" src=\"dtPicker/WdatePicker.js\"></script>\r\n");
                sPageContent.Append("    <script type=\"text/javascript\" src=\"form.js\"></script>\r\n");
                sPageContent.Append("</head>\r\n");

                string body = webBrowser.Document.Body.OuterHtml;
                // Every NumCtrlBar span is cut out, one match at a time, until no match remains.
                Match m = Regex.Match(body, @"<SPAN id=NumCtrlBar>[\s\S]*?</SPAN>");
                while (!string.IsNullOrEmpty(m.Value))
                {
                    int pos = body.IndexOf(m.Value);
                    string sss1 = body.Substring(0, pos);
                    string sss2 = body.Substring(pos + m.Value.Length);
                    body = sss1 + sss2;
                    m = Regex.Match(body, @"<SPAN id=NumCtrlBar>[\s\S]*?</SPAN>");
                }

                // The date picker's block is cut from the "<DIV" before "DatePicker.htm" through
                // the following "</DIV>"; 6 is that closing tag's length. Example: "<DIV" at 100
                // and "</DIV>" at 180 remove 86 characters.
                int pos2 = body.IndexOf("DatePicker.htm");
                if (pos2 > 0)
                {
                    int firstPos = body.LastIndexOf("<DIV", pos2);
                    int lastPos = body.IndexOf("</DIV>", pos2);
                    string needToRemove = body.Substring(firstPos, lastPos - firstPos + 6);
                    body = body.Replace(needToRemove, "");
                }
                sPageContent.Append(body);

                // A GUID file name with CreateNew gives each save its own file; SaveFile stores
                // the content under the node and catalogue, the temp file is deleted, and the
                // parent record is saved again.
                FileStream stream = new FileStream(SaveFilePath, FileMode.CreateNew, FileAccess.Write);
                byte[] iby = Encoding.UTF8.GetBytes(sPageContent.ToString());
                stream.Write(iby, 0, iby.Length);
                stream.Close();
                TBContext.ProjectFileInfo.SaveFile(nodeTag, menuType, SaveFilePath, "0", "");

                File.Delete(SaveFilePath);
                
                TBContext.ProjectFileInfo.SaveFile(this.OpenNodeName, this.FileCatalog, "", "0", "");

                TBContext.FireProcessEnd();
                return true;
            }

            try
            {
                // Table mode: ids are visited in document order and only those recorded in
                // allFields are written. Root fields go through a CommonDataRow per root row,
                // "@projectinfor" fields through a direct update, and child-table fields through
                // an update by ID.
                string TableName = htmldoc.Body.GetAttribute("TableName");
                //获取网页中的所有的节点


                ArrayList theAll = ComFunction.GetHtmlAllElemnts(htmldoc);
                // Nothing can be saved without root rows from the last fill.
                if (this.rootdv == null || this.rootdv.Count == 0)
                {
                    TBContext.FireProcessEnd();
                    return false;
                }
               
                CommonDataRow cdr = null;
                int preRowIndex = -1;
                string where = "";
                bool needUpdate = false;
                #region 填充
                foreach (string ss in theAll)
                {
                    if (allFields.ContainsKey(ss))
                    {
                        string binding = allFields[ss];
                        int currentRowIndex = 0;
                        if (!int.TryParse(new Regex("\\[\\d*\\]").Match(ss).Value.TrimEnd(']').TrimStart('['), out currentRowIndex))
                        {
                            currentRowIndex = 0;
                        }
                        // A change of row index flushes the open CommonDataRow and opens one keyed
                        // on rootdv[row]["ID"].
                        if (currentRowIndex != preRowIndex)
                        {
                            if (cdr != null)
                            {
                                //先把之前的数据保存一下
                                cdr.Update();
                            }
                            cdr = TBContext.ProjectFileInfo.GetCommonDataRow(TableName);
                            cdr.R_KeyField.FieldValue = this.rootdv[currentRowIndex]["ID"];
                            cdr.Init();
                        }
                        // Root column: the page value is compared with the row's current value and
                        // written only when different, which also sets needUpdate.
                        if (binding.StartsWith("@root"))
                        {
                            object ttt=cdr[binding.Substring("@root.".Length)];
                          
                            string value = ComFunction.GetHtmlValue(htmldoc, ss);
                            if (ttt == null || ttt.ToString() != value)
                            {
                                cdr[binding.Substring("@root.".Length)] = ComFunction.GetHtmlValue(htmldoc, ss);
                                needUpdate = true;
                            }
                        }
                        else if (binding.StartsWith("@projectinfor"))
                        {
                            // Project fields are written at once with quotes doubled; the pending
                            // root row is flushed first and cdr dropped.
                            if (cdr != null&&needUpdate)
                            {
                                //先把之前的数据保存一下
                                cdr.Update();
                            }
                            string expro = "update projectinfor set " + binding.Substring("@projectinfor.".Length) + "='" + ComFunction.GetHtmlValue(htmldoc, ss).Replace("'", "''") + "'";
                            TBContext.ProjectFileInfo.ExecuteNonQuery(expro);
                            cdr = null;
                        }
                        else
                        {
                            // Child fields need two indexes, "[root][child]"; ids with fewer are
                            // skipped. Example: "Amount[1][2]" updates the third ID returned for
                            // root row 1.
                            int indexdextd =0;
                            int index2 = 0;
                            MatchCollection ms = new Regex("\\[\\d*\\]").Matches(ss);
                            if (ms.Count < 2) continue;
                            indexdextd = int.Parse(ms[0].Value.TrimEnd(']').TrimStart('['));
                            index2 = int.Parse(ms[1].Value.TrimEnd(']').TrimStart('['));
                            string bindNode = binding.Substring(0, binding.IndexOf(".")).TrimStart('@');
                            // The where text comes from the first ancestor with mytype Repeat
                            // whose bind matches the binding's table, and is then kept for every
                            // later child field of this save.
                            if (string.IsNullOrEmpty(where))
                            {
                                HtmlElement dv12 = htmldoc.GetElementById(ss);
                                while (dv12 != null)
                                {
                                    if (dv12.GetAttribute("mytype") == "Repeat") break;
                                    dv12 = dv12.Parent;

                                }
                                if (dv12 == null || bindNode != dv12.GetAttribute("bind")) continue;
                                where = dv12.GetAttribute("where");
                            }
                            string filledWhere = where;
                            foreach (DataColumn col in this.rootdv.Table.Columns)
                            {
                                //排除Url字段
                                if (col.ColumnName.ToLower() == "url")
                                    continue;
                                filledWhere = filledWhere.Replace("@" + col.ColumnName, GetCellValue(rootdv, zhengItemdv, indexdextd, "@root." + col.ColumnName));
                            }
                            // Here the DanWeiGuid clause is always added; the IDs come back in
                            // query order, and index2 picks among them by the clone order
                            // RefreshHtmlData produced.
                            filledWhere = filledWhere + " and DanWeiGuid='" + EscapeSql(GetCellValue(rootdv, zhengItemdv, indexdextd, "@root.DanWeiGuid")) + "'";

                            DataView dv = TBContext.ProjectFileInfo.ExecuteDataView("select ID from " + bindNode + " where " + filledWhere);


                            if (dv.Count == 0) continue;
                            string id = dv[index2][0].ToString();

                            string value = ComFunction.GetHtmlValue(htmldoc, ss);
                            // The current value is read only to decide needUpdate; the update
                            // below runs either way, and a failure during the comparison is
                            // ignored.
                            try
                            {
                                CommonDataRow cdr1 = TBContext.ProjectFileInfo.GetCommonDataRow(bindNode);
                                cdr1.R_KeyField.FieldValue = id;
                                cdr1.Init();
                                object ttt = cdr1[binding.Substring(binding.IndexOf(".") + 1)];
                                string newv = value.Replace("'", "''");

                                if (ttt == null || ttt.ToString() != newv)
                                {
                                    needUpdate = true;
                                }
                            }
                            catch{}

                            TBContext.ProjectFileInfo.ExecuteNonQuery("update " + bindNode + " set " + binding.Substring(binding.IndexOf(".") + 1) + "='" + value.Replace("'", "''") + "' where ID=" + id);

                        }
                        preRowIndex = currentRowIndex;

                    }

                }
                
                if (cdr != null&&needUpdate)
                {
                    //先把之前的数据保存一下
                    cdr.Update();
                }
               
                // Inputs whose id contains "sys_" are saved as project extra information under the
                // text after the first '_', e.g. "sys_ProjectName" under "ProjectName".
                foreach (HtmlElement ss in this.webBrowser.Document.All)
                {
                    if (!String.IsNullOrEmpty(ss.Id) && ss.Id.Contains("sys_"))
                    {
                        if (ss.TagName.ToLower() != "input") continue;
                         string kName = ss.Id.Split('_')[1];
                        string value = ComFunction.GetHtmlValue(this.webBrowser.Document, ss.Id);
                        TBContext.ProjectFileInfo.SaveProjectExInfor(kName, value);
                    }
                }
                #endregion
                // The parent record is saved again only when something changed.
                if (needUpdate)
                {
                    TBContext.ProjectFileInfo.SaveFile(this.OpenNodeName, this.FileCatalog, "", "0", "");
                }
                TBContext.FireProcessEnd();
                return needUpdate;

            }
            catch (Exception ee)
            {
                // Errors are logged and shown, progress ends, and the method still returns true.
                Golobal.Log.Error("保存单页面出错" ,ee);
                MsgBox.ShowError("保存单页面出错" + ee.Message);
                TBContext.FireProcessEnd();
                return true;
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal and turns null into "":
        /// "O'Neil" becomes "O''Neil".
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        protected virtual string GetCellValue(DataView rootdv, DataView Itemdv, int index, string val)
        {
            //判断是否为空
            if (rootdv == null)
            {
                return "";
            }
            DataRowView drv = null;
            if (index < rootdv.Count)
            {
                 drv = rootdv[index];
            }
         
            if (drv == null)
            {
                return "";
            }
            if (val.StartsWith("@root"))
            {
                string Itemname = val.Substring("@root.".Length);

                if (Itemname.Equals("CommonViewNodeName"))
                {
                    return "点击查看";
                }
                // UrlMeterialName lists, comma-separated, the CLMC of depth-2 NetZiLiao rows whose
                // CLBM starts with the selected node's type, ordered by CLBM.
                if (Itemname.Equals("UrlMeterialName"))
                {
                    string ma = this.treeView.SelectedNode.Tag.ToString().Split('★')[0];
                    DataView dv3 = TBContext.ProjectFileInfo.ExecuteDataView("select CLMC,CLBM from NetZiLiao where CLBM like '" + EscapeSql(ma) + "%' and Depth=2 order by CLBM");
                    string nnnnn = "";
                    foreach (DataRowView aa in dv3)
                    {
                        nnnnn += aa["CLMC"]?.ToString() + ",";
                    }
                    nnnnn = nnnnn.Trim(',');
                    return nnnnn;
                }
                if (Itemname.ToLower() == "url")
                {
                    // url with a mirror link base goes to ZhiLiaoSelector2.GetMeterialLink,
                    // passing DanWeiGuid as the id when the view has that column and the row Guid
                    // otherwise.
                    if (TBContext.BasicDB.ShowZhiLiaoIP.ToLower().Contains("mirror"))
                    {
                        DataRowView xm = rootdv[index];
                        string Guid = xm["Guid"].ToString();
                        string CADanweiType = TBContext.ProjectFileInfo.CurrentProject.DanWeType;
                        string ma = this.treeView.SelectedNode.Tag.ToString().Split('★')[0];

                        string iid = Guid;
                        //非会员库，加入单位Guid限制
                        string tableName = TableName;
                        if (rootdv.Table.Columns.Contains("DanWeiGuid"))
                        {
                            iid = xm["DanWeiGuid"].ToString();
                        }
                      

                        return ZhiLiaoSelector2.GetMeterialLink(TBContext, iid, Guid, CADanweiType, ma, "",tableName);

                    }
                    // Otherwise the link is built here: for each distinct Type among the record's
                    // chosen type rows, file ids are collected from PicItemdv, and types with
                    // files become query pairs. Types T1 with files 5 and 6 and T2 with 7 give
                    // "<base>?T1=5,6&T2=7"; pair order follows Hashtable enumeration, which is
                    // unspecified. Both views keep the RowFilter set here.
                    Hashtable hash = new Hashtable();

                    Itemdv.RowFilter = "Guid='" + rootdv[index]["Guid"]?.ToString() + "'";
                    foreach (DataRowView dv in Itemdv)
                    {
                        string key = dv["Type"].ToString();

                        if (!hash.ContainsKey(key))
                        {
                            hash.Add(key, "");
                            PicItemdv.RowFilter = "Type='" + key + "' and Guid='" + rootdv[index]["Guid"]?.ToString() + "'";

                            foreach (DataRowView dv1 in PicItemdv)
                            {
                                hash[key] = hash[key]?.ToString() + dv1["FileID"]?.ToString() + ",";
                            }

                        }
                    }


                    string attAndVal = "";
                    foreach (string kk in hash.Keys)
                    {
                        if (!string.IsNullOrEmpty(hash[kk].ToString()))
                        {
                            attAndVal += kk + "=" + hash[kk].ToString().TrimEnd(',') + "&";
                        }
                    }

                    string newUrl = TBContext.BasicDB.ShowZhiLiaoIP;
                    if (!newUrl.EndsWith("?"))
                    {
                        newUrl += "?";
                    }
                    newUrl += attAndVal;
                    newUrl = newUrl.TrimEnd('&');

                    return newUrl;
                }
                // xh is a 1-based sequence number: index 2 gives "3".
                if (Itemname.ToLower() == "xh")
                {
                    return Convert.ToString(index + 1);
                }
                // A name missing from the view's columns makes the DataRowView indexer throw; a
                // DBNull value becomes "".
                object vv = drv[Itemname];
                if (vv != null)
                {
                    return vv.ToString();
                }
                return "";

            }
            else if (val.StartsWith("@projectinfor"))
            {
                // "@projectinfor.Col" selects that column from projectinfor.
                string Itemname = val.Substring("@projectinfor.".Length);
                string ccc = TBContext.ProjectFileInfo.ExecuteToString("select " + Itemname + " from projectinfor");

                return ccc;
            }
            else if (val.ToLower() == "@qyyejilist.url")
            {

                // "@qyyejilist.url" always uses type code "A5". Without a mirror base, the row's
                // qyyejilist records with MyType=1 and IsNode<>0 are grouped by Type, and their
                // non-empty FileIDs form the same "?Type=ids&..." query.
                DataRowView xm = rootdv[index];
                string Guid = xm["Guid"].ToString();
                string CADanweiType = TBContext.ProjectFileInfo.CurrentProject.DanWeType;
                string ma = "A5";
                string iid = Guid;
                //非会员库，加入单位Guid限制
                if (rootdv.Table.Columns.Contains("DanWeiGuid"))
                {
                    iid = xm["DanWeiGuid"].ToString();
                }
                if (TBContext.BasicDB.ShowZhiLiaoIP.ToLower().Contains("mirror"))
                {
                    return ZhiLiaoSelector2.GetMeterialLink(TBContext, iid, Guid, CADanweiType, ma, "", "");

                }
                Hashtable hash = new Hashtable();

                DataView dv12 = TBContext.ProjectFileInfo.ExecuteDataView("SELECT Type,FIleID from qyyejilist where guid='" + EscapeSql(drv["Guid"]?.ToString()) + "' and MyType=1 and IsNode<>0");
                DataView dv1=new DataView(dv12.Table);
                foreach (DataRowView dv in dv12)
                {
                    string key = dv["Type"].ToString();
                    if (!hash.ContainsKey(key))
                    {
                        hash.Add(key, "");
                        dv1.RowFilter = "Type='" + key + "'";
                        foreach (DataRowView row in dv1)
                        {
                            if (!String.IsNullOrEmpty(row["FileID"].ToString()))
                            {
                                hash[key] = hash[key]?.ToString() + row["FileID"]?.ToString() + ",";
                            }
                        }
                    }
                }

                string newUrl = TBContext.BasicDB.ShowZhiLiaoIP;
                if (!newUrl.EndsWith("?"))
                {
                    newUrl += "?";
                }
                foreach (string kk in hash.Keys)
                {
                    if (!string.IsNullOrEmpty(hash[kk].ToString()))
                    {
                        newUrl += kk + "=" + hash[kk].ToString().TrimEnd(',') + "&";
                    }
                }
                newUrl = newUrl.TrimEnd('&');
                return newUrl;
            }

            else if (val.ToLower() == "@currentrow.url")
            {
                // "@currentrow.url" builds a link for this row's Type only, from PicItemdv rows
                // with that Type and the row's Guid, e.g. "<base>?T1=5,6"; every value is read
                // from the view passed in, so in a child clone it is the child row.
                DataRowView xm = rootdv[index];
                string Guid = xm["Guid"].ToString();
                string CADanweiType = TBContext.ProjectFileInfo.CurrentProject.DanWeType;
                string ma = this.treeView.SelectedNode.Tag.ToString().Split('★')[0];

                string iid = Guid;
                string itemType = drv["Type"].ToString();
              
                //非会员库，加入单位Guid限制
                string tableName = TableName;

                if (rootdv.Table.Columns.Contains("DanWeiGuid"))
                {
                    iid = xm["DanWeiGuid"].ToString();
                }
                if (TBContext.BasicDB.ShowZhiLiaoIP.ToLower().Contains("mirror"))
                {
                    return ZhiLiaoSelector2.GetMeterialLink(TBContext, iid, Guid, CADanweiType, ma, itemType, tableName);
                }
                DataView dv12 = new DataView(PicItemdv.Table);
                string kk = drv["Type"].ToString();
                dv12.RowFilter = "Type='" + kk + "'";

                string guid = GetCellValue(rootdv, Itemdv, index, "@root.Guid").ToString();
                dv12.RowFilter += " and Guid='" + guid + "'";

                string values = kk + "=";
                foreach (DataRowView dv1 in dv12)
                {
                    if (!string.IsNullOrEmpty(dv1["FileID"].ToString()))
                    {
                        values = values + dv1["FileID"]?.ToString() + ",";
                    }
                }
                values = values.TrimEnd(',');

                string newUrl = TBContext.BasicDB.ShowZhiLiaoIP;
                // The whole base URL is lowercased before MirrorZiLiao.aspx is swapped for
                // ShowZiLiao.aspx, so the rest of the base comes out lowercase as well.
                newUrl = newUrl.ToLower().Replace("MirrorZiLiao.aspx".ToLower(), "ShowZiLiao.aspx");
                if (!newUrl.EndsWith("?"))
                {
                    newUrl += "?";
                }
                newUrl = newUrl.TrimEnd('&');

                newUrl += values;
                return newUrl;
            }
            else if (val.ToLower() == "@qyaqsclist.zhengshubm")
            {
                // First ZhengShuBM in qyaqsclist for the row's Guid, or empty when there is none.
                DataView dv12 = TBContext.ProjectFileInfo.ExecuteDataView("SELECT ZhengShuBM from qyaqsclist where guid='" + EscapeSql(drv["Guid"]?.ToString()) + "'");
                if (dv12.Count == 0)
                {
                    return "";
                }
                else
                {
                    return dv12[0]["ZhengShuBM"].ToString();
                }
            }
            else
            {
                // Any other "@Table.Col" reads Col from the same row and ignores the table part;
                // with a child view passed in, that is the child row.
                string Itemname = val.Substring(val.IndexOf(".") + 1);
                if (drv == null)
                {
                    return "";
                }
                
                object vv = drv[Itemname];

                if (vv != null)
                {
                    return vv.ToString();
                }
                return "";
            }
            
           
        }
        #endregion Html操作

        #region PDF
        /// <summary>
        /// Shows the node's PDF in the document pane, producing it from docPath when none is
        /// stored. When editing is not allowed only a warning page is shown. Conversion stores the
        /// Word file, a watermarked PDF and the file type, then saves the parent record.
        /// </summary>
        public virtual void ShowPDF(string docPath)
        {
            string pdfPath = "";
            this.fileShowCtl1.InitSubCtl("1");
            pdfPath = TBContext.ProjectFileInfo.GetPDFFile(SubNodeName, NodeFileCatalog);
            if (File.Exists(pdfPath))
            {
                HideWarningPage();
                this.fileShowCtl1.ShowFile(pdfPath, true);
                this.isLoadComplete = true;
                return;
            }
            if (TorveRex.Bizlogic.Common.SystemInfo.IsAllowEdit() == false)
            {
              
                this.InitWarningPage(this.panelDoc, this.fileShowCtl1.Location, this.fileShowCtl1.Size ,"WordQTips");
                this.isLoadComplete = true;
                return;
            }

            if (!this.IsOnGen)
            {
                //进度条提示打开开始
                TBContext.FireInitProcessBar("正在转换PDF", 0, 100, ProcessEventArgs.SowType.ProcessBar);
            }


            //转换成pdf文件
            pdfPath = docPath.Replace(".docx", ".pdf").Replace(".doc", ".pdf");

            TBContext.FireDoProcess("", 30);
            // Conversion writes to the Word path with its extension changed to .pdf; ".docx" is
            // replaced before ".doc", so "a.docx" gives "a.pdf" rather than "a.pdfx". A non-empty
            // error ends progress and leaves the pane unchanged.
            string err = new ZtbFileExternalProxy().ConvertFile2PDF(docPath, pdfPath, true);
            if (!string.IsNullOrEmpty(err))
            {
                TBContext.FireProcessEnd();
                return;
            }

            TBContext.FireDoProcess("", 80);

            TBContext.ProjectFileInfo.SaveFile(SubNodeName, NodeFileCatalog, docPath, "0", "");


            // MergeWithWater returns the path of the watermarked file, which is what gets stored
            // and shown.
            pdfPath = TBContext.ProjectFileInfo.MergeWithWater(pdfPath, this.TBContext.ProjectFileInfo.CurrentProject.WaterPath, this.TBContext);

            TBContext.ProjectFileInfo.SavePDF(SubNodeName, NodeFileCatalog, pdfPath);

            // TBFiles.FileLx is set to the code GetFileLXByFileTag gives for "doc"; ConvertToPDF
            // and epbtnSel_Click read this back through GetFileLX.
            string lx = TBContext.ProjectFileInfo.GetFileLXByFileTag("doc");
            TBContext.ProjectFileInfo.ExecuteNonQuery("update TBFiles set FileLx=" + lx + " where RealName='" + EscapeSql(SubNodeName) + "' and FileCatalog='" + EscapeSql(NodeFileCatalog) + "'");

            TBContext.ProjectFileInfo.SaveFile(this.OpenNodeName, this.FileCatalog, "", "0", "");

            TBContext.FireDoProcess("", 100);
            this.fileShowCtl1.ShowFile(pdfPath,true);

            if (!this.IsOnGen)
            {
                TBContext.FireProcessEnd();
            }
            this.isLoadComplete = true;
        }
         int convertPos = 0;
         void c_logOutput(string log, int per)
         {
             TBContext.FireDoProcess(log, convertPos);
             Application.DoEvents();
         }

        #region HTML合并
        /// <summary>
        /// Passed as the fourth argument of PdfPageEvents and as onFooter of MergePDF.
        /// </summary>
        private string cxkPrintUrl = "http://tender-portal.example:1121/members";
        /// <summary>
        /// Builds the parent document's PDF by visiting every child node in tree order: each HTML
        /// page is loaded, flattened to printable HTML and converted, while document nodes
        /// contribute their stored PDF. The parts are merged into
        /// &lt;temp&gt;&lt;OpenNodeName&gt;.pdf and stored; a load error, a leftover binding or
        /// duplicate content stops generation with an exception.
        /// </summary>
        public override void ConvertToPDF()
        {
            this.isOnPrint = true;

            string tmpPath = TBContext.TemplateTmpPath;
            string outputPagePath = "";

            //拼接文件路径
            string fileXml = "<files>";
            int currentFileIndex = 0;

            //分配比例
            int drapWider = 80;
            // Progress share per node is 80 divided by the node count: 4 nodes give 20, and node k
            // is reported at (k+1)*20.
            if (this.treeView.Nodes[0].Nodes.Count > 0)
            {
                drapWider = 80 / this.treeView.Nodes[0].Nodes.Count;
            }
            //需要加载，无法循环太快
            this.treeView.SelectedNode = this.treeView.Nodes[0];
            // The root is selected first so that selecting the first child is a change of node;
            // during generation AfterSelect is also called directly.
            if (this.IsOnGen)
            {
                treeView_AfterSelect(this, new TreeViewEventArgs(this.treeView.SelectedNode));
            }

            // One row per converted HTML page: node text, hashes of the HTML and of its PDF, and
            // catalogue; ChecKHashTable uses it to reject two pages with identical content.
            DataTable mydt = new DataTable();
            mydt.Columns.Add("NodeName");
            mydt.Columns.Add("htmlHash");
            mydt.Columns.Add("pdfHash");
            mydt.Columns.Add("FileCatalog");

            foreach (TreeNode theNode in this.treeView.Nodes[0].Nodes)
            {
                string tt = theNode.Text;
                
                TBContext.FireDoProcess("合并" + tt, (currentFileIndex + 1) * drapWider);

                if (theNode.Tag.ToString().Split('★').Length > 1)
                {
                    this.NodeFileCatalog = theNode.Tag.ToString().Split('★')[1];
                }
                this.isLoadComplete = false;

                this.treeView.SelectedNode = theNode;
                if (this.IsOnGen)
                {
                    treeView_AfterSelect(this, new TreeViewEventArgs(this.treeView.SelectedNode));
                }

               

                string filetype = TBContext.ProjectFileInfo.GetFileLX(tt, NodeFileCatalog,0); 
                string tag = TBContext.ProjectFileInfo.GetFileTagByFileLx(filetype);

                // Pumps messages every 100 ms until DocumentCompleted or ShowPDF sets
                // isLoadComplete for this node.
                while (!isLoadComplete)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }

                // Nodes whose file type has no tag, other than type "6", are HTML pages converted
                // here; the rest use their stored PDF.
                if (String.IsNullOrEmpty(tag)&&filetype !="6")
                {
                    if (this.isWebLoadError)
                    {
                        throw new Exception("【" + tt + "】加载失败，请返回确认修改！如有疑问，请联系系统管理员！");
                    }


                    StringBuilder sPageContent = new StringBuilder();
                    sPageContent.Append("<html>\r\n");
                    sPageContent.Append("<head id=\"ctl00_Head1\">\r\n");
                    sPageContent.Append("    <meta content=\"text/html; charset=utf-8\" http-equiv=\"Content-Type\">\r\n");
                    sPageContent.Append("    <link type=\"text/css\" href=\"form_print.css\" rel=\"stylesheet\" />\r\n");
                    sPageContent.Append("    <script type=\"text/javascript\" src=\"dtPicker/WdatePicker.js\"></script>\r\n");
                    sPageContent.Append("    <script type=\"text/javascript\" src=\"form.js\"></script>\r\n");
                    sPageContent.Append("</head>\r\n");
                    sPageContent.Append("<body>\r\n");
                    this.webBrowser.Document.Encoding = "utf-8";

                    // The body's inner HTML is rewritten for print: the date picker block is cut
                    // out, textareas become spans that wrap long text, BORDER-COLLAPSE
                    // declarations are removed and inputs become their values.
                    string txt = this.webBrowser.Document.Body.InnerHtml;
                    int pos2 = txt.IndexOf("DatePicker.htm");
                    
                    if (pos2 > 0)
                    {
                        // Positions are searched in an upper-cased copy so "<div" and "</div>" are
                        // found in either case.
                        int firstPos = txt.ToUpper().LastIndexOf("<DIV", pos2);
                        int lastPos = txt.ToUpper().IndexOf("</DIV>", pos2);
                        string needToRemove = txt.Substring(firstPos, lastPos - firstPos + 6);
                        txt = txt.Replace(needToRemove, "");
                    }
                    
                    txt = new Regex(@"</textarea>", RegexOptions.IgnoreCase).Replace(txt, "</span>");
                    txt = new Regex(@"<textarea [\s\S]*?>", RegexOptions.IgnoreCase).Replace(txt, @"<span style='word-warp:break-word;word-break:break-all'>");
                    txt = new Regex(@"BORDER-COLLAPSE: collapse", RegexOptions.IgnoreCase).Replace(txt, "");
                    // Each non-hidden input with a value, quoted or unquoted, is replaced by a
                    // showtxtinfo span holding that value: <input type="text" value="abc"> becomes
                    // <span class="showtxtinfo" >abc</span>. Inputs without a value stay as they
                    // are.
                    Regex r = new Regex(@"<input[\s\S]*?>", RegexOptions.IgnoreCase);
                    foreach (Match m in r.Matches(txt))
                    {
                        string inputTag = m.Value;
                        Match m2 = new Regex("value=\"[\\s\\S]*?\"", RegexOptions.IgnoreCase).Match(inputTag);
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = new Regex(@"value=[\S]*?[\s|>]", RegexOptions.IgnoreCase).Match(inputTag);
                        }
                        string att = "";
                        if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                        {
                            att = m2.Value.Substring("value=".Length).TrimStart('"').TrimEnd('"').TrimEnd('>');
                        }
                        m2 = new Regex("type=\"[\\s\\S]*?\"", RegexOptions.IgnoreCase).Match(inputTag);
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = new Regex(@"type=[\S]*?[\s|>]", RegexOptions.IgnoreCase).Match(inputTag);
                        }
                        string typeval = "";
                        if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                        {
                            typeval = m2.Value.Substring("type=".Length).TrimStart('"').TrimEnd('"').TrimEnd('>');
                        }
                        typeval = typeval.ToLower();

                        m2 = new Regex("class=\"[\\s\\S]*?\"", RegexOptions.IgnoreCase).Match(inputTag);
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = new Regex(@"class=[\S]*?[\s|>]", RegexOptions.IgnoreCase).Match(inputTag);
                        }
                        string classname = "";
                        if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                        {
                            classname = m2.Value.Substring("class=".Length).TrimStart('"').TrimEnd('"').TrimEnd('>');
                        }
                        classname = classname.ToLower();
                        if (!String.IsNullOrEmpty(inputTag) && !String.IsNullOrEmpty(att)&&!typeval.Contains("hidden"))
                        {
                            txt = txt.Replace(inputTag, "<span class=\"showtxtinfo\" >" + att + "</span>");
                        }
                    }

                    // Text "@.root" still in the page means a binding was not resolved, so
                    // generation stops for this node.
                    if (txt.Contains("@.root"))
                    {
                        throw new Exception("【" + tt + "】存在问题，请返回确认修改！如有疑问，请联系系统管理员！");
                    }
                    sPageContent.Append(txt);
                    bool CanLandscape = false;
                    // A body attribute Landscape="true" converts this page in landscape.
                    if (webBrowser.Document.Body.GetAttribute("Landscape") == "true")
                    {
                        CanLandscape = true;
                    }

                    string SaveFilePath = tmpPath +  Guid.NewGuid().ToString() + ".html";
                    FileStream stream = new FileStream(SaveFilePath, FileMode.CreateNew, FileAccess.Write);
                    byte[] iby = Encoding.UTF8.GetBytes(sPageContent.ToString());
                    stream.Write(iby, 0, iby.Length);
                    stream.Close();

                    // The PDF goes next to the HTML with ".pdf" appended; the HTML is deleted
                    // after both are hashed and the PDF is kept for the merge.
                    outputPagePath = SaveFilePath + ".pdf";

                    string error = new ZtbFileExternalProxy().ConvertFile2PDF(SaveFilePath, outputPagePath, CanLandscape);
                    if (!string.IsNullOrEmpty(error))
                    {
                        throw new Exception(error);
                    }
                    string hashht = AlvoRioCA.HashFile(SaveFilePath);
                    string hashpd = AlvoRioCA.HashFile(outputPagePath);
                    AddValueToDT(mydt, tt, hashht, hashpd, NodeFileCatalog);
                    File.Delete(SaveFilePath);

                }
                else
                {
                    outputPagePath = TBContext.ProjectFileInfo.GetPDFFileReName(SubNodeName, NodeFileCatalog);
                }
                fileXml += "<file id='" + currentFileIndex.ToString() + "' bname='" + tt + "'>" + outputPagePath + "</file>";
                currentFileIndex++;
            }

            fileXml += "</files>";

            // Any two pages with the same HTML or PDF hash fail the whole generation.
            if (!ChecKHashTable(mydt))
            {
                throw new Exception("该菜单存在问题，请检查后生成！");
            }



            // The previous merge output is deleted first; MergePdfFiles.MergePDF returns error
            // text, empty on success.
            string outputPath = TBContext.TemplateTmpPath + this.OpenNodeName + ".pdf";
            FileOpi.Delete(outputPath);
            TBContext.FireDoProcess("转PDF", 85);
            string oError = MergePdfFiles.MergePDF(outputPath, fileXml, true, false, "", "");
            if (!string.IsNullOrEmpty(oError))
            {
                TBContext.FireDoProcess("", 100);
                throw new AlvorioMergePDFException(oError);
            }

            TBContext.FireDoProcess("保存", 90);
            TBContext.ProjectFileInfo.SavePDF(this.OpenNodeName, this.FileCatalog, outputPath);
            base.ConvertToPDF();//这里不能删除文件
        }

        /// <summary>
        /// Values must come in column order NodeName, htmlHash, pdfHash, FileCatalog. The sort on
        /// FileCatalog applies to DefaultView, which ChecKHashTable reads.
        /// </summary>
        protected void AddValueToDT(DataTable dt, params object[] vals)
        {
            DataRow dr = dt.NewRow();
            dr.ItemArray = vals;
            dt.Rows.Add(dr);
            dt.DefaultView.Sort = "FileCatalog";
        }

        /// <summary>
        /// A distinct count below the row count means a repeated hash: 3 rows with 2 distinct HTML
        /// hashes return false.
        /// </summary>
        private bool ChecKHashTable(DataTable dtHashTable)
        {
            //如果有重复的fileHash，则不通过
            if (dtHashTable.DefaultView.ToTable(true, "htmlHash").Rows.Count < dtHashTable.Rows.Count)
            {
                return false;
            }
            //如果有重复的filePDFHash,则不通过
            if (dtHashTable.DefaultView.ToTable(true, "pdfHash").Rows.Count < dtHashTable.Rows.Count)
            {
                return false;
            }
            return true;
        }
        #endregion HTML合并
        #endregion 转换为PDF文件

        #region 刷新
        protected string NodeFileCatalog = "";

        /// <summary>
        /// Maps type codes A0 to A12 to their display titles; any other code is returned unchanged.
        /// Used for bookmark headings and download progress text.
        /// </summary>
        public static string GetCLBM(string CLBM)
        {
            string resultstr = "";
            switch (CLBM)
            {
                case "A0":
                    resultstr = "投标人基本情况信息";
                    break;
                case "A1":
                    resultstr = "项目经理基本信息";
                    break;
                case "A2":
                    resultstr = "安全生产考核合格信息";
                    break;
                case "A3":
                    resultstr = "项目管理人员信息";
                    break;
                case "A4":
                    resultstr = "注册造价师或造价员信息";
                    break;
                case "A5":
                    resultstr = "业绩信息";
                    break;
                case "A6":
                    resultstr = "财务信息";
                    break;
                case "A7":
                    resultstr = "信誉相关材料";
                    break;
                case "A8":
                    resultstr = "诉讼及仲裁情况";
                    break;
                case "A9":
                    resultstr = "在建项目和新承接项目信息";
                    break;
                case "A10":
                    resultstr = "企业各类证书";
                    break;
                case "A11":
                    resultstr = "总监理工程师资格信息";
                    break;
                case "A12":
                    resultstr = "其他投标材料需要证明的信息";
                    break;
                default:
                    resultstr = CLBM;
                    break;
            }
            return resultstr;
            
        }

        /// <summary>
        /// Reloads the selected node by calling the selection handler directly, with a null sender.
        /// </summary>
        public override void RefreshPage()
        {
            this.treeView_AfterSelect(null, new TreeViewEventArgs(this.treeView.SelectedNode));

            base.RefreshPage();
        }
        #endregion 刷新
        #region 按钮操作
        /// <summary>
        /// Each help link opens the URL configured under its message code in MsgCodeList.
        /// </summary>
        private void lbkHYInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            ComFunction.CallWebBrowserRun(TBContext.MsgCodeList["HY002"].MsgUrl);
        }

        private void linkDetail1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ComFunction.CallWebBrowserRun(TBContext.MsgCodeList["ZL002"].MsgUrl);
        }

        private void linkDetail2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ComFunction.CallWebBrowserRun(TBContext.MsgCodeList["ZL003"].MsgUrl);
        }

        /// <summary>
        /// Opens the sync dialog modally with this form's context.
        /// </summary>
        private void eptDown_Click(object sender, EventArgs e)
        {
            GetHuiYuanInfo frm= new GetHuiYuanInfo();
            frm.TBContext = TBContext;
            frm.ShowDialog();
        }
        //打印资质扫描件
        private void eptPrint_Click(object sender, EventArgs e)
        {
            // Selected scan files are gathered as one PDF each, downloading missing ones, then
            // merged with bookmarks and watermark, stored under a fixed name and shown. No files
            // means a message and no output.
            Dictionary<string, string> fileList = null;
             fileList = GenScanFileDic();

            if (fileList == null || fileList.Count == 0)
            {
                MsgBox.ShowInformation("未检测到扫描件，请确认是否下载或者挑选了扫描件！");
                return;
            }
            string tmpDocPath = TBContext.GetTemplatePath() + "temp";
            if (!Directory.Exists(tmpDocPath))
            {
                Directory.CreateDirectory(tmpDocPath);
            }

            string outputPath = tmpDocPath + "\\资格审查资料扫描件.pdf";
            try
            {
                // If the old output cannot be deleted, a GUID-suffixed name is used instead.
                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }
            }
            catch
            {
                outputPath = tmpDocPath + "\\资格审查资料扫描件" + Guid.NewGuid().ToString() + ".pdf";
            }
            try
            {
                // The watermark image is read by file name from the startup folder.
                string stJPGFilePath = Application.StartupPath + "\\广西水印.jpg";

                MergePDFFiles(fileList, outputPath, false, stJPGFilePath);

                TBContext.ProjectFileInfo.SavePDF("资格审查资料", FileCatalog, outputPath);
            }
            catch (Exception ec)
            {
                throw ec;
            }
            ViewPDF(outputPath);


        }
        /// <summary>
        /// 合并PDF文件
        /// </summary>
        /// <param name="FileList">PDF文件List</param>
        /// <param name="SaveFilePath">保存的文件路径</param>
        /// <param name="DeleteOldFile">是否删除原文件</param>
        /// <param name="stJPGFilePath">水印图片路径</param>
        public void MergePDFFiles(Dictionary<string, string> FileList, string SaveFilePath, bool DeleteOldFile,string  stJPGFilePath)
        {
            // Pages are imported one file at a time; iCurrentPageCount is the number of pages
            // already written and turns each bookmark's page into a page of the merged file.
            int iCurrentPageCount = 0;
            PdfReader curReader;
            Document document = new Document();
            FileStream fs = new FileStream(SaveFilePath, FileMode.Create);
            PdfWriter writer = PdfWriter.GetInstance(document, fs);

            // The watermark image is placed at the origin and scaled to 1024 by 786 points;
            // PdfPageEvents draws it under each page.
            iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(stJPGFilePath);
            gif.SetAbsolutePosition(0, 0);
            gif.ScaleAbsolute(1024, 786);



            // SimSun from the Windows fonts folder, second face of the .ttc, with Identity-H
            // encoding, used for the header and footer text.
            BaseFont bfBaseFont = BaseFont.CreateFont(Environment.GetEnvironmentVariable("windir") + @"\fonts\simsun.ttc,1", BaseFont.IDENTITY_H, false);
            writer.PageEvent = new PdfPageEvents(bfBaseFont, gif, true, cxkPrintUrl);

            document.Open();
            PdfContentByte cb = writer.DirectContent;

            #region 添加内容
     
           
            PdfImportedPage page;
          
            DataView rdv12 = GetAllScanFileID();

            // Sections are emitted in fixed code order A0 to A12, so the merged file follows that
            // order whatever order FileList has.
            ArrayList al = new ArrayList() { "A0", "A1", "A2", "A3", "A4", "A5", "A6", "A7", "A8", "A9", "A10", "A11", "A12" };
            ArrayList bookmarksList = new ArrayList();
            foreach (string s in al)
            {
                // Two-character codes take four-character Types starting with the code; A1 also
                // takes A202, which every other two-character code excludes. Three-character codes
                // A10 to A12 take five-character Types. Example: "A2" matches "A201" but not
                // "A202".
                if (s.Length == 2)
                {
                    if (s == "A1")
                    {
                        rdv12.RowFilter = " (Type like 'A1%' and len(Type)=4) or Type='A202'";
                    }
                    else
                    {
                        rdv12.RowFilter = " Type like '" + s + "%' and len(Type)=4 AND Type <>'A202'";
                    }
                }
                else
                {
                    rdv12.RowFilter = " Type like '" + s + "%' and len(Type)=5 ";
                }
                // Sorting by Guid keeps one record's rows adjacent, which the grouping below
                // needs.
                rdv12.Sort = " Guid asc";
                var CLBM = GetCLBM(s);
                string currentGuid = "";
                Hashtable biaojiHash = new Hashtable();
                Hashtable kgh = new Hashtable();
                Hashtable only = new Hashtable();
                ArrayList al2 = new ArrayList();
                ArrayList al3 = new ArrayList();
                string name = "";
                for (int i = 0; i < rdv12.Count; i++)
                {

                    // GetName gives the record title used as the group heading.
                    name = GetName(rdv12[i]["Guid"].ToString(), s);
                    foreach (KeyValuePair<string, string> sss in FileList)
                    {
                        // A FileList entry belongs to this row when its key contains the row's
                        // Fileid and its file exists; the second '☆' field of the key, MC, titles
                        // the file's bookmark.
                        if (sss.Key.ToString().Contains(rdv12[i]["Fileid"].ToString()) && File.Exists(sss.Value))
                        {
                            curReader = new PdfReader(sss.Value);
                            ArrayList al1 = OutlineLists.ToArrayList(SimpleBookmark.GetBookmark(curReader));
                            
                            if (al1 == null)
                            {
                                al1 = new ArrayList();
                            }
                            // A0 files are direct children of the section, each keeping the
                            // bookmarks of its source file; other sections group files under one
                            // entry per record name.
                            if (s == "A0")
                            {
                                if (i == 0)
                                {
                                    biaojiHash["Title"] = CLBM;
                                    // Page strings are "page FitH 806": the 1-based page in the
                                    // merged file, fitted to width at that top position. After 3
                                    // pages have been written, the next file's bookmark reads "4
                                    // FitH 806".
                                    biaojiHash["Page"] = (1 + iCurrentPageCount) + " FitH 806";
                                    biaojiHash["Action"] = "GoTo";
                                }
                                only["Title"] = sss.Key.Split('☆')[1];
                                only["Page"] = (1 + iCurrentPageCount) + " FitH 806";
                                only["Action"] = "GoTo";
                                only["Kids"] = al1;
                                al3.Add(only);
                                only = new Hashtable();
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    biaojiHash["Title"] = CLBM;
                                    biaojiHash["Page"] = (1 + iCurrentPageCount) + " FitH 806";
                                    biaojiHash["Action"] = "GoTo";
                                }
                                // A change of record name closes the previous group into al3 and
                                // opens a new one at the current page.
                                if (currentGuid != name)
                                {
                                    if (currentGuid != "")
                                    {
                                        only["Kids"] = al2;
                                        al3.Add(only);
                                        only = new Hashtable();
                                    }
                                    currentGuid = name;
                                    only["Title"] = name;
                                    only["Page"] = (1 + iCurrentPageCount) + " FitH 806";
                                    only["Action"] = "GoTo";
                                    al2 = new ArrayList();
                                }
                                kgh["Title"] = sss.Key.Split('☆')[1];
                                kgh["Page"] = (1 + iCurrentPageCount) + " FitH 806";
                                kgh["Action"] = "GoTo";
                                kgh["Kids"] = null;
                                al2.Add(kgh);
                                kgh = new Hashtable();
                            }
                           
                            // The source file's own bookmarks are shifted by the pages already
                            // written; before any page is written they already match.
                            if (iCurrentPageCount > 0)
                            {
                                Pro(al1, iCurrentPageCount);
                            }
                            int PageCount = curReader.NumberOfPages;
                            for (int j = 1; j <= PageCount; j++)
                            {
                                //对新建的文档进行分页(否则所有页的内容都拆在同一页了)
                                document.NewPage();
                                // Each source page gets a new page and is drawn at the origin
                                // unscaled.
                                page = writer.GetImportedPage(curReader, j);
                                cb.AddTemplate(page, 0, 0);
                            }
                            iCurrentPageCount += curReader.NumberOfPages;
                            curReader.Close();
                        }
                    }
                }
                // Sections without matching rows get no bookmark; otherwise the last open group is
                // closed, except for A0, and the section is added with its children.
                if (rdv12.Count > 0)//如果没有找到数据，则不加入
                {
                    if (s != "A0")
                    { 
                        //将子菜单重置，变成list
                        only["Kids"] = al2;
                        al3.Add(only);
                    }
                    //将子菜单放在主菜单上
                    biaojiHash["Kids"] = al3;
                    //将主菜单加入到List中
                    bookmarksList.Add(biaojiHash);

                }
            }
            // Bookmarks are turned into iTextSharp outlines once all sections are collected.
            writer.Outlines = OutlineLists.ToOutlines(bookmarksList);

            #endregion 添加内容

            

            document.Close();
            fs.Close();

            // Sources are deleted only on request, each failure ignored.
            if (DeleteOldFile)
            {
                try
                {
                    foreach (KeyValuePair<string, string> kk in FileList)
                    {
                        if (File.Exists(kk.Value))
                        {
                            try
                            {
                                File.Delete(kk.Value);
                            }
                            catch { }
                        }
                    }

                }
                catch { }
            }
        }
        /// <summary>
        /// Adds CurrentPageCount to the page number of each bookmark and, recursively, of its Kids.
        /// "20 FitH 467" with 5 becomes "25 FitH 467".
        /// </summary>
        private void Pro(ArrayList list, int CurrentPageCount)
        {

            foreach (Hashtable ttt in list)
            {
                string bijize = "";
                int v1 = 0;
                int dian = 0;

                // "Page"是值如 20 FitH 467
                        bijize = ttt["Page"].ToString();
                      
                        dian = bijize.IndexOf(" ");
                        v1 = Convert.ToInt32(bijize.Substring(0, dian)) + CurrentPageCount;//加以前的页数
                        ttt["Page"] = v1.ToString() + " " + bijize.Substring(dian + 1); ;//加页数后，再赋值到page上面


                //使用递归
                if (ttt.Contains("Kids"))
                {
                    Pro((ArrayList)ttt["Kids"], CurrentPageCount);
                }
            }

        }
        //获取目录标题
       
        public string GetName(string strGuid, string CLBM)
        {
            // Returns the title column of the record with Type equal to the code and the given
            // Guid, from the table that holds that code's records. A0 runs no query and returns
            // empty, and an unknown code returns the code itself. The preset texts are replaced by
            // the query result whenever a query runs.
            string result = "";
            string  sql = "";
            strGuid = EscapeSql(strGuid);
            switch (CLBM)
            {
                case "A0":
                    sql = "";
                    break;
                case "A1":
                    sql = "select PMName as Title  from QyPMList  where Type='" + CLBM + "' and guid ='" + strGuid +"'";
                    break;
                case "A2":
                    sql = "select RYName as Title  from QyAQSCList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "安全生产考核合格信息";
                    break;
                case "A3":
                    sql = "select Name as Title  from QyXMManageList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "项目管理人员信息";
                    break;
                case "A4":
                    sql = "select Name as Title  from QyZCZJSList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "注册造价师或造价员信息";
                    break;
                case "A5":
                    sql = "select XMName as Title  from QyYeJiList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "业绩信息";
                    break;
                case "A6":
                    sql = "select Year as Title  from QyCaiWuList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "财务信息";
                    break;
                case "A7":
                    sql = "select mc as Title  from QyXinYuList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "信誉相关材料";
                    break;
                case "A8":
                    sql = "select mc as Title  from QySuSongList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "诉讼及仲裁情况";
                    break;
                case "A9":
                    sql = "select XMMC as Title  from QyZaiJianXMList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "在建项目和新承接项目信息";
                    break;
                case "A10":
                    sql = "select ZhengName as Title  from QyQiTaList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "企业各类证书";
                    break;
                case "A11":
                    sql = "select Name as Title  from QyZJLGCSList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "总监理工程师资格信息";
                    break;
                case "A12":
                    sql = "select mc as Title  from QyQtTBCLZMList   where Type='" + CLBM + "' and guid ='" + strGuid + "'";
                    result = "其他投标材料需要证明的信息";
                    break;
                default:
                    result = CLBM;
                    break;
            }
            if (sql != "")
            {
                result = TBContext.ProjectFileInfo.ExecuteToString(sql);
            }
            return result;
        }
        /// <summary>
        /// Builds one merged PDF of all selected scan files and returns its path, or empty when
        /// nothing is selected, downloads are not allowed or unsupported, or no file was found.
        /// Files are grouped per record Guid, each group becomes one PDF, and the groups are merged
        /// with a timestamp header, watermark and footer.
        /// </summary>
        public virtual string GenScanFilePDF()
        {
            string outputPath = "";
            string stJPGFilePath = Application.StartupPath + "\\广西水印.jpg";
          
            DataView dzjDV = GetAllScanFileID();

            if (dzjDV.Count <= 0) 
            {
                return outputPath;
            }

            if (!TBContext.HyZhiLiaoManage.CheckCanDonloadPackage())
            {
                return outputPath;
            }

            #region 生成Pdf
            string tmpPath = TBContext.TemplateTmpPath;
            string docNodeName = "扫描件PDF";
            outputPath = tmpPath + docNodeName + Guid.NewGuid().ToString() + ".pdf";
            outputPath = outputPath.Replace("\\\\", "\\");

            //生成下载文件夹
            string dowNLoadTmpPath = Application.StartupPath + "\\ScanFileDownloads";
            DirectoryOpi.Exists(dowNLoadTmpPath, true);

            Hashtable needDownLoad = GetScanFileNeedDownload(dowNLoadTmpPath, dzjDV);

            if (needDownLoad.Count > 0)
            {
                int pos = 1;
                // Downloads take up to 40 progress points above a base of 40: with 3 type folders
                // Perwidth is 10 and progress reads 50, 60, 70.
                int Perwidth = 40 / (needDownLoad.Count + 1);//文件生成，进度条最大为40 ；
                try
                {
                    foreach (string kk in needDownLoad.Keys)
                    {
                        TBContext.FireDoProcess("下载扫描件" + GetCLBM(kk), pos++ * Perwidth + 40);
                        TBContext.HyZhiLiaoManage.DownLoadPackage(needDownLoad[kk].ToString(), kk, dowNLoadTmpPath);
                    }
                }
                catch (ThreadAbortException ee)
                {
                    // A thread abort is passed on; other download errors are shown, and only the
                    // unsupported-download message ends the method.
                    throw ee;
                }
                catch (Exception ec)
                {
                    MsgBox.ShowError(ec.Message);
                    if (ec.Message.Contains("系统暂且不支持下载扫描件"))
                    {
                        return "";
                    }
                }
            }

            Dictionary<string, ArrayList> allScanFilePath = new Dictionary<string,ArrayList>();
            foreach (DataRowView dv in dzjDV)
            {
                string nodeType = dv["Type"].ToString();
                int pos = nodeType.LastIndexOf('_');
                if (pos > 0)
                {
                    nodeType = nodeType.Substring(0, pos); 
                }
                nodeType = nodeType.Substring(0, nodeType.Length - 2);
                string name = GetCLBM(nodeType);

                string guid = dv["Guid"].ToString();

                // The type folder is the Type without its last two characters: Type "A501" uses
                // folder "A5".
                nodeType=dv["Type"].ToString().Substring(0, dv["Type"].ToString().Length - 2);

                // Extensions are tried in order jpg, gif, png, jpeg, bmp, pdf; a file found under
                // none of them is left out.
                string filepath = dowNLoadTmpPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".jpg";

                if (!File.Exists(filepath))
                {
                    filepath = dowNLoadTmpPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".gif";
                }

                if (!File.Exists(filepath))
                {
                    filepath = dowNLoadTmpPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".png";
                }

                if (!File.Exists(filepath))
                {
                    filepath = dowNLoadTmpPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".jpeg";
                }

                if (!File.Exists(filepath))
                {
                    filepath = dowNLoadTmpPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".bmp";
                }

                if (!File.Exists(filepath))
                {
                    filepath = dowNLoadTmpPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".pdf";
                }

                if (File.Exists(filepath))
                {
                    if (allScanFilePath.ContainsKey(guid))
                    {
                        allScanFilePath[guid].Add(filepath);
                    }
                    else
                    {
                        ArrayList tt=new ArrayList();
                        tt.Add(filepath);
                        allScanFilePath.Add(guid, tt);
                    }
                }
            }
            string fileXml = "";
            Dictionary<string, string> fileList = new Dictionary<string, string>();
            foreach (KeyValuePair<string, ArrayList> kk in allScanFilePath)
            {
                ArrayList pdfFile = new ArrayList();
                string tmpPath1 = TBContext.TemplateTmpPath;
                string docNodeName1 = "扫描件PDF";
                string outputPath1 = tmpPath1 + docNodeName1 + Guid.NewGuid().ToString() + ".pdf";


                ArrayList soucrElement = kk.Value;
                string sss = "";
                // Within a group, ready PDFs are kept aside and images are joined with ';' for a
                // single conversion call.
                for (int i = 0; i < soucrElement.Count; i++)
                {
                    if (soucrElement[i].ToString().ToLower().EndsWith(".pdf"))
                    {
                        pdfFile.Add(soucrElement[i].ToString());
                    }
                    else
                    {
                        sss += soucrElement[i].ToString() + ";";
                    }
                }

                //生成图片的PDF
                string vvvvv = "";
                if (!string.IsNullOrEmpty(sss))
                {
                    string tmpPath2 = TBContext.TemplateTmpPath;
                    string docNodeName2 = "扫描件IMG";
                    string outputPath2 = tmpPath2 + docNodeName2 + Guid.NewGuid().ToString() + ".pdf";
                    string error = new ZtbFileExternalProxy().ConvertFile2PDF(sss.TrimEnd(';') , outputPath2,false);
                    if (!string.IsNullOrEmpty(error))
                    {
                        throw new Exception(error);
                    }
                    vvvvv = outputPath2;
                }
                // A group of images only uses the image PDF directly; otherwise the PDFs and the
                // image PDF are merged into the group's file.
                if (pdfFile.Count == 0)
                {
                    outputPath1 = vvvvv;
                }

                else
                {
                    fileXml = "<files>";
                    foreach (string vv in pdfFile)
                    {
                        fileXml += "<file id='' bname='' NodePage='0'>" + vv + "</file>";
                    }
                    if (!String.IsNullOrEmpty(vvvvv))
                    {
                        fileXml += "<file id='' bname='' NodePage='0'>" + vvvvv + "</file>";
                    }

                    fileXml += "</files>";
                    fileXml = fileXml.Replace("\\\\", "\\");

                         string error = MergePDF(outputPath1, fileXml, false, false, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), stJPGFilePath, cxkPrintUrl);
                        if (!string.IsNullOrEmpty(error))
                        {
                            throw new AlvorioMergePDFException(error);
                        }
                }
                outputPath1 = outputPath1.Replace("\\\\", "\\");
                if (!String.IsNullOrEmpty(outputPath1))
                {
                    fileList.Add(kk.Key.ToString(), outputPath1);
                }
            }

            if (fileList.Count == 0)
            {
                return "";
            }

            // Groups are merged in dictionary order with bname set to the Guid.
            fileXml = "<files>";

            int currentFileIndex = 0;
            foreach (KeyValuePair<string, string> kk in fileList)
            {
                fileXml += "<file id='" + currentFileIndex++.ToString() + "' bname='" + kk.Key + "' NodePage='0'>";
                fileXml += kk.Value + "</file>";
            }

            fileXml += "</files>";
            string error2 = MergePDF(outputPath, fileXml, false, false, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), stJPGFilePath, cxkPrintUrl);
            if (!string.IsNullOrEmpty(error2))
            {
                throw new AlvorioMergePDFException(error2);
            }
         #endregion 生成Pdf
            return outputPath;
        }

        /// <summary>
        /// Shows a PDF in a modal viewer under the fixed node name and the current catalogue; any
        /// failure shows a message about the driver install instead.
        /// </summary>
        private void ViewPDF(string outputPath)
        {
            try
            {
                frmViewPDF frm = new frmViewPDF();
                frm.Width = 884;
                frm.Height = 650;
                frm.FilePath = outputPath;
                frm.OpenNodeName = "资格审查资料";
                frm.OpenFileCatalog = this.FileCatalog;
                frm.TBContext = base.TBContext;
                frm.IsQianZhang = false;
            
                frm.OpenPDF(outputPath);
                frm.ShowInTaskbar = true;
                frm.Text = "文件查看";
                frm.ShowDialog();

            }
            catch
            {
                MsgBox.ShowInformation("请检查驱动是否安装完整！");
            }
        }

        /// <summary>
        /// Shows the scan-file PDF eptPrint_Click last stored under the same name.
        /// </summary>
        private void eptView_Click(object sender, EventArgs e)
        {
            string outputPath = TBContext.ProjectFileInfo.GetPDFFile("资格审查资料", FileCatalog);
            ViewPDF(outputPath);

        }

        /// <summary>
        /// Resets selection in the 13 member tables: every IsNode=0 record is unchosen and every
        /// IsNode=1 type row chosen, then the page reloads. With no chosen root rows, rootdv comes
        /// back empty until materials are picked again.
        /// </summary>
        private void epButton1_Click(object sender, EventArgs e)
        {
            string[] str = new string[] { "QyXinYongList", "QyPMList", "QyAQSCList", "QyXMManageList", "QyZCZJSList", "QyYeJiList", "QyCaiWuList", "QyXinYuList", "QySuSongList", "QyZaiJianXMList", "QyQiTaList", "QyZJLGCSList", "QyQtTBCLZMList" };
            foreach (string ss in str)
            {
                string sql = "update '" + ss + "' set ischoose = false where isnode = 0";
                TBContext.ProjectFileInfo.ExecuteNonQuery(sql);
                 sql = "update '" + ss + "' set ischoose = true where isnode = 1";
                 TBContext.ProjectFileInfo.ExecuteNonQuery(sql);
            }

            RefreshPage();
        }

        #region 业务
        /// <summary>
        /// 获取会员库所有ID（Fileid）
        /// </summary>
        /// <returns></returns>
        public virtual DataView GetAllScanFileID()
        {
            string[] tableName = new string[] { "QyXinYongList", "QyPMList", "QyAQSCList", "QyXMManageList", "QyZCZJSList", "QyYeJiList", "QyCaiWuList", "QyXinYuList", "QySuSongList", "QyZaiJianXMList", "QyQiTaList", "QyZJLGCSList", "QyQtTBCLZMList" };
            string sql = "";
            foreach (string s in tableName)
            {
                string createIndex = "CREATE INDEX " + s + "_name on " + s + " ( Guid, Type , IsNode)";
                TBContext.ProjectFileInfo.ExecuteNonQuery(createIndex);
                if (TBContext.ProjectFileInfo.GetProjectDB().DBProviderType == ProviderType.SQLite)
                {
                    // For SQLite the columns are aliased so the result columns are named Type,
                    // Fileid, MC and Guid.
                    sql += "select t.Type Type,t.Fileid Fileid,t.MC MC,t.Guid Guid from " + s + " t, (SELECT Guid,Type from " + s + " where ischoose=true and isnode=1)b,  (SELECT Guid from " + s + " where ischoose=true and isnode=0)c  where t.Guid=b.Guid and b.guid=c.guid and t.Type=b.Type and t.IsNode=2";
                }
                else
                {
                    sql += "select t.Type,t.Fileid  ,t.MC,t.Guid from " + s + " t, (SELECT Guid,Type from " + s + " where ischoose=true and isnode=1)b,  (SELECT Guid from " + s + " where ischoose=true and isnode=0)c  where t.Guid=b.Guid and b.guid=c.guid and t.Type=b.Type and t.IsNode=2";
                }

                // UNION goes between tables; QyQtTBCLZMList is last in the list, so nothing
                // follows it.
                if (s != "QyQtTBCLZMList")
                {
                    sql += "\r\nUnion\r\n";
                }
            }
            DataView tmpdv = TBContext.ProjectFileInfo.ExecuteDataView(sql);
            foreach (string s in tableName)
            {
                string deleteIndex = "DROP INDEX " + s + "_name";
                TBContext.ProjectFileInfo.ExecuteNonQuery(deleteIndex);
            }
            
            return tmpdv;
        }

        /// <summary>
        /// 获得需要下载的会员库ID（按材料类型分组，逗号分隔）
        /// </summary>
        /// <returns></returns>
        public Hashtable GetScanFileNeedDownload(string DownLoadPath, DataView dzjDV)
        {
            Hashtable needDownLoad = new Hashtable();
            foreach (DataRowView dv in dzjDV)
            {
                string nodeType = dv["Type"].ToString();
                nodeType =nodeType.Substring(0, nodeType.Length - 2);

          
                if (!File.Exists(DownLoadPath + "\\" + nodeType + "\\" + dv["Fileid"].ToString() + ".jpg"))
                {
                    string fileIds = "";
                    if (needDownLoad.Contains(nodeType))
                    {
                        fileIds = needDownLoad[nodeType].ToString();
                    }
                    fileIds += dv["Fileid"].ToString() + ",";
                    needDownLoad[nodeType] = fileIds;
                }
            }
            return needDownLoad;
        }
        #endregion 业务
        #endregion 按钮操作

         /// <summary>
         /// Wraps WELVILIA.PDFOperate.MergePDF: returns empty on success and, on a false result or
         /// an exception, logs the error and returns a message with the failing file path. Callers
         /// treat any non-empty result as failure.
         /// </summary>
         public static string MergePDF(string destFile, string FileXMLInfo, bool IsNeedLink, bool IsNeedShowPageNum=false, string onTitle="", string stJPGFilePath="", string onFooter="")
         {
             WELVILIA.PDFOperate opi = new WELVILIA.PDFOperate();


             try
             {
                 if (!opi.MergePDF(destFile, FileXMLInfo, IsNeedLink, IsNeedShowPageNum, onTitle, stJPGFilePath, onFooter))
                 {
                     Golobal.Log.Error("合并pdf失败:" + opi.ErrorMessage);
                     return "合并pdf异常:" + opi.GetErrorFilePath();
                 }
             }
             catch (Exception e)
             {
                 Golobal.Log.Error("合并pdf失败:" + opi.ErrorMessage, e);
                 return "合并pdf异常:" + opi.GetErrorFilePath();
             }
            
             return ""; 
         }

         /// <summary>
         /// Returns, for each selected scan file present as .jpg, a key "Fileid☆MC☆type☆Guid"
         /// mapped to a PDF converted next to it; MergePDFFiles later finds the Fileid by substring
         /// and uses MC as the bookmark title. Returns null when downloading is not allowed or
         /// unsupported, or when a key does not split into exactly four parts, as when MC contains
         /// '☆'.
         /// </summary>
         public virtual Dictionary<string, string> GenScanFileDic()
         {
             string outputPath = "";

             Dictionary<string, string> fileList = new Dictionary<string, string>();

             DataView dzjDV = GetAllScanFileID();

             if (dzjDV.Count > 0)
             {
                 if (!TBContext.HyZhiLiaoManage.CheckCanDonloadPackage())
                 {
                     return null;
                 }
                 #region 生成Pdf
                 string tmpPath = TBContext.GetTemplatePath() + "tmp";
                 if (!Directory.Exists(tmpPath))
                 {
                     Directory.CreateDirectory(tmpPath);
                 }

                 outputPath = tmpPath + "\\扫描件PDF.pdf";
                 if (File.Exists(outputPath))
                 {
                     File.Delete(outputPath);
                 }

                 //生成下载文件夹
                 string dowNLoadTmpPath = Application.StartupPath + "\\ScanFileDownloads";
                 if (!Directory.Exists(dowNLoadTmpPath))
                 {
                     Directory.CreateDirectory(dowNLoadTmpPath);
                 }

                 Hashtable needDownLoad = GetScanFileNeedDownload(dowNLoadTmpPath, dzjDV);

                 if (needDownLoad.Count > 0)
                 {
                     int pos = 1;
                     int Perwidth = 40 / (needDownLoad.Count + 1);//文件生成，进度条最大为40 ；
                     try
                     {
                         foreach (string kk in needDownLoad.Keys)
                         {
                             TBContext.FireDoProcess("下载扫描件" + GetCLBM(kk), pos++ * Perwidth + 40);
                             TBContext.HyZhiLiaoManage.DownLoadPackage(needDownLoad[kk].ToString(), kk, dowNLoadTmpPath);
                         }
                     }
                     catch (ThreadAbortException ee)
                     {
                         throw ee;
                     }
                     catch (Exception ec)
                     {
                         MsgBox.ShowError(ec.Message);
                         if (ec.Message.Contains("系统暂且不支持下载扫描件"))
                         {
                             return null;
                         }
                     }
                 }


                 //根据业务类型对图片进行归类
                 Hashtable allScanFile = new Hashtable();
                 foreach (DataRowView dv in dzjDV)
                 {
                     string nodeType = dv["Type"].ToString();
                     nodeType = nodeType.Substring(0, nodeType.Length - 2);

                     // Hashtable.Add throws when two rows produce the same key.
                     allScanFile.Add(dv["Fileid"].ToString() + "☆" + dv["MC"].ToString() + "☆" + nodeType + "☆" + dv["Guid"].ToString(), nodeType);
                 }
                 
                 foreach (DictionaryEntry kk in allScanFile)
                 {
                     string[] keys = kk.Key.ToString().Split('☆');
                     if (keys.Length != 4)
                     {
                         return null;
                     }
                     string filepath = dowNLoadTmpPath + "\\" + kk.Value.ToString() + "\\" + keys[0] + ".jpg";
                     string filepath2 = dowNLoadTmpPath + "\\" + kk.Value.ToString() + "\\" + keys[0] + ".pdf";
                     if (File.Exists(filepath))
                     {

                         new Alvorio.Common.ConvertToPDF().ConvertImage2PDF(filepath, filepath2);
                         fileList.Add(kk.Key.ToString(), filepath2);
                     }
                 }
             }
             #endregion 生成Pdf
             return fileList;
         }

        #region Windows 窗体设计器生成的代码

        private System.ComponentModel.IContainer components = null;
        protected Alvorio.CtlSkin.EpTreeView treeView;
        protected System.Windows.Forms.WebBrowser webBrowser;
        protected System.Windows.Forms.Panel panel2;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.Panel panel3;
        protected System.Windows.Forms.Panel panelDoc;
        protected TorveRex.Bizlogic.Component.FileShowCtl fileShowCtl1;
        protected System.Windows.Forms.SaveFileDialog saveFileDialog1;
        protected Alvorio.CtlSkin.EpButton btnHuiYuan;
        private Alvorio.CtlSkin.EpButton epButton2;
        protected Alvorio.CtlSkin.EpButton epbtnSel;
        protected System.Windows.Forms.LinkLabel lbkHYInfo;
        private System.Windows.Forms.LinkLabel linkDetail1;
        private System.Windows.Forms.PictureBox picMsg1;
        private System.Windows.Forms.Label lblMsg1;
        private System.Windows.Forms.LinkLabel linkDetail2;
        private System.Windows.Forms.Label lblMsg2;
        private System.Windows.Forms.PictureBox picMsg2;
        protected System.Windows.Forms.Panel panMsg;
        private System.Windows.Forms.Panel infoPanl;
        private System.Windows.Forms.Label label1;
        protected Alvorio.CtlSkin.EpButton eptView;
        protected Alvorio.CtlSkin.EpButton eptPrint;
        protected Alvorio.CtlSkin.EpButton eptDown;
        protected Alvorio.CtlSkin.EpButton epbtnRefresh;
        protected Alvorio.CtlSkin.EpButton epButton1;

        /// <summary>
        /// Designer layout. Events wired here: browser completion, tree BeforeSelect and
        /// AfterSelect, the help links and the buttons; the refresh and sync buttons share
        /// btnHuiYuan_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelDoc = new System.Windows.Forms.Panel();
            this.fileShowCtl1 = new TorveRex.Bizlogic.Component.FileShowCtl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.treeView = new Alvorio.CtlSkin.EpTreeView();
            this.panMsg = new System.Windows.Forms.Panel();
            this.picMsg1 = new System.Windows.Forms.PictureBox();
            this.picMsg2 = new System.Windows.Forms.PictureBox();
            this.linkDetail1 = new System.Windows.Forms.LinkLabel();
            this.lblMsg1 = new System.Windows.Forms.Label();
            this.linkDetail2 = new System.Windows.Forms.LinkLabel();
            this.lblMsg2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lbkHYInfo = new System.Windows.Forms.LinkLabel();
            this.epbtnRefresh = new Alvorio.CtlSkin.EpButton(this.components);
            this.epbtnSel = new Alvorio.CtlSkin.EpButton(this.components);
            this.btnHuiYuan = new Alvorio.CtlSkin.EpButton(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.epButton2 = new Alvorio.CtlSkin.EpButton(this.components);
            this.infoPanl = new System.Windows.Forms.Panel();
            this.epButton1 = new Alvorio.CtlSkin.EpButton(this.components);
            this.eptView = new Alvorio.CtlSkin.EpButton(this.components);
            this.eptPrint = new Alvorio.CtlSkin.EpButton(this.components);
            this.eptDown = new Alvorio.CtlSkin.EpButton(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.mainPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelDoc.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panMsg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMsg1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMsg2)).BeginInit();
            this.panel3.SuspendLayout();
            this.infoPanl.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.infoPanl);
            this.mainPanel.Controls.Add(this.panel1);
            this.mainPanel.Controls.Add(this.panel2);
            this.mainPanel.Size = new System.Drawing.Size(1053, 593);
            // 
            // webBrowser
            // 
            this.webBrowser.AllowWebBrowserDrop = false;
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(793, 540);
            this.webBrowser.TabIndex = 0;
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.panelDoc);
            this.panel1.Controls.Add(this.webBrowser);
            this.panel1.Location = new System.Drawing.Point(256, 60);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(797, 544);
            this.panel1.TabIndex = 2;
            // 
            // panelDoc
            // 
            this.panelDoc.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(235)))), ((int)(((byte)(237)))));
            this.panelDoc.Controls.Add(this.fileShowCtl1);
            this.panelDoc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDoc.Location = new System.Drawing.Point(0, 0);
            this.panelDoc.Name = "panelDoc";
            this.panelDoc.Size = new System.Drawing.Size(793, 540);
            this.panelDoc.TabIndex = 2;
            // 
            // fileShowCtl1
            // 
            this.fileShowCtl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileShowCtl1.Location = new System.Drawing.Point(3, 47);
            this.fileShowCtl1.Name = "fileShowCtl1";
            this.fileShowCtl1.PDFViewMode = 6;
            this.fileShowCtl1.Size = new System.Drawing.Size(787, 493);
            this.fileShowCtl1.TabIndex = 6;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.treeView);
            this.panel2.Controls.Add(this.panMsg);
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Location = new System.Drawing.Point(0, 60);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(257, 534);
            this.panel2.TabIndex = 1;
            // 
            // treeView
            // 
            this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.treeView.BackColor = System.Drawing.Color.White;
            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView.FullRowSelect = true;
            this.treeView.HideSelection = false;
            this.treeView.Indent = 15;
            this.treeView.ItemHeight = 30;
            this.treeView.Location = new System.Drawing.Point(0, 66);
            this.treeView.Name = "treeView";
            this.treeView.ShowNodeToolTips = true;
            this.treeView.Size = new System.Drawing.Size(252, 390);
            this.treeView.TabIndex = 4;
            this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // panMsg
            // 
            this.panMsg.Controls.Add(this.picMsg1);
            this.panMsg.Controls.Add(this.picMsg2);
            this.panMsg.Controls.Add(this.linkDetail1);
            this.panMsg.Controls.Add(this.lblMsg1);
            this.panMsg.Controls.Add(this.linkDetail2);
            this.panMsg.Controls.Add(this.lblMsg2);
            this.panMsg.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panMsg.Location = new System.Drawing.Point(0, 459);
            this.panMsg.Name = "panMsg";
            this.panMsg.Size = new System.Drawing.Size(257, 75);
            this.panMsg.TabIndex = 44;
            // 
            // picMsg1
            // 
            this.picMsg1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.picMsg1.BackColor = System.Drawing.Color.White;
            this.picMsg1.Image = global::DalleRen.Properties.Resources.warn;
            this.picMsg1.Location = new System.Drawing.Point(15, 0);
            this.picMsg1.Name = "picMsg1";
            this.picMsg1.Size = new System.Drawing.Size(20, 20);
            this.picMsg1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picMsg1.TabIndex = 40;
            this.picMsg1.TabStop = false;
            // 
            // picMsg2
            // 
            this.picMsg2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.picMsg2.BackColor = System.Drawing.Color.White;
            this.picMsg2.Image = global::DalleRen.Properties.Resources.warn;
            this.picMsg2.Location = new System.Drawing.Point(15, 35);
            this.picMsg2.Name = "picMsg2";
            this.picMsg2.Size = new System.Drawing.Size(20, 20);
            this.picMsg2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picMsg2.TabIndex = 43;
            this.picMsg2.TabStop = false;
            // 
            // linkDetail1
            // 
            this.linkDetail1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkDetail1.AutoSize = true;
            this.linkDetail1.BackColor = System.Drawing.Color.White;
            this.linkDetail1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkDetail1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(105)))), ((int)(((byte)(203)))));
            this.linkDetail1.LinkVisited = true;
            this.linkDetail1.Location = new System.Drawing.Point(139, 19);
            this.linkDetail1.Name = "linkDetail1";
            this.linkDetail1.Size = new System.Drawing.Size(104, 17);
            this.linkDetail1.TabIndex = 42;
            this.linkDetail1.TabStop = true;
            this.linkDetail1.Text = "点此查看详细信息";
            this.linkDetail1.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(105)))), ((int)(((byte)(203)))));
            this.linkDetail1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDetail1_LinkClicked);
            // 
            // lblMsg1
            // 
            this.lblMsg1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMsg1.BackColor = System.Drawing.Color.White;
            this.lblMsg1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblMsg1.ForeColor = System.Drawing.Color.DimGray;
            this.lblMsg1.Location = new System.Drawing.Point(12, 2);
            this.lblMsg1.Name = "lblMsg1";
            this.lblMsg1.Size = new System.Drawing.Size(233, 35);
            this.lblMsg1.TabIndex = 41;
            this.lblMsg1.Text = "      1、点击【蓝色超链接】不跳转网页，无法查看扫描件？";
            // 
            // linkDetail2
            // 
            this.linkDetail2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkDetail2.AutoSize = true;
            this.linkDetail2.BackColor = System.Drawing.Color.White;
            this.linkDetail2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkDetail2.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(105)))), ((int)(((byte)(203)))));
            this.linkDetail2.LinkVisited = true;
            this.linkDetail2.Location = new System.Drawing.Point(139, 54);
            this.linkDetail2.Name = "linkDetail2";
            this.linkDetail2.Size = new System.Drawing.Size(104, 17);
            this.linkDetail2.TabIndex = 39;
            this.linkDetail2.TabStop = true;
            this.linkDetail2.Text = "点此查看详细信息";
            this.linkDetail2.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(105)))), ((int)(((byte)(203)))));
            this.linkDetail2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDetail2_LinkClicked);
            // 
            // lblMsg2
            // 
            this.lblMsg2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMsg2.BackColor = System.Drawing.Color.White;
            this.lblMsg2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblMsg2.ForeColor = System.Drawing.Color.DimGray;
            this.lblMsg2.Location = new System.Drawing.Point(12, 37);
            this.lblMsg2.Name = "lblMsg2";
            this.lblMsg2.Size = new System.Drawing.Size(233, 35);
            this.lblMsg2.TabIndex = 38;
            this.lblMsg2.Text = "      2、点击【蓝色超链接】跳转到360浏览器首页/360安域？";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.lbkHYInfo);
            this.panel3.Controls.Add(this.epbtnRefresh);
            this.panel3.Controls.Add(this.epbtnSel);
            this.panel3.Controls.Add(this.btnHuiYuan);
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(256, 66);
            this.panel3.TabIndex = 6;
            // 
            // lbkHYInfo
            // 
            this.lbkHYInfo.AutoSize = true;
            this.lbkHYInfo.LinkColor = System.Drawing.Color.Red;
            this.lbkHYInfo.Location = new System.Drawing.Point(4, 7);
            this.lbkHYInfo.Name = "lbkHYInfo";
            this.lbkHYInfo.Size = new System.Drawing.Size(245, 12);
            this.lbkHYInfo.TabIndex = 16;
            this.lbkHYInfo.TabStop = true;
            this.lbkHYInfo.Text = "如何同步诚信库？如何编制【会员库信息】？";
            this.lbkHYInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbkHYInfo_LinkClicked);
            // 
            // epbtnRefresh
            // 
            this.epbtnRefresh.BackColor = System.Drawing.Color.Transparent;
            this.epbtnRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.epbtnRefresh.BaseColor = System.Drawing.Color.Transparent;
            this.epbtnRefresh.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epbtnRefresh.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.epbtnRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.epbtnRefresh.DownBack = null;
            this.epbtnRefresh.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.epbtnRefresh.FadeGlow = false;
            this.epbtnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.epbtnRefresh.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.epbtnRefresh.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epbtnRefresh.IsDrawGlass = false;
            this.epbtnRefresh.Location = new System.Drawing.Point(126, 25);
            this.epbtnRefresh.MouseBack = null;
            this.epbtnRefresh.MouseBaseColor = System.Drawing.Color.Transparent;
            this.epbtnRefresh.Name = "epbtnRefresh";
            this.epbtnRefresh.NormlBack = null;
            this.epbtnRefresh.Radius = 4;
            this.epbtnRefresh.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.epbtnRefresh.Size = new System.Drawing.Size(92, 35);
            this.epbtnRefresh.TabIndex = 2;
            this.epbtnRefresh.Text = "重新同步";
            this.epbtnRefresh.UseVisualStyleBackColor = false;
            this.epbtnRefresh.Visible = false;
            this.epbtnRefresh.Click += new System.EventHandler(this.btnHuiYuan_Click);
            // 
            // epbtnSel
            // 
            this.epbtnSel.BackColor = System.Drawing.Color.Transparent;
            this.epbtnSel.BaseColor = System.Drawing.Color.Transparent;
            this.epbtnSel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epbtnSel.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.epbtnSel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.epbtnSel.DownBack = null;
            this.epbtnSel.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.epbtnSel.FadeGlow = false;
            this.epbtnSel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.epbtnSel.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.epbtnSel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epbtnSel.IsDrawGlass = false;
            this.epbtnSel.Location = new System.Drawing.Point(28, 25);
            this.epbtnSel.MouseBack = null;
            this.epbtnSel.MouseBaseColor = System.Drawing.Color.Transparent;
            this.epbtnSel.Name = "epbtnSel";
            this.epbtnSel.NormlBack = null;
            this.epbtnSel.Radius = 4;
            this.epbtnSel.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.epbtnSel.Size = new System.Drawing.Size(190, 35);
            this.epbtnSel.TabIndex = 1;
            this.epbtnSel.Text = "挑选材料";
            this.epbtnSel.UseVisualStyleBackColor = false;
            this.epbtnSel.Click += new System.EventHandler(this.epbtnSel_Click);
            // 
            // btnHuiYuan
            // 
            this.btnHuiYuan.BackColor = System.Drawing.Color.Transparent;
            this.btnHuiYuan.BaseColor = System.Drawing.Color.Transparent;
            this.btnHuiYuan.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.btnHuiYuan.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btnHuiYuan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHuiYuan.DownBack = null;
            this.btnHuiYuan.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.btnHuiYuan.FadeGlow = false;
            this.btnHuiYuan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHuiYuan.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnHuiYuan.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.btnHuiYuan.IsDrawGlass = false;
            this.btnHuiYuan.Location = new System.Drawing.Point(28, 25);
            this.btnHuiYuan.MouseBack = null;
            this.btnHuiYuan.MouseBaseColor = System.Drawing.Color.Transparent;
            this.btnHuiYuan.Name = "btnHuiYuan";
            this.btnHuiYuan.NormlBack = null;
            this.btnHuiYuan.Radius = 4;
            this.btnHuiYuan.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.btnHuiYuan.Size = new System.Drawing.Size(180, 35);
            this.btnHuiYuan.TabIndex = 0;
            this.btnHuiYuan.Text = "同步诚信库";
            this.btnHuiYuan.UseVisualStyleBackColor = false;
            this.btnHuiYuan.Click += new System.EventHandler(this.btnHuiYuan_Click);
            // 
            // epButton2
            // 
            this.epButton2.BackColor = System.Drawing.Color.Transparent;
            this.epButton2.BaseColor = System.Drawing.Color.Transparent;
            this.epButton2.BorderColor = System.Drawing.Color.Transparent;
            this.epButton2.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.epButton2.DownBack = null;
            this.epButton2.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.epButton2.FadeGlow = false;
            this.epButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.epButton2.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.epButton2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epButton2.IsDrawBorder = false;
            this.epButton2.IsDrawGlass = false;
            this.epButton2.Location = new System.Drawing.Point(17, 17);
            this.epButton2.MouseBack = null;
            this.epButton2.MouseBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(149)))), ((int)(((byte)(223)))));
            this.epButton2.Name = "epButton2";
            this.epButton2.NormlBack = null;
            this.epButton2.Radius = 4;
            this.epButton2.Size = new System.Drawing.Size(180, 35);
            this.epButton2.TabIndex = 0;
            this.epButton2.Text = "同步诚信库";
            this.epButton2.UseVisualStyleBackColor = false;
            // 
            // infoPanl
            // 
            this.infoPanl.Controls.Add(this.epButton1);
            this.infoPanl.Controls.Add(this.eptView);
            this.infoPanl.Controls.Add(this.eptPrint);
            this.infoPanl.Controls.Add(this.eptDown);
            this.infoPanl.Controls.Add(this.label1);
            this.infoPanl.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoPanl.Location = new System.Drawing.Point(0, 0);
            this.infoPanl.Name = "infoPanl";
            this.infoPanl.Size = new System.Drawing.Size(1053, 60);
            this.infoPanl.TabIndex = 3;
            // 
            // epButton1
            // 
            this.epButton1.BackColor = System.Drawing.Color.Transparent;
            this.epButton1.BaseColor = System.Drawing.Color.Transparent;
            this.epButton1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epButton1.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.epButton1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.epButton1.DownBack = null;
            this.epButton1.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.epButton1.FadeGlow = false;
            this.epButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.epButton1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.epButton1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.epButton1.IsDrawGlass = false;
            this.epButton1.Location = new System.Drawing.Point(596, 13);
            this.epButton1.MouseBack = null;
            this.epButton1.MouseBaseColor = System.Drawing.Color.Transparent;
            this.epButton1.Name = "epButton1";
            this.epButton1.NormlBack = null;
            this.epButton1.Radius = 4;
            this.epButton1.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.epButton1.Size = new System.Drawing.Size(87, 35);
            this.epButton1.TabIndex = 11;
            this.epButton1.Text = "重置挑选";
            this.epButton1.UseVisualStyleBackColor = false;
            this.epButton1.Click += new System.EventHandler(this.epButton1_Click);
            // 
            // eptView
            // 
            this.eptView.BackColor = System.Drawing.Color.Transparent;
            this.eptView.BaseColor = System.Drawing.Color.Transparent;
            this.eptView.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.eptView.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.eptView.Cursor = System.Windows.Forms.Cursors.Hand;
            this.eptView.DownBack = null;
            this.eptView.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.eptView.FadeGlow = false;
            this.eptView.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.eptView.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.eptView.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.eptView.IsDrawGlass = false;
            this.eptView.Location = new System.Drawing.Point(904, 13);
            this.eptView.MouseBack = null;
            this.eptView.MouseBaseColor = System.Drawing.Color.Transparent;
            this.eptView.Name = "eptView";
            this.eptView.NormlBack = null;
            this.eptView.Radius = 4;
            this.eptView.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.eptView.Size = new System.Drawing.Size(144, 35);
            this.eptView.TabIndex = 10;
            this.eptView.Text = "最近一次扫描件查看";
            this.eptView.UseVisualStyleBackColor = false;
            this.eptView.Click += new System.EventHandler(this.eptView_Click);
            // 
            // eptPrint
            // 
            this.eptPrint.BackColor = System.Drawing.Color.Transparent;
            this.eptPrint.BaseColor = System.Drawing.Color.Transparent;
            this.eptPrint.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.eptPrint.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.eptPrint.Cursor = System.Windows.Forms.Cursors.Hand;
            this.eptPrint.DownBack = null;
            this.eptPrint.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.eptPrint.FadeGlow = false;
            this.eptPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.eptPrint.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.eptPrint.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.eptPrint.IsDrawGlass = false;
            this.eptPrint.Location = new System.Drawing.Point(811, 13);
            this.eptPrint.MouseBack = null;
            this.eptPrint.MouseBaseColor = System.Drawing.Color.Transparent;
            this.eptPrint.Name = "eptPrint";
            this.eptPrint.NormlBack = null;
            this.eptPrint.Radius = 4;
            this.eptPrint.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.eptPrint.Size = new System.Drawing.Size(87, 35);
            this.eptPrint.TabIndex = 9;
            this.eptPrint.Text = "打印扫描件";
            this.eptPrint.UseVisualStyleBackColor = false;
            this.eptPrint.Click += new System.EventHandler(this.eptPrint_Click);
            // 
            // eptDown
            // 
            this.eptDown.BackColor = System.Drawing.Color.Transparent;
            this.eptDown.BaseColor = System.Drawing.Color.Transparent;
            this.eptDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.eptDown.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.eptDown.Cursor = System.Windows.Forms.Cursors.Hand;
            this.eptDown.DownBack = null;
            this.eptDown.DownBaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(153)))), ((int)(((byte)(75)))));
            this.eptDown.FadeGlow = false;
            this.eptDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.eptDown.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.eptDown.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(135)))), ((int)(((byte)(222)))));
            this.eptDown.IsDrawGlass = false;
            this.eptDown.Location = new System.Drawing.Point(689, 13);
            this.eptDown.MouseBack = null;
            this.eptDown.MouseBaseColor = System.Drawing.Color.Transparent;
            this.eptDown.Name = "eptDown";
            this.eptDown.NormlBack = null;
            this.eptDown.Radius = 4;
            this.eptDown.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.eptDown.Size = new System.Drawing.Size(116, 35);
            this.eptDown.TabIndex = 8;
            this.eptDown.Text = "下载诚信库信息";
            this.eptDown.UseVisualStyleBackColor = false;
            this.eptDown.Click += new System.EventHandler(this.eptDown_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(11, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(569, 20);
            this.label1.TabIndex = 7;
            this.label1.Text = "注意：此工具只适用于广西非电子标项目诚信信息库扫描件打印";
            // 
            // ZDYZiLiaoInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1061, 626);
            this.Name = "ZDYZiLiaoInfo";
            this.Text = "资审资料挑选";
            this.mainPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panelDoc.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panMsg.ResumeLayout(false);
            this.panMsg.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMsg1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMsg2)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.infoPanl.ResumeLayout(false);
            this.infoPanl.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
         
         /// <summary>
         /// iTextSharp page event used by MergePDFFiles. On opening it creates a small template; at
         /// each page end it writes the current time centred near the top, optionally a footer
         /// centred at the bottom, and draws the watermark image under the page content.
         /// </summary>
         internal class PdfPageEvents : IPdfPageEvent
         {
             BaseFont _baseFont;
             PdfContentByte _content;
             string _SeviceTime = "";
             PdfTemplate _tpl;
             iTextSharp.text.Image _WaterImage;
             bool _IsNeedShowPageNum = false;

             /// <summary>
             /// ServiceTime is kept in _SeviceTime; the footer text itself is set in OnEndPage.
             /// </summary>
             public PdfPageEvents(BaseFont bfBaseFont, iTextSharp.text.Image WaterImage, bool IsNeedShowPageNum, string ServiceTime)
             {
                 this._baseFont = bfBaseFont;
                 this._WaterImage = WaterImage;
                 this._IsNeedShowPageNum = IsNeedShowPageNum;
                 this._SeviceTime = ServiceTime;
             }

             #region IPdfPageEvent members

             //文档打开时创建模版
             public void OnOpenDocument(PdfWriter writer, Document document)
             {
                 this._content = writer.DirectContent;
                 // A 100 by 100 template with a bounding box from -20 to 100, stamped near the
                 // lower right on every page.
                 this._tpl = writer.DirectContent.CreateTemplate(100, 100);
                 _tpl.BoundingBox = new iTextSharp.text.Rectangle(-20, -20, 100, 100);
             }

             public void OnStartPage(PdfWriter writer, Document document)
             {

             }

             //关闭每页时，输出页眉，页脚 
             public void OnEndPage(PdfWriter writer, Document document)
             {
                 #region 页脚
                 string footer = "";
                 // Footer only when the constructor asked for page numbers; its baseline is 10
                 // points above the bottom edge.
                 if (_IsNeedShowPageNum)
                 {
                     footer = "http://tender-portal.example:1121/members";

                     _content.BeginText();
                     _content.SetFontAndSize(_baseFont, 8);
                     _content.SetTextMatrix(GetCenterTextPosition(footer, writer), 10);
                     _content.ShowText(footer);
                     _content.EndText();
                     _content.AddTemplate(_tpl, document.Right - 100, document.Bottom - 100);

                 }

                 // The timestamp is taken at each page end, so pages of one file can carry
                 // different times.
                 footer = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                 _content.BeginText();
                 _content.SetFontAndSize(_baseFont, 8);
                 // Baseline 10 points below the top edge, x from GetCenterTextPosition.
                 _content.SetTextMatrix(GetCenterTextPosition(footer, writer), writer.PageSize.Height - 10);
                 _content.ShowText(footer);
                 _content.EndText();
                 _content.AddTemplate(_tpl, document.Right - 100, document.Bottom - 100);
                 #endregion
                 #region 水印
                 // DirectContentUnder places the watermark beneath the imported page; saving and
                 // restoring state keeps the image drawing from changing the graphics state for
                 // later content.
                 PdfContentByte waterMarker = writer.DirectContentUnder;
                 waterMarker.SaveState();
                 waterMarker.AddImage(_WaterImage);
                 waterMarker.RestoreState();
                 #endregion
             }
             public void OnCloseDocument(PdfWriter writer, Document document)
             {
             }
             public void OnParagraph(PdfWriter writer, Document document, float paragraphPosition)
             {
             }
             public void OnParagraphEnd(PdfWriter writer, Document document, float paragraphPosition)
             {
             }
             public void OnChapter(PdfWriter writer, Document document, float paragraphPosition, Paragraph title)
             {
             }
             public void OnChapterEnd(PdfWriter writer, Document document, float paragraphPosition)
             {
             }
             public void OnSection(PdfWriter writer, Document document, float paragraphPosition, int depth, Paragraph title)
             {
             }
             public void OnSectionEnd(PdfWriter writer, Document document, float paragraphPosition)
             {
             }
             public void OnGenericTag(PdfWriter writer, Document document, iTextSharp.text.Rectangle rect, string text)
             {
             }
             #endregion
             
             /// <summary>
             /// Left x that centres text at size 8: half the page width minus half the text width,
             /// never below 0. On a page 595 points wide, text 100 points wide starts at 247.5.
             /// </summary>
             private float GetCenterTextPosition(string text, PdfWriter writer)
             {
                 float textLen = writer.PageSize.Width / 2 - _baseFont.GetWidthPoint(text, 8) / 2;
                 if (textLen < 0) return 0;
                 else return textLen;
             }


         }

    }

}
