/*
 * Shows the violations recorded for one check in a fixed-size dialog. The constructor stores the
 * check type, name and requirement text. The Load event, hooked up in InitializeComponent, shows
 * the name and requirement, reads that type's violation list from the database path the bizlogic
 * Common class returns, and passes it to BindGrid. BindGrid rebuilds six columns sized as
 * fractions of the grid width, binds the list, and then sets a tooltip on every non-null cell with
 * a line break after each full-width comma. The window hides its system buttons, and the close
 * label's left-click handler closes it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.AnBiaoBizlogic;
using Alvorio.QB.ZLGLEntity;
using Aspose.Words;
using Aspose.Words.Tables;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace RalreMex.AnBiaoOptimization
{
    /// <summary>
    /// Dialog that shows one check's title and requirement and lists the violations recorded for
    /// it.
    /// </summary>
    public class frmCheckView : DSkinForm
    {
        /// <summary>
        /// checkType is passed unchanged to DBOperate.GetErrorInfo, and checkRequirement is shown
        /// after a fixed label prefix.
        /// </summary>
        private string checkType;
        private string checkName;
        private string checkRequirement;

        /// <summary>
        /// Holds the tooltip component created in InitializeComponent, so that Dispose can release
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DSkin.Controls.DSkinLabel lblSplit;
        private DSkin.Controls.DSkinLabel lblClose;
        private DSkin.Controls.DSkinToolTip dSkinToolTip;
        private DSkin.Controls.DSkinPanel panelResult;
        private DSkin.Controls.DSkinGridList gridErrorList;
        private DSkin.Controls.DSkinLabel lblRequirement;

        /// <summary>
        /// type selects which violations are loaded, name becomes the window title and remark the
        /// requirement text. All three are only read in Load.
        /// </summary>
        public frmCheckView(string type, string name, string remark)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because gridErrorList is created there.
            SetGridStyle();
            checkType = type;
            checkName = name;
            checkRequirement = remark;
        }

        private void SetGridStyle ()
        {
            // The inner vertical bar is rounded, arrowless and 8 px wide, with a grey thumb that
            // turns blue on hover and press.
            gridErrorList.InnerListBox.InnerScrollBar.Fillet = true;
            gridErrorList.InnerListBox.InnerScrollBar.ShowArrow = false;
            gridErrorList.InnerListBox.InnerScrollBar.BackColor = Color.Transparent;//使用透明色是为了有拖动条的时候一样高
            gridErrorList.InnerListBox.InnerScrollBar.Width = 8;//垂直滚动条的宽度是8像素
            gridErrorList.InnerListBox.InnerScrollBar.ScrollBarNormalColor = Color.FromArgb(232, 232, 236);
            gridErrorList.InnerListBox.InnerScrollBar.ScrollBarHoverColor = Color.FromArgb(72, 137, 254);
            gridErrorList.InnerListBox.InnerScrollBar.ScrollBarPressColor = Color.FromArgb(72, 137, 254);

            // The horizontal bar uses the same colours at 8 px high, but it keeps its arrows.
            gridErrorList.HScrollBar.BackColor = Color.Transparent;
            gridErrorList.HScrollBar.ShowArrow = true;
            gridErrorList.HScrollBar.Height = 8;
            gridErrorList.HScrollBar.ScrollBarNormalColor = Color.FromArgb(232, 232, 236);
            gridErrorList.HScrollBar.ScrollBarHoverColor = Color.FromArgb(72, 137, 254);
            gridErrorList.HScrollBar.ScrollBarPressColor = Color.FromArgb(72, 137, 254);

            DSkinLinearGradientBrush brush = new DSkinLinearGradientBrush();
            // A single colour shared by the normal, hover and press brushes keeps the header from
            // changing when hovered or clicked.
            brush.Colors.Add(new BlendColor
            {
                Color = Color.FromArgb(244, 248, 255),         
            });
            gridErrorList.ColumnHeaderBrush = brush;
            gridErrorList.ColumnHeaderHoverBrush = brush;
            gridErrorList.ColumnHeaderPressBrush = brush;          
        }

        private void frmCheckView_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = checkName;
                lblRequirement.Text = "核查要求："+ checkRequirement;
                // A new DBOperate is built on each load from the path GetNewDBPath returns, and
                // nothing outside this method keeps it.
                string dbpath = new Alvorio.QB.AnBiaoBizlogic.Common().GetNewDBPath();
                DBOperate dbo = new DBOperate(dbpath);
                // Any failure here is logged and reported, and the grid stays empty.
                List<CheckPointError> listError = dbo.GetErrorInfo(checkType);
                BindGrid(listError);
            }
            catch (Exception ex)
            {
                // The message and stack trace go to the log file, while the user sees only a
                // generic error dialog that is modal to this form.
                Log.Write2LogFiles("核查报错信息弹窗ERR：" + ex.Message + Environment.NewLine + ex.StackTrace);
                new MessageForm("系统异常", 2).ShowDialog(this);
            }
        }

        private void BindGrid (List<CheckPointError> listError)
        {
            // Clearing first keeps a repeated bind from adding the six columns twice.
            gridErrorList.Columns.Clear();
            // The widths add up to 98% of the grid. At 900 px that gives 90, 90, 90, 180, 180 and
            // 252, leaving 18 px spare.
            gridErrorList.Columns.Add(new DSkinGridListColumn()
            {
                Name = "工程编码",
                Width = Convert.ToInt32(gridErrorList.Width * .10),
                DataPropertyName = "GCBM",
            });
            gridErrorList.Columns.Add(new DSkinGridListColumn()
            {
                Name = "单项号",
                Width = Convert.ToInt32(gridErrorList.Width * .10),
                DataPropertyName = "DXH",
            });
            gridErrorList.Columns.Add(new DSkinGridListColumn()
            {
                Name = "单项名称",
                Width = Convert.ToInt32(gridErrorList.Width * .10),
                DataPropertyName = "DXMC",
            });
            gridErrorList.Columns.Add(new DSkinGridListColumn()
            {
                Name = "违规位置",
                Width = Convert.ToInt32(gridErrorList.Width * .20),
                DataPropertyName = "WGWZ",
            });
            gridErrorList.Columns.Add(new DSkinGridListColumn()
            {
                Name = "违规值",
                Width = Convert.ToInt32(gridErrorList.Width * .20),
                DataPropertyName = "WGZ",
            });
            gridErrorList.Columns.Add(new DSkinGridListColumn()
            {
                Name = "违规原因",
                Width = Convert.ToInt32(gridErrorList.Width * .28),
                DataPropertyName = "WGYY",
            });
            
            // Each column's DataPropertyName names the CheckPointError property it displays, so
            // renaming one of those properties empties its column.
            gridErrorList.DataSource = listError;

            //添加ToolTip
            string content = "";
            // Runs after DataSource is set, since the rows come from the binding.
            foreach (DSkinGridListRow row in this.gridErrorList.Rows)
            {
                // The ForEach lambda below captures i, and because it runs at once inside this
                // iteration, it still addresses the current cell.
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    // Null cells get no tooltip.
                    if (row.Cells[i].Value == null) continue;
                    content = row.Cells[i].Value.ToString();
                    // Splits on the full-width comma only, so ASCII commas stay on one line.
                    List<string> toolTipLst = content.Split('，').ToList();
                    // "a，b，c" becomes "a，\r\nb，\r\nc", keeping each comma and breaking after it.
                    if (!string.IsNullOrEmpty(content) && toolTipLst.Count > 1)
                    {
                        // Counts the pieces appended so far, so that only the last piece is added
                        // without a trailing comma and break.
                        int tipCnt = 0;
                        toolTipLst.ForEach(s =>
                        {
                            // With three pieces, tipCnt values 0 and 1 take this branch, and 2
                            // falls to the else.
                            if (tipCnt < toolTipLst.Count - 1)
                            {
                                // Appends to whatever the tooltip already holds, so it expects
                                // rows that have just been bound.
                                row.Cells[i].CellControl.ToolTip += s + "，\r\n";
                            }
                            else
                            {
                                row.Cells[i].CellControl.ToolTip += s;
                            }
                            tipCnt++;
                        });
                    }
                    else
                    {
                        // Text without a full-width comma, including an empty string, is used
                        // unchanged.
                        row.Cells[i].CellControl.ToolTip = content;
                    }
                }
            }
        }

        /// <summary>
        /// Only a left click closes the dialog.
        /// </summary>
        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            //左键单击
            if (e.Button != MouseButtons.Left) return;
            this.Close();
        }

        /// <summary>
        /// Disposes the container that owns dSkinToolTip, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 930x700 window that cannot be resized. It holds a one-pixel divider at y 55,
        /// a 14 px close label near the top right, and a panel with the requirement label above a
        /// 900x587 grid whose paging and ordering are turned off. Load is attached here but fires
        /// only when the form is shown, by which time the constructor has stored the check fields.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCheckView));
            this.lblSplit = new DSkin.Controls.DSkinLabel();
            this.lblClose = new DSkin.Controls.DSkinLabel();
            this.dSkinToolTip = new DSkin.Controls.DSkinToolTip(this.components);
            this.panelResult = new DSkin.Controls.DSkinPanel();
            this.gridErrorList = new DSkin.Controls.DSkinGridList();
            this.lblRequirement = new DSkin.Controls.DSkinLabel();
            this.panelResult.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridErrorList)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSplit
            // 
            this.lblSplit.BackColor = System.Drawing.Color.FromArgb(223, 231, 234);
            this.lblSplit.Location = new System.Drawing.Point(15, 55);
            this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblSplit.Name = "lblSplit";
            this.lblSplit.Size = new System.Drawing.Size(900, 1);
            this.lblSplit.TabIndex = 73;
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = global::RalreMex.AnBiaoOptimization.Properties.Resources.confimDialogClose;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Location = new System.Drawing.Point(892, 23);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(14, 14);
            this.lblClose.TabIndex = 72;
            this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
            // 
            // dSkinToolTip
            // 
            this.dSkinToolTip.AutoPopDelay = 5000;
            this.dSkinToolTip.InitialDelay = 500;
            this.dSkinToolTip.OwnerDraw = true;
            this.dSkinToolTip.ReshowDelay = 800;
            this.dSkinToolTip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // panelResult
            // 
            this.panelResult.BackColor = System.Drawing.Color.Transparent;
            this.panelResult.Controls.Add(this.gridErrorList);
            this.panelResult.Controls.Add(this.lblRequirement);
            this.panelResult.Location = new System.Drawing.Point(0, 56);
            this.panelResult.Name = "panelResult";
            this.panelResult.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelResult.RightBottom")));
            this.panelResult.Size = new System.Drawing.Size(930, 637);
            this.panelResult.TabIndex = 74;
            // 
            // gridErrorList
            // 
            this.gridErrorList.AllowDrop = true;
            this.gridErrorList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            // 
            // 
            // 
            this.gridErrorList.BackPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.gridErrorList.BackPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.BackPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.gridErrorList.BackPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.BackPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.BackPageButton.IsPureColor = true;
            this.gridErrorList.BackPageButton.Location = new System.Drawing.Point(744, 4);
            this.gridErrorList.BackPageButton.Name = "BackPageButton";
            this.gridErrorList.BackPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.gridErrorList.BackPageButton.Radius = 0;
            this.gridErrorList.BackPageButton.Size = new System.Drawing.Size(50, 24);
            this.gridErrorList.BackPageButton.Text = "上一页";
            this.gridErrorList.BackPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridErrorList.BackPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.gridErrorList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.gridErrorList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.gridErrorList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.gridErrorList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.gridErrorList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.gridErrorList.ColumnHeight = 40;
            this.gridErrorList.DoubleItemsBackColor = System.Drawing.Color.Empty;
            this.gridErrorList.EnabledOrder = false;
            this.gridErrorList.EnablePage = false;
            // 
            // 
            // 
            this.gridErrorList.FirstPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.gridErrorList.FirstPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.FirstPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.gridErrorList.FirstPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.FirstPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.FirstPageButton.IsPureColor = true;
            this.gridErrorList.FirstPageButton.Location = new System.Drawing.Point(696, 4);
            this.gridErrorList.FirstPageButton.Name = "FirstPageButton";
            this.gridErrorList.FirstPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.gridErrorList.FirstPageButton.Radius = 0;
            this.gridErrorList.FirstPageButton.Size = new System.Drawing.Size(44, 24);
            this.gridErrorList.FirstPageButton.Text = "首页";
            this.gridErrorList.FirstPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridErrorList.FirstPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.gridErrorList.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.gridErrorList.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            // 
            // 
            // 
            this.gridErrorList.GoPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.gridErrorList.GoPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(30, 0, 0, 0);
            this.gridErrorList.GoPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.gridErrorList.GoPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.GoPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.GoPageButton.IsPureColor = true;
            this.gridErrorList.GoPageButton.Location = new System.Drawing.Point(290, 4);
            this.gridErrorList.GoPageButton.Name = "GoPageButton";
            this.gridErrorList.GoPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.gridErrorList.GoPageButton.Radius = 0;
            this.gridErrorList.GoPageButton.Size = new System.Drawing.Size(44, 24);
            this.gridErrorList.GoPageButton.Text = "跳转";
            this.gridErrorList.GoPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridErrorList.GoPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.gridErrorList.GridLineColor = System.Drawing.Color.Transparent;
            this.gridErrorList.GridLineShowMode = DSkin.Controls.GridLineShowModes.None;
            this.gridErrorList.HeaderFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.gridErrorList.HeaderForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.gridErrorList.HoverItemsBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            // 
            // 
            // 
            this.gridErrorList.HScrollBar.AutoSize = false;
            this.gridErrorList.HScrollBar.Fillet = true;
            this.gridErrorList.HScrollBar.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.HScrollBar.Location = new System.Drawing.Point(0, 56);
            this.gridErrorList.HScrollBar.Name = "";
            this.gridErrorList.HScrollBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.gridErrorList.HScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.gridErrorList.HScrollBar.Size = new System.Drawing.Size(900, 12);
            this.gridErrorList.HScrollBar.Visible = false;
            // 
            // 
            // 
            this.gridErrorList.LastPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.gridErrorList.LastPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.LastPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.gridErrorList.LastPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.LastPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.LastPageButton.IsPureColor = true;
            this.gridErrorList.LastPageButton.Location = new System.Drawing.Point(852, 4);
            this.gridErrorList.LastPageButton.Name = "LastPageButton";
            this.gridErrorList.LastPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.gridErrorList.LastPageButton.Radius = 0;
            this.gridErrorList.LastPageButton.Size = new System.Drawing.Size(44, 24);
            this.gridErrorList.LastPageButton.Text = "尾页";
            this.gridErrorList.LastPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridErrorList.LastPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.gridErrorList.Location = new System.Drawing.Point(17, 41);
            this.gridErrorList.Margin = new System.Windows.Forms.Padding(0);
            this.gridErrorList.Name = "gridErrorList";
            // 
            // 
            // 
            this.gridErrorList.NextPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.gridErrorList.NextPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.NextPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.gridErrorList.NextPageButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.NextPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.gridErrorList.NextPageButton.IsPureColor = true;
            this.gridErrorList.NextPageButton.Location = new System.Drawing.Point(798, 4);
            this.gridErrorList.NextPageButton.Name = "NextPageButton";
            this.gridErrorList.NextPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.gridErrorList.NextPageButton.Radius = 0;
            this.gridErrorList.NextPageButton.Size = new System.Drawing.Size(50, 24);
            this.gridErrorList.NextPageButton.Text = "下一页";
            this.gridErrorList.NextPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.gridErrorList.NextPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.gridErrorList.RowHeight = 40;
            this.gridErrorList.SelectedItem = null;
            this.gridErrorList.SelectedItemsBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.gridErrorList.SingleItemsBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.gridErrorList.Size = new System.Drawing.Size(900, 587);
            this.gridErrorList.TabIndex = 4;
            // 
            // 
            // 
            this.gridErrorList.VScrollBar.AutoSize = false;
            this.gridErrorList.VScrollBar.BitmapCache = true;
            this.gridErrorList.VScrollBar.Fillet = true;
            this.gridErrorList.VScrollBar.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gridErrorList.VScrollBar.LargeChange = 1000;
            this.gridErrorList.VScrollBar.Location = new System.Drawing.Point(887, 1);
            this.gridErrorList.VScrollBar.Margin = new System.Windows.Forms.Padding(1);
            this.gridErrorList.VScrollBar.Maximum = 10000;
            this.gridErrorList.VScrollBar.Name = "";
            this.gridErrorList.VScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.gridErrorList.VScrollBar.Size = new System.Drawing.Size(12, 544);
            this.gridErrorList.VScrollBar.SmallChange = 500;
            this.gridErrorList.VScrollBar.Visible = false;
            // 
            // lblRequirement
            // 
            this.lblRequirement.Font = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblRequirement.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.lblRequirement.Location = new System.Drawing.Point(20, 13);
            this.lblRequirement.Name = "lblRequirement";
            this.lblRequirement.Size = new System.Drawing.Size(2, 20);
            this.lblRequirement.TabIndex = 88;
            // 
            // frmCheckView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.CaptionFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Bold);
            this.CaptionOffset = new System.Drawing.Point(12, 12);
            this.ClientSize = new System.Drawing.Size(930, 700);
            this.Controls.Add(this.panelResult);
            this.Controls.Add(this.lblSplit);
            this.Controls.Add(this.lblClose);
            this.DoubleClickMaximized = false;
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.ForeColor = System.Drawing.Color.FromArgb(63, 150, 252);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmCheckView";
            this.ShadowColor = System.Drawing.Color.Gray;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "";
            this.Load += new System.EventHandler(this.frmCheckView_Load);
            this.panelResult.ResumeLayout(false);
            this.panelResult.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridErrorList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
