/*
 * Shows a bid evaluation method as a read-only tabbed panel, loading either a JSON bid
 * configuration or an XML project file through InitData. For a file named PBBF, the JSON branch
 * removes the designer's category pages and builds one tab per assessment block with GetTabPage,
 * getDataGridView and GetTab. Every other file takes the XML branch, which restores those pages
 * and fills rejection clauses, preliminary review rows, four scoring categories and an optional
 * anonymous-bid checklist. Both branches turn item numbers into numeric sort keys, with
 * RemovePoint flattening multi-level numbers. The pass-rate fields and dtcbps are filled during an
 * XML load and read later by LblVisible and the radio-list handler. Clicking a view cell opens a
 * detail dialog on the row's stored node XML, with frmHomeBase as its parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Alvorio.Controls;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.EntityPro;
using ZaldaLio.Common.BaseForm;

namespace LorroLin.ViewZBFile
{
    /// <summary>
    /// 评标办法
    /// </summary>
    public class PBBF : UserControl
    {
        /// <summary>
        /// Holds the preliminary review rows of every CBPS group together, with the group's PSType
        /// in LX. It stays null until the first XML load. Both the XML branch and
        /// epRadioButtonList1_ValueChanged bind filtered copies of it rather than the table itself.
        /// </summary>
        protected DataTable dtcbps = null;

        /// <summary>
        /// The eight rate fields are raw attribute strings copied from PBBFSet during an XML load,
        /// and LblVisible pastes them into sentences, so they must be set before LblVisible runs. A
        /// missing attribute leaves "", and a JSON load leaves whatever the last XML load stored.
        /// </summary>
        protected string TechPassRate = "";
        protected string TechAllPassRate = "";
        protected string EconPassRate = "";
        protected string EconAllPassRate = "";
        protected string ZhPassRate = "";
        protected string ZhAllPassRate = "";
        protected string QTPassRate = "";
        protected string QTAllPassRate = "";

        /// <summary>
        /// Taken from the AreaName attribute of the document root during an XML load. It is
        /// protected, so subclasses can read it, and a JSON load does not change it.
        /// </summary>
        protected string DQInfo = "";

        /// <summary>
        /// One tooltip instance serves every tab of tabControl2. The JSON branch tunes its delays
        /// and registers each block tab, and the mouse handlers show and hide it by hand.
        /// </summary>
        private ToolTip tabToolTip = new ToolTip();
        /// <summary>
        /// Backing field for frmHomeBase. It stays null until the host sets the property, and
        /// dv_CellContentClick passes it on as the detail dialog's parent.
        /// </summary>
        private EpHomeBase m_frmHomeBase;
        public PBBF()
        {
            // The designer controls must exist before SetControlsDefault assigns images to the
            // view columns and before the mouse handlers are attached to tabControl2.
            InitializeComponent();
            SetControlsDefault();
            tabControl2.MouseMove += tabControl2_MouseMove;
            tabControl2.MouseLeave += tabControl2_MouseLeave;
        }

        /// <summary>
        /// Gives the five view image columns, one per designer grid, the same icon, marking the
        /// clickable column that opens the detail dialog. The block grids built by getDataGridView
        /// have no image column and are not touched here.
        /// </summary>
        public void SetControlsDefault()
        {
            Image image = null;
            try
            {
                // Three resource locations are tried in turn. If all fail, the image stays null
                // and the view columns show no icon.
                System.Resources.ResourceManager rs = new System.Resources.ResourceManager("LorroLin.Properties.Resources", this.GetType().Assembly);
                // GetObject returns null for a missing name and the "as" cast gives null for a
                // non-image object, and neither throws. The fallbacks below therefore run only
                // when GetObject raises an exception, such as when the resource set cannot be
                // found.
                image = rs.GetObject("bigview") as System.Drawing.Image;
            }
            catch
            {
                try
                {
                    // The second attempt looks in the assembly of the base type, which differs
                    // from the first when a subclass defined in another assembly creates the
                    // control.
                    System.Resources.ResourceManager rs2 = new System.Resources.ResourceManager("LorroLin.Properties.Resources", this.GetType().BaseType.Assembly);
                    image = rs2.GetObject("bigview") as System.Drawing.Image;
                }
                catch
                {
                    try
                    {
                        // The last attempt keeps the control's own assembly but uses a different
                        // resource base name.
                        System.Resources.ResourceManager rs3 = new System.Resources.ResourceManager("RalroTec.Properties.Resources", this.GetType().Assembly);
                        image = rs3.GetObject("bigview") as System.Drawing.Image;
                    }
                    catch { }
                }
            }

            // These assignments run even when every attempt failed, in which case the columns get
            // a null image.
            Column1.Image = image;
            colView1.Image = image;
            Column2.Image = image;
            Column3.Image = image;
            Column4.Image = image;
        }

        /// <summary>
        /// This walks nested containers and blackens only leaf controls whose exact type is Label.
        /// Label subclasses and containers are left as they are.
        /// </summary>
        private  void SetLabFontColor(Control.ControlCollection ctc)
        {
            foreach (Control  ctr in ctc)
            {
                if (ctr.HasChildren == false)
                {
                    if(ctr.GetType().ToString()=="System.Windows.Forms.Label")
                    {
                        ((Label)ctr).ForeColor = Color.Black;
                    }
                }
                else
                {
                    // Any control with children is only recursed into, so a Label that has child
                    // controls is not recoloured either.
                    SetLabFontColor(ctr.Controls);
                }
            }
        }
        #region 初始化数据

        /// <summary>
        /// 加载数据 XmlData为专家设置的数据
        /// </summary>
        /// <param name="XMLPath"></param>
        public virtual void InitData(string XMLPath)
        {
            // Block tabs added by an earlier JSON load on this same instance are dropped first.
            foreach (TabPage tp in tabControl2.TabPages.Cast<TabPage>().ToList())
            {
                // The loop runs over a ToList copy, because removing pages from TabPages while
                // enumerating it directly would invalidate the enumerator. The four designer
                // category pages are kept and not disposed, since the XML branch puts them back
                // and binds their grids again.
                if (tp != tabPage4 && tp != tabPage5 && tp != tabPage6 && tp != tabPage7)
                {
                    tabControl2.TabPages.Remove(tp);
                    // Disposing a removed block tab also releases the grid, panel and labels that
                    // GetTabPage created inside it.
                    tp.Dispose();
                }
            }
            // A file named exactly "PBBF" (any extension) is read as a JSON bid config. Every
            // other path is loaded as the XML format in the else branch.
            if (Path.GetFileNameWithoutExtension(XMLPath) == "PBBF")
            {
                string jsonConfig = File.ReadAllText(XMLPath);
                // Both reads load the whole file as text. A missing or unreadable file throws
                // here, and the exception leaves this method.
                string jsonConfig2 = File.ReadAllText(XMLPath);
                // Short delays make the tooltip react quickly while the mouse moves across the tab
                // headers.
                tabToolTip.InitialDelay = 100;  // 初始显示延迟，单位ms
                tabToolTip.AutoPopDelay = 5000;  // 显示持续时间，单位ms
                tabToolTip.ReshowDelay = 100;   // 再次显示延迟，单位ms

                // BidMeasureConfigJson is itself a JSON string inside the outer document, so it is
                // deserialized a second time into BidMeasureConfig.
                BidConfig bidConfig = JSONHelper.DeserializeObject<BidConfig>(jsonConfig2);
                string MeasureConfigStr = bidConfig.BidMeasureConfigJson;
                BidMeasureConfig bidMeasureConfig = JSONHelper.DeserializeObject<BidMeasureConfig>(MeasureConfigStr);

                // 步骤2: 获取AssessBlockConfigFormatDataList
                List<AssessBlockConfig> assessBlockConfigList = bidMeasureConfig.AssessBlockConfigFormatDataList;
                // 步骤3: 获取AssessItemConfig列表 
                List<AssessItemConfig> assessItemConfigList = bidMeasureConfig.AssessItemConfigFormatDataList;
                // 步骤4: 获取废标条款列表
                List<RejectionClause> rejectionClauseList = bidMeasureConfig.RejectionClauseDataList;
                // The blocks, items, rejection clauses and this measure data are all read straight
                // through below, so the configuration is expected to contain each of them.
                MeasureConfigFormatData MeasureConfigFormatDataJson = bidMeasureConfig.MeasureConfigFormatData;

                // The evaluation method label shows the measure name; the XML branch uses PBBFName
                // or the code instead.
                lblpbbf.Text = MeasureConfigFormatDataJson.BidMeasureName;

                // The table mirrors the XML branch's rejection-clause table, so fbtkList's
                // designer columns, bound to XH and Name, work in both modes.
                DataTable FBTKtab = new DataTable();
                FBTKtab.Columns.Add("XH");
                FBTKtab.Columns.Add("Name");
                FBTKtab.Columns.Add("xh2", typeof(double));
                foreach (var rejectionClause in rejectionClauseList)
                {

                    DataRow FBTKRow = FBTKtab.NewRow();
                    // OrderNum goes in as written, so the grid shows the configured number even
                    // when the sort key below falls back to 0.
                    FBTKRow["XH"] = rejectionClause.OrderNum;
                    FBTKRow["Name"] = rejectionClause.Content;

                    double doubleValue = 0;
                    // XH stays text for display, while xh2 holds its numeric value so the sort
                    // puts "10" after "9". An order that does not parse leaves 0, so it sorts
                    // ahead of every numbered clause.
                    double.TryParse(FBTKRow["XH"].ToString(), out doubleValue);
                    FBTKRow["xh2"] = doubleValue;


                    FBTKtab.Rows.Add(FBTKRow);
                }

                // The sort is set on DefaultView, which is what fbtkList is bound to. The table's
                // own rows stay in insertion order.
                FBTKtab.DefaultView.Sort = "xh2";
                // With AutoGenerateColumns off, only the designer's XH and Name columns appear,
                // and the xh2 sort key stays out of sight.
                this.fbtkList.AutoGenerateColumns = false;
                this.fbtkList.DataSource = FBTKtab.DefaultView;


                // In JSON mode the designer-built pages are dropped. The detailed-review tab pages
                // come only from the assessment blocks added below.
                tabControl1.Controls.Remove(tabPage2);
                tabControl1.Controls.Remove(tabPageAB);
                tabControl1.Controls.Remove(tabPage5);

                tabControl2.TabPages.Remove(tabPage4);
                tabControl2.TabPages.Remove(tabPage5);
                tabControl2.TabPages.Remove(tabPage6);
                tabControl2.TabPages.Remove(tabPage7);
                // tabPage3 stays in tabControl1 and keeps hosting tabControl2, which from here on
                // holds only the generated block tabs. Only its caption changes.
                tabPage3.Text = "评审参数";
                // Each assessment block becomes one tab. Its caption line shows the gather rule,
                // and its scoring line lists every allowed assessment type followed by ";".
                // Unknown codes map to "", which leaves an empty entry.
                foreach (var assessBlockConfig in assessBlockConfigList)
                {
                    string gatherRuleWay = assessBlockConfig.GatherRuleWay;
                    string AssessBlockTag = assessBlockConfig.AssessBlockTag; // 获取AssessBlockTag
                    // An unknown gather rule code becomes "", which leaves the block tab's
                    // gather-rule line blank.
                    string GetgatherRuleWayInfo = GetgatherRuleWay(gatherRuleWay);
                    // 初始化评分方式字符串
                    string AssessInfo = "";

                    // For example, AllowAssessType ["DirectAssess", "LevelAssess"] builds
                    // "直接打分;等级打分;", keeping the trailing separator.
                    foreach (string assessType in assessBlockConfig.AllowAssessType)
                    {
                        AssessInfo += GetAssess(assessType) + ";";
                    }

                    // 步骤5: 筛选出当前评审块的AssessItemConfig
                    var filteredList = assessItemConfigList.Where(config => config.AssessBlockTag == AssessBlockTag).ToList();
                    // 步骤6：处理并返回结果
                    var sortedItemConfigs = ProcessAndReturnOrderNumbers(filteredList);
                    // Items are matched to a block by AssessBlockTag, so an item whose tag matches
                    // no block appears on no tab. The renumbered copies feed the grid. GetTabPage
                    // puts the gather rule beside the 汇总模式 caption and AssessInfo beside the 打分方式
                    // caption.
                    TabPage TabPage = GetTabPage(assessBlockConfig.AssessBlockName, sortedItemConfigs, GetgatherRuleWayInfo, AssessInfo);
                    // Adding a TabPage through Controls appends it as a new tab, so tabs appear in
                    // the order of AssessBlockConfigFormatDataList.
                    tabControl2.Controls.Add(TabPage);
                    // Tabs have a fixed width, so long block names can be cut off. The tooltip and
                    // the mouse-move handler show the full name.
                    tabToolTip.SetToolTip(TabPage, assessBlockConfig.AssessBlockName);
                }

            }
            else
            {

                #region XML转换

                // These pages may have been removed by an earlier JSON load on this same instance,
                // so they are re-added before the XML data decides which ones to keep. Re-added
                // pages go to the end of the tab order.
                if (!tabControl1.TabPages.Contains(tabPage2)) tabControl1.TabPages.Add(tabPage2);
                if (!tabControl1.TabPages.Contains(tabPage3)) tabControl1.TabPages.Add(tabPage3);
                if (!tabControl1.TabPages.Contains(tabPageAB)) tabControl1.TabPages.Add(tabPageAB);
                if (!tabControl2.TabPages.Contains(tabPage4)) tabControl2.TabPages.Add(tabPage4);
                if (!tabControl2.TabPages.Contains(tabPage5)) tabControl2.TabPages.Add(tabPage5);
                if (!tabControl2.TabPages.Contains(tabPage6)) tabControl2.TabPages.Add(tabPage6);
                if (!tabControl2.TabPages.Contains(tabPage7)) tabControl2.TabPages.Add(tabPage7);

                #region 数据加载

                // Load throws on a missing file or malformed XML, and nothing in this method
                // catches it, so such a file ends the load after the pages above were already
                // re-added.
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(XMLPath);
                // Every attribute read below goes through this node, so the document must contain
                // the PBBFSet element. GetNodeAttribValue tolerates missing attributes but not a
                // missing node.
                XmlNode PBBFNode = xdoc.SelectSingleNode("/XiangMuInfo/BiaoShu/PFMethod/PBBFSet");
                // The absolute path reads AreaName from the document root, not from the PBBFSet
                // node.
                DQInfo = GetNodeAttribValue(PBBFNode.SelectSingleNode("/XiangMuInfo"), "AreaName");//地区信息

                // Codes and counts stay strings and are compared as text in ChangePSJG,
                // ChangePSHZJG and LblVisible, so "01" does not match "1".
                string PBBFCode = GetNodeAttribValue(PBBFNode, "PBBFCode");//评标方式编码
                string PBBFName = GetNodeAttribValue(PBBFNode, "PBBFName");//评标方式名称
                string ECON = GetNodeAttribValue(PBBFNode, "EconPFLX");//经济分评审类型
                string TECH = GetNodeAttribValue(PBBFNode, "TechPFLX");//技术分评审类型
                string ZH = GetNodeAttribValue(PBBFNode, "ZHPFLX");//综合分评审类型
                string QT = GetNodeAttribValue(PBBFNode, "QTPFLX");//其他评审类型
                // The four *Sum values are the second argument of ChangePSHZJG and the PWS
                // argument of LblVisible, where "0", "-1" and "-99" select the wording.
                string TECHSum = GetNodeAttribValue(PBBFNode, "TechPWS");//技术分评委数
                string ECONSum = GetNodeAttribValue(PBBFNode, "EconomicPWS");//经济分评委数
                string ZHSum = GetNodeAttribValue(PBBFNode, "ZhPWS");//综合分评委数
                string QTSum = GetNodeAttribValue(PBBFNode, "QTPWS");//其他评委数
                // These assignments fill the shared rate fields that LblVisible reads further
                // down, so they must stay ahead of those calls.
                TechPassRate = GetNodeAttribValue(PBBFNode, "TechPassRate");//技术分通过率
                TechAllPassRate = GetNodeAttribValue(PBBFNode, "TechAllPassRate");//技术分评委通过率
                EconPassRate = GetNodeAttribValue(PBBFNode, "EconPassRate");//经济分通过率
                EconAllPassRate = GetNodeAttribValue(PBBFNode, "EconAllPassRate");//经济分评委通过率
                ZhPassRate = GetNodeAttribValue(PBBFNode, "ZhPassRate");//综合分通过率
                ZhAllPassRate = GetNodeAttribValue(PBBFNode, "ZhAllPassRate");//综合分评委通过率
                QTPassRate = GetNodeAttribValue(PBBFNode, "QTPassRate");//其他分通过率
                QTAllPassRate = GetNodeAttribValue(PBBFNode, "QTAllPassRate");//其他分评委通过率

                // Remark holds "type:name" pairs separated by ";". It can rename tabs; otherwise
                // the built-in names from GetRadioButton apply.
                tabPage4.Text = GetRadioButton("1", GetNodeAttribValue(PBBFNode, "Remark"));//经济分评审名称
                tabPage5.Text = GetRadioButton("2", GetNodeAttribValue(PBBFNode, "Remark"));//技术分评审名称
                tabPage6.Text = GetRadioButton("3", GetNodeAttribValue(PBBFNode, "Remark"));//综合分评审名称
                tabPage7.Text = GetRadioButton("9", GetNodeAttribValue(PBBFNode, "Remark"));//其他分评审名称

                // A scoring category with no parameter nodes loses its tab.
                if (xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/XXPS/EconomicPS/EconomicCS").Count == 0)//经济分分项参数
                    tabControl2.TabPages.Remove(tabPage4);

                // Each check uses the same path that GetPBBFTable later reads for that category's
                // grid, so a removed page would have had an empty grid.
                if (xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/XXPS/TechPS/TechCS").Count == 0)//技术分分项参数
                    tabControl2.TabPages.Remove(tabPage5);

                if (xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/XXPS/Zhps/ZhCS").Count == 0)//综合分分项参数
                    tabControl2.TabPages.Remove(tabPage6);

                if (xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/XXPS/Qtps/QtCS").Count == 0)//其他分分项参数
                    tabControl2.TabPages.Remove(tabPage7);

                // If every category tab was removed, the whole detailed-review page is hidden too.
                if (tabControl2.TabPages.Count == 0) tabControl1.TabPages.Remove(tabPage3);

                #endregion 数据加载

                #region 废标条款

                // Built the same way as in the JSON branch: XH keeps the text number for display,
                // and xh2 holds the parsed sort key.
                DataTable FBTKtab = new DataTable();
                FBTKtab.Columns.Add("XH");
                FBTKtab.Columns.Add("Name");
                FBTKtab.Columns.Add("xh2", typeof(double));
                XmlNodeList FBTKnodeList = xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/FBTK/FBTKMX");
                if (FBTKnodeList != null)
                {
                    foreach (XmlNode FBTKnode in FBTKnodeList)
                    {
                        DataRow FBTKRow = FBTKtab.NewRow();
                        // Each FBTKMX node must carry Xh and FBNR. If either is missing,
                        // Attributes[...] returns null and the read throws.
                        FBTKRow["XH"] = FBTKnode.Attributes["Xh"].Value;
                        FBTKRow["Name"] = FBTKnode.Attributes["FBNR"].Value;

                        double doubleValue = 0;
                        double.TryParse(FBTKRow["XH"].ToString(), out doubleValue);
                        FBTKRow["xh2"] = doubleValue;

                        FBTKtab.Rows.Add(FBTKRow);
                    }
                    FBTKtab.DefaultView.Sort = "xh2";
                }

                this.fbtkList.AutoGenerateColumns = false;
                // The view is bound even when there are no clauses, so the grid shows an empty
                // list rather than the previous file's clauses.
                this.fbtkList.DataSource = FBTKtab.DefaultView;
                #endregion 废标条款

                #region 数据设置

                // An empty PBBFName falls back to the code. ChangePBBFData returns it unchanged
                // here, and subclasses can map it.
                if (!string.IsNullOrEmpty(PBBFName)) lblpbbf.Text = PBBFName;
                else lblpbbf.Text = ChangePBBFData(PBBFCode);
                // dtcbps lives for the life of the control. Later loads clear its rows instead of
                // rebuilding the schema, so the columns stay bound.
                if (dtcbps == null)
                {
                    // The column names match the DataPropertyName values of cbpslist's columns.
                    // NodeDetail has no column and is read only by dv_CellContentClick.
                    dtcbps = new DataTable();
                    dtcbps.Columns.Add("XH");
                    dtcbps.Columns.Add("LX");
                    dtcbps.Columns.Add("PFDMC");
                    dtcbps.Columns.Add("PSBZ");
                    dtcbps.Columns.Add("NodeDetail");
                }
                else
                {
                    // Clearing the rows keeps the same table object. The grid still shows an
                    // earlier copy and picks up the new rows only when it is bound again below.
                    dtcbps.Rows.Clear();
                }
                // Clearing the items stops groups from a previous load piling up in the list.
                this.epRadioButtonList1.Items.Clear();
                bool isHasIppslist = false;
                // Each CBPS group adds one radio item, whose value is its PSType. The flag records
                // whether any preliminary review exists at all.
                foreach (XmlNode ChuBuNode in xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/CBPS"))
                {
                    isHasIppslist = true;
                    // For example, PSType "5" with no matching Remark entry gives 资格评审. The item's
                    // value stays the raw PSType, so it can be matched against LX.
                    string radioText = GetRadioButton(ChuBuNode.Attributes["PSType"].Value, GetNodeAttribValue(PBBFNode, "Remark"));
                    this.epRadioButtonList1.Items.Add(new Alvorio.Controls.EpRadioButtonList.RadioItem(radioText, GetNodeAttribValue(ChuBuNode, "PSType")));
                }

                // All CBPSMX rows from every group go into the one table, and only LX tells the
                // groups apart.
                foreach (XmlNode ChuBuNode in xdoc.SelectNodes("/XiangMuInfo/BiaoShu/PFMethod/CBPS/CBPSMX"))
                {
                    DataRow dr = dtcbps.NewRow();
                    // Xh, PSYS, PSBZ and the parent's PSType are required, and a missing one
                    // throws here.
                    dr["XH"] = ChuBuNode.Attributes["Xh"].Value;
                    // LX is taken from the parent group's PSType so the radio value can filter the
                    // rows by it.
                    dr["LX"] = ChuBuNode.ParentNode.Attributes["PSType"].Value;
                    dr["PFDMC"] = ChuBuNode.Attributes["PSYS"].Value;
                    dr["PSBZ"] = ChuBuNode.Attributes["PSBZ"].Value;
                    // The raw node XML is kept so the detail dialog can show everything, not only
                    // the displayed columns.
                    dr["NodeDetail"] = ChuBuNode.OuterXml;
                    dtcbps.Rows.Add(dr);
                }


                // The flag turns true on the first CBPS group found, even one with no CBPSMX rows.
                // In that case the tab stays and the filtered grid is empty.
                if (isHasIppslist)
                {
                    // The filter is applied to a copy, so the view never changes the rows shared
                    // with epRadioButtonList1_ValueChanged.
                    DataView dv3 = dtcbps.Copy().DefaultView;
                    // The filter is built as text from the radio list's current value. For PSType
                    // "5" it reads "LX=5", which keeps only that group's rows.
                    dv3.RowFilter = "LX=" + this.epRadioButtonList1.Value;
                    // The designer columns are used: the LX column is present but hidden, and
                    // NodeDetail is never shown.
                    this.cbpslist.AutoGenerateColumns = false;
                    this.cbpslist.DataSource = dv3;
                }
                else
                {
                    // With no CBPS group there is nothing to pick or list, so the preliminary
                    // review tab is hidden.
                    tabControl1.TabPages.Remove(tabPage2);
                }

                // Each category shows its result mode and gather rule. LblVisible then sets the
                // mode-dependent pass-rate line.
                lbljjb11.Text = ChangePSJG(ECON);
                // The category's result mode goes first and the count second. ECON "2" with
                // ECONSum "-1" shows 最终得分=按评委汇总, and ECON "1" with the same count shows the plain
                // judge average.
                lbljjb21.Text = ChangePSHZJG(ECON, ECONSum);

                lbljsb11.Text = ChangePSJG(TECH);
                lbljsb21.Text = ChangePSHZJG(TECH, TECHSum);

                lblzhb11.Text = ChangePSJG(ZH);
                lblzhb21.Text = ChangePSHZJG(ZH, ZHSum);

                lblqt11.Text = ChangePSJG(QT);
                lblqt21.Text = ChangePSHZJG(QT, QTSum);

                // The first argument selects the label set: 1 is economic, 2 technical, 3
                // comprehensive and 4 other.
                LblVisible(1, ECON, ECONSum);
                LblVisible(2, TECH, TECHSum);
                LblVisible(3, ZH, ZHSum);
                LblVisible(4, QT, QTSum);

                // Each grid gets a fresh table built from its category's XPath, even when its page
                // was removed above, in which case the table is empty.
                this.ecoxxps.AutoGenerateColumns = false;
                this.ecoxxps.DataSource = GetPBBFTable(xdoc, "/XiangMuInfo/BiaoShu/PFMethod/XXPS/EconomicPS/EconomicCS").DefaultView;

                this.jsbxxps.AutoGenerateColumns = false;
                this.jsbxxps.DataSource = GetPBBFTable(xdoc, "/XiangMuInfo/BiaoShu/PFMethod/XXPS/TechPS/TechCS").DefaultView;

                this.zhbfxxps.AutoGenerateColumns = false;
                this.zhbfxxps.DataSource = GetPBBFTable(xdoc, "/XiangMuInfo/BiaoShu/PFMethod/XXPS/Zhps/ZhCS").DefaultView;

                this.qtpfxxps.AutoGenerateColumns = false;
                this.qtpfxxps.DataSource = GetPBBFTable(xdoc, "/XiangMuInfo/BiaoShu/PFMethod/XXPS/Qtps/QtCS").DefaultView;

                #endregion 数据设置

                #region 技术标暗标清标项要求

                // The anonymous-bid checklist is optional. It is read from anbiaoformat.json next
                // to the loaded file, and when that file is absent the tab is hidden.
                string path = Path.GetDirectoryName(XMLPath) + "\\" + "anbiaoformat.json";
                if (!File.Exists(path))
                {
                    tabControl1.TabPages.Remove(tabPageAB);
                }
                else
                {
                    // The JSON is read as UTF-8, and its anbiaoformat.sites list supplies one row
                    // per checklist entry, using each entry's sitename.
                    QBCheckResult qBSample = JSONHelper.DeserializeObject<QBCheckResult>(File.ReadAllText(path, Encoding.UTF8));

                    this.gridAB.AutoGenerateColumns = false;
                    DataTable dtAB = new DataTable();
                    dtAB.Columns.Add("XH");
                    dtAB.Columns.Add("SiteName");
                    // Checklist rows are numbered from 1 in file order, not by any number inside
                    // the JSON.
                    int order = 1;
                    foreach (var item in qBSample.anbiaoformat.sites)
                    {
                        DataRow dr = dtAB.NewRow();
                        dr["XH"] = order;
                        dr["SiteName"] = item.sitename;
                        dtAB.Rows.Add(dr);
                        order = order + 1;
                    }
                    // The DataTable is bound directly with no sort, so rows show in insertion
                    // order, which is already the file order.
                    this.gridAB.DataSource = dtAB;
                }
                #endregion

                #endregion 加载
            }

        }

        #endregion

        #region 基本方法

        /// <summary>
        /// 获取节点的某个属性值
        /// </summary>
        /// <param name="node"></param>
        /// <param name="AttribName"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        protected virtual string GetNodeAttribValue(XmlNode node, string AttribName, string DefaultValue = "")
        {
            // A missing attribute returns DefaultValue ("" unless given) instead of failing.
            if (node.Attributes[AttribName] == null) return DefaultValue;
            // The node itself must be non-null; only a missing attribute falls back to the
            // default.
            return node.Attributes[AttribName].Value;
        }

        /// <summary>
        /// 去除字符串小数点
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        protected static string RemovePoint(string str)
        {
            // This keeps the first dot and removes the later ones, so a multi-level number still
            // parses as a double. For example, "1.2.3" becomes "1.23", while "3" and "3.1" are
            // returned unchanged.
            int i = str.IndexOf(".");
            // Text without any dot is returned unchanged.
            if (i < 0) return str;
            int i2 = str.IndexOf(".", i + 1);
            // A single dot already forms a valid decimal, so only a second dot triggers the
            // rewrite.
            if (i2 < 0) return str;
            // Tracing "1.2.3": i is 1, the first part is "1", the rest ".2.3" loses its dots to
            // become "23", and "." rejoins them into "1.23". Likewise "10.2.1" gives "10.21",
            // which sorts before "10.3".
            return str.Substring(0, i) + "." + str.Substring(i).Replace(".", "");
        }

        /// <summary>
        /// 通过xml转换成DataTable
        /// </summary>
        /// <param name="xdoc"></param>
        /// <returns></returns>
        protected static DataTable GetPBBFTable(XmlDocument xdoc, string path)
        {
            // XH, PFDMC, ZF and PSBZ match the DataPropertyName values of the four category grids,
            // and NodeDetail feeds the detail dialog.
            DataTable tabPBBF = new DataTable();
            tabPBBF.Columns.Add("XH");
            tabPBBF.Columns.Add("PFDMC");
            tabPBBF.Columns.Add("ZF");
            tabPBBF.Columns.Add("PSBZ");
            tabPBBF.Columns.Add("NodeDetail");
            // OrdXH is a hidden numeric sort key, so it stays out of XML output but can still
            // order the rows.
            tabPBBF.Columns.Add("OrdXH", typeof(double)).ColumnMapping = MappingType.Hidden;
            XmlNodeList nodeList = xdoc.SelectNodes(path);
            if (nodeList != null)
            {
                foreach (XmlNode Econnode in nodeList)
                {
                    DataRow dr = tabPBBF.NewRow();
                    // Each node must carry Xh, Psys, MaxDF and Psbz. These names differ in case
                    // from the PSYS and PSBZ read for CBPSMX rows.
                    dr["XH"] = Econnode.Attributes["Xh"].Value;
                    dr["PFDMC"] = Econnode.Attributes["Psys"].Value;
                    dr["ZF"] = Econnode.Attributes["MaxDF"].Value;
                    dr["PSBZ"] = Econnode.Attributes["Psbz"].Value;
                    // The whole node XML is stored, so the detail dialog receives every attribute,
                    // not only the four shown.
                    dr["NodeDetail"] = Econnode.OuterXml;
                    double doubleValue = 0;
                    // A number that still does not parse gets double.MaxValue, which puts that row
                    // after all numbered rows.
                    if (!double.TryParse(RemovePoint(dr["XH"].ToString()), out doubleValue)) doubleValue = double.MaxValue;
                    // For example, Xh "2.1.3" becomes 2.13 and sorts between "2.1" and "2.2".
                    dr["OrdXH"] = doubleValue;
                    tabPBBF.Rows.Add(dr);
                }
            }

            // The grid receives the table that ToTable produces from the view
            // ComFunction.TransformationDV2 returns for the XH column, so the rows shown and their
            // order are whatever that view holds.
            return ComFunction.TransformationDV2(tabPBBF.DefaultView, "XH").ToTable();
        }

        /// <summary>
        /// 获取经济类配置信息
        /// </summary>
        protected virtual string ChangePBBFData(string OldData)
        {
            // The base version shows the code as is. Subclasses can override it to turn the code
            // into a display name.
            return OldData;
        }

        /// <summary>
        /// 处理 AssessItemConfig 列表，为子项拼接父项的 OrderNum
        /// </summary>
        /// <param name="itemConfigList">AssessItemConfig 列表</param>
        /// <returns>处理后的 AssessItemConfig 列表副本</returns>
        public List<AssessItemConfig> ProcessAndReturnOrderNumbers(List<AssessItemConfig> itemConfigList)
        {
            // 创建列表的副本
            var itemConfigsCopy = itemConfigList.Select(item => new AssessItemConfig
            {
                OrderNum = item.OrderNum,
                AssessBlockTag = item.AssessBlockTag,
                AssessGuid = item.AssessGuid,
                AssessName = item.AssessName,
                AssessScoreType = item.AssessScoreType,
                BidEvalDescription = item.BidEvalDescription,
                ParentGuid = item.ParentGuid,
                AssessScoreConfig = item.AssessScoreConfig,
                EnableMustInputReason = item.EnableMustInputReason,
                AssessGatherRule = item.AssessGatherRule,
                CustomData = item.CustomData,
                AssessScoreImpl= item.AssessScoreImpl,
            }).ToList();
            // 创建字典，方便通过 AssessGuid 查找
            var assessItemDict = itemConfigsCopy
                .Where(config => !string.IsNullOrEmpty(config.AssessGuid))
                .ToDictionary(config => config.AssessGuid, config => config);

            // 处理每个项目
            foreach (var item in itemConfigsCopy)
            {
                // 检查是否有 ParentGuid
                if (!string.IsNullOrEmpty(item.ParentGuid) &&
                    assessItemDict.TryGetValue(item.ParentGuid, out var parentItem))
                {
                    // 如果有父项，尝试转换并拼接 OrderNum
                    if (int.TryParse(parentItem.OrderNum, out int parentOrder) &&
                        int.TryParse(item.OrderNum, out int itemOrder))
                    {
                        // One level of nesting is prefixed. For example, parent "2" with child "3"
                        // gives "2.3". A grandchild whose parent already became "2.3" fails
                        // int.TryParse and keeps its own number. Only the copies change, so the
                        // caller's list keeps its original OrderNum values.
                        item.OrderNum = $"{parentOrder}.{itemOrder}";
                    }
                }


            }

            // The copies come back in input order, and no sorting happens here. Building the
            // lookup throws ArgumentException if two items share a non-empty AssessGuid. Because
            // the list holds one block's items, a child whose parent sits in another block keeps
            // its own number.
            return itemConfigsCopy;
        }

        /// <summary>
        /// 获取评审类型名称
        /// </summary>
        protected string GetRadioButton(string LX, string Remark)
        {
            // Remark entries override the built-in names. For example, with "1:价格分;2:技术分", LX "1"
            // gives "价格分". An empty Remark matches nothing and falls through to the switch, and
            // unknown codes give "".
            string[] strs = Remark.Split(';');
            // An empty Remark splits into one empty entry, which never equals a non-empty LX, so
            // the loop falls through to the built-in names.
            foreach (string s in strs)
            {
                // Both sides are trimmed, so " 1 : 价格分" also matches LX "1" and yields 价格分.
                string Typename = s.Split(':')[0].Trim();
                if (Typename == LX) return s.Split(':')[1].Trim();
            }
            // The tab captions pass 1, 2, 3 and 9, and the radio list passes each CBPS group's
            // PSType, so this one table names both scoring categories and preliminary review
            // groups.
            switch (LX)
            {
                case "1": return "经济标评分参数";
                case "2": return "技术标评分参数";
                case "3": return "综合标评分参数";
                case "4": return "形式评审";
                case "5": return "资格评审";
                case "6": return "响应性评审";
                case "7": return "施工组织设计评审";
                case "8": return "有效性评审";
                case "9": return "其他评分参数";
                case "11": return "初步评审";
                case "15": return "报价合理性分析";
                default: return "";
            }
        }

        /// <summary>
        /// 获取评审结果
        /// </summary>
        protected virtual string ChangePSJG(string OldData)
        {
            // Any code other than "2" or "3", including empty, is shown as score summary mode.
            switch (OldData)
            {
                case "1": return "分数汇总模式";
                case "2": return "符合性汇总模式";
                case "3": return "混合汇总模式";
                default: return "分数汇总模式";
            }
        }

        /// <summary>
        /// 获取评审方式
        /// </summary>
        protected virtual string GetAssess(string AeeseeCode)
        {
            // The method is virtual, so a subclass can override it to name further scoring codes.
            switch (AeeseeCode)
            {
                case "AutomaticAssess": return "报价自动算分";
                case "EffectiveAssess": return "符合性打分";
                case "DirectAssess": return "直接打分";
                case "LevelAssess": return "等级打分";
                case "LevelDirectAssess": return "等级直接打分";
                case "ManifestAssess": return "分项自动算分";
                default: return "";
            }
        }


        /// <summary>
        /// 获取汇总规则方式
        /// </summary>
        protected virtual string GetgatherRuleWay(string gatherRuleWay)
        {
            // The returned text lands on the gather-rule row of a JSON block tab.
            switch (gatherRuleWay)
            {
                case "GatherByExperts": return "按评委汇总";
                case "GatherByAssessItem": return "按评分点汇总";
                default: return "";
            }
        }


        /// <summary>
        /// 获取合总结果
        /// </summary>
        protected virtual string ChangePSHZJG(string LX, string OldData)
        {
            // The meaning of "0" and "-1" depends on the category type. For LX "2" they name a
            // gather rule; otherwise they describe how judges' scores are averaged. Any other
            // value gives "".
            switch (OldData)
            {
                // For example, LX "1" with "0" drops one highest and one lowest judge score and
                // averages the rest, while LX "2" with "0" sums by scoring item.
                case "0":
                    if (LX != "2") return "最终得分=去掉一个评委最高得分去掉一个评委最低得分，取其他评委的平均得分";
                    else return "最终得分=按评分项汇总";
                case "-1":
                    if (LX != "2") return "最终得分=取其评委的平均分";
                    else return "最终得分=按评委汇总";
                // "-99" gives the same text for every category type.
                case "-99": return "最终得分=按分项汇总规则汇总累加得分";
                default: return "";
            }

        }
        /// <summary>
        /// 设置Label可见性
        /// </summary>
        /// <param name="ZL">类别</param>
        /// <param name="LX">符合性为达标率判断，混合为本类比，分值汇总为达标率判断</param>
        /// <param name="PWS">评委数，为空则表示混合模式</param>
        protected virtual void LblVisible(int ZL, string LX, string PWS)
        {
            // Result mode "1" has no pass rates, so that category's summary-mode row is hidden.
            if (LX == "1")
            {
                // Hiding both caption and value removes that category's summary-mode row. A result
                // mode other than "1", "2" or "3" matches no branch, so its labels keep whatever
                // text and visibility they had before.
                if (ZL == 1) { lbljjb3.Visible = false; lbljjb31.Visible = false; }
                else if (ZL == 2) { lbljsb3.Visible = false; lbljsb31.Visible = false; }
                else if (ZL == 3) { lblzhb3.Visible = false; lblzhb31.Visible = false; }
                else if (ZL == 4) { lblqt3.Visible = false; lblqt31.Visible = false; }
            }
            else if (LX == "2")
            {
                // In mode "2", PWS "0" puts the judge pass rate first; any other value puts the
                // item pass rate first.
                if (ZL == 1)
                {
                    // For example, with EconAllPassRate "60" and EconPassRate "80", PWS "0" names
                    // the judge rate 60 first and the item rate 80 second. Any other PWS puts the
                    // item rate first with different wording.
                    lbljjb3.Text = "汇总模式";
                    if (PWS == "0") { lbljjb31.Text = "分项评委通过率为" + EconAllPassRate + " %。并且汇总时分项通过率" + EconPassRate + " %"; }
                    else { lbljjb31.Text = "分项符合评分项通过率为" + EconPassRate + " %。并且汇总时评委通过率" + EconAllPassRate + " %";; }
                }
                else if (ZL == 2)
                {
                    lbljsb3.Text = "汇总模式";
                    if (PWS == "0") { lbljsb31.Text = "分项评委通过率为" + TechAllPassRate + " %。并且汇总时分项通过率" + TechPassRate + " %"; }
                    else { lbljsb31.Text = "分项符合评分项通过率为" + TechPassRate + " %。并且汇总时评委通过率" + TechAllPassRate + " %";; }
                }
                else if (ZL == 3)
                {
                    lblzhb3.Text = "汇总模式";
                    if (PWS == "0") { lblzhb31.Text = "分项评委通过率为" + ZhAllPassRate + " %。并且汇总时分项通过率" + ZhPassRate + " %"; }
                    else { lblzhb31.Text = "分项符合评分项通过率为" + ZhPassRate + " %。并且汇总时评委通过率" + ZhAllPassRate + " %";; }
                }
                else if (ZL == 4)
                {
                    lblqt3.Text = "汇总模式";
                    if (PWS == "0") { lblqt31.Text = "分项评委通过率为" + QTAllPassRate + " %。并且汇总时分项通过率'" + QTPassRate + " %"; }
                    else { lblqt31.Text = "分项符合评分项通过率为" + QTPassRate + " %。并且汇总时评委通过率" + QTAllPassRate + " %";; }
                }
            }
            else if (LX == "3")
            {
                // In mode "3", PWS "-99" takes the judge-rate-first wording instead of "0".
                if (ZL == 1)
                {
                    lbljjb3.Text = "符合性汇总模式：";
                    if (PWS == "-99") { lbljjb31.Text = "分项评委通过率为" + EconAllPassRate + " %。并且汇总时分项通过率" + EconPassRate + " %"; }
                    else { lbljjb31.Text = "分项符合评分项通过率为" + EconPassRate + " %。并且汇总时评委通过率" + EconAllPassRate + " %";; }
                }
                else if (ZL == 2)
                {
                    lbljsb3.Text = "符合性汇总模式：";
                    if (PWS == "-99") { lbljsb31.Text = "分项评委通过率为" + TechAllPassRate + " %。并且汇总时分项通过率'" + TechPassRate + " %"; }
                    else { lbljsb31.Text = "分项符合评分项通过率为" + TechPassRate + " %。并且汇总时评委通过率" + TechAllPassRate + " %";; }
                }
                else if (ZL == 3)
                {
                    lblzhb3.Text = "符合性汇总模式：";
                    if (PWS == "-99") { lblzhb31.Text = "分项评委通过率为" + ZhAllPassRate + " %。并且汇总时分项通过率'" + ZhPassRate + " %"; }
                    else { lblzhb31.Text = "分项符合评分项通过率为" + ZhPassRate + " %。并且汇总时评委通过率" + ZhAllPassRate + " %";; }
                }
                else if (ZL == 4)
                {
                    lblqt3.Text = "符合性汇总模式：";
                    if (PWS == "-99") { lblqt31.Text = "分项评委通过率为" + QTAllPassRate + " %。并且汇总时分项通过率" + QTPassRate + " %"; }
                    else { lblqt31.Text = "分项符合评分项通过率为" + QTPassRate + " %。并且汇总时评委通过率'" + QTAllPassRate + " %";; }
                }
            }
            // AutoSize must be on before Width is read below, because the caption text may just
            // have changed length.
            lblqt3.AutoSize = true;
            lblzhb3.AutoSize = true;
            lbljsb3.AutoSize = true;
            lbljjb3.AutoSize = true;

            // Each value label is moved to 3 px right of its caption, so a longer caption such as
            // "符合性汇总模式：" does not overlap it.
            lblqt31.Location = new System.Drawing.Point(lblqt3.Location.X + lblqt3.Width + 3, lblqt31.Location.Y);
            // The repositioning runs for all four categories on every call, so a call for one
            // category also re-places the other three rows. For example, lbljjb3 at x 5 and 79 px
            // wide moves lbljjb31 to x 87.
            lblzhb31.Location = new System.Drawing.Point(lblzhb3.Location.X + lblzhb3.Width + 3, lblzhb31.Location.Y);
            lbljsb31.Location = new System.Drawing.Point(lbljsb3.Location.X + lbljsb3.Width + 3, lbljsb31.Location.Y);
            lbljjb31.Location = new System.Drawing.Point(lbljjb3.Location.X + lbljjb3.Width + 3, lbljjb31.Location.Y);
        }
        #endregion 基本方法

        #region 显示
        private void epRadioButtonList1_ValueChanged(object sender, EventArgs e)
        {
            // Re-filters the preliminary review rows to the newly chosen group, using a fresh copy
            // as the initial binding does.
            DataView dv3 = dtcbps.Copy().DefaultView;
            // For example, picking the group whose value is "4" builds "LX=4" and shows only that
            // group's rows.
            dv3.RowFilter = "LX=" + this.epRadioButtonList1.Value;
            // Only the data source changes; the column setup done in InitData stays in place.
            this.cbpslist.DataSource = dv3;
        }

        protected virtual void dv_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Any error while opening the dialog is swallowed, so a bad row never breaks the
            // panel.
            try
            {
                DataGridView tmpDGV = sender as DataGridView;
                // RowIndex -1 is a header click and is skipped.
                if (e.RowIndex >= 0 && e.RowIndex <= tmpDGV.Rows.Count)
                {
                    // Column 4 is the view image column in the designer grids. Clicking it opens
                    // the detail dialog on the row's stored NodeDetail XML.
                    if (e.ColumnIndex == 4)
                    {
                        // ShowDialog blocks until the dialog closes. The dialog also receives the
                        // clicked grid as PBBFInfoChange and frmHomeBase as its parent, which is
                        // null if the host never set it.
                        ViewPFDInfo viewPFDInfo = new ViewPFDInfo();
                        viewPFDInfo.ParentForm = frmHomeBase;
                        // DataBoundItem is a DataRowView because every grid wired to this handler
                        // is bound to a DataView. A row whose NodeDetail is DBNull yields "".
                        viewPFDInfo.PBBFInfo = (tmpDGV.Rows[e.RowIndex].DataBoundItem as DataRowView)["NodeDetail"].ToString();
                        viewPFDInfo.PBBFInfoChange = tmpDGV;
                        viewPFDInfo.ShowDialog();
                    }
                }
            }
            catch { }
        }
        #endregion 显示

        #region 复制
        /// <summary>
        /// Set by the host before detail clicks; the getter returns what was stored.
        /// </summary>
        public EpHomeBase frmHomeBase
        {
            get { return this.m_frmHomeBase; }
            set { this.m_frmHomeBase = value; }
        }


        /// <summary>
        /// 获取datagridview
        /// </summary>
        /// <returns></returns>
        public AlvorioCtlDSkin.Controls.NormalDataGridView getDataGridView()
        {
            // Each JSON block tab gets its own grid built in code, styled like the designer grids.
            // It binds only the XH, PFDMC and PSBZ columns.
            AlvorioCtlDSkin.Controls.NormalDataGridView dataGridView = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            // Three text columns are created, bound to XH, PFDMC and PSBZ. The ZF and OrdXH values
            // that GetTab also fills are not shown.
            System.Windows.Forms.DataGridViewTextBoxColumn 序号0 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            System.Windows.Forms.DataGridViewTextBoxColumn 评分点名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            System.Windows.Forms.DataGridViewTextBoxColumn 评审标准 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            序号0.DataPropertyName = "XH";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            序号0.DefaultCellStyle = dataGridViewCellStyle5;
            序号0.HeaderText = "序号";
            // Column names need to be unique only within one grid, so reusing the designer's
            // column names here causes no clash.
            序号0.Name = "dataGridViewTextBoxColumn5";
            序号0.ReadOnly = true;
            序号0.Width = 60;
            // Header clicks cannot sort, so rows keep the order of the bound view.
            序号0.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            评分点名称.DataPropertyName = "PFDMC";
            评分点名称.HeaderText = "评分点名称";
            评分点名称.Name = "dataGridViewTextBoxColumn6";
            评分点名称.ReadOnly = true;
            评分点名称.Width = 200;
            评分点名称.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

            // The standard column takes the width left after the 60 and 200 px columns. With
            // wrapping on and AllCells row sizing, long text makes the row taller instead of being
            // cut off.
            评审标准.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            评审标准.DataPropertyName = "PSBZ";
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            评审标准.DefaultCellStyle = dataGridViewCellStyle6;
            评审标准.HeaderText = "评审标准";
            评审标准.Name = "dataGridViewTextBoxColumn8";
            评审标准.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            评审标准.ReadOnly = true;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.AutoGenerateColumns = false;
            dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridView.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            dataGridView.BackgroundColor = System.Drawing.Color.White;
            dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridView.ColumnFont = null;
            dataGridView.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            dataGridView.ColumnHeadersHeight = 40;
            dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            序号0,
            评分点名称,            
            评审标准});
            dataGridView.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridView.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            dataGridView.DefaultCellStyle = dataGridViewCellStyle3;
            // Docked to fill, the grid takes the tab area below the header panel, and the layout
            // overrides the Location and Size set below.
            dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            dataGridView.EnableHeadersVisualStyles = false;
            dataGridView.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridView.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            dataGridView.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridView.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridView.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridView.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridView.LineNumber = false;
            dataGridView.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridView.Location = new System.Drawing.Point(0, 106);
            dataGridView.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridView.Name = "tabControl";
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridView.RowHeadersVisible = false;
            dataGridView.RowHeadersWidth = 50;
            dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridView.RowsDefaultCellStyle = dataGridViewCellStyle4;
            dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView.Size = new System.Drawing.Size(626, 227);
            dataGridView.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            dataGridView.TabIndex = 4;
            dataGridView.TitleBack = null;
            dataGridView.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridView.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            // The click handler is shared with the designer grids, so this grid also reacts to a
            // click in column index 4.
            dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(dv_CellContentClick);
            return dataGridView;
        }

        /// <summary>
        /// 把评分项列表转换成DataTable
        /// </summary>
        /// <returns></returns>
        protected static DataTable GetTab(List<AssessItemConfig> ListInfo)
        {

            // The schema matches GetPBBFTable so both modes feed grids of the same shape. ZF and
            // NodeDetail stay empty for JSON items.
            DataTable tab = new DataTable();
            // The schema matches GetPBBFTable, with OrdXH hidden from mapping in the same way.
            tab.Columns.Add("XH");
            tab.Columns.Add("PFDMC");
            tab.Columns.Add("ZF");
            tab.Columns.Add("PSBZ");
            tab.Columns.Add("NodeDetail");
            tab.Columns.Add("OrdXH", typeof(double)).ColumnMapping = MappingType.Hidden;
            foreach (var item in ListInfo)
            {
                DataRow dr = tab.NewRow();
                // OrderNum here is the string from ProcessAndReturnOrderNumbers, such as "2.3" for
                // a child of item 2.
                dr["XH"] = item.OrderNum;
                dr["PFDMC"] = item.AssessName;
                double doubleValue = 0;
                // For example, "2.3" parses as 2.3. An empty OrderNum fails to parse and lands
                // after the numbered rows.
                if (!double.TryParse(RemovePoint(dr["XH"].ToString()), out doubleValue)) doubleValue = double.MaxValue;
                dr["OrdXH"] = doubleValue;
                // PSBZ takes the item's evaluation description, while ZF and NodeDetail stay
                // DBNull.
                dr["PSBZ"] = item.BidEvalDescription;
                tab.Rows.Add(dr);
            }

            // Unlike GetPBBFTable, which calls TransformationDV2, this path passes the view
            // through ComFunction.TransformationDV on the XH column before ToTable copies the
            // result.
            return ComFunction.TransformationDV(tab.DefaultView, "XH").ToTable();
        }
        /// <summary>
        /// Builds one JSON-mode block tab. It holds a header panel with the scoring types and
        /// gather rule, plus a grid of the block's items.
        /// </summary>
        protected TabPage GetTabPage(string tabName, List<AssessItemConfig> ItemList, string GatherRuleWay,string AssessInfo)
        {
            
            // Every call builds a new page and new labels. These locals share names with designer
            // fields but are separate objects.
            TabPage tab3 = new TabPage();
            Label lblqt31 = new Label();
            Label lblqt1 = new Label();
            Label lblqt2 = new Label();
            Label lblqt21 = new Label();
            Label lblqt3 = new Label();
            Label lblqt11 = new Label();
            Label label6 = new Label();

            // 
            // lblqt31
            // 
            lblqt31.AutoSize = true;
            lblqt31.BackColor = System.Drawing.Color.Transparent;
            lblqt31.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            // The gather-rule text sits at x 85 on the y 40 row, beside the 79 px wide caption
            // 汇总模式： placed at x 5.
            lblqt31.Location = new System.Drawing.Point(85, 40);
            lblqt31.Name = "lblqt31";
            lblqt31.Size = new System.Drawing.Size(0, 20);
            lblqt31.TabIndex = 11;
            lblqt31.Text = GatherRuleWay;
            // 
            // lblqt1
            // 
            lblqt1.AutoSize = true;
            lblqt1.BackColor = System.Drawing.Color.Transparent;
            lblqt1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            lblqt1.Location = new System.Drawing.Point(5, 12);
            lblqt1.Name = "lblqt1";
            lblqt1.Size = new System.Drawing.Size(79, 20);
            lblqt1.TabIndex = 6;
            lblqt1.Text = "打分方式：";
            // 
            // lblqt2
            // 
            lblqt2.AutoSize = true;
            lblqt2.BackColor = System.Drawing.Color.Transparent;
            lblqt2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            lblqt2.Location = new System.Drawing.Point(5, 40);
            lblqt2.Name = "lblqt2";
            lblqt2.Size = new System.Drawing.Size(107, 20);
            lblqt2.TabIndex = 7;
            lblqt2.Text = "评审汇总结果：";
            // 
            // lblqt21
            // 
            lblqt21.AutoSize = true;
            lblqt21.BackColor = System.Drawing.Color.Transparent;
            lblqt21.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            lblqt21.Location = new System.Drawing.Point(112, 40);
            lblqt21.Name = "lblqt21";
            lblqt21.Size = new System.Drawing.Size(0, 20);
            lblqt21.TabIndex = 10;
            // 
            // lblqt3
            // 
            lblqt3.AutoSize = true;
            lblqt3.BackColor = System.Drawing.Color.Transparent;
            lblqt3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            lblqt3.Location = new System.Drawing.Point(5, 40);
            lblqt3.Name = "lblqt3";
            lblqt3.Size = new System.Drawing.Size(79, 20);
            lblqt3.TabIndex = 8;
            lblqt3.Text = "汇总模式：";
            // 
            // lblqt11
            // 
            lblqt11.AutoSize = true;
            lblqt11.BackColor = System.Drawing.Color.Transparent;
            lblqt11.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            // The scoring-type list sits beside the 打分方式： caption on the y 12 row.
            lblqt11.Location = new System.Drawing.Point(85, 12);
            lblqt11.Name = "lblqt11";
            lblqt11.Size = new System.Drawing.Size(0, 20);
            lblqt11.TabIndex = 9;
            // lblqt21 and lblqt2 are created but not added to panel6, so only the scoring-type and
            // gather-rule rows appear.
            lblqt11.Text = AssessInfo;


            // 
            // panel6
            // 
            Panel panel6 = new Panel();
            panel6.BackColor = System.Drawing.Color.White;
            panel6.Controls.Add(lblqt1);
            panel6.Controls.Add(lblqt31);
            panel6.Controls.Add(lblqt3);
            panel6.Controls.Add(lblqt11);
            panel6.Dock = System.Windows.Forms.DockStyle.Top;
            panel6.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            panel6.Location = new System.Drawing.Point(0, 0);
            panel6.Name = "panel6";
            panel6.Size = new System.Drawing.Size(626, 76);
            panel6.TabIndex = 12;
            label6.BackColor = System.Drawing.Color.Gainsboro;
            label6.Dock = System.Windows.Forms.DockStyle.Top;
            label6.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            label6.Location = new System.Drawing.Point(0, 0);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(626, 1);
            label6.TabIndex = 12;

            // Each block tab gets its own grid from getDataGridView, bound to a view of the
            // block's items.
            AlvorioCtlDSkin.Controls.NormalDataGridView dv7 = getDataGridView();
            dv7.DataSource = GetTab(ItemList).DefaultView;
            // The grid is added before the panel, so the panel sits later in the control
            // collection and is docked first. The Top panel takes the upper 76 px and the Fill
            // grid takes the rest.
            tab3.Controls.Add(dv7);
            tab3.Controls.Add(panel6);
            tab3.Location = new System.Drawing.Point(0, 35);
            tab3.Margin = new Padding(0);
            // Every generated tab carries the Name "tabPage7"; InitData removes tabs by reference,
            // not by name.
            tab3.Name = "tabPage7";
            tab3.Size = new System.Drawing.Size(626, 333);
            tab3.TabIndex = 3;
            // The full block name goes into Text. The fixed 200 px tab width can clip it, and the
            // tooltip shows the whole name.
            tab3.Text = tabName;
            tab3.UseVisualStyleBackColor = true;
            return tab3;
        }

        #endregion

        #region
        /// <summary>
        /// The tooltip prefers Tag and falls back to Text, so the full name appears even when a
        /// fixed-width tab truncates it.
        /// </summary>
        private void tabControl2_MouseMove(object sender, MouseEventArgs e)
        {
            // The constructor attaches these handlers only to tabControl2, so sender is that
            // control.
            Alvorio.CtlSkin.EpPBZBTabControl tc = sender as Alvorio.CtlSkin.EpPBZBTabControl;
            if (tc == null || tc.TabPages.Count == 0) return;

            int tabIndex = GetTabIndexByPosition(tc, e.X, e.Y);
            if (tabIndex >= 0 && tabIndex < tc.TabPages.Count)
            {
                TabPage tab = tc.TabPages[tabIndex];
                string tooltip = tab.Tag?.ToString() ?? tab.Text;
                // The tip is drawn 10 px right of and below the pointer. Show runs again on every
                // mouse move, so the tip follows the cursor across the header.
                tabToolTip.Show(tooltip, tc, e.X + 10, e.Y + 10);
            }
            else
            {
                // Below the header strip or past the last tab, the tip is hidden.
                tabToolTip.Hide(tc);
            }
        }

        /// <summary>
        /// Leaving the tab control hides any tip that the move handler showed.
        /// </summary>
        private void tabControl2_MouseLeave(object sender, EventArgs e)
        {
            Alvorio.CtlSkin.EpPBZBTabControl tc = sender as Alvorio.CtlSkin.EpPBZBTabControl;
            if (tc != null)
            {
                tabToolTip.Hide(tc);
            }
        }

        /// <summary>
        /// Hit-testing assumes one row of fixed-width tabs starting at x = 0, which matches
        /// SizeMode Fixed. For example, with width 200, x = 450 and y within the header give index
        /// 2.
        /// </summary>
        private int GetTabIndexByPosition(Alvorio.CtlSkin.EpPBZBTabControl tabControl, int x, int y)
        {
            int tabCount = tabControl.TabPages.Count;
            if (tabCount == 0) return -1;

            // For tabControl2 the designer sets ItemSize to 200 by 35. Both edges are inclusive,
            // so x = 200 returns tab 0 rather than tab 1.
            int tabWidth = tabControl.ItemSize.Width;  // 获取每个标签的宽度
            int xPos = 0;  // 起始位置
            for (int i = 0; i < tabCount; i++)
            {


                // 检查鼠标是否落在当前标签的区域内
                if (y >= 0 && y <= tabControl.ItemSize.Height && x >= xPos && x <= xPos + tabWidth)
                {
                    return i;
                }
                // 更新起始位置为下一个标签的起始位置
                xPos += tabWidth;

            }

            // Outside the header strip the result is -1, which makes the caller hide the tooltip.
            return -1;
        }

        #endregion

        #region 组件设计器生成的代码

        /// <summary>
        /// Most designer fields are protected, so subclasses can reach the pages, grids and labels
        /// that InitData and LblVisible fill.
        /// </summary>
        protected Alvorio.CtlSkin.EpPBZBTabControl tabControl1;
        protected System.Windows.Forms.TabPage tabPage1;
        protected System.Windows.Forms.TabPage tabPage2;
        protected AlvorioCtlDSkin.Controls.NormalDataGridView cbpslist;
        protected System.Windows.Forms.TabPage tabPage3;
        /// <summary>
        /// Lives inside tabPage3 and holds either the four category pages from the XML branch or
        /// the generated block tabs from the JSON branch.
        /// </summary>
        protected Alvorio.CtlSkin.EpPBZBTabControl tabControl2;
        protected System.Windows.Forms.TabPage tabPage4;
        protected AlvorioCtlDSkin.Controls.NormalDataGridView ecoxxps;
        protected System.Windows.Forms.Label lbljjb3;
        protected System.Windows.Forms.Label lbljjb2;
        protected System.Windows.Forms.Label lbljjb1;
        protected System.Windows.Forms.TabPage tabPage5;
        protected System.Windows.Forms.TabPage tabPage6;
        protected System.Windows.Forms.TabPage tabPage7;
        protected System.Windows.Forms.Label lbljjb31;
        protected System.Windows.Forms.Label lbljjb21;
        protected System.Windows.Forms.Label lbljjb11;
        protected AlvorioCtlDSkin.Controls.NormalDataGridView jsbxxps;
        protected System.Windows.Forms.Label lbljsb3;
        protected System.Windows.Forms.Label lbljsb2;
        protected System.Windows.Forms.Label lbljsb1;
        protected AlvorioCtlDSkin.Controls.NormalDataGridView zhbfxxps;
        protected System.Windows.Forms.Label lbljsb31;
        protected System.Windows.Forms.Label lbljsb21;
        protected System.Windows.Forms.Label lbljsb11;
        protected System.Windows.Forms.Label lblzhb31;
        protected System.Windows.Forms.Label lblzhb21;
        protected System.Windows.Forms.Label lblzhb11;
        protected System.Windows.Forms.Label lblqt21;
        /// <summary>
        /// Lists one item per CBPS group. Its Value is the PSType used to filter copies of dtcbps.
        /// </summary>
        protected Alvorio.Controls.EpRadioButtonList epRadioButtonList1;
        protected AlvorioCtlDSkin.Controls.NormalDataGridView qtpfxxps;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.Panel panel3;
        public System.Windows.Forms.Panel panel4;
        protected System.Windows.Forms.Panel panel5;
        protected System.Windows.Forms.Panel panel6;
        protected System.Windows.Forms.Label lblzhb1;
        protected System.Windows.Forms.Label lblzhb2;
        protected System.Windows.Forms.Label lblzhb3;
        private System.Windows.Forms.DataGridViewTextBoxColumn 经济标序号;
        protected System.Windows.Forms.DataGridViewTextBoxColumn 经济标评分点名称;
        private System.Windows.Forms.DataGridViewTextBoxColumn 经济标总分;
        private System.Windows.Forms.DataGridViewTextBoxColumn 经济标评审标准;
        /// <summary>
        /// One of the five image columns that SetControlsDefault gives the bigview icon. Each is
        /// the fifth column of its grid, index 4, which dv_CellContentClick checks.
        /// </summary>
        protected System.Windows.Forms.DataGridViewImageColumn colView1;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        protected System.Windows.Forms.DataGridViewImageColumn Column2;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        protected System.Windows.Forms.DataGridViewImageColumn Column3;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
        protected System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
        protected System.Windows.Forms.DataGridViewImageColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn 序号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 类型;
        protected System.Windows.Forms.DataGridViewTextBoxColumn 评分点名称;
        private System.Windows.Forms.DataGridViewTextBoxColumn 评审标准;
        protected System.Windows.Forms.DataGridViewImageColumn Column1;
        /// <summary>
        /// The anonymous-bid checklist page, shown only when anbiaoformat.json exists beside an XML
        /// file.
        /// </summary>
        protected CCWin.SkinControl.SkinTabPage tabPageAB;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label lblpbbf;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.DataGridViewTextBoxColumn 评标办法内容;
        protected System.Windows.Forms.DataGridViewTextBoxColumn 评标办法序号;
        protected System.Windows.Forms.DataGridViewTextBoxColumn 暗标检查序号;
        protected System.Windows.Forms.DataGridViewTextBoxColumn 暗标检查内容;
        /// <summary>
        /// The rejection-clause grid on the first page, bound in both branches.
        /// </summary>
        protected AlvorioCtlDSkin.Controls.NormalDataGridView fbtkList;
        protected System.Windows.Forms.Label lblSplitCBPS;
        protected System.Windows.Forms.Label lblSplitXXPS;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.Label label8;
        protected System.Windows.Forms.Label lblqt1;
        protected System.Windows.Forms.Label lblqt31;
        protected System.Windows.Forms.Label lblqt2;
        protected System.Windows.Forms.Label lblqt3;
        protected System.Windows.Forms.Label lblqt11;
        protected System.Windows.Forms.Label label5;
        protected AlvorioCtlDSkin.Controls.NormalDataGridView gridAB;
        protected System.Windows.Forms.Label label7;

        /// <summary>
        /// Builds the fixed layout: tabControl1 with the method, preliminary review, detailed
        /// review and checklist pages, and tabControl2 inside the detailed review page with the
        /// four category pages. It wires dv_CellContentClick to cbpslist and the four category
        /// grids, and wires the radio list's ValueChanged. Every other member that touches these
        /// controls depends on it having run first.
        /// </summary>
        protected void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PBBF));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle18 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle19 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle20 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle21 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle22 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle23 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle24 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle25 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle26 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle27 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle28 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle29 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle30 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle31 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle32 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle33 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle34 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle35 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle36 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle37 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle38 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle39 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tabControl1 = new Alvorio.CtlSkin.EpPBZBTabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.fbtkList = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.评标办法序号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.评标办法内容 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblpbbf = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.cbpslist = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.序号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.类型 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.评分点名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.评审标准 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblSplitCBPS = new System.Windows.Forms.Label();
            this.epRadioButtonList1 = new Alvorio.Controls.EpRadioButtonList();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.lblSplitXXPS = new System.Windows.Forms.Label();
            this.tabControl2 = new Alvorio.CtlSkin.EpPBZBTabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.ecoxxps = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.经济标序号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.经济标评分点名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.经济标总分 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.经济标评审标准 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colView1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.lbljjb1 = new System.Windows.Forms.Label();
            this.lbljjb31 = new System.Windows.Forms.Label();
            this.lbljjb2 = new System.Windows.Forms.Label();
            this.lbljjb21 = new System.Windows.Forms.Label();
            this.lbljjb3 = new System.Windows.Forms.Label();
            this.lbljjb11 = new System.Windows.Forms.Label();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.jsbxxps = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.lbljsb3 = new System.Windows.Forms.Label();
            this.lbljsb31 = new System.Windows.Forms.Label();
            this.lbljsb1 = new System.Windows.Forms.Label();
            this.lbljsb21 = new System.Windows.Forms.Label();
            this.lbljsb2 = new System.Windows.Forms.Label();
            this.lbljsb11 = new System.Windows.Forms.Label();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.zhbfxxps = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.lblzhb1 = new System.Windows.Forms.Label();
            this.lblzhb31 = new System.Windows.Forms.Label();
            this.lblzhb2 = new System.Windows.Forms.Label();
            this.lblzhb21 = new System.Windows.Forms.Label();
            this.lblzhb3 = new System.Windows.Forms.Label();
            this.lblzhb11 = new System.Windows.Forms.Label();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.qtpfxxps = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewImageColumn();
            this.panel6 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.lblqt1 = new System.Windows.Forms.Label();
            this.lblqt31 = new System.Windows.Forms.Label();
            this.lblqt2 = new System.Windows.Forms.Label();
            this.lblqt21 = new System.Windows.Forms.Label();
            this.lblqt3 = new System.Windows.Forms.Label();
            this.lblqt11 = new System.Windows.Forms.Label();
            this.tabPageAB = new CCWin.SkinControl.SkinTabPage();
            this.gridAB = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.暗标检查序号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.暗标检查内容 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label5 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fbtkList)).BeginInit();
            this.panel1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbpslist)).BeginInit();
            this.panel2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ecoxxps)).BeginInit();
            this.panel3.SuspendLayout();
            this.tabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.jsbxxps)).BeginInit();
            this.panel4.SuspendLayout();
            this.tabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zhbfxxps)).BeginInit();
            this.panel5.SuspendLayout();
            this.tabPage7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.qtpfxxps)).BeginInit();
            this.panel6.SuspendLayout();
            this.tabPageAB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAB)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.AnimatorType = CCWin.SkinControl.AnimationType.HorizSlide;
            this.tabControl1.BackColor = System.Drawing.Color.White;
            this.tabControl1.CloseRect = new System.Drawing.Rectangle(2, 2, 12, 12);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPageAB);
            this.tabControl1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tabControl1.HeadBack = null;
            this.tabControl1.ImgTxtOffset = new System.Drawing.Point(0, 0);
            this.tabControl1.ItemSize = new System.Drawing.Size(140, 44);
            this.tabControl1.Location = new System.Drawing.Point(10, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Padding = new System.Drawing.Point(0, 0);
            this.tabControl1.PageArrowDown = ((System.Drawing.Image)(resources.GetObject("tabControl1.PageArrowDown")));
            this.tabControl1.PageArrowHover = ((System.Drawing.Image)(resources.GetObject("tabControl1.PageArrowHover")));
            this.tabControl1.PageBaseColor = System.Drawing.Color.Empty;
            this.tabControl1.PageCloseHover = ((System.Drawing.Image)(resources.GetObject("tabControl1.PageCloseHover")));
            this.tabControl1.PageCloseNormal = ((System.Drawing.Image)(resources.GetObject("tabControl1.PageCloseNormal")));
            this.tabControl1.PageDown = ((System.Drawing.Image)(resources.GetObject("tabControl1.PageDown")));
            this.tabControl1.PageDownTxtColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.tabControl1.PageHover = ((System.Drawing.Image)(resources.GetObject("tabControl1.PageHover")));
            this.tabControl1.PageHoverTxtColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.tabControl1.PageImagePosition = CCWin.SkinControl.SkinTabControl.ePageImagePosition.Left;
            this.tabControl1.PageNorml = null;
            this.tabControl1.PageNormlTxtColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(636, 422);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.tabPage1.BackColor = System.Drawing.Color.White;
            this.tabPage1.Controls.Add(this.fbtkList);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabPage1.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tabPage1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.tabPage1.Location = new System.Drawing.Point(0, 44);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(0, 0, 10, 10);
            this.tabPage1.Size = new System.Drawing.Size(636, 378);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "评标办法";
            // 
            // fbtkList
            // 
            this.fbtkList.AllowUserToAddRows = false;
            this.fbtkList.AllowUserToDeleteRows = false;
            this.fbtkList.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.fbtkList.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.fbtkList.BackgroundColor = System.Drawing.Color.White;
            this.fbtkList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.fbtkList.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.fbtkList.ColumnFont = null;
            this.fbtkList.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.fbtkList.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.fbtkList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.fbtkList.ColumnHeadersHeight = 40;
            this.fbtkList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.fbtkList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.评标办法序号,
            this.评标办法内容});
            this.fbtkList.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.fbtkList.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.fbtkList.DefaultCellStyle = dataGridViewCellStyle3;
            this.fbtkList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fbtkList.EnableHeadersVisualStyles = false;
            this.fbtkList.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.fbtkList.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.fbtkList.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.fbtkList.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.fbtkList.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.fbtkList.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.fbtkList.LineNumber = false;
            this.fbtkList.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.fbtkList.Location = new System.Drawing.Point(0, 88);
            this.fbtkList.Margin = new System.Windows.Forms.Padding(0);
            this.fbtkList.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.fbtkList.Name = "fbtkList";
            this.fbtkList.ReadOnly = true;
            this.fbtkList.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.fbtkList.RowHeadersVisible = false;
            this.fbtkList.RowHeadersWidth = 50;
            this.fbtkList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.fbtkList.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.fbtkList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.fbtkList.Size = new System.Drawing.Size(626, 280);
            this.fbtkList.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.fbtkList.TabIndex = 0;
            this.fbtkList.TitleBack = null;
            this.fbtkList.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.fbtkList.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            // 
            // 评标办法序号
            // 
            this.评标办法序号.DataPropertyName = "XH";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.评标办法序号.DefaultCellStyle = dataGridViewCellStyle5;
            this.评标办法序号.HeaderText = "序号";
            this.评标办法序号.Name = "评标办法序号";
            this.评标办法序号.ReadOnly = true;
            this.评标办法序号.Width = 80;
            // 
            // 评标办法内容
            // 
            this.评标办法内容.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.评标办法内容.DataPropertyName = "Name";
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.评标办法内容.DefaultCellStyle = dataGridViewCellStyle6;
            this.评标办法内容.HeaderText = "内容";
            this.评标办法内容.Name = "评标办法内容";
            this.评标办法内容.ReadOnly = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.lblpbbf);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(626, 88);
            this.panel1.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Gainsboro;
            this.label7.Dock = System.Windows.Forms.DockStyle.Top;
            this.label7.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(626, 1);
            this.label7.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label1.Location = new System.Drawing.Point(5, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "评标方式：";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblpbbf
            // 
            this.lblpbbf.AutoSize = true;
            this.lblpbbf.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblpbbf.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblpbbf.Location = new System.Drawing.Point(90, 16);
            this.lblpbbf.Name = "lblpbbf";
            this.lblpbbf.Size = new System.Drawing.Size(0, 20);
            this.lblpbbf.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label2.Location = new System.Drawing.Point(5, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 20);
            this.label2.TabIndex = 2;
            this.label2.Text = "废标条款：";
            // 
            // tabPage2
            // 
            this.tabPage2.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.tabPage2.BackColor = System.Drawing.Color.White;
            this.tabPage2.Controls.Add(this.cbpslist);
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabPage2.Location = new System.Drawing.Point(0, 44);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(0, 0, 10, 10);
            this.tabPage2.Size = new System.Drawing.Size(636, 378);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "初步评审";
            // 
            // cbpslist
            // 
            this.cbpslist.AllowUserToAddRows = false;
            this.cbpslist.AllowUserToDeleteRows = false;
            this.cbpslist.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.White;
            this.cbpslist.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle7;
            this.cbpslist.BackgroundColor = System.Drawing.Color.White;
            this.cbpslist.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.cbpslist.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.cbpslist.ColumnFont = null;
            this.cbpslist.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.cbpslist.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle8.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle8.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle8.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.cbpslist.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle8;
            this.cbpslist.ColumnHeadersHeight = 40;
            this.cbpslist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.cbpslist.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.序号,
            this.类型,
            this.评分点名称,
            this.评审标准,
            this.Column1});
            this.cbpslist.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.cbpslist.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle9.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.cbpslist.DefaultCellStyle = dataGridViewCellStyle9;
            this.cbpslist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbpslist.EnableHeadersVisualStyles = false;
            this.cbpslist.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cbpslist.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.cbpslist.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.cbpslist.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.cbpslist.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.cbpslist.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.cbpslist.LineNumber = false;
            this.cbpslist.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.cbpslist.Location = new System.Drawing.Point(0, 50);
            this.cbpslist.Margin = new System.Windows.Forms.Padding(0);
            this.cbpslist.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.cbpslist.Name = "cbpslist";
            this.cbpslist.ReadOnly = true;
            this.cbpslist.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.cbpslist.RowHeadersVisible = false;
            this.cbpslist.RowHeadersWidth = 50;
            this.cbpslist.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle10.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle10.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle10.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.cbpslist.RowsDefaultCellStyle = dataGridViewCellStyle10;
            this.cbpslist.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.cbpslist.Size = new System.Drawing.Size(626, 318);
            this.cbpslist.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.cbpslist.TabIndex = 3;
            this.cbpslist.TitleBack = null;
            this.cbpslist.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.cbpslist.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            this.cbpslist.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dv_CellContentClick);
            // 
            // 序号
            // 
            this.序号.DataPropertyName = "XH";
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.序号.DefaultCellStyle = dataGridViewCellStyle11;
            this.序号.HeaderText = "序号";
            this.序号.Name = "序号";
            this.序号.ReadOnly = true;
            this.序号.Width = 60;
            // 
            // 类型
            // 
            this.类型.DataPropertyName = "LX";
            this.类型.HeaderText = "类型";
            this.类型.Name = "类型";
            this.类型.ReadOnly = true;
            this.类型.Visible = false;
            // 
            // 评分点名称
            // 
            this.评分点名称.DataPropertyName = "PFDMC";
            this.评分点名称.HeaderText = "评分点名称";
            this.评分点名称.Name = "评分点名称";
            this.评分点名称.ReadOnly = true;
            this.评分点名称.Width = 200;
            // 
            // 评审标准
            // 
            this.评审标准.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.评审标准.DataPropertyName = "PSBZ";
            dataGridViewCellStyle12.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.评审标准.DefaultCellStyle = dataGridViewCellStyle12;
            this.评审标准.HeaderText = "评审标准";
            this.评审标准.Name = "评审标准";
            this.评审标准.ReadOnly = true;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "查看";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 50;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblSplitCBPS);
            this.panel2.Controls.Add(this.epRadioButtonList1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(626, 50);
            this.panel2.TabIndex = 8;
            // 
            // lblSplitCBPS
            // 
            this.lblSplitCBPS.BackColor = System.Drawing.Color.Gainsboro;
            this.lblSplitCBPS.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSplitCBPS.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblSplitCBPS.Location = new System.Drawing.Point(0, 0);
            this.lblSplitCBPS.Name = "lblSplitCBPS";
            this.lblSplitCBPS.Size = new System.Drawing.Size(626, 1);
            this.lblSplitCBPS.TabIndex = 8;
            // 
            // epRadioButtonList1
            // 
            this.epRadioButtonList1.AutoWidth = true;
            this.epRadioButtonList1.BackColor = System.Drawing.Color.Transparent;
            this.epRadioButtonList1.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.epRadioButtonList1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.epRadioButtonList1.IsVirtical = true;
            this.epRadioButtonList1.Location = new System.Drawing.Point(10, 13);
            this.epRadioButtonList1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.epRadioButtonList1.Name = "epRadioButtonList1";
            this.epRadioButtonList1.Size = new System.Drawing.Size(98, 23);
            this.epRadioButtonList1.Space = 10;
            this.epRadioButtonList1.TabIndex = 7;
            this.epRadioButtonList1.Value = "";
            this.epRadioButtonList1.ValueChanged += new System.EventHandler(this.epRadioButtonList1_ValueChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.tabPage3.Controls.Add(this.lblSplitXXPS);
            this.tabPage3.Controls.Add(this.tabControl2);
            this.tabPage3.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabPage3.Location = new System.Drawing.Point(0, 44);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(0, 0, 10, 10);
            this.tabPage3.Size = new System.Drawing.Size(636, 378);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "详细评审参数";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // lblSplitXXPS
            // 
            this.lblSplitXXPS.BackColor = System.Drawing.Color.Gainsboro;
            this.lblSplitXXPS.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSplitXXPS.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblSplitXXPS.Location = new System.Drawing.Point(0, 0);
            this.lblSplitXXPS.Name = "lblSplitXXPS";
            this.lblSplitXXPS.Size = new System.Drawing.Size(626, 1);
            this.lblSplitXXPS.TabIndex = 9;
            // 
            // tabControl2
            // 
            this.tabControl2.AnimatorType = CCWin.SkinControl.AnimationType.HorizSlide;
            this.tabControl2.CloseRect = new System.Drawing.Rectangle(2, 2, 12, 12);
            this.tabControl2.Controls.Add(this.tabPage4);
            this.tabControl2.Controls.Add(this.tabPage5);
            this.tabControl2.Controls.Add(this.tabPage6);
            this.tabControl2.Controls.Add(this.tabPage7);
            this.tabControl2.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.HeadBack = null;
            this.tabControl2.ImgTxtOffset = new System.Drawing.Point(0, 0);
            this.tabControl2.ItemSize = new System.Drawing.Size(200, 35);
            this.tabControl2.Location = new System.Drawing.Point(0, 0);
            this.tabControl2.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.Padding = new System.Drawing.Point(0, 0);
            this.tabControl2.PageArrowDown = ((System.Drawing.Image)(resources.GetObject("tabControl2.PageArrowDown")));
            this.tabControl2.PageArrowHover = ((System.Drawing.Image)(resources.GetObject("tabControl2.PageArrowHover")));
            this.tabControl2.PageCloseHover = ((System.Drawing.Image)(resources.GetObject("tabControl2.PageCloseHover")));
            this.tabControl2.PageCloseNormal = ((System.Drawing.Image)(resources.GetObject("tabControl2.PageCloseNormal")));
            this.tabControl2.PageDown = ((System.Drawing.Image)(resources.GetObject("tabControl2.PageDown")));
            this.tabControl2.PageDownTxtColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.tabControl2.PageHover = ((System.Drawing.Image)(resources.GetObject("tabControl2.PageHover")));
            this.tabControl2.PageHoverTxtColor = System.Drawing.Color.FromArgb(13, 94, 250);
            this.tabControl2.PageImagePosition = CCWin.SkinControl.SkinTabControl.ePageImagePosition.Left;
            this.tabControl2.PageNorml = null;
            this.tabControl2.PageNormlTxtColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.tabControl2.SelectedIndex = 3;
            this.tabControl2.Size = new System.Drawing.Size(626, 368);
            this.tabControl2.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl2.TabIndex = 3;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.ecoxxps);
            this.tabPage4.Controls.Add(this.panel3);
            this.tabPage4.Location = new System.Drawing.Point(0, 35);
            this.tabPage4.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(626, 333);
            this.tabPage4.TabIndex = 0;
            this.tabPage4.Text = "经济标评分参数";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // ecoxxps
            // 
            this.ecoxxps.AllowUserToAddRows = false;
            this.ecoxxps.AllowUserToDeleteRows = false;
            this.ecoxxps.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle13.BackColor = System.Drawing.Color.White;
            this.ecoxxps.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle13;
            this.ecoxxps.BackgroundColor = System.Drawing.Color.White;
            this.ecoxxps.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ecoxxps.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.ecoxxps.ColumnFont = null;
            this.ecoxxps.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ecoxxps.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle14.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle14.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle14.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle14.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle14.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle14.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ecoxxps.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle14;
            this.ecoxxps.ColumnHeadersHeight = 40;
            this.ecoxxps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.ecoxxps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.经济标序号,
            this.经济标评分点名称,
            this.经济标总分,
            this.经济标评审标准,
            this.colView1});
            this.ecoxxps.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.ecoxxps.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle15.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle15.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle15.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle15.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle15.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle15.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ecoxxps.DefaultCellStyle = dataGridViewCellStyle15;
            this.ecoxxps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ecoxxps.EnableHeadersVisualStyles = false;
            this.ecoxxps.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ecoxxps.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.ecoxxps.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ecoxxps.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ecoxxps.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ecoxxps.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ecoxxps.LineNumber = false;
            this.ecoxxps.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ecoxxps.Location = new System.Drawing.Point(0, 106);
            this.ecoxxps.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ecoxxps.Name = "ecoxxps";
            this.ecoxxps.ReadOnly = true;
            this.ecoxxps.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.ecoxxps.RowHeadersVisible = false;
            this.ecoxxps.RowHeadersWidth = 50;
            this.ecoxxps.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle16.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle16.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle16.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ecoxxps.RowsDefaultCellStyle = dataGridViewCellStyle16;
            this.ecoxxps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ecoxxps.Size = new System.Drawing.Size(626, 227);
            this.ecoxxps.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.ecoxxps.TabIndex = 3;
            this.ecoxxps.TitleBack = null;
            this.ecoxxps.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ecoxxps.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ecoxxps.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dv_CellContentClick);
            // 
            // 经济标序号
            // 
            this.经济标序号.DataPropertyName = "XH";
            dataGridViewCellStyle17.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.经济标序号.DefaultCellStyle = dataGridViewCellStyle17;
            this.经济标序号.HeaderText = "序号";
            this.经济标序号.Name = "经济标序号";
            this.经济标序号.ReadOnly = true;
            this.经济标序号.Width = 60;
            // 
            // 经济标评分点名称
            // 
            this.经济标评分点名称.DataPropertyName = "PFDMC";
            this.经济标评分点名称.HeaderText = "评分点名称";
            this.经济标评分点名称.Name = "经济标评分点名称";
            this.经济标评分点名称.ReadOnly = true;
            this.经济标评分点名称.Width = 200;
            // 
            // 经济标总分
            // 
            this.经济标总分.DataPropertyName = "ZF";
            this.经济标总分.HeaderText = "总分";
            this.经济标总分.Name = "经济标总分";
            this.经济标总分.ReadOnly = true;
            // 
            // 经济标评审标准
            // 
            this.经济标评审标准.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.经济标评审标准.DataPropertyName = "PSBZ";
            dataGridViewCellStyle18.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle18.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.经济标评审标准.DefaultCellStyle = dataGridViewCellStyle18;
            this.经济标评审标准.HeaderText = "评审标准";
            this.经济标评审标准.Name = "经济标评审标准";
            this.经济标评审标准.ReadOnly = true;
            // 
            // colView1
            // 
            this.colView1.HeaderText = "查看";
            this.colView1.Name = "colView1";
            this.colView1.ReadOnly = true;
            this.colView1.Width = 50;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.label3);
            this.panel3.Controls.Add(this.lbljjb1);
            this.panel3.Controls.Add(this.lbljjb31);
            this.panel3.Controls.Add(this.lbljjb2);
            this.panel3.Controls.Add(this.lbljjb21);
            this.panel3.Controls.Add(this.lbljjb3);
            this.panel3.Controls.Add(this.lbljjb11);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(626, 106);
            this.panel3.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Gainsboro;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(626, 1);
            this.label3.TabIndex = 10;
            // 
            // lbljjb1
            // 
            this.lbljjb1.AutoSize = true;
            this.lbljjb1.BackColor = System.Drawing.Color.Transparent;
            this.lbljjb1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljjb1.Location = new System.Drawing.Point(5, 12);
            this.lbljjb1.Name = "lbljjb1";
            this.lbljjb1.Size = new System.Drawing.Size(79, 20);
            this.lbljjb1.TabIndex = 0;
            this.lbljjb1.Text = "评审结果：";
            // 
            // lbljjb31
            // 
            this.lbljjb31.AutoSize = true;
            this.lbljjb31.BackColor = System.Drawing.Color.Transparent;
            this.lbljjb31.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljjb31.Location = new System.Drawing.Point(85, 68);
            this.lbljjb31.Name = "lbljjb31";
            this.lbljjb31.Size = new System.Drawing.Size(0, 20);
            this.lbljjb31.TabIndex = 6;
            // 
            // lbljjb2
            // 
            this.lbljjb2.AutoSize = true;
            this.lbljjb2.BackColor = System.Drawing.Color.Transparent;
            this.lbljjb2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljjb2.Location = new System.Drawing.Point(5, 40);
            this.lbljjb2.Name = "lbljjb2";
            this.lbljjb2.Size = new System.Drawing.Size(107, 20);
            this.lbljjb2.TabIndex = 1;
            this.lbljjb2.Text = "评审汇总结果：";
            // 
            // lbljjb21
            // 
            this.lbljjb21.AutoSize = true;
            this.lbljjb21.BackColor = System.Drawing.Color.Transparent;
            this.lbljjb21.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljjb21.Location = new System.Drawing.Point(113, 40);
            this.lbljjb21.Name = "lbljjb21";
            this.lbljjb21.Size = new System.Drawing.Size(0, 20);
            this.lbljjb21.TabIndex = 5;
            // 
            // lbljjb3
            // 
            this.lbljjb3.AutoSize = true;
            this.lbljjb3.BackColor = System.Drawing.Color.Transparent;
            this.lbljjb3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljjb3.Location = new System.Drawing.Point(5, 68);
            this.lbljjb3.Name = "lbljjb3";
            this.lbljjb3.Size = new System.Drawing.Size(79, 20);
            this.lbljjb3.TabIndex = 2;
            this.lbljjb3.Text = "汇总模式：";
            // 
            // lbljjb11
            // 
            this.lbljjb11.AutoSize = true;
            this.lbljjb11.BackColor = System.Drawing.Color.Transparent;
            this.lbljjb11.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljjb11.Location = new System.Drawing.Point(85, 12);
            this.lbljjb11.Name = "lbljjb11";
            this.lbljjb11.Size = new System.Drawing.Size(0, 20);
            this.lbljjb11.TabIndex = 4;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.jsbxxps);
            this.tabPage5.Controls.Add(this.panel4);
            this.tabPage5.Location = new System.Drawing.Point(0, 35);
            this.tabPage5.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(626, 333);
            this.tabPage5.TabIndex = 1;
            this.tabPage5.Text = "技术标评分参数";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // jsbxxps
            // 
            this.jsbxxps.AllowUserToAddRows = false;
            this.jsbxxps.AllowUserToDeleteRows = false;
            this.jsbxxps.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle19.BackColor = System.Drawing.Color.White;
            this.jsbxxps.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle19;
            this.jsbxxps.BackgroundColor = System.Drawing.Color.White;
            this.jsbxxps.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.jsbxxps.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.jsbxxps.ColumnFont = null;
            this.jsbxxps.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.jsbxxps.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle20.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle20.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle20.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle20.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle20.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle20.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle20.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.jsbxxps.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle20;
            this.jsbxxps.ColumnHeadersHeight = 40;
            this.jsbxxps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.jsbxxps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4,
            this.Column2});
            this.jsbxxps.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.jsbxxps.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle21.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle21.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle21.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle21.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle21.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle21.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle21.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.jsbxxps.DefaultCellStyle = dataGridViewCellStyle21;
            this.jsbxxps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jsbxxps.EnableHeadersVisualStyles = false;
            this.jsbxxps.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.jsbxxps.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.jsbxxps.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.jsbxxps.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.jsbxxps.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.jsbxxps.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.jsbxxps.LineNumber = false;
            this.jsbxxps.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.jsbxxps.Location = new System.Drawing.Point(0, 106);
            this.jsbxxps.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.jsbxxps.Name = "jsbxxps";
            this.jsbxxps.ReadOnly = true;
            this.jsbxxps.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.jsbxxps.RowHeadersVisible = false;
            this.jsbxxps.RowHeadersWidth = 50;
            this.jsbxxps.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle22.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle22.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle22.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.jsbxxps.RowsDefaultCellStyle = dataGridViewCellStyle22;
            this.jsbxxps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.jsbxxps.Size = new System.Drawing.Size(626, 227);
            this.jsbxxps.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.jsbxxps.TabIndex = 4;
            this.jsbxxps.TitleBack = null;
            this.jsbxxps.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.jsbxxps.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            this.jsbxxps.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dv_CellContentClick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "XH";
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewTextBoxColumn1.HeaderText = "序号";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 60;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "PFDMC";
            this.dataGridViewTextBoxColumn2.HeaderText = "评分点名称";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 200;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "ZF";
            this.dataGridViewTextBoxColumn3.HeaderText = "总分";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn4.DataPropertyName = "PSBZ";
            dataGridViewCellStyle23.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle23.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn4.DefaultCellStyle = dataGridViewCellStyle23;
            this.dataGridViewTextBoxColumn4.HeaderText = "评审标准";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "查看";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 50;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.lbljsb3);
            this.panel4.Controls.Add(this.lbljsb31);
            this.panel4.Controls.Add(this.lbljsb1);
            this.panel4.Controls.Add(this.lbljsb21);
            this.panel4.Controls.Add(this.lbljsb2);
            this.panel4.Controls.Add(this.lbljsb11);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(626, 106);
            this.panel4.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Gainsboro;
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(626, 1);
            this.label4.TabIndex = 10;
            // 
            // lbljsb3
            // 
            this.lbljsb3.AutoSize = true;
            this.lbljsb3.BackColor = System.Drawing.Color.Transparent;
            this.lbljsb3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljsb3.Location = new System.Drawing.Point(5, 69);
            this.lbljsb3.Name = "lbljsb3";
            this.lbljsb3.Size = new System.Drawing.Size(79, 20);
            this.lbljsb3.TabIndex = 2;
            this.lbljsb3.Text = "汇总模式：";
            // 
            // lbljsb31
            // 
            this.lbljsb31.AutoSize = true;
            this.lbljsb31.BackColor = System.Drawing.Color.Transparent;
            this.lbljsb31.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljsb31.Location = new System.Drawing.Point(85, 69);
            this.lbljsb31.Name = "lbljsb31";
            this.lbljsb31.Size = new System.Drawing.Size(0, 20);
            this.lbljsb31.TabIndex = 7;
            // 
            // lbljsb1
            // 
            this.lbljsb1.AutoSize = true;
            this.lbljsb1.BackColor = System.Drawing.Color.Transparent;
            this.lbljsb1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljsb1.Location = new System.Drawing.Point(5, 12);
            this.lbljsb1.Name = "lbljsb1";
            this.lbljsb1.Size = new System.Drawing.Size(79, 20);
            this.lbljsb1.TabIndex = 0;
            this.lbljsb1.Text = "评审结果：";
            // 
            // lbljsb21
            // 
            this.lbljsb21.AutoSize = true;
            this.lbljsb21.BackColor = System.Drawing.Color.Transparent;
            this.lbljsb21.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljsb21.Location = new System.Drawing.Point(112, 40);
            this.lbljsb21.Name = "lbljsb21";
            this.lbljsb21.Size = new System.Drawing.Size(0, 20);
            this.lbljsb21.TabIndex = 6;
            // 
            // lbljsb2
            // 
            this.lbljsb2.AutoSize = true;
            this.lbljsb2.BackColor = System.Drawing.Color.Transparent;
            this.lbljsb2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljsb2.Location = new System.Drawing.Point(5, 40);
            this.lbljsb2.Name = "lbljsb2";
            this.lbljsb2.Size = new System.Drawing.Size(107, 20);
            this.lbljsb2.TabIndex = 1;
            this.lbljsb2.Text = "评审汇总结果：";
            // 
            // lbljsb11
            // 
            this.lbljsb11.AutoSize = true;
            this.lbljsb11.BackColor = System.Drawing.Color.Transparent;
            this.lbljsb11.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lbljsb11.Location = new System.Drawing.Point(85, 12);
            this.lbljsb11.Name = "lbljsb11";
            this.lbljsb11.Size = new System.Drawing.Size(0, 20);
            this.lbljsb11.TabIndex = 5;
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.zhbfxxps);
            this.tabPage6.Controls.Add(this.panel5);
            this.tabPage6.Location = new System.Drawing.Point(0, 35);
            this.tabPage6.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(626, 333);
            this.tabPage6.TabIndex = 2;
            this.tabPage6.Text = "综合办评分参数";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // zhbfxxps
            // 
            this.zhbfxxps.AllowUserToAddRows = false;
            this.zhbfxxps.AllowUserToDeleteRows = false;
            this.zhbfxxps.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle24.BackColor = System.Drawing.Color.White;
            this.zhbfxxps.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle24;
            this.zhbfxxps.BackgroundColor = System.Drawing.Color.White;
            this.zhbfxxps.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.zhbfxxps.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.zhbfxxps.ColumnFont = null;
            this.zhbfxxps.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.zhbfxxps.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle25.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle25.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle25.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle25.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle25.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle25.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle25.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.zhbfxxps.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle25;
            this.zhbfxxps.ColumnHeadersHeight = 40;
            this.zhbfxxps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.zhbfxxps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn5,
            this.dataGridViewTextBoxColumn6,
            this.dataGridViewTextBoxColumn7,
            this.dataGridViewTextBoxColumn8,
            this.Column3});
            this.zhbfxxps.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.zhbfxxps.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle26.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle26.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle26.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle26.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle26.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle26.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle26.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.zhbfxxps.DefaultCellStyle = dataGridViewCellStyle26;
            this.zhbfxxps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zhbfxxps.EnableHeadersVisualStyles = false;
            this.zhbfxxps.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.zhbfxxps.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.zhbfxxps.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.zhbfxxps.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.zhbfxxps.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.zhbfxxps.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.zhbfxxps.LineNumber = false;
            this.zhbfxxps.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.zhbfxxps.Location = new System.Drawing.Point(0, 106);
            this.zhbfxxps.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.zhbfxxps.Name = "zhbfxxps";
            this.zhbfxxps.ReadOnly = true;
            this.zhbfxxps.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.zhbfxxps.RowHeadersVisible = false;
            this.zhbfxxps.RowHeadersWidth = 50;
            this.zhbfxxps.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle27.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle27.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle27.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.zhbfxxps.RowsDefaultCellStyle = dataGridViewCellStyle27;
            this.zhbfxxps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.zhbfxxps.Size = new System.Drawing.Size(626, 227);
            this.zhbfxxps.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.zhbfxxps.TabIndex = 4;
            this.zhbfxxps.TitleBack = null;
            this.zhbfxxps.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.zhbfxxps.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            this.zhbfxxps.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dv_CellContentClick);
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.DataPropertyName = "XH";
            dataGridViewCellStyle28.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewTextBoxColumn5.DefaultCellStyle = dataGridViewCellStyle28;
            this.dataGridViewTextBoxColumn5.HeaderText = "序号";
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.ReadOnly = true;
            this.dataGridViewTextBoxColumn5.Width = 60;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.DataPropertyName = "PFDMC";
            this.dataGridViewTextBoxColumn6.HeaderText = "评分点名称";
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            this.dataGridViewTextBoxColumn6.Width = 200;
            // 
            // dataGridViewTextBoxColumn7
            // 
            this.dataGridViewTextBoxColumn7.DataPropertyName = "ZF";
            this.dataGridViewTextBoxColumn7.HeaderText = "总分";
            this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
            this.dataGridViewTextBoxColumn7.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn8
            // 
            this.dataGridViewTextBoxColumn8.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn8.DataPropertyName = "PSBZ";
            dataGridViewCellStyle29.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn8.DefaultCellStyle = dataGridViewCellStyle29;
            this.dataGridViewTextBoxColumn8.HeaderText = "评审标准";
            this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
            this.dataGridViewTextBoxColumn8.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "查看";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Width = 50;
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.White;
            this.panel5.Controls.Add(this.label8);
            this.panel5.Controls.Add(this.lblzhb1);
            this.panel5.Controls.Add(this.lblzhb31);
            this.panel5.Controls.Add(this.lblzhb2);
            this.panel5.Controls.Add(this.lblzhb21);
            this.panel5.Controls.Add(this.lblzhb3);
            this.panel5.Controls.Add(this.lblzhb11);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(626, 106);
            this.panel5.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Gainsboro;
            this.label8.Dock = System.Windows.Forms.DockStyle.Top;
            this.label8.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label8.Location = new System.Drawing.Point(0, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(626, 1);
            this.label8.TabIndex = 12;
            // 
            // lblzhb1
            // 
            this.lblzhb1.AutoSize = true;
            this.lblzhb1.BackColor = System.Drawing.Color.Transparent;
            this.lblzhb1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblzhb1.Location = new System.Drawing.Point(5, 12);
            this.lblzhb1.Name = "lblzhb1";
            this.lblzhb1.Size = new System.Drawing.Size(79, 20);
            this.lblzhb1.TabIndex = 5;
            this.lblzhb1.Text = "评审结果：";
            // 
            // lblzhb31
            // 
            this.lblzhb31.AutoSize = true;
            this.lblzhb31.BackColor = System.Drawing.Color.Transparent;
            this.lblzhb31.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblzhb31.Location = new System.Drawing.Point(85, 69);
            this.lblzhb31.Name = "lblzhb31";
            this.lblzhb31.Size = new System.Drawing.Size(0, 20);
            this.lblzhb31.TabIndex = 10;
            // 
            // lblzhb2
            // 
            this.lblzhb2.AutoSize = true;
            this.lblzhb2.BackColor = System.Drawing.Color.Transparent;
            this.lblzhb2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblzhb2.Location = new System.Drawing.Point(5, 40);
            this.lblzhb2.Name = "lblzhb2";
            this.lblzhb2.Size = new System.Drawing.Size(107, 20);
            this.lblzhb2.TabIndex = 6;
            this.lblzhb2.Text = "评审汇总结果：";
            // 
            // lblzhb21
            // 
            this.lblzhb21.AutoSize = true;
            this.lblzhb21.BackColor = System.Drawing.Color.Transparent;
            this.lblzhb21.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblzhb21.Location = new System.Drawing.Point(114, 40);
            this.lblzhb21.Name = "lblzhb21";
            this.lblzhb21.Size = new System.Drawing.Size(0, 20);
            this.lblzhb21.TabIndex = 9;
            // 
            // lblzhb3
            // 
            this.lblzhb3.AutoSize = true;
            this.lblzhb3.BackColor = System.Drawing.Color.Transparent;
            this.lblzhb3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblzhb3.Location = new System.Drawing.Point(5, 69);
            this.lblzhb3.Name = "lblzhb3";
            this.lblzhb3.Size = new System.Drawing.Size(79, 20);
            this.lblzhb3.TabIndex = 7;
            this.lblzhb3.Text = "汇总模式：";
            // 
            // lblzhb11
            // 
            this.lblzhb11.AutoSize = true;
            this.lblzhb11.BackColor = System.Drawing.Color.Transparent;
            this.lblzhb11.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblzhb11.Location = new System.Drawing.Point(85, 12);
            this.lblzhb11.Name = "lblzhb11";
            this.lblzhb11.Size = new System.Drawing.Size(0, 20);
            this.lblzhb11.TabIndex = 8;
            // 
            // tabPage7
            // 
            this.tabPage7.Controls.Add(this.qtpfxxps);
            this.tabPage7.Controls.Add(this.panel6);
            this.tabPage7.Location = new System.Drawing.Point(0, 35);
            this.tabPage7.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Size = new System.Drawing.Size(626, 333);
            this.tabPage7.TabIndex = 3;
            this.tabPage7.Text = "其他评分参数";
            this.tabPage7.UseVisualStyleBackColor = true;
            // 
            // qtpfxxps
            // 
            this.qtpfxxps.AllowUserToAddRows = false;
            this.qtpfxxps.AllowUserToDeleteRows = false;
            this.qtpfxxps.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle30.BackColor = System.Drawing.Color.White;
            this.qtpfxxps.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle30;
            this.qtpfxxps.BackgroundColor = System.Drawing.Color.White;
            this.qtpfxxps.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.qtpfxxps.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.qtpfxxps.ColumnFont = null;
            this.qtpfxxps.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.qtpfxxps.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle31.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle31.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle31.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle31.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle31.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle31.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle31.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.qtpfxxps.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle31;
            this.qtpfxxps.ColumnHeadersHeight = 40;
            this.qtpfxxps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.qtpfxxps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn9,
            this.dataGridViewTextBoxColumn10,
            this.dataGridViewTextBoxColumn11,
            this.dataGridViewTextBoxColumn12,
            this.Column4});
            this.qtpfxxps.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.qtpfxxps.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle32.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle32.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle32.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle32.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle32.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle32.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle32.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.qtpfxxps.DefaultCellStyle = dataGridViewCellStyle32;
            this.qtpfxxps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.qtpfxxps.EnableHeadersVisualStyles = false;
            this.qtpfxxps.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.qtpfxxps.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.qtpfxxps.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.qtpfxxps.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.qtpfxxps.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.qtpfxxps.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.qtpfxxps.LineNumber = false;
            this.qtpfxxps.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.qtpfxxps.Location = new System.Drawing.Point(0, 106);
            this.qtpfxxps.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.qtpfxxps.Name = "qtpfxxps";
            this.qtpfxxps.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.qtpfxxps.RowHeadersVisible = false;
            this.qtpfxxps.RowHeadersWidth = 50;
            this.qtpfxxps.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle33.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle33.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle33.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.qtpfxxps.RowsDefaultCellStyle = dataGridViewCellStyle33;
            this.qtpfxxps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.qtpfxxps.Size = new System.Drawing.Size(626, 227);
            this.qtpfxxps.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.qtpfxxps.TabIndex = 4;
            this.qtpfxxps.TitleBack = null;
            this.qtpfxxps.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.qtpfxxps.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            this.qtpfxxps.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dv_CellContentClick);
            // 
            // dataGridViewTextBoxColumn9
            // 
            this.dataGridViewTextBoxColumn9.DataPropertyName = "XH";
            dataGridViewCellStyle34.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewTextBoxColumn9.DefaultCellStyle = dataGridViewCellStyle34;
            this.dataGridViewTextBoxColumn9.HeaderText = "序号";
            this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
            this.dataGridViewTextBoxColumn9.ReadOnly = true;
            this.dataGridViewTextBoxColumn9.Width = 60;
            // 
            // dataGridViewTextBoxColumn10
            // 
            this.dataGridViewTextBoxColumn10.DataPropertyName = "PFDMC";
            this.dataGridViewTextBoxColumn10.HeaderText = "评分点名称";
            this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
            this.dataGridViewTextBoxColumn10.ReadOnly = true;
            this.dataGridViewTextBoxColumn10.Width = 200;
            // 
            // dataGridViewTextBoxColumn11
            // 
            this.dataGridViewTextBoxColumn11.DataPropertyName = "ZF";
            this.dataGridViewTextBoxColumn11.HeaderText = "总分";
            this.dataGridViewTextBoxColumn11.Name = "dataGridViewTextBoxColumn11";
            this.dataGridViewTextBoxColumn11.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn12
            // 
            this.dataGridViewTextBoxColumn12.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn12.DataPropertyName = "PSBZ";
            dataGridViewCellStyle35.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn12.DefaultCellStyle = dataGridViewCellStyle35;
            this.dataGridViewTextBoxColumn12.HeaderText = "评审标准";
            this.dataGridViewTextBoxColumn12.Name = "dataGridViewTextBoxColumn12";
            this.dataGridViewTextBoxColumn12.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "查看";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.Width = 50;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.White;
            this.panel6.Controls.Add(this.label6);
            this.panel6.Controls.Add(this.lblqt1);
            this.panel6.Controls.Add(this.lblqt31);
            this.panel6.Controls.Add(this.lblqt2);
            this.panel6.Controls.Add(this.lblqt21);
            this.panel6.Controls.Add(this.lblqt3);
            this.panel6.Controls.Add(this.lblqt11);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(626, 106);
            this.panel6.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Gainsboro;
            this.label6.Dock = System.Windows.Forms.DockStyle.Top;
            this.label6.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label6.Location = new System.Drawing.Point(0, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(626, 1);
            this.label6.TabIndex = 12;
            // 
            // lblqt1
            // 
            this.lblqt1.AutoSize = true;
            this.lblqt1.BackColor = System.Drawing.Color.Transparent;
            this.lblqt1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblqt1.Location = new System.Drawing.Point(5, 12);
            this.lblqt1.Name = "lblqt1";
            this.lblqt1.Size = new System.Drawing.Size(79, 20);
            this.lblqt1.TabIndex = 6;
            this.lblqt1.Text = "评审结果：";
            // 
            // lblqt31
            // 
            this.lblqt31.AutoSize = true;
            this.lblqt31.BackColor = System.Drawing.Color.Transparent;
            this.lblqt31.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblqt31.Location = new System.Drawing.Point(85, 68);
            this.lblqt31.Name = "lblqt31";
            this.lblqt31.Size = new System.Drawing.Size(0, 20);
            this.lblqt31.TabIndex = 11;
            // 
            // lblqt2
            // 
            this.lblqt2.AutoSize = true;
            this.lblqt2.BackColor = System.Drawing.Color.Transparent;
            this.lblqt2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblqt2.Location = new System.Drawing.Point(5, 40);
            this.lblqt2.Name = "lblqt2";
            this.lblqt2.Size = new System.Drawing.Size(107, 20);
            this.lblqt2.TabIndex = 7;
            this.lblqt2.Text = "评审汇总结果：";
            // 
            // lblqt21
            // 
            this.lblqt21.AutoSize = true;
            this.lblqt21.BackColor = System.Drawing.Color.Transparent;
            this.lblqt21.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblqt21.Location = new System.Drawing.Point(112, 40);
            this.lblqt21.Name = "lblqt21";
            this.lblqt21.Size = new System.Drawing.Size(0, 20);
            this.lblqt21.TabIndex = 10;
            // 
            // lblqt3
            // 
            this.lblqt3.AutoSize = true;
            this.lblqt3.BackColor = System.Drawing.Color.Transparent;
            this.lblqt3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblqt3.Location = new System.Drawing.Point(5, 68);
            this.lblqt3.Name = "lblqt3";
            this.lblqt3.Size = new System.Drawing.Size(79, 20);
            this.lblqt3.TabIndex = 8;
            this.lblqt3.Text = "汇总模式：";
            // 
            // lblqt11
            // 
            this.lblqt11.AutoSize = true;
            this.lblqt11.BackColor = System.Drawing.Color.Transparent;
            this.lblqt11.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.lblqt11.Location = new System.Drawing.Point(85, 12);
            this.lblqt11.Name = "lblqt11";
            this.lblqt11.Size = new System.Drawing.Size(0, 20);
            this.lblqt11.TabIndex = 9;
            // 
            // tabPageAB
            // 
            this.tabPageAB.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.tabPageAB.BackColor = System.Drawing.Color.White;
            this.tabPageAB.BorderColor = System.Drawing.Color.Empty;
            this.tabPageAB.Controls.Add(this.gridAB);
            this.tabPageAB.Controls.Add(this.label5);
            this.tabPageAB.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabPageAB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageAB.Location = new System.Drawing.Point(0, 44);
            this.tabPageAB.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageAB.Name = "tabPageAB";
            this.tabPageAB.Padding = new System.Windows.Forms.Padding(0, 0, 10, 10);
            this.tabPageAB.Size = new System.Drawing.Size(636, 378);
            this.tabPageAB.TabIndex = 3;
            this.tabPageAB.TabItemImage = null;
            this.tabPageAB.Text = "技术标暗标清标项";
            this.tabPageAB.UseVisualStyleBackColor = true;
            // 
            // gridAB
            // 
            this.gridAB.AllowUserToAddRows = false;
            this.gridAB.AllowUserToDeleteRows = false;
            this.gridAB.AlternatingCellBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle36.BackColor = System.Drawing.Color.White;
            this.gridAB.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle36;
            this.gridAB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridAB.BackgroundColor = System.Drawing.Color.White;
            this.gridAB.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridAB.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.gridAB.ColumnFont = null;
            this.gridAB.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.gridAB.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle37.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle37.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle37.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle37.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle37.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle37.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle37.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridAB.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle37;
            this.gridAB.ColumnHeadersHeight = 35;
            this.gridAB.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.gridAB.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.暗标检查序号,
            this.暗标检查内容});
            this.gridAB.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.gridAB.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle38.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle38.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle38.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle38.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle38.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle38.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle38.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridAB.DefaultCellStyle = dataGridViewCellStyle38;
            this.gridAB.EnableHeadersVisualStyles = false;
            this.gridAB.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.gridAB.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.gridAB.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.gridAB.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.gridAB.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.gridAB.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.gridAB.LineNumber = false;
            this.gridAB.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.gridAB.Location = new System.Drawing.Point(0, 8);
            this.gridAB.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.gridAB.Name = "gridAB";
            this.gridAB.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.gridAB.RowHeadersVisible = false;
            this.gridAB.RowHeadersWidth = 50;
            this.gridAB.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle39.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle39.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle39.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.gridAB.RowsDefaultCellStyle = dataGridViewCellStyle39;
            this.gridAB.RowTemplate.Height = 50;
            this.gridAB.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridAB.Size = new System.Drawing.Size(626, 367);
            this.gridAB.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.gridAB.TabIndex = 14;
            this.gridAB.TitleBack = null;
            this.gridAB.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.gridAB.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            // 
            // 暗标检查序号
            // 
            this.暗标检查序号.DataPropertyName = "XH";
            this.暗标检查序号.DefaultCellStyle = dataGridViewCellStyle5;
            this.暗标检查序号.HeaderText = "序号";
            this.暗标检查序号.Name = "暗标检查序号";
            this.暗标检查序号.ReadOnly = true;
            // 
            // 暗标检查内容
            // 
            this.暗标检查内容.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.暗标检查内容.DataPropertyName = "SiteName";
            this.暗标检查内容.HeaderText = "暗标要求";
            this.暗标检查内容.Name = "暗标检查内容";
            this.暗标检查内容.ReadOnly = true;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Gainsboro;
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(626, 1);
            this.label5.TabIndex = 13;
            // 
            // PBBF
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tabControl1);
            this.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PBBF";
            this.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.Size = new System.Drawing.Size(646, 422);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fbtkList)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbpslist)).EndInit();
            this.panel2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ecoxxps)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.jsbxxps)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.zhbfxxps)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.tabPage7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.qtpfxxps)).EndInit();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.tabPageAB.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridAB)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
