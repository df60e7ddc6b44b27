using DSkin.DirectUI;
using RalreMex.AnBiaoOptimization.Properties;
using System.ComponentModel;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace RalreMex.AnBiaoOptimization.CheckControl
{
    partial class CheckPoint
    {
        // 检查要求
        private System.Collections.Generic.Dictionary<string, string> Requirement = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.lblRequirement = new DuiLabel();
            this.lblName = new DuiLabel();
            this.picResult = new DuiPictureBox();
            this.picView = new DuiPictureBox();
            this.picZJ = new DuiPictureBox();
            this.cbPoint = new DuiCheckBox();
            // 
            // lblRequirement
            // 
            this.lblRequirement.AutoEllipsis = true;
            this.lblRequirement.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblRequirement.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.lblRequirement.Location = new System.Drawing.Point(145, 10);
            this.lblRequirement.Name = "lblRequirement";
            this.lblRequirement.Size = new System.Drawing.Size(673, 21);
            this.lblRequirement.TabIndex = 88;
            this.lblRequirement.Text = "采购检查表";
            // 
            // lblName
            // 
            this.lblName.AutoEllipsis = true;
            this.lblName.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblName.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblName.Location = new System.Drawing.Point(34, 11);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(107, 21);
            this.lblName.TabIndex = 86;
            this.lblName.Text = "采购检查表";
            // 
            // picResult
            // 
            this.picResult.AutoSize = true;
            this.picResult.DesignModeCanResize = false;
            this.picResult.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.picResult.Image = global::RalreMex.AnBiaoOptimization.Properties.Resources.loading;
            this.picResult.Images = new System.Drawing.Image[] {
        global::RalreMex.AnBiaoOptimization.Properties.Resources.loading};
            this.picResult.Location = new System.Drawing.Point(830, 12);
            this.picResult.Name = "picResult";
            this.picResult.Size = new System.Drawing.Size(16, 16);
            this.picResult.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.picResult.TabIndex = 88;
            this.picResult.Tag = "0";
            // 
            // picView
            // 
            this.picView.AutoSize = true;
            this.picView.Cursor = Cursors.Hand;
            this.picView.DesignModeCanResize = false;
            this.picView.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.picView.Image = global::RalreMex.AnBiaoOptimization.Properties.Resources.view_Hover;
            this.picView.Images = new Image[] {
        global::RalreMex.AnBiaoOptimization.Properties.Resources.view_Hover};
            this.picView.Location = new Point(856, 12);
            this.picView.Name = "picView";
            this.picView.Size = new Size(16, 16);
            this.picView.SizeMode = PictureBoxSizeMode.Normal;
            this.picView.TabIndex = 88;
            this.picView.Tag = "";
            this.picView.ToolTip = "见证记录";
            this.picView.Visible = false;
            this.picView.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.PicView_MouseClick);
            // 
            // picZJ
            // 
            this.picZJ.AutoSize = true;
            this.picZJ.BackgroundImageLayout = ImageLayout.None;
            this.picZJ.Cursor = Cursors.Hand;
            this.picZJ.DesignModeCanResize = false;
            this.picZJ.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.picZJ.Image = global::RalreMex.AnBiaoOptimization.Properties.Resources.warning;
            this.picZJ.Images = new Image[] {
        global::RalreMex.AnBiaoOptimization.Properties.Resources.warning};
            this.picZJ.Location = new Point(830, 12);
            this.picZJ.Name = "picZJ";
            this.picZJ.Size = new Size(16, 16);
            this.picZJ.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picZJ.TabIndex = 88;
            this.picZJ.Tag = "";
            this.picZJ.ToolTip = "查看证据";
            this.picZJ.Visible = false;
            // 
            // cbPoint
            // 
            this.cbPoint.CheckAlign = ContentAlignment.MiddleLeft;
            this.cbPoint.Checked = false;
            this.cbPoint.CheckFlagColor = System.Drawing.Color.Gray;
            this.cbPoint.CheckFlagColorDisabled = System.Drawing.Color.Gray;
            this.cbPoint.CheckRectBackColorDisabled = System.Drawing.Color.Silver;
            this.cbPoint.CheckRectBackColorHighLight = System.Drawing.Color.FromArgb(246, 239, 219);
            this.cbPoint.CheckRectBackColorNormal = System.Drawing.Color.Transparent;
            this.cbPoint.CheckRectBackColorPressed = System.Drawing.Color.FromArgb(239, 226, 188);
            this.cbPoint.CheckRectColor = System.Drawing.Color.DodgerBlue;
            this.cbPoint.CheckRectColorDisabled = System.Drawing.Color.Gray;
            this.cbPoint.CheckRectWidth = 14;
            this.cbPoint.CheckState = CheckState.Unchecked;
            this.cbPoint.DesignModeCanResize = false;
            this.cbPoint.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbPoint.InnerPaddingWidth = 2;
            this.cbPoint.InnerRectInflate = 3;
            this.cbPoint.Location = new Point(2, 12);
            this.cbPoint.Name = "cbPoint";
            this.cbPoint.Size = new Size(21, 18);
            this.cbPoint.SpaceBetweenCheckMarkAndText = 3;
            this.cbPoint.TextColorDisabled = System.Drawing.Color.Gray;
            // 
            // CheckPoint
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.picZJ);
            this.Controls.Add(this.lblRequirement);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.picResult);
            this.Controls.Add(this.picView);
            this.Controls.Add(this.cbPoint);
            this.Size = new System.Drawing.Size(898, 42);


        }

        #endregion

        private DuiLabel lblRequirement;
        private DuiLabel lblName;
        private DuiPictureBox picView;
        private DuiPictureBox picZJ;
        public DuiCheckBox cbPoint;
        public DuiPictureBox picResult;
    }
}
