/*
 * Shows a progress window while a worker thread checks the files passed in, then opens a result
 * dialog. The constructor stores the paths, forms and origin flag, and picks a layout from the
 * network status. Shown checks the network again and, if online, starts MyThread on its own
 * thread, handing it the progress controls. It pumps messages until that thread ends, then
 * branches on myThread.result. On success GetQBResult totals counts read back from GlobalQingBiao
 * before the dialog is chosen. The close label stops any running worker, resets GlobalQingBiao
 * through InitQB and closes the form.
 */
using Alvorio.CommonUI.Forms;
using static Alvorio.QB.QingBiaoCommon.MyEnum;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using DSkin.Controls;
using DSkin.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using TalmeLia.QingBiao.Control.Common;
using System.Threading;
using System.Windows.Forms;

namespace TalmeLia.QingBiao.Control.App
{
    /// <summary>
    /// One borderless form holds two layouts: the progress picture, label, bar and percent label,
    /// and the offline picture with its two info labels. Only the constructor and Shown switch
    /// their Visible flags.
    /// </summary>
    public class QingBiaoProcess : DSkinForm
    {
        /// <summary>
        /// The three paths are never read here and go to MyThread unchanged. _kzjFilePath stays
        /// null unless the caller passes it.
        /// </summary>
        private String _tbFilePath;
        private String _zbFilePath;
        private String _kzjFilePath;
        /// <summary>
        /// Used only as an argument to MyThread.
        /// </summary>
        private DSkinForm _showForm;
        /// <summary>
        /// Owner of the result dialogs, and passed into both of them and into MyThread.
        /// </summary>
        private DSkinForm _baseForm;
        /// <summary>
        /// "0" opens QingBiaoChecked after a successful check. Any other value, including the
        /// default "1" or null, opens QingBiaoResult.
        /// </summary>
        private string _qbFrom;
        /// <summary>
        /// Set only by GetQBResult and read only on the success path, where it picks the
        /// QingBiaoChecked mode.
        /// </summary>
        private int errCnt = 0;
        /// <summary>
        /// Stays null until Shown starts a worker, which is why the close handler tests it for
        /// null.
        /// </summary>
        private Thread thread;
        private String _areaCode;

        private IContainer components = null;
        private DSkinProgressBar QBCheckProgressBar;
        private DSkinLabel QBCheckSkinLabel;
        private DSkinLabel QBCheckPercentLabel;
        private DSkinLabel lblClose;
        private DSkinLabel lblSplit;
        private DSkinPictureBox QBPBox;
        public DSkinLabel lblInfo1;
        public DSkinLabel lblInfo2;
        private DSkinPictureBox picNoNet;

        /// <summary>
        /// Leaves every path, form and _qbFrom at null. If this window is shown online, those nulls
        /// go to MyThread, and success opens QingBiaoResult.
        /// </summary>
        public QingBiaoProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// areaCode is kept only for MyThread. GetQBResult reads GlobalQingBiao.gPro.AreaCode
        /// instead.
        /// </summary>
        public QingBiaoProcess(String tbFilePath, String zbFilePath,String areaCode, DSkinForm showForm, DSkinForm baseForm,string qbFrom="1",string kzjFilePath=null)
        {
            InitializeComponent();
            
            this._tbFilePath = tbFilePath;
            this._zbFilePath = zbFilePath;
            this._kzjFilePath = kzjFilePath;
            this._areaCode = areaCode;
            this._showForm = showForm;
            this._baseForm = baseForm;
            this._qbFrom = qbFrom;

            // The offline notice starts hidden. lblInfo1 and lblInfo2 are public and have empty
            // text from InitializeComponent, so any wording comes from outside this class.
            this.picNoNet.Visible = false;
            this.lblInfo1.Visible = false;
            this.lblInfo2.Visible = false;

            // The network is checked again in Shown. If it drops between the two checks, the
            // progress controls shown here are hidden there and the offline notice replaces them.
            if(SystemHelper.NetWorkStatus()){
                this.QBPBox.Visible = true;
                this.QBCheckSkinLabel.Visible = true;
                this.QBCheckProgressBar.Visible = true;
                this.QBCheckPercentLabel.Visible = true;
            }
            else
            {
                this.QBPBox.Visible = false;
                this.QBCheckSkinLabel.Visible = false;
                this.QBCheckProgressBar.Visible = false;
                this.QBCheckPercentLabel.Visible = false;
            }
        }

        private void QingBiaoProcess_Shown(object sender, EventArgs e)
        {
            if (SystemHelper.NetWorkStatus())
            {
                // Runs on the UI thread before the worker starts, and the three-second pause then
                // blocks the window just as long.
                DownDllHelper.DownQDPDFWriterDlg();
                Thread.Sleep(3000);
                // The trailing "0" is passed to MyThread and is separate from this form's own
                // _qbFrom value.
                MyThread myThread = new MyThread(_tbFilePath, _zbFilePath, _areaCode, _showForm, this, _baseForm, QBCheckProgressBar, QBCheckSkinLabel, QBCheckPercentLabel, _kzjFilePath,"0");
                thread = new Thread(myThread.Calculate);
                // The worker is given STA apartment state. Many COM and clipboard APIs require
                // STA.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // threadFlag holds the IsAlive value read at the start of each loop pass.
                bool threadFlag = false;
                bool isComplete = false;
                // The loop exits only through the break below, after a pass that finds the worker
                // no longer alive.
                while (!isComplete)
                {
                    // The loop pumps the UI message queue on this thread until the worker ends, so
                    // the progress controls handed to MyThread can repaint while Shown never
                    // returns early. It spins without sleeping, so it keeps a core busy for the
                    // whole check.
                    threadFlag = thread.IsAlive;
                    Application.DoEvents();
                    if (!threadFlag || isComplete)
                    {
                        // This is reached only once the worker has stopped, so Interrupt and Abort
                        // act on a thread that is no longer alive.
                        thread.Interrupt();
                        thread.Abort();
                        threadFlag = false;

                        break;
                    }
                }
                // After the loop threadFlag is always false, so the result is always read here.
                if (!threadFlag)
                {
                    // Read only after the worker has ended, so the value is final.
                    if (myThread.result)
                    {
                        // Must run before the dialog choice below, because both dialog paths
                        // depend on the fresh errCnt.
                        GetQBResult();
                        
                        // The form hides rather than closes so it can stay the owner path while
                        // the modal result window runs on _baseForm.
                        this.Hide();
                        // Example: the old rule set finds three listQingDanItem entries and two
                        // listMathErrors entries, and the extra level message applies. errCnt is
                        // 6, so mode 2 opens.
                        if (this._qbFrom == "0")
                        {
                            //问题清单复函界面没有“关闭”按钮，所以要增加质疑数量，不能写== 0
                            QingBiaoChecked checkForm = null;
                            // The reply window has no close button, so any count above zero,
                            // including the one added for the level message, opens mode 2. A count
                            // of zero opens mode 1.
                            if (errCnt > 0)
                            {
                                checkForm = new QingBiaoChecked(2, errCnt, this._baseForm,GlobalQingBiao.gPro.IsYSQD,GlobalQingBiao.gPro.XsdMsg);
                            }
                            else
                            {
                                checkForm = new QingBiaoChecked(1, errCnt, this._baseForm, GlobalQingBiao.gPro.IsYSQD, GlobalQingBiao.gPro.XsdMsg);
                            }
                            // ShowDialog blocks inside Shown until the dialog closes. This form is
                            // left hidden, not closed.
                            checkForm.ShowDialog(this._baseForm);
                        }
                        else
                        {
                            // This path ignores errCnt. It passes FromPage.QingDanCheckForm and a
                            // fixed 1 with the same gPro values.
                            QingBiaoResult resultForm = new QingBiaoResult(FromPage.QingDanCheckForm, this._baseForm, GlobalQingBiao.gPro.IsYSQD, GlobalQingBiao.gPro.XsdMsg, 1);
                            resultForm.ShowDialog(this._baseForm);
                        }
                    }
                    else
                    {
                        //层级不对
                        if (!string.IsNullOrEmpty(GlobalQingBiao.gPro.BackXsdMsg))
                        {
                            // Shown modally over this form before it closes, so the user sees the
                            // reason first.
                            new MessageForm(GlobalQingBiao.gPro.BackXsdMsg, AlvorioMsgFormShowType.Support).ShowDialog(this);
                        }
                        // Only the failure path closes the form. The success paths leave it
                        // hidden.
                        this.Close();
                    }

                }
            }
            else
            {
                // No worker starts on this path, so thread stays null and only the close label can
                // dismiss the window.
                this.QBPBox.Visible = false;
                this.QBCheckSkinLabel.Visible = false;
                this.QBCheckProgressBar.Visible = false;
                this.QBCheckPercentLabel.Visible = false;

                this.picNoNet.Visible = true;
                this.lblInfo1.Visible = true;
                this.lblInfo2.Visible = true;
            }
        }

        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a left click closes. Other buttons do nothing.
            if (e.Button == MouseButtons.Left)
            {
                // The worker may still be running when the user closes, so it is aborted before
                // InitQB resets the shared GlobalQingBiao state it writes to.
                if (thread != null && thread.IsAlive)
                {
                    thread.Abort();
                }
                // Runs whether or not a worker was ever started.
                GlobalQingBiao.InitQB();
                this.Close();
            }
        }

        /// <summary>
        /// 获取清标核查结果
        /// </summary>
        public void GetQBResult()
        {
            // The count is reset first because every branch below only adds to it. Calling this
            // twice without the reset would double the total.
            errCnt = 0;
            // Which collections make up the total depends on IsNewQb. The two sets are never
            // mixed.
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                // Each key must already exist in DicQDDataErrors, and each list must be non-null,
                // or the indexer or Count throws. The Count != 0 guards only skip adding zero.
                if (GlobalQingBiao.gDate.DicQDDataErrors["中文特殊字符、数据"].Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.DicQDDataErrors["中文特殊字符、数据"].Count;
                // Each of the five dictionary buckets adds its own count. For example, counts of
                // 2, 0, 1, 0 and 0 plus empty TB and CsXm lists give 3.
                if (GlobalQingBiao.gDate.DicQDDataErrors["主要金额错误"].Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.DicQDDataErrors["主要金额错误"].Count;
                if (GlobalQingBiao.gDate.DicQDDataErrors["工程数量错误"].Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.DicQDDataErrors["工程数量错误"].Count;
                if (GlobalQingBiao.gDate.DicQDDataErrors["项目特征错误"].Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.DicQDDataErrors["项目特征错误"].Count;
                if (GlobalQingBiao.gDate.DicQDDataErrors["总价指标错误"].Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.DicQDDataErrors["总价指标错误"].Count;
                // The new rule set also counts the listQDTBQingDan and listQDCsXmQingDan lists
                // beside the dictionary buckets.
                if (GlobalQingBiao.gDate.listQDTBQingDan.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listQDTBQingDan.Count;
                if (GlobalQingBiao.gDate.listQDCsXmQingDan.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listQDCsXmQingDan.Count;
            }
            else 
		    {
                // The old rule set sums seven separate lists instead. Like the dictionary values,
                // each must be non-null.
                if (GlobalQingBiao.gDate.listQingDanAccordCheck.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listQingDanAccordCheck.Count;//核查清单
                if (GlobalQingBiao.gDate.listQingDanItem.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listQingDanItem.Count;//数值质疑
                if (GlobalQingBiao.gDate.listMeasureAccordCheck.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listMeasureAccordCheck.Count;//措施费
                if (GlobalQingBiao.gDate.listOtherAccordCheck.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listOtherAccordCheck.Count;//其他费
                if (GlobalQingBiao.gDate.listQuFeiCheck.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listQuFeiCheck.Count;//取费
                if (GlobalQingBiao.gDate.listMathErrors.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listMathErrors.Count;//计算性质疑
                if (GlobalQingBiao.gDate.listMeasuresXMCheck.Count != 0)
                    this.errCnt += GlobalQingBiao.gDate.listMeasuresXMCheck.Count;//措施项检查汇总错误
            }
            //只有需要显示层级不对的地方，才对这个质疑清单数量
            if (GlobalQingBiao.gPro.IsYSQD && GlobalQingBiao.gPro.AreaCode== "650100000000" && !string.IsNullOrEmpty(GlobalQingBiao.gPro.XsdMsg))
            {
                // Adds one only when IsYSQD is true, the area code matches that exact string and
                // XsdMsg is non-empty. In that case a run with no other findings still opens mode
                // 2.
                this.errCnt++;
            }
        }

        /// <summary>
        /// InitializeComponent never assigns components, so it stays null and only the base
        /// disposal runs.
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
        /// Builds both layouts on one surface. The four progress controls start hidden. picNoNet
        /// and the info labels start visible until the constructor hides them. Shown and the close
        /// label's MouseClick are wired here, so the check starts only when the form is first
        /// shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.QBCheckProgressBar = new DSkin.Controls.DSkinProgressBar();
            this.QBCheckSkinLabel = new DSkin.Controls.DSkinLabel();
            this.QBCheckPercentLabel = new DSkin.Controls.DSkinLabel();
            this.lblClose = new DSkin.Controls.DSkinLabel();
            this.lblSplit = new DSkin.Controls.DSkinLabel();
            this.QBPBox = new DSkin.Controls.DSkinPictureBox();
            this.lblInfo1 = new DSkin.Controls.DSkinLabel();
            this.lblInfo2 = new DSkin.Controls.DSkinLabel();
            this.picNoNet = new DSkin.Controls.DSkinPictureBox();
            this.SuspendLayout();
            // 
            // QBCheckProgressBar
            // 
            this.QBCheckProgressBar.AutoSize = false;
            this.QBCheckProgressBar.BackColor = System.Drawing.Color.FromArgb(215, 224, 240);
            this.QBCheckProgressBar.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(215, 224, 240);
            this.QBCheckProgressBar.DuiBackgroundRender.Radius = 10;
            this.QBCheckProgressBar.DuiBackgroundRender.RenderBorders = true;
            this.QBCheckProgressBar.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.QBCheckProgressBar.ForeColor = System.Drawing.Color.White;
            this.QBCheckProgressBar.ForeColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(63, 148, 252),
                System.Drawing.Color.FromArgb(52, 196, 245)};
            this.QBCheckProgressBar.ForeColorsAngle = 180F;
            this.QBCheckProgressBar.Location = new System.Drawing.Point(118, 188);
            this.QBCheckProgressBar.Name = "QBCheckProgressBar";
            this.QBCheckProgressBar.Size = new System.Drawing.Size(540, 14);
            this.QBCheckProgressBar.TabIndex = 0;
            this.QBCheckProgressBar.Text = "";
            this.QBCheckProgressBar.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.QBCheckProgressBar.TextEffect = (DSkin.DirectUI.TextEffects)3;
            this.QBCheckProgressBar.Visible = false;
            // 
            // QBCheckSkinLabel
            // 
            this.QBCheckSkinLabel.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.QBCheckSkinLabel.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.QBCheckSkinLabel.Location = new System.Drawing.Point(121, 160);
            this.QBCheckSkinLabel.Name = "QBCheckSkinLabel";
            this.QBCheckSkinLabel.Size = new System.Drawing.Size(63, 21);
            this.QBCheckSkinLabel.TabIndex = 1;
            this.QBCheckSkinLabel.Text = "";
            this.QBCheckSkinLabel.Visible = false;
            // 
            // QBCheckPercentLabel
            // 
            this.QBCheckPercentLabel.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.QBCheckPercentLabel.Location = new System.Drawing.Point(671, 184);
            this.QBCheckPercentLabel.Name = "QBCheckPercentLabel";
            this.QBCheckPercentLabel.Size = new System.Drawing.Size(27, 21);
            this.QBCheckPercentLabel.TabIndex = 2;
            this.QBCheckPercentLabel.Text = "";
            this.QBCheckPercentLabel.Visible = false;
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.confimDialogClose;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Location = new System.Drawing.Point(747, 26);
            this.lblClose.Margin = new System.Windows.Forms.Padding(0);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(14, 14);
            this.lblClose.TabIndex = 70;
            this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
            // 
            // lblSplit
            // 
            this.lblSplit.BackColor = System.Drawing.Color.FromArgb(223, 231, 243);
            this.lblSplit.Location = new System.Drawing.Point(26, 53);
            this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblSplit.Name = "lblSplit";
            this.lblSplit.Size = new System.Drawing.Size(745, 1);
            this.lblSplit.TabIndex = 71;
            // 
            // QBPBox
            // 
            this.QBPBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.QB;
            this.QBPBox.Image = null;
            this.QBPBox.Images = null;
            this.QBPBox.Location = new System.Drawing.Point(44, 163);
            this.QBPBox.Name = "QBPBox";
            this.QBPBox.Size = new System.Drawing.Size(58, 52);
            this.QBPBox.TabIndex = 73;
            this.QBPBox.Text = "";
            this.QBPBox.Visible = false;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Font = new System.Drawing.Font("微软雅黑", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.lblInfo1.ForeColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.lblInfo1.Location = new System.Drawing.Point(319, 327);
            this.lblInfo1.Margin = new System.Windows.Forms.Padding(0);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(166, 32);
            this.lblInfo1.TabIndex = 75;
            this.lblInfo1.Text = "";
            // 
            // lblInfo2
            // 
            this.lblInfo2.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.lblInfo2.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.lblInfo2.Location = new System.Drawing.Point(336, 365);
            this.lblInfo2.Margin = new System.Windows.Forms.Padding(0);
            this.lblInfo2.Name = "lblInfo2";
            this.lblInfo2.Size = new System.Drawing.Size(136, 27);
            this.lblInfo2.TabIndex = 76;
            this.lblInfo2.Text = "";
            // 
            // picNoNet
            // 
            this.picNoNet.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.noNetWork;
            this.picNoNet.Image = null;
            this.picNoNet.Images = null;
            this.picNoNet.Location = new System.Drawing.Point(243, 55);
            this.picNoNet.Margin = new System.Windows.Forms.Padding(0);
            this.picNoNet.Name = "picNoNet";
            this.picNoNet.Size = new System.Drawing.Size(311, 289);
            this.picNoNet.TabIndex = 74;
            // 
            // QingBiaoProcess
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.qbcheckbg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.CaptionFont = new System.Drawing.Font("微软雅黑", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.CaptionHeight = 50;
            this.CaptionOffset = new System.Drawing.Point(16, 13);
            this.ClientSize = new System.Drawing.Size(797, 426);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.lblInfo2);
            this.Controls.Add(this.picNoNet);
            this.Controls.Add(this.QBPBox);
            this.Controls.Add(this.lblSplit);
            this.Controls.Add(this.lblClose);
            this.Controls.Add(this.QBCheckPercentLabel);
            this.Controls.Add(this.QBCheckSkinLabel);
            this.Controls.Add(this.QBCheckProgressBar);
            this.DoubleClickMaximized = false;
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.ForeColor = System.Drawing.Color.FromArgb(63, 150, 252);
            this.Name = "QingBiaoProcess";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.ShadowColor = System.Drawing.Color.FromArgb(226, 231, 238);
            this.ShowInTaskbar = false;
            this.ShowSystemButtons = false;
            this.Text = "";
            this.Shown += new System.EventHandler(this.QingBiaoProcess_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
