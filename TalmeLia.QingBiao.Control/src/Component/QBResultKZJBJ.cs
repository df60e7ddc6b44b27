/*
 * Shows a result view with a five-entry tree on the left and a right-hand tab control whose page
 * and labels follow the tree node the user clicks. On load it fills two combo boxes with
 * hover-coloured label items, builds the tree and wires every node to one click handler. It then
 * picks the data page or the empty page from the size of a global totals list. Clicking a node
 * records its text in treeNodeName, fills either the three summary labels from one of two global
 * lists or a grid, and then shows the matching tab page through the shared formHelper.
 */
using DSkin.Controls;
using DSkin.DirectUI;
using DSkin.Forms;
using static Alvorio.QB.QingBiaoCommon.MyEnum;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using TalmeLia.QingBiao.Control.Template;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TalmeLia.QingBiao.Control.Component
{
    public partial class QBResultKZJBJ : DSkinUserControl
    {
        #region 筛选条件
        public DSkinForm ResultForm { get; set; }
        /// <summary>
        /// Every page switch in this control goes through this one helper, which is given the page
        /// to show, the page collection it belongs to and the owning tab control.
        /// </summary>
        public DskinFormHelper formHelper = new DskinFormHelper();
        /// <summary>
        /// Holds the text of the most recently clicked tree node and stays empty until the first
        /// click.
        /// </summary>
        public string treeNodeName = "";
        public DSkinPictureBox dPBox { get; set; }
        public DSkinForm baseForm { get; set; }

        private System.ComponentModel.IContainer components = null;
        private DSkinTabControl KZJBJRightTabCtr;
        private DSkinTabControl BSJCLeftTabCtr;
        private DSkinTabPage KZJBJLeftTabPage;
        private DSkinTreeView KZJBJTreeVeiw;
        private DSkinTabPage KZJBJRightTabPage;
        private DSkinPictureBox XFLBackPictureBox;
        private DSkinPictureBox KZJZJBackPictureBox;
        private DSkinPictureBox TBBJZJBackPictureBox;
        private DSkinPictureBox TBBJZJPictureBox;
        private DSkinPictureBox XFLPictureBox;
        private DSkinPictureBox KZJZJPictureBox;
        private DSkinLabel TBBJZJLbl;
        private DSkinLabel XFLLbl;
        private DSkinLabel KZJZJLbl;
        private DSkinLabel TBBJZJValueLbl;
        private DSkinLabel XFLValueLbl;
        private DSkinLabel KZJZJValueLbl;
        private DSkinTabControl KZJBJAllTabCtr;
        private DSkinTabPage KZJBJHDTabPage;
        private DSkinTabPage KZJBJNDTabPage;
        private DSkinPictureBox NoDatePictureBox;
        private DSkinLabel dSkinLabel1;
        private DSkinPictureBox ImportKzjPictureBoxBtn;
        private DSkinTabPage KZJBJTJDJGridTabPage;
        private DSkinGridList KZJBJTBJDGridList;
        private DSkinLabel XFLTBJDXYLbl;
        private DSkinTabPage KZJBJRCJGridTabPage;
        private DSkinGridList KZJBJRCJGridList;
        private DSkinButton XFLRCJDYBtn;
        private DSkinButton XFLRCJXYBtn;
        private DSkinTextBox XFLRCJDYTBox;
        private DSkinLabel BFRCJHDYLbl;
        private DSkinLabel BFHRCJXYLbl;
        private DSkinTextBox XFLRCJXYTBox;
        private DSkinLabel XFLRCJDYLbl;
        private DSkinLabel XFLRCJXYLbl;
        private DSkinLinearGradientBrush KZJBJGradientBrush;
        private DSkinButton SearchBtn;
        private DSkinLabel BFHTBJDDDYLbl;
        private DSkinTextBox XFLValueBox;
        private DSkinButton XFLRCJDDYBtn;
        private DSkinTextBox XFLRCJDDYTBox;
        private DSkinLabel BFHRCJDDYLbl;
        private DSkinLabel XFLRCJDDYLbl;
        private DSkinComboBox combCompareType;
        private DSkinComboBox combSelectType;
        private DSkinLabel symbolLbl;
        private DSkinTextBox xflTextBox;

        public QBResultKZJBJ()
        {
            InitializeComponent();
        }
        private void QBResultKZJBJ_Load(object sender, EventArgs e)
        {
            #region 判断切换
            // Clearing first keeps a repeated load from adding the same three entries a second
            // time.
            combSelectType.Items.Clear();
            var sType = new List<string>() { "中价选取法", "下浮率选取法", "最低价选取法" };
            InitComBoBox(sType, "类型");

            combCompareType.Items.Clear();
            var sCompType = new List<string>() { "=", ">", "<", "区间" };
            InitComBoBox(sCompType, "比较符号");

            // These node texts double as the case labels in ChangeKzjBJResult, so renaming a node
            // here without changing the matching case leaves its click with no effect.
            KZJBJTreeVeiw.Nodes.Add(new DSkinTreeViewNode { Text = "投标报价汇总表", Template = typeof(KZJBJTViewNodePointTemplate) });
            KZJBJTreeVeiw.Nodes.Add(new DSkinTreeViewNode { Text = "技术偏离合计表", Template = typeof(KZJBJTViewNodePointTemplate) });
            KZJBJTreeVeiw.Nodes.Add(new DSkinTreeViewNode { Text = "编标人无效情况表", Template = typeof(KZJBJTViewNodePointTemplate) });
            KZJBJTreeVeiw.Nodes.Add(new DSkinTreeViewNode { Text = "投标单位基本信息", Template = typeof(KZJBJTViewNodePointTemplate) });
            KZJBJTreeVeiw.Nodes.Add(new DSkinTreeViewNode { Text = "价格偏离合计表", Template = typeof(KZJBJTViewNodePointTemplate) });

            foreach (DSkinTreeViewNode item in KZJBJTreeVeiw.Nodes)
            {
                // Every node subscribes the same handler, which tells the nodes apart only by
                // their text.
                item.Item.MouseClick += ChangeKzjBJResult;
            }

            // A totals list with fewer than two entries means no comparison data, so only the empty
            // page is shown and the right-hand tab control is never initialised.
            if (GlobalQingBiao.gDate.listKzjBj_TbZj.Count < 2)
            {
                formHelper.InitPage(KZJBJNDTabPage, KZJBJAllTabCtr.TabPages, KZJBJAllTabCtr);
            }
            else
            {
                // Indexes 0 and 1 are read once the list has at least two entries; two entries are
                // needed for the totals, and a third is optional.
                TBBJZJValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_TbZj[0] + "%";
                KZJZJValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_TbZj[1] + "%";
                if (GlobalQingBiao.gDate.listKzjBj_TbZj.Count > 2)
                {
                    // The third entry is shown as it is, without the percent sign that is appended
                    // to the first two.
                    XFLValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_TbZj[2];
                }
                formHelper.InitPage(KZJBJHDTabPage, KZJBJAllTabCtr.TabPages, KZJBJAllTabCtr);
                // In the data case both pages are set up, so the right-hand control already shows
                // the price totals before any node is clicked.
                formHelper.InitPage(KZJBJRightTabPage, KZJBJRightTabCtr.TabPages, KZJBJRightTabCtr);
            }
            #endregion
        }
        /// <summary>
        /// Builds one DuiLabel per string and routes it by type. The value "类型" sends every item to
        /// combSelectType, and any other value, such as "比较符号", sends them to combCompareType.
        /// Items are only appended here, so callers must clear the box first.
        /// </summary>
        public void InitComBoBox(List<string> DataS, string type)
        {
            foreach (string itemText in DataS)
            {
                DuiLabel itemNew = new DuiLabel();
                itemNew.MouseEnter += new EventHandler<System.Windows.Forms.MouseEventArgs>(this.Areaitem_MouseEnter);
                itemNew.MouseLeave += new EventHandler(this.Areaitem_MouseLeave);
                itemNew.Width = 90;
                itemNew.Height = 30;
                itemNew.ForeColor = Color.FromArgb(102, 102, 102);
                // The size is given in pixels, so the text is 16 px high rather than 16 points.
                itemNew.Font = new System.Drawing.Font("微软雅黑", (float)16, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                itemNew.TextAlign = ContentAlignment.MiddleLeft;
                itemNew.Text = itemText;
                if (type == "类型")
                {
                    combSelectType.Items.Add(itemNew);
                }
                else
                {
                    combCompareType.Items.Add(itemNew);
                }
            }
        }
        /// <summary>
        /// Restores the resting grey; the cast holds because only the DuiLabels built in
        /// InitComBoBox subscribe to this handler.
        /// </summary>
        private void Areaitem_MouseLeave(object sender, EventArgs e)
        {
            ((DuiLabel)sender).ForeColor = Color.FromArgb(102, 102, 102);
        }
        /// <summary>
        /// Turns the hovered item blue until MouseLeave turns it grey again.
        /// </summary>
        private void Areaitem_MouseEnter(object sender, EventArgs e)
        {
            ((DuiLabel)sender).ForeColor = Color.FromArgb(61, 146, 245);
        }
        #endregion

        #region 切换面板


        /// <summary>
        /// 切换结果界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeKzjBJResult(object sender, DuiMouseEventArgs e)
        {
            // The clicked item's text is stored before the switch, so treeNodeName also keeps a
            // value that matches no case.
            treeNodeName = e.OriginalSource.Text;
            // Text that matches no case does nothing, and the current page stays on screen.
            switch (treeNodeName)
            {
                case "投标报价汇总表":
                    // Both label cases show the same KZJBJRightTabPage; only the captions and the
                    // source list differ.
                    SetKzjLbl(KzjType.价格);
                    formHelper.InitPage(KZJBJRightTabPage, KZJBJRightTabCtr.TabPages, KZJBJRightTabCtr);
                    break;
                case "价格偏离合计表":
                    SetKzjLbl(KzjType.投标文件格式符合性);
                    formHelper.InitPage(KZJBJRightTabPage, KZJBJRightTabCtr.TabPages, KZJBJRightTabCtr);
                    break;
                case "编标人无效情况表":
                    // The grid cases fill a grid first and then show a grid page. Two of these
                    // cases share KZJBJTJDJGridTabPage, and the technical deviation node uses
                    // KZJBJRCJGridTabPage.
                    SetKzjGrid(KzjType.综合分析);
                    formHelper.InitPage(KZJBJTJDJGridTabPage, KZJBJRightTabCtr.TabPages, KZJBJRightTabCtr);
                    break;
                case "技术偏离合计表":
                    SetKzjGrid(KzjType.投标人条件);
                    formHelper.InitPage(KZJBJRCJGridTabPage, KZJBJRightTabCtr.TabPages, KZJBJRightTabCtr);
                    break;
                case "投标单位基本信息":
                    SetKzjGrid(KzjType.偏差项);
                    formHelper.InitPage(KZJBJTJDJGridTabPage, KZJBJRightTabCtr.TabPages, KZJBJRightTabCtr);
                    break;
            }
        }
        /// <summary>
        /// Only the two types checked below change anything, and any other KzjType leaves the
        /// labels as they are. Indexes 0 and 1 of the chosen list are read without a count check,
        /// so that list needs at least two entries when this runs.
        /// </summary>
        private void SetKzjLbl(KzjType kzjType)
        {
            if (kzjType == KzjType.价格)
            {
                TBBJZJLbl.Text = "投标价格总价";
                KZJZJLbl.Text = "控制价总价";
                TBBJZJValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_TbZj[0] + "%";
                KZJZJValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_TbZj[1] + "%";
                if (GlobalQingBiao.gDate.listKzjBj_TbZj.Count > 2)
                {
                    // When the list has only two entries, XFLValueLbl keeps the text from the
                    // earlier selection. For example, moving from a three-entry list to a
                    // two-entry list leaves the old third value on screen.
                    XFLValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_TbZj[2];
                }
            }
            else if (kzjType == KzjType.投标文件格式符合性)
            {
                TBBJZJLbl.Text = "一级项下浮率";
                KZJZJLbl.Text = "最低单价下浮率";
                // This list is not checked on load the way the totals list is, so it must already
                // hold two entries when the price deviation node is clicked.
                TBBJZJValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_CsfHj[0] + "%";
                KZJZJValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_CsfHj[1] + "%";
                if (GlobalQingBiao.gDate.listKzjBj_CsfHj.Count > 2)
                {
                    XFLValueLbl.Text = GlobalQingBiao.gDate.listKzjBj_CsfHj[2];
                }
            }
        }
        #endregion


    }
}
