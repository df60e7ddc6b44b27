/*
 * A WinForms result panel for bid-document checks, with a check tree on the left and a tab control
 * on the right that switches among result pages. On load it builds the tree from the visible
 * "投标文件" items in GlobalQingBiao.gSet.showDQCheckInfo. Each item gets a pass or error style from
 * QingBiaoCommonHelper.getCheckItemResultCnt, and its name is recorded in TableDic against its
 * result table. A click on a node either reloads the bid notice data or strips the count suffix,
 * looks the name up in TableDic and hands the table to ShowWJJYResult. ShowWJJYResult rebuilds the
 * failure grid when the table has rows, and otherwise shows the schema message or a centred pass
 * label. resultFrom, IsYSQD and XsdMsg are read during Load, so callers must set them before the
 * control loads. The picture button exports the results to an .xls workbook through ImportExcel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DSkin.Controls;
using DSkin.DirectUI;
using TalmeLia.QingBiao.Control.Template;
using Alvorio.CommonUI.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoBizlogic;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.XSDHelper;
using RalreMex.AnBiaoOptimization.CheckControl;
using Microsoft.Win32;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MouseEventHandler = System.Windows.Forms.MouseEventHandler;

namespace TalmeLia.QingBiao.Control.Component
{
    /// <summary>
    ///     标书检查结果界面
    /// </summary>
    public class QBResultBSJCNew : DSkinUserControl
    {
        #region 事件委托
        /// <summary>
        /// 设置检查结果委托
        /// </summary>
        public delegate void SetCheckResultDelegate(string lbl, bool isFit);

        /// <summary>
        /// 初始化检查结果委托
        /// </summary>
        public delegate void InitCheckResultDelegate();
        #endregion

        /// <summary>
        /// Maps a node's check name, without the "【n】" count, to its result table name.
        /// getTreeViewChildNode fills it first and the YSQD branch of Load adds one more key.
        /// ChangeWJJYResult reads it. The budget-list entries map to "" and sit under the root
        /// whose children are wired to ChangeTBTZResult, so no click reads their value.
        /// </summary>
        private Dictionary<string, string> TableDic = new Dictionary<string, string>();

        /// <summary>
        /// Builds grid columns, adds tooltips to both grids and switches the right tab control to a
        /// page through InitPage.
        /// </summary>
        public DskinFormHelper formHelper = new DskinFormHelper();

        private FormControlShow formControlShow = new FormControlShow();

        /// <summary>
        /// 是否进行格式化
        /// </summary>
        public bool IsNeedFormat = false;

        /// <summary>
        /// 错误数量
        /// </summary>
        public int errorCount = 0;

        /// <summary>
        /// Filled by ChangeABYHResult with every .jslb path in QBTEMP and then handed to a new
        /// checkResult control.
        /// </summary>
        public string[] anBiaoFilePath;
        /// <summary>
        /// Only the designer controls are created here. The tree, grids and labels are filled when
        /// the Load event fires.
        /// </summary>
        public QBResultBSJCNew()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backing field for tbFilePath. Load and ChangeABYHResult take the path from
        /// GlobalQingBiao.gPro.TBFilePath, not from this property.
        /// </summary>
        private string _tbFilePath;

        /// <summary>
        /// 文件存放路径
        /// </summary>
        public string tbFilePath
        {
            get { return _tbFilePath; }
            set { _tbFilePath = value; }
        }

        /// <summary>
        /// Read by Load and by getTreeViewChildNode while the tree is built, so a change after
        /// loading has no effect on the shown nodes. Any value other than 1 takes the bid notice
        /// path.
        /// </summary>
        private int _resultFrom;

        /// <summary>
        /// 0 未进行检查，1 已检查；
        /// </summary>
        public int resultFrom
        {
            get { return _resultFrom; }
            set { _resultFrom = value; }
        }

        /// <summary>
        /// When true, Load adds one budget-list node under the root, styled by whether XsdMsg is
        /// empty.
        /// </summary>
        private bool _isYSQD = false;

        public bool IsYSQD
        {
            get { return _isYSQD; }
            set { _isYSQD = value; }
        }

        /// <summary>
        /// Schema check message. If it is non-empty, the YSQD node is styled as an error, and a
        /// zero-row "投标清单检查结果" item shows this text in XSDTabPage instead of the pass label.
        /// </summary>
        private string _xsdMsg;

        public string XsdMsg
        {
            get { return _xsdMsg; }
            set { _xsdMsg = value; }
        }


        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QBResultBSJCNew_Load(object sender, EventArgs e)
        {
            // The Aspose.Words license is set before any document work. It is read from
            // "License.lic", a path relative to the working directory.
            Aspose.Words.License license = new Aspose.Words.License();
            license.SetLicense("License.lic");

            #region 初始化文件检查结果表格
            // The vertical scroll bar is styled here rather than in the designer, so these colours
            // override the designer defaults at load.
            WJJYGridList.VScrollBar.Width = 10;
            // Normal state blue, with hover and press sharing a darker blue. The same pairing is
            // used for the scroll bar track below.
            WJJYGridList.VScrollBar.ArrowNormalColor = Color.FromArgb(22, 159, 244);
            WJJYGridList.VScrollBar.ArrowHoverColor = WJJYGridList.VScrollBar.ArrowPressColor = Color.FromArgb(37, 129, 240);
            WJJYGridList.VScrollBar.ScrollBarNormalColor = Color.FromArgb(22, 159, 244);
            WJJYGridList.VScrollBar.ScrollBarHoverColor = WJJYGridList.VScrollBar.ScrollBarPressColor = Color.FromArgb(37, 129, 240);
            #endregion

            #region 初始化项目清单检查表格
            // Called once at load. It reads QDXXGridList.Width and uses Columns.Add, so a second
            // call would append another five columns.
            getQDXXGridColumn();
            #endregion

            #region 初始化左侧TreeView

            // Top-level node for the check items. Its text "电子评标检查" is also the key that the click
            // wiring loop matches on.
            DSkinTreeViewNode root = new DSkinTreeViewNode();
            root.Text = "电子评标检查";
            root.Template = typeof(TViewNodeOpenTemplate);

            // This runs before the budget-list nodes are added, so the check items come first
            // under the root and their names enter TableDic first.
            root = getTreeViewChildNode(root);

            //招标文件清单检查结果
            var ysqdCheckResultJSON = new XSDCommonHelper(GlobalQingBiao.gPro.TBFilePath, GlobalQingBiao.gPro.AreaCode,
                  GlobalQingBiao.gPro.CityCode, "预算清单检查", "预算清单检查结果", "", false).RequireQDVersion();
            // Budget-list nodes appear only in YSQD mode. A non-empty schema message marks the
            // node as an error, and otherwise it shows as passed.
            if (IsYSQD)
            {
                if (!string.IsNullOrEmpty(this.XsdMsg))
                {
                    // The key differs from the node text used on the pass branch. Both keys must
                    // stay distinct from every check item name, or Dictionary.Add throws during
                    // Load.
                    TableDic.Add("预算清单检查结果", "");

                    root.Nodes.Add(new DSkinTreeViewNode()
                    {
                        Text = "预算清单检查结果",
                        Tag = 1,
                        Template = typeof(BSJCTViewNodeErrorDarkTemplate)
                    });
                }
                else
                {
                    TableDic.Add("清单检查结果", "");

                    root.Nodes.Add(new DSkinTreeViewNode()
                    {
                        Text = "清单检查结果",
                        Tag = 1,
                        Template = typeof(BSJCTViewNodeRightDarkTemplate)
                    });
                }
            }
            // The root is added to the tree before Open is called, so it shows expanded.
            BSJCTreeVeiw.Nodes.Add(root);

            // Expands the root so its check items are visible without a click.
            root.Open();

            //投标文件检查结果
            DSkinTreeViewNode scTblNode = new DSkinTreeViewNode()
            {
                Text = "投标文件检查",
                Template = typeof(TViewNodeOpenTemplate)
            };

            // With resultFrom 1 the wrong-page result is shown at once. Otherwise the bid notice
            // page is shown first.
            if (resultFrom == 1)
            {
                // When a check has already run, this single child replaces the bid-file node.
                scTblNode.Nodes.Add(new DSkinTreeViewNode()
                {
                    Text = "错漏页检查",
                    Tag = 2,
                    Template = typeof(BSJCTViewNodePointDarkTemplate)
                });

                // The wrong-page table name is passed directly and does not come from TableDic.
                // The right side shows its failure grid, or "错漏页检查结果通过" when the table has no
                // rows.
                ShowWJJYResult("CheckResultWordWrongPage", "错漏页检查结果");

            }
            else
            {
                scTblNode.Nodes.Add(new DSkinTreeViewNode()
                {
                    Text = "投标文件检查",
                    Tag = 2,
                    Template = typeof(BSJCTViewNodePointLightTemplate)
                });

                // Opens the bill-of-quantities page, which is what the right side shows first when
                // no check has run.
                getTBTZ("投标通知");
            }
            // Added after the root node, so it appears second in the tree.
            BSJCTreeVeiw.Nodes.Add(scTblNode);

            scTblNode.Open();

            //为叶子节点添加单击事件
            foreach (DSkinTreeViewNode rootNode in BSJCTreeVeiw.Nodes)
            {
                // The handler depends on the parent node's text. Children of "投标文件检查" open the
                // failure grid. Children of "电子评标检查" reopen the bid notice data. Renaming either
                // root text silently drops the click handler.
                foreach (DSkinTreeViewNode checkNode in rootNode.Nodes)
                {
                    // Only direct children of the two top-level nodes get handlers. A node under
                    // any other parent text gets none.
                    if (rootNode.Text == "投标文件检查")
                    {
                        checkNode.Item.MouseClick += ChangeWJJYResult;
                    }
                    else if (rootNode.Text == "电子评标检查")
                    {
                        checkNode.Item.MouseClick += ChangeTBTZResult;
                    }
                }
             
            }

            #endregion
        }

        /// <summary>
        /// 鼠标点击安标优化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeABYHResult(object sender, DuiMouseEventArgs e)
        {
           
            // Any exception is written to the log and nothing is shown to the user. For example, a
            // null TBFilePath makes ToLower throw, and that throw ends up here.
            try
            {
                // ToLower makes the ".jslb" extension test case-insensitive.
                if (GlobalQingBiao.gPro.TBFilePath.ToLower().EndsWith(".jslb"))
                {
                    // Optimised files are expected in QBTEMP under the application base directory.
                    // If the folder is missing, the user is told that no optimisation was run.
                    var path = AppDomain.CurrentDomain.BaseDirectory + "\\QBTEMP";
                    if (!Directory.Exists(path))
                    {
                        // Modal message owned by this control. Control returns here only after the
                        // user closes it.
                        new MessageForm("未进行安标优化", 2).ShowDialog(this);
                        return;
                    }
                    // Every .jslb file in that folder is passed on, not only the one for the
                    // current tender.
                    anBiaoFilePath = Directory.GetFiles(path, "*.jslb");
                    // The old result control is removed first, so repeated clicks do not stack
                    // controls in the panel.
                    panelABYH.Controls.Clear();

                    // A fresh checkResult instance is built on each click, and isFormat is false,
                    // so the files are shown without formatting.
                    var control = new checkResult();
                    control.isFormat = false;
                    control.filePath = anBiaoFilePath;
                    this.panelABYH.Controls.Add(control);
                    // Switches the right tab control to the optimisation page that now holds the
                    // new control.
                    this.formHelper.InitPage(ABYHTabPage, BSJCRightTabCtr.TabPages, BSJCRightTabCtr);
                }
                else
                {
                    // Any path not ending in ".jslb" comes here, and both the panel and the
                    // current page stay as they were.
                    new MessageForm("不是有效的文件类型", 2).ShowDialog(this);
                    return;
                }
             }
            catch (Exception t)
            {
                Log.Write2LogFiles("安标优化===" + t.Message + Environment.NewLine + t.StackTrace);
            }
        }

        #region ---投标文件检查结果---

        /// <summary>
        /// 初始化清单信息表格列
        /// </summary>
        private void getQDXXGridColumn()
        {
            #region 清单信息
            // This border colour matches the one ShowWJJYResult applies to the failure grid
            // header, so both grids look the same.
            Color borderColor = Color.FromArgb(169, 187, 239);
            QDXXGridList.InnerColumnHeadBaseControl.Borders.AllColor = borderColor;
            QDXXGridList.InnerColumnHeadBaseControl.Borders.AllWidth = 1;

            // The column shares are 0.1 + 0.2 × 3 + 0.3 = 1.0 of the grid width, and the last
            // column gives up 2 px. For a width of 938 the columns are 94, 188, 188, 188 and 279.
            int width = QDXXGridList.Width;
            List<DSkinGridListColumn> columns = new List<DSkinGridListColumn>();
            //设置列
            QDXXGridList.Columns.Add(formHelper.GetColumn("UnitCode", "序号", Convert.ToInt32(width * 0.1), borderColor, true, ""));
            QDXXGridList.Columns.Add(formHelper.GetColumn("ItemCode", "定额编号", Convert.ToInt32(width * 0.2), borderColor, true, ""));
            QDXXGridList.Columns.Add(formHelper.GetColumn("ItemName", "项目名称", Convert.ToInt32(width * 0.2), borderColor, true, ""));
            QDXXGridList.Columns.Add(formHelper.GetColumn("CountUnit", "计量单位", Convert.ToInt32(width * 0.2), borderColor, true, ""));
            QDXXGridList.Columns.Add(formHelper.GetColumn("ItemNum", "工程量", Convert.ToInt32(width * 0.3 - 2), borderColor, true, ""));

            //表格加载时铺满列
            QDXXGridList.ColumnFill = true;
            #endregion
        }

        /// <summary>
        /// Adds one child to wjjyNode for each visible "投标文件" item, in the order of
        /// showDQCheckInfo. It registers each name in TableDic and returns the same node it
        /// received. A duplicate Mc makes TableDic.Add throw part-way through, leaving the earlier
        /// children in place.
        /// </summary>
        private DSkinTreeViewNode getTreeViewChildNode(DSkinTreeViewNode wjjyNode)
        {
            //读取显示的数据
            var showResult = GlobalQingBiao.gSet.showDQCheckInfo.Where(f => f.IsVisibility && f.ItemFrom == "投标文件").ToList();

            for (int i = 0; i < showResult.Count; i++)
            {
                var check = showResult[i];
                // A null table name becomes "", so the count lookup and the dictionary value never
                // receive null from this method.
                string checkTableName = string.IsNullOrEmpty(check.Table) ? "" : check.Table;
                string checkMc = check.Mc;

                // The Where filter above already ensures this test, so it holds for every item in
                // showResult.
                if (check.IsVisibility == true && check.ItemFrom == "投标文件")
                {
                    // Dictionary.Add throws on a duplicate key, so each visible check item must
                    // have a distinct Mc. The names also must not clash with "预算清单检查结果" or
                    // "清单检查结果", which the Load handler adds later.
                    TableDic.Add(checkMc, checkTableName);

                    // The branch order matters. A 修改痕迹检查 item with errors after a check
                    // (resultFrom 1) takes the light error style. A 格式错误检查 item with no errors
                    // takes the light pass style. Every other item falls through to the dark error
                    // or dark pass style by its count alone.
                    if (resultFrom == 1 && checkMc == "修改痕迹检查" && QingBiaoCommonHelper.getCheckItemResultCnt(checkTableName) > 0)
                    {
                        // The count is fetched again for the text, so the bracketed number comes
                        // from a separate call to the one that chose this branch.
                        wjjyNode.Nodes.Add(new DSkinTreeViewNode()
                        {
                            Text = checkMc + "【" + QingBiaoCommonHelper.getCheckItemResultCnt(checkTableName) + "】",
                            Tag = 1,
                            Template = typeof(BSJCTViewNodeErrorLightTemplate)
                        });
                    }
                    else if (resultFrom == 1 && checkMc == "格式错误检查" && QingBiaoCommonHelper.getCheckItemResultCnt(checkTableName) < 1)
                    {
                        // Shown with no count, because a passing item carries the bare name that
                        // ChangeWJJYResult uses as its key.
                        wjjyNode.Nodes.Add(new DSkinTreeViewNode()
                        {
                            Text = checkMc,
                            Tag = 1,
                            Template = typeof(BSJCTViewNodeRightLightTemplate)
                        });
                    }
                    else if (QingBiaoCommonHelper.getCheckItemResultCnt(checkTableName) > 0)
                    {
                        // For example, 2 failures in any other item give "名称【2】" in the dark error
                        // style.
                        wjjyNode.Nodes.Add(new DSkinTreeViewNode()
                        {
                            Text = checkMc + "【" + QingBiaoCommonHelper.getCheckItemResultCnt(checkTableName) + "】",
                            Tag = 1,
                            Template = typeof(BSJCTViewNodeErrorDarkTemplate)
                        });
                    }
                    else if (QingBiaoCommonHelper.getCheckItemResultCnt(checkTableName) < 1)
                    {
                        // This test covers every count the branch above rejects (zero or
                        // negative). With stable counts, every visible item gets exactly one node.
                        wjjyNode.Nodes.Add(new DSkinTreeViewNode()
                        {
                            Text = checkMc,
                            Tag = 1,
                            Template = typeof(BSJCTViewNodeRightDarkTemplate)
                        });
                    }
                }
            }

            // This is the same instance passed in. Load's reassignment keeps the same root.
            return wjjyNode;
        }

        /// <summary>
        /// “投标文件检查结果”鼠标点击事件
        /// </summary>
        private void ChangeTBTZResult(object sender, DuiMouseEventArgs e)
        {
            // Which node was clicked is ignored, and every click here reopens the
            // bill-of-quantities page.
            getTBTZ("投标通知");
        }

        /// <summary>
        /// 获取投标通知中投标文件信息
        /// </summary>
        private void getTBTZ(string tzStr)
        {
            // A failure while reading the global data is only logged, and any labels already set
            // keep their new values.
            try
            {
                // Only the exact text "投标通知" loads the bill-of-quantities page. Any other value,
                // including null or empty, shows the bid file details.
                if (!string.IsNullOrEmpty(tzStr) && (tzStr == "投标通知"))
                {

                    // The "未知" checks below compare against the same text that the designer puts
                    // in these labels.
                    XMMCTextLbl.Text = GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc;
                    ZBDLTextLbl.Text = GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl;
                    BDBMTextLbl.Text = GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm;
                    TBDWTextLbl.Text = GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw;
                    TBZJTextLbl.Text = GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj;

                    // When the project name is unknown, its row is hidden and the grid moves up to
                    // y = 25 to fill the space.
                    if (XMMCTextLbl.Text == "未知")
                    {
                        // This method never sets Visible back to true, so a row hidden once stays
                        // hidden on later calls even if the data becomes known.
                        XMMCTextLbl.Visible = false;
                        XMMCLbl.Visible = false;
                        QDXXGridList.Location = new Point(9, 25);
                    }
                    // If any one of the four fields is unknown, all four rows are hidden together,
                    // and the grid moves up to y = 19. This check runs after the one above, so it
                    // overrides that position.
                    if (ZBDLTextLbl.Text == "未知" || BDBMTextLbl.Text == "未知" || TBDWTextLbl.Text == "未知" || TBZJTextLbl.Text == "未知")
                    {
                        // Example: the designer puts the grid at y = 117. An unknown project name
                        // alone moves it to 25, and any unknown among these four moves it to 19.
                        ZBDLTextLbl.Visible = false;
                        ZBDLLbl.Visible = false;

                        BDBMTextLbl.Visible = false;
                        BDBMLbl.Visible = false;

                        TBDWTextLbl.Visible = false;
                        TBDWLbl.Visible = false;

                        TBZJTextLbl.Visible = false;
                        TBZJLbl.Visible = false;

                        QDXXGridList.Location = new Point(9, 19);
                    }


                    // The grid is bound directly to the global list, so it shows whatever that
                    // list holds when the page opens.
                    QDXXGridList.DataSource = GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage;

                    //加入Tooltip
                    QDXXGridList = formHelper.SetToolTip(QDXXGridList, false);

                    // Switches the right side to the bill-of-quantities page after the labels and
                    // grid are filled.
                    formHelper.InitPage(QDXXTabPage, BSJCRightTabCtr.TabPages, BSJCRightTabCtr);
                }
                else
                {
                    // Only the first bid feature record is shown. An empty list fills every label
                    // with "未知".
                    if (GlobalQingBiao.gDate.listBidFeature.Count > 0)
                    {
                        // Each label is filled straight from the first record, so a null field
                        // leaves that label's text empty rather than "未知".
                        BSBDBMLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].BiaoDuanNo;
                        BSBDMCLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].BiaoDuanName;
                        BSJQTZMLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].TBMakeMacAddress;
                        BSJSDWLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].JianSheDanWei;
                        BSSCSJLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].EndBiaoShuDate;
                        BSTBDWLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].DanWeiName;
                        BSWYBSFLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].CreateGuid;
                        BSXMMCLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].PrjName;
                        BSZBDLLblText.Text = GlobalQingBiao.gDate.listBidFeature[0].DaiLiName;
                    }
                    else
                    {
                        // An empty list gives the designer's "未知" text again. This also resets
                        // labels that an earlier call had filled.
                        BSBDBMLblText.Text = "未知";
                        BSBDMCLblText.Text = "未知";
                        BSJQTZMLblText.Text = "未知";
                        BSJSDWLblText.Text = "未知";
                        BSSCSJLblText.Text = "未知";
                        BSTBDWLblText.Text = "未知";
                        BSWYBSFLblText.Text = "未知";
                        BSXMMCLblText.Text = "未知";
                        BSZBDLLblText.Text = "未知";

                    }
                    // The bid file page is opened whether the record existed or not.
                    formHelper.InitPage(BSXXTabPage, BSJCRightTabCtr.TabPages, BSJCRightTabCtr);
                }
            }
            catch (Exception ex)
            {
                // The prefix in the log line marks failures from this method.
                Log.Write2LogFiles("投标文件检查结果赋值异常===" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// “文件检查结果”的鼠标事件
        /// </summary>
        private void ChangeWJJYResult(object sender, DuiMouseEventArgs e)
        {
            // The text of the clicked tree item, which includes the "【n】" suffix on error nodes.
            string nodeText = Convert.ToString(e.OriginalSource.Text);
            int nameLength = 0;
            // An empty node text does nothing: no lookup and no page change.
            if (!string.IsNullOrEmpty(nodeText))
            {
                // Error nodes carry their count in "【n】" after the name, and passing nodes carry
                // the bare name. Cutting at the bracket, or at the full length when there is none,
                // gives the same key for both.
                if (nodeText.IndexOf("【") > -1)
                {
                    nameLength = nodeText.IndexOf("【");
                }
                else
                {
                    // A bare name such as "格式错误检查" has length 6, so the whole string is kept.
                    nameLength = nodeText.Length;
                }
                nodeText = nodeText.Substring(0, nameLength);
                // The key is the node text up to the first "【", so "修改痕迹检查【3】" becomes "修改痕迹检查".
                // It must match a check name that getTreeViewChildNode stored in TableDic, or the
                // indexer throws KeyNotFoundException.
                ShowWJJYResult(TableDic[nodeText], nodeText);
            }
        }

        /// <summary>
        /// 设置“文件检查结果”界面的信息。
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="mc"></param>
        private void ShowWJJYResult(string tableName, string mc)
        {

            // This border colour matches the one used for the bill-of-quantities grid header.
            Color borderColor = Color.FromArgb(169, 187, 239);
            //设置表头列
            WJJYGridList.InnerColumnHeadBaseControl.Borders.AllColor = borderColor;
            WJJYGridList.InnerColumnHeadBaseControl.Borders.AllWidth = 1;
            WJJYGridList.InnerColumnHeadBaseControl.Borders.BottomColor = borderColor;

            // A failure table with at least one row rebuilds the grid. With zero rows, a pass
            // label or the schema message is shown instead.
            if (QingBiaoCommonHelper.getCheckItemResultCnt(tableName) > 0)
            {
                // The columns are cleared first because this method runs on every node click.
                // Without it, columns from the previous check would remain.
                WJJYGridList.Columns.Clear();
                // This placeholder is always replaced by the result of one of the two helpers.
                QBItemResult Result = new QBItemResult();
                // The new and old bid formats get their columns and data source from different
                // helpers for the same table name.
                if (GlobalQingBiao.gPro.IsNewQb)
                {
                    // The grid itself is passed in as well as the table name. The returned object
                    // carries both the column list and the data source.
                    Result = QingBiaoCommonHelper.GetNewQBListColumn(tableName, borderColor, WJJYGridList);
                }
                else
                {
                    Result = QingBiaoCommonHelper.GetOldQBListColumn(tableName, borderColor, WJJYGridList);
                }
                // Columns are added in the order the helper returns them.
                foreach (var column in Result.listColumn)
                    WJJYGridList.Columns.Add(column);

                //表格加载时铺满列
                WJJYGridList.ColumnFill = true;


                //设置表格的数据源
                WJJYGridList.DataSource = Result.dataSource;

                //加入Tooltip
                WJJYGridList = formHelper.SetToolTip(WJJYGridList, false);
                // The page is switched only after the columns, data and tooltips are in place.
                formHelper.InitPage(WJJYTabPage, BSJCRightTabCtr.TabPages, BSJCRightTabCtr);
            }
            else
            {
                //投标文件清单检查结果表格
                if (!string.IsNullOrEmpty(XsdMsg) && mc == "投标清单检查结果")
                {
                    // Used only when the message is non-empty and the name is exactly "投标清单检查结果".
                    // Any other zero-row item gets the pass page and ignores XsdMsg.
                    XSDText.Text = XsdMsg;
                    formHelper.InitPage(XSDTabPage, BSJCRightTabCtr.TabPages, BSJCRightTabCtr);
                }
                else
                {
                    // Sets the label to the check name followed by "通过" and centres it before the
                    // page is shown.
                    SetCorrectLblLocation(mc);
                    formHelper.InitPage(CorrectTabPage, BSJCRightTabCtr.TabPages, BSJCRightTabCtr);
                }

            }
        }

        #endregion

        /// <summary>
        /// 正确结果结果时展示Label
        /// </summary>
        /// <param name="lblMsg"></param>
        private void SetCorrectLblLocation(string lblMsg)
        {
            // The label width is read after the text is set, so the centring uses the new text.
            // With the designer sizes, (947 − 192) / 2 = 377.
            CorrectLbl.Text = lblMsg + "通过";
            // Integer division truncates an odd difference. If the label is wider than the page, x
            // goes negative and the label starts left of the page edge.
            int x = (CorrectTabPage.Size.Width - CorrectLbl.Size.Width) / 2;

            // Only X changes, so the vertical position stays at the designer's 246.
            CorrectLbl.Location = new Point(x, CorrectLbl.Location.Y);
        }

        /// <summary>
        /// 导出按钮鼠标点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picImport_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a left click exports. Other buttons are ignored.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                var pictureBox = sender as DSkinPictureBox;
                string fileName = "目录数据";
                if (string.IsNullOrEmpty(fileName))
                {
                    new MessageForm("请从左侧树中选择一个项点", 2);
                    return;
                }
                // This is the Microsoft.Win32 dialog brought in by the using directive, not the
                // Windows Forms one.
                SaveFileDialog askToSaveDialog = new SaveFileDialog();
                ImportExcel export = new ImportExcel();
                // The suggested name is always "目录数据评分明细.xls", because fileName is a constant.
                askToSaveDialog.FileName = fileName + "评分明细.xls";
                askToSaveDialog.RestoreDirectory = true;
                // The .xls filter comes first, so it is the one selected when the dialog opens.
                askToSaveDialog.Filter = "Excel 工作簿(*.xls)|*.xls|所有文件(*.*)|*.*|None File (*.txt)|*.txt";

                try
                {
                    // This SaveFileDialog is the Microsoft.Win32 one, which returns bool?. A null
                    // result is treated the same as a cancel.
                    if (askToSaveDialog.ShowDialog().GetValueOrDefault())
                    {
                        string fname = askToSaveDialog.FileName.ToString();
                        // ImportAll runs only for a non-empty chosen path, with a second argument
                        // of 0.
                        if (!string.IsNullOrEmpty(fname))
                        {
                            // Any failure while writing the workbook is caught below, and the user
                            // sees a single save error message.
                            export.ImportAll(fname, 0);
                        }
                    }
                }
                catch (Exception x)
                {
                    // The user sees one fixed message, and the full exception goes to the log.
                    new MessageForm("无法保存文件！", 2).ShowDialog(this);
                    Log.Write2LogFiles("“导出Excel”方法处理异常:" + x.Message + Environment.NewLine + x.StackTrace);
                }
            }
        }

        /// <summary>
        /// Only the designer's component container is disposed here. The TableDic entries and the
        /// event handlers on the tree nodes are not released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent as written never assigns components, so only base.Dispose runs
            // here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Hosts the six result pages. Each handler picks the visible page through
        /// formHelper.InitPage.
        /// </summary>
        private DSkin.Controls.DSkinTabControl BSJCRightTabCtr;
        private DSkin.Controls.DSkinTabControl BSJCLeftTabCtr;
        private DSkin.Controls.DSkinTabPage BSJCLeftTabPage;
        /// <summary>
        /// The check tree. Its nodes are created in Load, not in the designer.
        /// </summary>
        private DSkin.Controls.DSkinTreeView BSJCTreeVeiw;
        private DSkin.Controls.DSkinTabPage CorrectTabPage;
        /// <summary>
        /// Pass label on CorrectTabPage. Its text and X position are rewritten by
        /// SetCorrectLblLocation.
        /// </summary>
        private DSkin.Controls.DSkinLabel CorrectLbl;
        private DSkin.Controls.DSkinTabPage QDXXTabPage;
        private DSkin.Controls.DSkinLabel XMMCTextLbl;
        private DSkin.Controls.DSkinLabel XMMCLbl;
        private DSkin.Controls.DSkinLabel TBDWTextLbl;
        private DSkin.Controls.DSkinLabel TBZJLbl;
        private DSkin.Controls.DSkinLabel TBZJTextLbl;
        private DSkin.Controls.DSkinLabel TBDWLbl;
        private DSkin.Controls.DSkinLabel BDBMTextLbl;
        private DSkin.Controls.DSkinLabel BDBMLbl;
        private DSkin.Controls.DSkinLabel ZBDLTextLbl;
        private DSkin.Controls.DSkinLabel ZBDLLbl;
        /// <summary>
        /// Bill-of-quantities grid. Its columns come from getQDXXGridColumn and its data from
        /// getTBTZ.
        /// </summary>
        private DSkin.Controls.DSkinGridList QDXXGridList;
        /// <summary>
        /// One brush is shared as the header and pressed-header brush of both grids, so changing it
        /// changes both.
        /// </summary>
        private DSkin.Controls.DSkinLinearGradientBrush WJXYGradientBrush;
        private DSkin.Controls.DSkinTabPage BSXXTabPage;
        private DSkin.Controls.DSkinLabel BSTBDWLblText;
        private DSkin.Controls.DSkinLabel BSJSDWLbl;
        private DSkin.Controls.DSkinLabel BSJSDWLblText;
        private DSkin.Controls.DSkinLabel BSTBDWLbl;
        private DSkin.Controls.DSkinLabel BSBDMCLblText;
        private DSkin.Controls.DSkinLabel BSBDMCLbl;
        private DSkin.Controls.DSkinLabel BSBDBMLblText;
        private DSkin.Controls.DSkinLabel BSBDBMLbl;
        private DSkin.Controls.DSkinLabel BSZBDLLblText;
        private DSkin.Controls.DSkinLabel BSSCSJLbl;
        private DSkin.Controls.DSkinLabel BSSCSJLblText;
        private DSkin.Controls.DSkinLabel BSZBDLLbl;
        private DSkin.Controls.DSkinLabel BSXMMCLblText;
        private DSkin.Controls.DSkinLabel BSXMMCLbl;
        private DSkin.Controls.DSkinLabel BSJQTZMLblText;
        private DSkin.Controls.DSkinLabel BSWYBSFLbl;
        private DSkin.Controls.DSkinLabel BSWYBSFLblText;
        private DSkin.Controls.DSkinLabel BSJQTZMLbl;
        private DSkin.Controls.DSkinPictureBox BSJCRightPBox;
        private DSkin.Controls.DSkinTabPage ABYHTabPage;
        private DSkin.Controls.DSkinPictureBox picImport;
        private DSkin.Controls.DSkinPanel panelABYH;
        private DSkin.Controls.DSkinTabPage XSDTabPage;
        private DSkin.Controls.DSkinTabPage WJJYTabPage;
        /// <summary>
        /// Failure grid. Its columns and data are rebuilt on each ShowWJJYResult call that finds
        /// rows.
        /// </summary>
        private DSkin.Controls.DSkinGridList WJJYGridList;
        /// <summary>
        /// Read-only multiline box that shows XsdMsg.
        /// </summary>
        private DSkin.Controls.DSkinTextBox XSDText;

        /// <summary>
        /// Designer layout: the left tab control is 238 wide at x = 0, and the right one is 947
        /// wide at x = 244, inside a 1191×626 control. Every right page fills its tab control. The
        /// failure grid has paging off with a page size of 10000. Layout is suspended until all
        /// controls are set up and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            DSkin.Controls.BlendColor blendColor1 = new DSkin.Controls.BlendColor();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBResultBSJCNew));
            this.BSJCLeftTabCtr = new DSkin.Controls.DSkinTabControl();
            this.BSJCLeftTabPage = new DSkin.Controls.DSkinTabPage();
            this.picImport = new DSkin.Controls.DSkinPictureBox();
            this.BSJCTreeVeiw = new DSkin.Controls.DSkinTreeView();
            this.BSJCRightTabCtr = new DSkin.Controls.DSkinTabControl();
            this.WJJYTabPage = new DSkin.Controls.DSkinTabPage();
            this.WJJYGridList = new DSkin.Controls.DSkinGridList();
            this.WJXYGradientBrush = new DSkin.Controls.DSkinLinearGradientBrush();
            this.CorrectTabPage = new DSkin.Controls.DSkinTabPage();
            this.BSJCRightPBox = new DSkin.Controls.DSkinPictureBox();
            this.CorrectLbl = new DSkin.Controls.DSkinLabel();
            this.QDXXTabPage = new DSkin.Controls.DSkinTabPage();
            this.QDXXGridList = new DSkin.Controls.DSkinGridList();
            this.TBDWTextLbl = new DSkin.Controls.DSkinLabel();
            this.TBZJLbl = new DSkin.Controls.DSkinLabel();
            this.TBZJTextLbl = new DSkin.Controls.DSkinLabel();
            this.TBDWLbl = new DSkin.Controls.DSkinLabel();
            this.BDBMTextLbl = new DSkin.Controls.DSkinLabel();
            this.BDBMLbl = new DSkin.Controls.DSkinLabel();
            this.ZBDLTextLbl = new DSkin.Controls.DSkinLabel();
            this.ZBDLLbl = new DSkin.Controls.DSkinLabel();
            this.XMMCTextLbl = new DSkin.Controls.DSkinLabel();
            this.XMMCLbl = new DSkin.Controls.DSkinLabel();
            this.BSXXTabPage = new DSkin.Controls.DSkinTabPage();
            this.BSJQTZMLblText = new DSkin.Controls.DSkinLabel();
            this.BSWYBSFLbl = new DSkin.Controls.DSkinLabel();
            this.BSWYBSFLblText = new DSkin.Controls.DSkinLabel();
            this.BSJQTZMLbl = new DSkin.Controls.DSkinLabel();
            this.BSXMMCLblText = new DSkin.Controls.DSkinLabel();
            this.BSXMMCLbl = new DSkin.Controls.DSkinLabel();
            this.BSZBDLLblText = new DSkin.Controls.DSkinLabel();
            this.BSSCSJLbl = new DSkin.Controls.DSkinLabel();
            this.BSSCSJLblText = new DSkin.Controls.DSkinLabel();
            this.BSZBDLLbl = new DSkin.Controls.DSkinLabel();
            this.BSTBDWLblText = new DSkin.Controls.DSkinLabel();
            this.BSJSDWLbl = new DSkin.Controls.DSkinLabel();
            this.BSJSDWLblText = new DSkin.Controls.DSkinLabel();
            this.BSTBDWLbl = new DSkin.Controls.DSkinLabel();
            this.BSBDMCLblText = new DSkin.Controls.DSkinLabel();
            this.BSBDMCLbl = new DSkin.Controls.DSkinLabel();
            this.BSBDBMLblText = new DSkin.Controls.DSkinLabel();
            this.BSBDBMLbl = new DSkin.Controls.DSkinLabel();
            this.ABYHTabPage = new DSkin.Controls.DSkinTabPage();
            this.panelABYH = new DSkin.Controls.DSkinPanel();
            this.XSDTabPage = new DSkin.Controls.DSkinTabPage();
            this.XSDText = new DSkin.Controls.DSkinTextBox();
            this.BSJCLeftTabCtr.SuspendLayout();
            this.BSJCLeftTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BSJCTreeVeiw)).BeginInit();
            this.BSJCRightTabCtr.SuspendLayout();
            this.WJJYTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.WJJYGridList)).BeginInit();
            this.CorrectTabPage.SuspendLayout();
            this.QDXXTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.QDXXGridList)).BeginInit();
            this.BSXXTabPage.SuspendLayout();
            this.ABYHTabPage.SuspendLayout();
            this.XSDTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // BSJCLeftTabCtr
            // 
            this.BSJCLeftTabCtr.BackColor = System.Drawing.Color.White;
            this.BSJCLeftTabCtr.BitmapCache = false;
            this.BSJCLeftTabCtr.Controls.Add(this.BSJCLeftTabPage);
            this.BSJCLeftTabCtr.HoverBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.Transparent,
                System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.BSJCLeftTabCtr.ItemBackgroundImage = null;
            this.BSJCLeftTabCtr.ItemBackgroundImageHover = null;
            this.BSJCLeftTabCtr.ItemBackgroundImageSelected = null;
            this.BSJCLeftTabCtr.Location = new System.Drawing.Point(0, 0);
            this.BSJCLeftTabCtr.Name = "BSJCLeftTabCtr";
            this.BSJCLeftTabCtr.NormalBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(100, 128, 128, 128),
                System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.BSJCLeftTabCtr.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.BSJCLeftTabCtr.SelectedBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(100, 255, 255, 255),
                System.Drawing.Color.FromArgb(200, 255, 255, 255)};
            this.BSJCLeftTabCtr.Size = new System.Drawing.Size(238, 626);
            this.BSJCLeftTabCtr.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.BSJCLeftTabCtr.TabIndex = 2;
            this.BSJCLeftTabCtr.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.BSJCLeftTabCtr.UpdownBtnArrowPressColor = System.Drawing.Color.Gray;
            this.BSJCLeftTabCtr.UpdownBtnBackColor = System.Drawing.Color.White;
            this.BSJCLeftTabCtr.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // BSJCLeftTabPage
            // 
            this.BSJCLeftTabPage.BackColor = System.Drawing.Color.White;
            this.BSJCLeftTabPage.Controls.Add(this.picImport);
            this.BSJCLeftTabPage.Controls.Add(this.BSJCTreeVeiw);
            this.BSJCLeftTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BSJCLeftTabPage.Location = new System.Drawing.Point(0, 22);
            this.BSJCLeftTabPage.Name = "BSJCLeftTabPage";
            this.BSJCLeftTabPage.Size = new System.Drawing.Size(238, 604);
            this.BSJCLeftTabPage.TabIndex = 0;
            this.BSJCLeftTabPage.TabItemImage = null;
            // 
            // picImport
            // 
            this.picImport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picImport.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.imgImport;
            this.picImport.Images = new System.Drawing.Image[] {
                global::TalmeLia.QingBiao.Control.Properties.Resources.imgImport};
            this.picImport.Location = new System.Drawing.Point(2, 500);
            this.picImport.Name = "picImport";
            this.picImport.Size = new System.Drawing.Size(119, 38);
            this.picImport.TabIndex = 1;
            this.picImport.Text = "dSkinPictureBox1";
            this.picImport.MouseClick += new MouseEventHandler(this.picImport_MouseClick);
            // 
            // BSJCTreeVeiw
            // 
            this.BSJCTreeVeiw.BackColor = System.Drawing.Color.White;
            this.BSJCTreeVeiw.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BSJCTreeVeiw.ItemBackColorHover = System.Drawing.Color.Transparent;
            this.BSJCTreeVeiw.ItemBorderColorHover = System.Drawing.Color.Transparent;
            this.BSJCTreeVeiw.ItemSelectedBackColor = System.Drawing.Color.Transparent;
            this.BSJCTreeVeiw.ItemSelectedBorderColor = System.Drawing.Color.Transparent;
            this.BSJCTreeVeiw.Location = new System.Drawing.Point(3, 0);
            this.BSJCTreeVeiw.Name = "BSJCTreeVeiw";
            this.BSJCTreeVeiw.Size = new System.Drawing.Size(235, 601);
            this.BSJCTreeVeiw.TabIndex = 0;
            this.BSJCTreeVeiw.Text = "dSkinTreeView1";
            // 
            // BSJCRightTabCtr
            // 
            this.BSJCRightTabCtr.BackColor = System.Drawing.Color.White;
            this.BSJCRightTabCtr.BitmapCache = false;
            this.BSJCRightTabCtr.Controls.Add(this.WJJYTabPage);
            this.BSJCRightTabCtr.Controls.Add(this.CorrectTabPage);
            this.BSJCRightTabCtr.Controls.Add(this.QDXXTabPage);
            this.BSJCRightTabCtr.Controls.Add(this.BSXXTabPage);
            this.BSJCRightTabCtr.Controls.Add(this.ABYHTabPage);
            this.BSJCRightTabCtr.Controls.Add(this.XSDTabPage);
            this.BSJCRightTabCtr.HoverBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.Transparent,
                System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.BSJCRightTabCtr.ItemBackgroundImage = null;
            this.BSJCRightTabCtr.ItemBackgroundImageHover = null;
            this.BSJCRightTabCtr.ItemBackgroundImageSelected = null;
            this.BSJCRightTabCtr.Location = new System.Drawing.Point(244, 0);
            this.BSJCRightTabCtr.Name = "BSJCRightTabCtr";
            this.BSJCRightTabCtr.NormalBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(100, 128, 128, 128),
                System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.BSJCRightTabCtr.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.BSJCRightTabCtr.SelectedBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(100, 255, 255, 255),
                System.Drawing.Color.FromArgb(200, 255, 255, 255)};
            this.BSJCRightTabCtr.Size = new System.Drawing.Size(947, 626);
            this.BSJCRightTabCtr.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.BSJCRightTabCtr.TabIndex = 1;
            this.BSJCRightTabCtr.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.BSJCRightTabCtr.UpdownBtnArrowPressColor = System.Drawing.Color.Gray;
            this.BSJCRightTabCtr.UpdownBtnBackColor = System.Drawing.Color.White;
            this.BSJCRightTabCtr.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // WJJYTabPage
            // 
            this.WJJYTabPage.BackColor = System.Drawing.Color.Transparent;
            this.WJJYTabPage.Controls.Add(this.WJJYGridList);
            this.WJJYTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WJJYTabPage.Location = new System.Drawing.Point(0, 22);
            this.WJJYTabPage.Name = "WJJYTabPage";
            this.WJJYTabPage.Size = new System.Drawing.Size(947, 604);
            this.WJJYTabPage.TabIndex = 0;
            this.WJJYTabPage.TabItemImage = null;
            // 
            // WJJYGridList
            // 
            this.WJJYGridList.BackPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.WJJYGridList.BackPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.BackPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WJJYGridList.BackPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.BackPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.BackPageButton.IsPureColor = true;
            this.WJJYGridList.BackPageButton.Location = new System.Drawing.Point(786, 4);
            this.WJJYGridList.BackPageButton.Name = "BackPageButton";
            this.WJJYGridList.BackPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.WJJYGridList.BackPageButton.Radius = 0;
            this.WJJYGridList.BackPageButton.Size = new System.Drawing.Size(50, 24);
            this.WJJYGridList.BackPageButton.Text = "上一页";
            this.WJJYGridList.BackPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.WJJYGridList.BackPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.WJJYGridList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.WJJYGridList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.WJJYGridList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.WJJYGridList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.WJJYGridList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.WJJYGridList.ColumnFill = true;
            this.WJJYGridList.ColumnHeaderBrush = this.WJXYGradientBrush;
            this.WJJYGridList.ColumnHeaderPressBrush = this.WJXYGradientBrush;
            this.WJJYGridList.ColumnHeight = 30;
            this.WJJYGridList.DoubleItemsBackColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.WJJYGridList.EnabledOrder = false;
            this.WJJYGridList.EnablePage = false;
            this.WJJYGridList.FirstPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.WJJYGridList.FirstPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.FirstPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WJJYGridList.FirstPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.FirstPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.FirstPageButton.IsPureColor = true;
            this.WJJYGridList.FirstPageButton.Location = new System.Drawing.Point(738, 4);
            this.WJJYGridList.FirstPageButton.Name = "FirstPageButton";
            this.WJJYGridList.FirstPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.WJJYGridList.FirstPageButton.Radius = 0;
            this.WJJYGridList.FirstPageButton.Size = new System.Drawing.Size(44, 24);
            this.WJJYGridList.FirstPageButton.Text = "首页";
            this.WJJYGridList.FirstPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.WJJYGridList.FirstPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.WJJYGridList.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.WJJYGridList.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.WJJYGridList.GoPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.WJJYGridList.GoPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(30, 0, 0, 0);
            this.WJJYGridList.GoPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WJJYGridList.GoPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.GoPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.GoPageButton.IsPureColor = true;
            this.WJJYGridList.GoPageButton.Location = new System.Drawing.Point(290, 4);
            this.WJJYGridList.GoPageButton.Name = "GoPageButton";
            this.WJJYGridList.GoPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.WJJYGridList.GoPageButton.Radius = 0;
            this.WJJYGridList.GoPageButton.Size = new System.Drawing.Size(44, 24);
            this.WJJYGridList.GoPageButton.Text = "跳转";
            this.WJJYGridList.GoPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.WJJYGridList.GoPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.WJJYGridList.GridLineColor = System.Drawing.Color.Transparent;
            this.WJJYGridList.HeaderFont = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.WJJYGridList.HeaderForeColor = System.Drawing.Color.FromArgb(100, 102, 143);
            this.WJJYGridList.HScrollBar.AutoSize = false;
            this.WJJYGridList.HScrollBar.Fillet = true;
            this.WJJYGridList.HScrollBar.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.HScrollBar.Location = new System.Drawing.Point(0, 56);
            this.WJJYGridList.HScrollBar.Name = "";
            this.WJJYGridList.HScrollBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.WJJYGridList.HScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.WJJYGridList.HScrollBar.Size = new System.Drawing.Size(942, 12);
            this.WJJYGridList.HScrollBar.Visible = false;
            this.WJJYGridList.LastPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.WJJYGridList.LastPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.LastPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WJJYGridList.LastPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.LastPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.LastPageButton.IsPureColor = true;
            this.WJJYGridList.LastPageButton.Location = new System.Drawing.Point(894, 4);
            this.WJJYGridList.LastPageButton.Name = "LastPageButton";
            this.WJJYGridList.LastPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.WJJYGridList.LastPageButton.Radius = 0;
            this.WJJYGridList.LastPageButton.Size = new System.Drawing.Size(44, 24);
            this.WJJYGridList.LastPageButton.Text = "尾页";
            this.WJJYGridList.LastPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.WJJYGridList.LastPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.WJJYGridList.Location = new System.Drawing.Point(0, 3);
            this.WJJYGridList.Name = "WJJYGridList";
            this.WJJYGridList.NextPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.WJJYGridList.NextPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.NextPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WJJYGridList.NextPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.NextPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.WJJYGridList.NextPageButton.IsPureColor = true;
            this.WJJYGridList.NextPageButton.Location = new System.Drawing.Point(840, 4);
            this.WJJYGridList.NextPageButton.Name = "NextPageButton";
            this.WJJYGridList.NextPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.WJJYGridList.NextPageButton.Radius = 0;
            this.WJJYGridList.NextPageButton.Size = new System.Drawing.Size(50, 24);
            this.WJJYGridList.NextPageButton.Text = "下一页";
            this.WJJYGridList.NextPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.WJJYGridList.NextPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.WJJYGridList.PageSize = 10000;
            this.WJJYGridList.SelectedItem = null;
            this.WJJYGridList.Size = new System.Drawing.Size(942, 598);
            this.WJJYGridList.TabIndex = 0;
            this.WJJYGridList.VScrollBar.AutoSize = false;
            this.WJJYGridList.VScrollBar.BitmapCache = true;
            this.WJJYGridList.VScrollBar.Fillet = true;
            this.WJJYGridList.VScrollBar.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.WJJYGridList.VScrollBar.LargeChange = 1000;
            this.WJJYGridList.VScrollBar.Location = new System.Drawing.Point(929, 1);
            this.WJJYGridList.VScrollBar.Margin = new System.Windows.Forms.Padding(1);
            this.WJJYGridList.VScrollBar.Maximum = 10000;
            this.WJJYGridList.VScrollBar.Name = "";
            this.WJJYGridList.VScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.WJJYGridList.VScrollBar.Size = new System.Drawing.Size(12, 565);
            this.WJJYGridList.VScrollBar.SmallChange = 500;
            this.WJJYGridList.VScrollBar.Visible = false;
            // 
            // WJXYGradientBrush
            // 
            blendColor1.Color = System.Drawing.Color.White;
            blendColor1.Position = 1F;
            this.WJXYGradientBrush.Colors.AddRange(new DSkin.Controls.BlendColor[] {
                blendColor1});
            this.WJXYGradientBrush.GammaCorrection = false;
            this.WJXYGradientBrush.Width = 100;
            this.WJXYGradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
            // 
            // CorrectTabPage
            // 
            this.CorrectTabPage.BackColor = System.Drawing.Color.Transparent;
            this.CorrectTabPage.Controls.Add(this.BSJCRightPBox);
            this.CorrectTabPage.Controls.Add(this.CorrectLbl);
            this.CorrectTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CorrectTabPage.Location = new System.Drawing.Point(0, 22);
            this.CorrectTabPage.Name = "CorrectTabPage";
            this.CorrectTabPage.Size = new System.Drawing.Size(947, 604);
            this.CorrectTabPage.TabIndex = 1;
            this.CorrectTabPage.TabItemImage = null;
            // 
            // BSJCRightPBox
            // 
            this.BSJCRightPBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.BSJCRight;
            this.BSJCRightPBox.Image = null;
            this.BSJCRightPBox.Images = null;
            this.BSJCRightPBox.Location = new System.Drawing.Point(446, 174);
            this.BSJCRightPBox.Name = "BSJCRightPBox";
            this.BSJCRightPBox.Size = new System.Drawing.Size(61, 59);
            this.BSJCRightPBox.TabIndex = 2;
            this.BSJCRightPBox.Text = "dSkinPictureBox2";
            // 
            // CorrectLbl
            // 
            this.CorrectLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CorrectLbl.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.CorrectLbl.ForeColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.CorrectLbl.Location = new System.Drawing.Point(383, 246);
            this.CorrectLbl.Name = "CorrectLbl";
            this.CorrectLbl.Size = new System.Drawing.Size(192, 27);
            this.CorrectLbl.TabIndex = 1;
            this.CorrectLbl.Text = "通过";
            // 
            // QDXXTabPage
            // 
            this.QDXXTabPage.BackColor = System.Drawing.Color.Transparent;
            this.QDXXTabPage.Controls.Add(this.QDXXGridList);
            this.QDXXTabPage.Controls.Add(this.TBDWTextLbl);
            this.QDXXTabPage.Controls.Add(this.TBZJLbl);
            this.QDXXTabPage.Controls.Add(this.TBZJTextLbl);
            this.QDXXTabPage.Controls.Add(this.TBDWLbl);
            this.QDXXTabPage.Controls.Add(this.BDBMTextLbl);
            this.QDXXTabPage.Controls.Add(this.BDBMLbl);
            this.QDXXTabPage.Controls.Add(this.ZBDLTextLbl);
            this.QDXXTabPage.Controls.Add(this.ZBDLLbl);
            this.QDXXTabPage.Controls.Add(this.XMMCTextLbl);
            this.QDXXTabPage.Controls.Add(this.XMMCLbl);
            this.QDXXTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.QDXXTabPage.Location = new System.Drawing.Point(0, 22);
            this.QDXXTabPage.Name = "QDXXTabPage";
            this.QDXXTabPage.Size = new System.Drawing.Size(947, 604);
            this.QDXXTabPage.TabIndex = 2;
            this.QDXXTabPage.TabItemImage = null;
            // 
            // QDXXGridList
            // 
            this.QDXXGridList.BackPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.QDXXGridList.BackPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.BackPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.QDXXGridList.BackPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.BackPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.BackPageButton.IsPureColor = true;
            this.QDXXGridList.BackPageButton.Location = new System.Drawing.Point(782, 4);
            this.QDXXGridList.BackPageButton.Name = "BackPageButton";
            this.QDXXGridList.BackPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.QDXXGridList.BackPageButton.Radius = 0;
            this.QDXXGridList.BackPageButton.Size = new System.Drawing.Size(50, 24);
            this.QDXXGridList.BackPageButton.Text = "上一页";
            this.QDXXGridList.BackPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.QDXXGridList.BackPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.QDXXGridList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.QDXXGridList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.QDXXGridList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.QDXXGridList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.QDXXGridList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.QDXXGridList.ColumnFill = true;
            this.QDXXGridList.ColumnHeaderBrush = this.WJXYGradientBrush;
            this.QDXXGridList.ColumnHeaderPressBrush = this.WJXYGradientBrush;
            this.QDXXGridList.ColumnHeight = 30;
            this.QDXXGridList.DoubleItemsBackColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.QDXXGridList.EnabledOrder = false;
            this.QDXXGridList.EnablePage = false;
            this.QDXXGridList.FirstPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.QDXXGridList.FirstPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.FirstPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.QDXXGridList.FirstPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.FirstPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.FirstPageButton.IsPureColor = true;
            this.QDXXGridList.FirstPageButton.Location = new System.Drawing.Point(734, 4);
            this.QDXXGridList.FirstPageButton.Name = "FirstPageButton";
            this.QDXXGridList.FirstPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.QDXXGridList.FirstPageButton.Radius = 0;
            this.QDXXGridList.FirstPageButton.Size = new System.Drawing.Size(44, 24);
            this.QDXXGridList.FirstPageButton.Text = "首页";
            this.QDXXGridList.FirstPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.QDXXGridList.FirstPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.QDXXGridList.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.QDXXGridList.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.QDXXGridList.GoPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.QDXXGridList.GoPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(30, 0, 0, 0);
            this.QDXXGridList.GoPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.QDXXGridList.GoPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.GoPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.GoPageButton.IsPureColor = true;
            this.QDXXGridList.GoPageButton.Location = new System.Drawing.Point(290, 4);
            this.QDXXGridList.GoPageButton.Name = "GoPageButton";
            this.QDXXGridList.GoPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.QDXXGridList.GoPageButton.Radius = 0;
            this.QDXXGridList.GoPageButton.Size = new System.Drawing.Size(44, 24);
            this.QDXXGridList.GoPageButton.Text = "跳转";
            this.QDXXGridList.GoPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.QDXXGridList.GoPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.QDXXGridList.GridLineColor = System.Drawing.Color.Transparent;
            this.QDXXGridList.HeaderFont = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.QDXXGridList.HeaderForeColor = System.Drawing.Color.FromArgb(100, 102, 143);
            this.QDXXGridList.HScrollBar.AutoSize = false;
            this.QDXXGridList.HScrollBar.Fillet = true;
            this.QDXXGridList.HScrollBar.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.HScrollBar.Location = new System.Drawing.Point(0, 56);
            this.QDXXGridList.HScrollBar.Name = "";
            this.QDXXGridList.HScrollBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.QDXXGridList.HScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.QDXXGridList.HScrollBar.Size = new System.Drawing.Size(938, 12);
            this.QDXXGridList.HScrollBar.Visible = false;
            this.QDXXGridList.LastPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.QDXXGridList.LastPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.LastPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.QDXXGridList.LastPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.LastPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.LastPageButton.IsPureColor = true;
            this.QDXXGridList.LastPageButton.Location = new System.Drawing.Point(890, 4);
            this.QDXXGridList.LastPageButton.Name = "LastPageButton";
            this.QDXXGridList.LastPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.QDXXGridList.LastPageButton.Radius = 0;
            this.QDXXGridList.LastPageButton.Size = new System.Drawing.Size(44, 24);
            this.QDXXGridList.LastPageButton.Text = "尾页";
            this.QDXXGridList.LastPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.QDXXGridList.LastPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.QDXXGridList.Location = new System.Drawing.Point(9, 117);
            this.QDXXGridList.Name = "QDXXGridList";
            this.QDXXGridList.NextPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.QDXXGridList.NextPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.NextPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.QDXXGridList.NextPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.NextPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.QDXXGridList.NextPageButton.IsPureColor = true;
            this.QDXXGridList.NextPageButton.Location = new System.Drawing.Point(836, 4);
            this.QDXXGridList.NextPageButton.Name = "NextPageButton";
            this.QDXXGridList.NextPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.QDXXGridList.NextPageButton.Radius = 0;
            this.QDXXGridList.NextPageButton.Size = new System.Drawing.Size(50, 24);
            this.QDXXGridList.NextPageButton.Text = "下一页";
            this.QDXXGridList.NextPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.QDXXGridList.NextPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.QDXXGridList.SelectedItem = null;
            this.QDXXGridList.Size = new System.Drawing.Size(938, 424);
            this.QDXXGridList.TabIndex = 10;
            this.QDXXGridList.VScrollBar.AutoSize = false;
            this.QDXXGridList.VScrollBar.BitmapCache = true;
            this.QDXXGridList.VScrollBar.Fillet = true;
            this.QDXXGridList.VScrollBar.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.QDXXGridList.VScrollBar.LargeChange = 1000;
            this.QDXXGridList.VScrollBar.Location = new System.Drawing.Point(925, 1);
            this.QDXXGridList.VScrollBar.Margin = new System.Windows.Forms.Padding(1);
            this.QDXXGridList.VScrollBar.Maximum = 10000;
            this.QDXXGridList.VScrollBar.Name = "";
            this.QDXXGridList.VScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.QDXXGridList.VScrollBar.Size = new System.Drawing.Size(12, 391);
            this.QDXXGridList.VScrollBar.SmallChange = 500;
            this.QDXXGridList.VScrollBar.Visible = false;
            // 
            // TBDWTextLbl
            // 
            this.TBDWTextLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.TBDWTextLbl.Location = new System.Drawing.Point(176, 81);
            this.TBDWTextLbl.Name = "TBDWTextLbl";
            this.TBDWTextLbl.Size = new System.Drawing.Size(120, 21);
            this.TBDWTextLbl.TabIndex = 9;
            this.TBDWTextLbl.Text = "未知";
            // 
            // TBZJLbl
            // 
            this.TBZJLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.TBZJLbl.Location = new System.Drawing.Point(541, 81);
            this.TBZJLbl.Name = "TBZJLbl";
            this.TBZJLbl.Size = new System.Drawing.Size(77, 21);
            this.TBZJLbl.TabIndex = 8;
            this.TBZJLbl.Text = "投标总价：";
            // 
            // TBZJTextLbl
            // 
            this.TBZJTextLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.TBZJTextLbl.ForeColor = System.Drawing.Color.FromArgb(249, 156, 47);
            this.TBZJTextLbl.Location = new System.Drawing.Point(620, 81);
            this.TBZJTextLbl.Name = "TBZJTextLbl";
            this.TBZJTextLbl.Size = new System.Drawing.Size(80, 21);
            this.TBZJTextLbl.TabIndex = 7;
            this.TBZJTextLbl.Text = "未知";
            // 
            // TBDWLbl
            // 
            this.TBDWLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.TBDWLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.TBDWLbl.Location = new System.Drawing.Point(105, 81);
            this.TBDWLbl.Name = "TBDWLbl";
            this.TBDWLbl.Size = new System.Drawing.Size(77, 21);
            this.TBDWLbl.TabIndex = 6;
            this.TBDWLbl.Text = "投标单位：";
            // 
            // BDBMTextLbl
            // 
            this.BDBMTextLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BDBMTextLbl.Location = new System.Drawing.Point(620, 54);
            this.BDBMTextLbl.Name = "BDBMTextLbl";
            this.BDBMTextLbl.Size = new System.Drawing.Size(120, 21);
            this.BDBMTextLbl.TabIndex = 5;
            this.BDBMTextLbl.Text = "未知";
            // 
            // BDBMLbl
            // 
            this.BDBMLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BDBMLbl.Location = new System.Drawing.Point(541, 54);
            this.BDBMLbl.Name = "BDBMLbl";
            this.BDBMLbl.Size = new System.Drawing.Size(77, 21);
            this.BDBMLbl.TabIndex = 4;
            this.BDBMLbl.Text = "标段编码：";
            // 
            // ZBDLTextLbl
            // 
            this.ZBDLTextLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ZBDLTextLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.ZBDLTextLbl.Location = new System.Drawing.Point(176, 54);
            this.ZBDLTextLbl.Name = "ZBDLTextLbl";
            this.ZBDLTextLbl.Size = new System.Drawing.Size(120, 21);
            this.ZBDLTextLbl.TabIndex = 3;
            this.ZBDLTextLbl.Text = "未知";
            // 
            // ZBDLLbl
            // 
            this.ZBDLLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.ZBDLLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.ZBDLLbl.Location = new System.Drawing.Point(105, 54);
            this.ZBDLLbl.Name = "ZBDLLbl";
            this.ZBDLLbl.Size = new System.Drawing.Size(77, 21);
            this.ZBDLLbl.TabIndex = 2;
            this.ZBDLLbl.Text = "招标代理：";
            // 
            // XMMCTextLbl
            // 
            this.XMMCTextLbl.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.XMMCTextLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.XMMCTextLbl.Location = new System.Drawing.Point(105, 19);
            this.XMMCTextLbl.Name = "XMMCTextLbl";
            this.XMMCTextLbl.Size = new System.Drawing.Size(121, 24);
            this.XMMCTextLbl.TabIndex = 1;
            this.XMMCTextLbl.Text = "未知";
            // 
            // XMMCLbl
            // 
            this.XMMCLbl.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.XMMCLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.XMMCLbl.Location = new System.Drawing.Point(23, 19);
            this.XMMCLbl.Name = "XMMCLbl";
            this.XMMCLbl.Size = new System.Drawing.Size(88, 24);
            this.XMMCLbl.TabIndex = 0;
            this.XMMCLbl.Text = "项目名称：";
            // 
            // BSXXTabPage
            // 
            this.BSXXTabPage.BackColor = System.Drawing.Color.Transparent;
            this.BSXXTabPage.Controls.Add(this.BSJQTZMLblText);
            this.BSXXTabPage.Controls.Add(this.BSWYBSFLbl);
            this.BSXXTabPage.Controls.Add(this.BSWYBSFLblText);
            this.BSXXTabPage.Controls.Add(this.BSJQTZMLbl);
            this.BSXXTabPage.Controls.Add(this.BSXMMCLblText);
            this.BSXXTabPage.Controls.Add(this.BSXMMCLbl);
            this.BSXXTabPage.Controls.Add(this.BSZBDLLblText);
            this.BSXXTabPage.Controls.Add(this.BSSCSJLbl);
            this.BSXXTabPage.Controls.Add(this.BSSCSJLblText);
            this.BSXXTabPage.Controls.Add(this.BSZBDLLbl);
            this.BSXXTabPage.Controls.Add(this.BSTBDWLblText);
            this.BSXXTabPage.Controls.Add(this.BSJSDWLbl);
            this.BSXXTabPage.Controls.Add(this.BSJSDWLblText);
            this.BSXXTabPage.Controls.Add(this.BSTBDWLbl);
            this.BSXXTabPage.Controls.Add(this.BSBDMCLblText);
            this.BSXXTabPage.Controls.Add(this.BSBDMCLbl);
            this.BSXXTabPage.Controls.Add(this.BSBDBMLblText);
            this.BSXXTabPage.Controls.Add(this.BSBDBMLbl);
            this.BSXXTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BSXXTabPage.Location = new System.Drawing.Point(0, 22);
            this.BSXXTabPage.Name = "BSXXTabPage";
            this.BSXXTabPage.Size = new System.Drawing.Size(947, 604);
            this.BSXXTabPage.TabIndex = 3;
            this.BSXXTabPage.TabItemImage = null;
            // 
            // BSJQTZMLblText
            // 
            this.BSJQTZMLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSJQTZMLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSJQTZMLblText.Location = new System.Drawing.Point(218, 292);
            this.BSJQTZMLblText.Name = "BSJQTZMLblText";
            this.BSJQTZMLblText.Size = new System.Drawing.Size(44, 21);
            this.BSJQTZMLblText.TabIndex = 27;
            this.BSJQTZMLblText.Text = "未知";
            // 
            // BSWYBSFLbl
            // 
            this.BSWYBSFLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSWYBSFLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSWYBSFLbl.Location = new System.Drawing.Point(50, 342);
            this.BSWYBSFLbl.Name = "BSWYBSFLbl";
            this.BSWYBSFLbl.Size = new System.Drawing.Size(164, 21);
            this.BSWYBSFLbl.TabIndex = 26;
            this.BSWYBSFLbl.Text = "投标文件唯一标识符：";
            // 
            // BSWYBSFLblText
            // 
            this.BSWYBSFLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSWYBSFLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSWYBSFLblText.Location = new System.Drawing.Point(218, 342);
            this.BSWYBSFLblText.Name = "BSWYBSFLblText";
            this.BSWYBSFLblText.Size = new System.Drawing.Size(45, 21);
            this.BSWYBSFLblText.TabIndex = 25;
            this.BSWYBSFLblText.Text = "未知";
            // 
            // BSJQTZMLbl
            // 
            this.BSJQTZMLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSJQTZMLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSJQTZMLbl.Location = new System.Drawing.Point(50, 292);
            this.BSJQTZMLbl.Name = "BSJQTZMLbl";
            this.BSJQTZMLbl.Size = new System.Drawing.Size(164, 21);
            this.BSJQTZMLbl.TabIndex = 24;
            this.BSJQTZMLbl.Text = "投标文件机器特征码：";
            // 
            // BSXMMCLblText
            // 
            this.BSXMMCLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSXMMCLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSXMMCLblText.Location = new System.Drawing.Point(128, 192);
            this.BSXMMCLblText.Name = "BSXMMCLblText";
            this.BSXMMCLblText.Size = new System.Drawing.Size(39, 21);
            this.BSXMMCLblText.TabIndex = 23;
            this.BSXMMCLblText.Text = "未知";
            // 
            // BSXMMCLbl
            // 
            this.BSXMMCLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSXMMCLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSXMMCLbl.Location = new System.Drawing.Point(51, 192);
            this.BSXMMCLbl.Name = "BSXMMCLbl";
            this.BSXMMCLbl.Size = new System.Drawing.Size(77, 21);
            this.BSXMMCLbl.TabIndex = 22;
            this.BSXMMCLbl.Text = "项目名称：";
            // 
            // BSZBDLLblText
            // 
            this.BSZBDLLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSZBDLLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSZBDLLblText.Location = new System.Drawing.Point(128, 242);
            this.BSZBDLLblText.Name = "BSZBDLLblText";
            this.BSZBDLLblText.Size = new System.Drawing.Size(31, 21);
            this.BSZBDLLblText.TabIndex = 21;
            this.BSZBDLLblText.Text = "未知";
            // 
            // BSSCSJLbl
            // 
            this.BSSCSJLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSSCSJLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSSCSJLbl.Location = new System.Drawing.Point(591, 242);
            this.BSSCSJLbl.Name = "BSSCSJLbl";
            this.BSSCSJLbl.Size = new System.Drawing.Size(106, 21);
            this.BSSCSJLbl.TabIndex = 20;
            this.BSSCSJLbl.Text = "标书生成时间：";
            // 
            // BSSCSJLblText
            // 
            this.BSSCSJLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSSCSJLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSSCSJLblText.Location = new System.Drawing.Point(699, 242);
            this.BSSCSJLblText.Name = "BSSCSJLblText";
            this.BSSCSJLblText.Size = new System.Drawing.Size(56, 21);
            this.BSSCSJLblText.TabIndex = 19;
            this.BSSCSJLblText.Text = "未知";
            // 
            // BSZBDLLbl
            // 
            this.BSZBDLLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSZBDLLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSZBDLLbl.Location = new System.Drawing.Point(50, 242);
            this.BSZBDLLbl.Name = "BSZBDLLbl";
            this.BSZBDLLbl.Size = new System.Drawing.Size(77, 21);
            this.BSZBDLLbl.TabIndex = 18;
            this.BSZBDLLbl.Text = "招标代理：";
            // 
            // BSTBDWLblText
            // 
            this.BSTBDWLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSTBDWLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSTBDWLblText.Location = new System.Drawing.Point(128, 92);
            this.BSTBDWLblText.Name = "BSTBDWLblText";
            this.BSTBDWLblText.Size = new System.Drawing.Size(39, 21);
            this.BSTBDWLblText.TabIndex = 17;
            this.BSTBDWLblText.Text = "未知";
            // 
            // BSJSDWLbl
            // 
            this.BSJSDWLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSJSDWLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSJSDWLbl.Location = new System.Drawing.Point(591, 92);
            this.BSJSDWLbl.Name = "BSJSDWLbl";
            this.BSJSDWLbl.Size = new System.Drawing.Size(77, 21);
            this.BSJSDWLbl.TabIndex = 16;
            this.BSJSDWLbl.Text = "建设单位：";
            // 
            // BSJSDWLblText
            // 
            this.BSJSDWLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSJSDWLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSJSDWLblText.Location = new System.Drawing.Point(668, 92);
            this.BSJSDWLblText.Name = "BSJSDWLblText";
            this.BSJSDWLblText.Size = new System.Drawing.Size(47, 21);
            this.BSJSDWLblText.TabIndex = 15;
            this.BSJSDWLblText.Text = "未知";
            // 
            // BSTBDWLbl
            // 
            this.BSTBDWLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSTBDWLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSTBDWLbl.Location = new System.Drawing.Point(50, 92);
            this.BSTBDWLbl.Name = "BSTBDWLbl";
            this.BSTBDWLbl.Size = new System.Drawing.Size(77, 21);
            this.BSTBDWLbl.TabIndex = 14;
            this.BSTBDWLbl.Text = "投标单位：";
            // 
            // BSBDMCLblText
            // 
            this.BSBDMCLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSBDMCLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSBDMCLblText.Location = new System.Drawing.Point(668, 142);
            this.BSBDMCLblText.Name = "BSBDMCLblText";
            this.BSBDMCLblText.Size = new System.Drawing.Size(39, 21);
            this.BSBDMCLblText.TabIndex = 13;
            this.BSBDMCLblText.Text = "未知";
            // 
            // BSBDMCLbl
            // 
            this.BSBDMCLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSBDMCLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSBDMCLbl.Location = new System.Drawing.Point(592, 142);
            this.BSBDMCLbl.Name = "BSBDMCLbl";
            this.BSBDMCLbl.Size = new System.Drawing.Size(77, 21);
            this.BSBDMCLbl.TabIndex = 12;
            this.BSBDMCLbl.Text = "标段名称：";
            // 
            // BSBDBMLblText
            // 
            this.BSBDBMLblText.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BSBDBMLblText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSBDBMLblText.Location = new System.Drawing.Point(128, 142);
            this.BSBDBMLblText.Name = "BSBDBMLblText";
            this.BSBDBMLblText.Size = new System.Drawing.Size(39, 21);
            this.BSBDBMLblText.TabIndex = 11;
            this.BSBDBMLblText.Text = "未知";
            // 
            // BSBDBMLbl
            // 
            this.BSBDBMLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.BSBDBMLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.BSBDBMLbl.Location = new System.Drawing.Point(50, 142);
            this.BSBDBMLbl.Name = "BSBDBMLbl";
            this.BSBDBMLbl.Size = new System.Drawing.Size(77, 21);
            this.BSBDBMLbl.TabIndex = 10;
            this.BSBDBMLbl.Text = "标段编码：";
            // 
            // ABYHTabPage
            // 
            this.ABYHTabPage.BackColor = System.Drawing.Color.Transparent;
            this.ABYHTabPage.Controls.Add(this.panelABYH);
            this.ABYHTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ABYHTabPage.Location = new System.Drawing.Point(0, 22);
            this.ABYHTabPage.Name = "ABYHTabPage";
            this.ABYHTabPage.Size = new System.Drawing.Size(947, 604);
            this.ABYHTabPage.TabIndex = 4;
            this.ABYHTabPage.TabItemImage = null;
            // 
            // panelABYH
            // 
            this.panelABYH.BackColor = System.Drawing.Color.Transparent;
            this.panelABYH.Location = new System.Drawing.Point(0, 0);
            this.panelABYH.Name = "panelABYH";
            this.panelABYH.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelABYH.RightBottom")));
            this.panelABYH.Size = new System.Drawing.Size(947, 601);
            this.panelABYH.TabIndex = 1;
            this.panelABYH.Text = "dSkinPanel1";
            // 
            // XSDTabPage
            // 
            this.XSDTabPage.BackColor = System.Drawing.Color.Transparent;
            this.XSDTabPage.Controls.Add(this.XSDText);
            this.XSDTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.XSDTabPage.Location = new System.Drawing.Point(0, 22);
            this.XSDTabPage.Name = "XSDTabPage";
            this.XSDTabPage.Size = new System.Drawing.Size(947, 604);
            this.XSDTabPage.TabIndex = 5;
            this.XSDTabPage.TabItemImage = null;
            this.XSDTabPage.Visible = false;
            // 
            // XSDText
            // 
            this.XSDText.BitmapCache = false;
            this.XSDText.Location = new System.Drawing.Point(58, 20);
            this.XSDText.Multiline = true;
            this.XSDText.Name = "XSDText";
            this.XSDText.ReadOnly = true;
            this.XSDText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.XSDText.Size = new System.Drawing.Size(827, 465);
            this.XSDText.TabIndex = 19;
            this.XSDText.TransparencyKey = System.Drawing.Color.Empty;
            this.XSDText.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.XSDText.WaterText = "";
            this.XSDText.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // QBResultBSJCNew
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.BSJCLeftTabCtr);
            this.Controls.Add(this.BSJCRightTabCtr);
            this.Name = "QBResultBSJCNew";
            this.Size = new System.Drawing.Size(1191, 626);
            this.Load += new System.EventHandler(this.QBResultBSJCNew_Load);
            this.BSJCLeftTabCtr.ResumeLayout(false);
            this.BSJCLeftTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BSJCTreeVeiw)).EndInit();
            this.BSJCRightTabCtr.ResumeLayout(false);
            this.WJJYTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.WJJYGridList)).EndInit();
            this.CorrectTabPage.ResumeLayout(false);
            this.CorrectTabPage.PerformLayout();
            this.QDXXTabPage.ResumeLayout(false);
            this.QDXXTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.QDXXGridList)).EndInit();
            this.BSXXTabPage.ResumeLayout(false);
            this.BSXXTabPage.PerformLayout();
            this.ABYHTabPage.ResumeLayout(false);
            this.XSDTabPage.ResumeLayout(false);
            this.XSDTabPage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
