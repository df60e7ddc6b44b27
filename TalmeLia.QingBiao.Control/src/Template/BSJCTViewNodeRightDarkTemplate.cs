/*
 * Renders one child row of a DSkin tree view, with a selection style that depends on the row
 * label's text color. On load, the node's text and name are copied onto the label. On click, the
 * handler walks every second-level node of the owning tree view: matching rows are restyled
 * through JudgeCheckItem, and every other row gets a white background with its "BordenLbl" label
 * hidden. The border label's visibility and the back color together act as selection state shared
 * across templates.
 */
using System;
using DSkin.Controls;
using System.Windows.Forms;
using System.Drawing;
using TalmeLia.QingBiao.Control.Properties;
using DSkin.DirectUI;

namespace TalmeLia.QingBiao.Control.Template
{
    public partial class BSJCTViewNodeRightDarkTemplate : DSkinTreeViewNodeTemplate
    {
        /// <summary>
        /// 正确时的颜色
        /// </summary>
        private Color rightColor = Color.FromArgb(61, 146, 245);
        /// <summary>
        /// 错误时颜色
        /// </summary>
        private Color errColor = Color.FromArgb(240, 47, 102);
        /// <summary>
        /// Pale backgrounds paired with errColor and rightColor for the selected row.
        /// </summary>
        private Color errBackColor = Color.FromArgb(255, 247, 249);
        private Color rightBackColor = Color.FromArgb(244, 248, 255);
        /// <summary>
        /// 组件设计声明
        /// </summary>
        public BSJCTViewNodeRightDarkTemplate()
        {
            InitializeComponent();
        }

        public BSJCTViewNodeRightDarkTemplate(System.ComponentModel.IContainer container)
        {
            container.Add(this);

            this.InitializeComponent();
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BSJCTreeChildRightViewNodeTemplate_Load(object sender, EventArgs e)
        {
            this.BSJCRightLbl.Text = this.Node.Text;

            this.BSJCRightLbl.Name = this.Node.Name;
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BSJCTViewNodeErrTemplate_MouseClick(object sender, DuiMouseEventArgs e)
        {
            // Assumes the clicked node sits two levels down, so its parent's parent is the tree
            // view; a top-level node leaves itempParentNode null.
            DSkinTreeViewNodeTemplate t = sender as DSkinTreeViewNodeTemplate;
            DSkinTreeViewNode itemp = t.Node as DSkinTreeViewNode;
            DSkinTreeViewNode itempParentNode = itemp.ParentNode as DSkinTreeViewNode;
            DSkinTreeView View = itempParentNode.ParentNode as DSkinTreeView;

            foreach (DSkinTreeViewNode item in View.Nodes)
            {
                foreach (DSkinTreeViewNode ii in item.Nodes)
                {
                    // Rows are matched by Text, so every row sharing the clicked text skips the
                    // reset below, though only this template is restyled.
                    if (itemp.Text == ii.Text)
                    {
                        this.JudgeCheckItem();
                    }
                    else
                    {
                        // Controls[0] of each node's item is taken to be its template, and hiding
                        // relies on the border label keeping the name "BordenLbl".
                        ii.Item.Controls[0].BackColor = Color.White;
                        DSkinTreeViewNodeTemplate treetemplate = ii.Item.Controls[0] as DSkinTreeViewNodeTemplate;
                        foreach (var err in treetemplate.Controls)
                        {
                            DuiLabel errlabel = err as DuiLabel;
                            if (errlabel != null && errlabel.Name == "BordenLbl")
                            {
                                errlabel.Visible = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据正确或错误状态设置选中样式
        /// </summary>
        private void JudgeCheckItem()
        {
            this.BordenLbl.Visible = true;
            // The designer sets the label to rightColor, so the error style applies only after
            // ForeColor has been changed to errColor.
            if (this.BSJCRightLbl.ForeColor == errColor)
            {
                this.BordenLbl.BackColor = errColor;
                this.BackColor = errBackColor;
            }
            else
            {
                this.BordenLbl.BackColor = rightColor;
                this.BackColor = rightBackColor;
            }
        }
    }
}
