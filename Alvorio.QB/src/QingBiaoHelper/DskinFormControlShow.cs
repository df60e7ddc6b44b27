/*
 * Applies screen updates to WinForms and DSkin controls from any thread. Every public method
 * follows one pattern. It returns early if its first control argument is null. If that control
 * reports InvokeRequired, it wraps itself in a delegate of matching signature and calls
 * Control.Invoke with the same arguments, so the second pass runs on the thread that owns the
 * control. Invoke is synchronous, so a worker thread waits until the update (or, in
 * SetMessageForm, the dialog) finishes. Only the first argument is null-checked; the other
 * controls are used directly and must be supplied. Most methods end with Application.DoEvents so
 * changes paint at once.
 */
using DSkin.Forms;
using System;
using System.Windows.Forms;

namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// 窗体控件显示
    /// </summary>
    public class DskinFormControlShow
    {
        /// <summary>
        /// Delegate with exactly SetProgressBar's parameters, so the method can pass itself to
        /// Invoke.
        /// </summary>
        public delegate void ProgressBar(DSkin.Controls.DSkinProgressBar bar, DSkin.Controls.DSkinLabel msgLb,
            DSkin.Controls.DSkinLabel percentLb, int progressValue, string progressInfo);

        /// <summary>        
        /// 设置加载进度        
        /// </summary>        
        /// <param name="bar"></param>        
        /// <param name="progressInfo"></param>
        /// <param name="progressValue"></param>
        /// <param name="percentLb"></param>
        /// <param name="msgLb"></param>        
        public void SetProgressBar(DSkin.Controls.DSkinProgressBar bar, DSkin.Controls.DSkinLabel msgLb, DSkin.Controls.DSkinLabel percentLb, int progressValue, string progressInfo)
        {
            if (bar==null)
            {
                return;
            }
            // InvokeRequired is true when the caller is not the thread that created bar. Invoke
            // reruns this method on that thread, where the check is false and the assignments
            // below run.
            if (bar.InvokeRequired)
            {
                ProgressBar progressBar = new ProgressBar(SetProgressBar);
                bar.Invoke(progressBar, new object[] { bar, msgLb, percentLb, progressValue, progressInfo });
                return;
            }
            // The percent label shows progressValue as given; it is not scaled against the bar's
            // maximum. For example, 45 gives "45%".
            bar.Value = progressValue;
            msgLb.Text = progressInfo;
            percentLb.Text = progressValue.ToString() + "%";
            // DoEvents processes pending window messages, so the bar repaints even when this is
            // called from a long loop on the UI thread. It can also run other queued event
            // handlers before returning.
            Application.DoEvents();
        }

        public delegate void FormContrl(DSkinForm showFrom, int controlType);

        /// <summary>
        /// 强制显示窗体
        /// </summary>
        /// <param name="showFrom"></param>
        /// <param name="controlType"></param>
        public void SetFormShow(DSkinForm showFrom, int controlType)
        {
            if (showFrom==null)
            {
                return;
            }
            if (showFrom.InvokeRequired)
            {
                FormContrl formContrl = new FormContrl(SetFormShow);
                showFrom.Invoke(formContrl, new object[] { showFrom, controlType });
                return;
            }

            // Only controlType 1 hides the form. Every other value, 0 included, shows it.
            if (controlType==1)
            {
                showFrom.Hide();
            }
            else
            {
                showFrom.Show();
            }
            Application.DoEvents();
        }

        public delegate void LabelContrl(Label lblFinish, Label lblCheckInfo, string lblFinishText, string lblCheckInfoText);

        /// <summary>
        /// 设置标签文字
        /// </summary>
        /// <param name="lblFinish"></param>
        /// <param name="lblCheckInfo"></param>
        /// <param name="lblFinishText"></param>
        /// <param name="lblCheckInfoText"></param>
        public void SetFormatView(Label lblFinish, Label lblCheckInfo, string lblFinishText, string lblCheckInfoText)
        {
            if (lblFinish==null)
            {
                return;
            }
            // Only lblFinish is checked for null or thread affinity. lblCheckInfo is assumed to
            // belong to the same UI thread.
            if (lblFinish.InvokeRequired)
            {
                LabelContrl labelContrl = new LabelContrl(SetFormatView);
                lblFinish.Invoke(labelContrl, new object[] { lblFinish, lblCheckInfo, lblFinishText, lblCheckInfoText });
                return;
            }
            lblFinish.Text = lblFinishText;
            lblCheckInfo.Text = lblCheckInfoText;
            Application.DoEvents();
        }

        public delegate void FinishLabelContrl(Label lblFinish, DSkin.Controls.DSkinPictureBox picSearch, Label lblCheckInfo, Label lblErrorCount, bool status, int errCnt);

        /// <summary>
        /// 控制检测完成后,设置文字和图片显示方式
        /// </summary>
        /// <param name="lblFinish"></param>
        /// <param name="picSearch"></param>
        /// <param name="lblCheckInfo"></param>
        /// <param name="status"></param>
        /// <param name="errCnt"></param>
        public void SetFinishLabelContrl(Label lblFinish, DSkin.Controls.DSkinPictureBox picSearch, Label lblCheckInfo, Label lblErrorCount, bool status, int errCnt)
        {
            if (lblFinish==null)
            {
                return;
            }
            if (lblFinish.InvokeRequired)
            {
                FinishLabelContrl labelContrl = new FinishLabelContrl(SetFinishLabelContrl);
                lblFinish.Invoke(labelContrl, new object[] { lblFinish, picSearch, lblCheckInfo, lblErrorCount, status, errCnt });
                return;
            }
            // When status is false, only lblFinish is reset to the prompt. The picture and
            // lblCheckInfo keep whatever the last finished check set.
            if (status)//true检测完毕
            {
                lblFinish.Text = "检测完毕";
                // errCnt greater than 0 shows the warning image and writes the count into
                // lblErrorCount. Zero or a negative count shows the finish image and leaves
                // lblErrorCount unchanged, so an earlier count stays visible there.
                if (errCnt > 0)
                {
                    picSearch.Image = Properties.Resources.warning;
                    lblCheckInfo.Text = "发现处问题";
                    lblErrorCount.Text = errCnt.ToString();
                }
                else
                {
                    picSearch.Image = Properties.Resources.finish;
                    lblCheckInfo.Text = "全项检测正常";
                }
            }
            else
            {
                lblFinish.Text = "请点击一键检测！";
            }

            Application.DoEvents();
        }

        public delegate void CheckResult(Label lbl, Label lblCheckInfo, int errorCount, bool status);

        /// <summary>
        /// 部分控制检测完成后,设置是否正常的图片显示方式
        /// </summary>
        /// <param name="lbl"></param>
        /// <param name="errorCount"></param>
        public void SetCheckResult(Label lbl, Label lblCheckInfo, int errorCount, bool status = false)
        {
            if (lbl==null)
            {
                return;
            }
            if (lbl.InvokeRequired)
            {
                CheckResult result = new CheckResult(SetCheckResult);
                lbl.Invoke(result, new object[] { lbl, lblCheckInfo, errorCount, status });
                return;
            }
            // status defaults to false, so a caller that omits it always gets the error image.
            if (status)
            {
                lbl.Image = Properties.Resources.normal;
            }
            else
            {
                lbl.Image = Properties.Resources.error;
                // Tag works as a one-shot flag. Only while it equals "1" is the summary written
                // and the flag set to "0". Later failures on the same label keep the first
                // errorCount until Tag is set back to "1". Tag must not be null, since Equals is
                // called on it.
                if (lbl.Tag.Equals("1"))
                {
                    lbl.Tag = "0";//只设置一次资料异常信息
                    // For example, errorCount 3 puts the number 3 inside the fixed summary text.
                    lblCheckInfo.Text = "发现" + errorCount.ToString() + "处资料异常,请导出资料查看详情！";
                }
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Delegate mirroring SetUpdateForm, including the optional lastVersion, so Invoke can
        /// forward every argument.
        /// </summary>
        public delegate void UpdateForm(DSkin.Controls.DSkinPictureBox pboxFinished, DSkin.Controls.DSkinPictureBox pboxDowning, DSkin.Controls.DSkinPictureBox pboxNew,
           DSkin.Controls.DSkinButton btnNoBG, DSkin.Controls.DSkinButton btnBG, DSkin.Controls.DSkinProgressBar pbarDown,
           DSkin.Controls.DSkinLabel lblPercent, DSkin.Controls.DSkinLabel lblShow, Label lblUpdatePic, int status, string lastVersion = "");
        /// <summary>
        /// 设置更新界面显示内容
        /// </summary>
        /// <param name="pboxFinished">下载完成标志</param>
        /// <param name="pboxDowning">下载中标志</param>
        /// <param name="pboxNew">发现新版本标志</param>
        /// <param name="btnNoBG">下载文件不能关闭按钮</param>
        /// <param name="btnBG">能关闭按钮</param>
        /// <param name="pbarDown">进度条</param>
        /// <param name="lblPercent">进度</param>
        /// <param name="lblShow">进度显示条</param>
        /// <param name="lblUpdatePic">检测更新</param>
        /// <param name="status"></param>
        /// <param name="lastVersion"></param>
        public void SetUpdateForm(DSkin.Controls.DSkinPictureBox pboxFinished, DSkin.Controls.DSkinPictureBox pboxDowning, DSkin.Controls.DSkinPictureBox pboxNew,
            DSkin.Controls.DSkinButton btnNoBG, DSkin.Controls.DSkinButton btnBG, DSkin.Controls.DSkinProgressBar pbarDown,
            DSkin.Controls.DSkinLabel lblPercent, DSkin.Controls.DSkinLabel lblShow, Label lblUpdatePic, int status, string lastVersion = "")
        {
            if (pboxFinished==null)
            {
                return;
            }
            if (pboxFinished.InvokeRequired)
            {
                UpdateForm updateForm = new UpdateForm(SetUpdateForm);
                pboxFinished.Invoke(updateForm, new object[] { pboxFinished, pboxDowning, pboxNew, btnNoBG, btnBG, pbarDown, lblPercent, lblShow, lblUpdatePic, status, lastVersion });
                return;
            }
            // Every status-dependent control is hidden and btnNoBG re-enabled first, so each case
            // below only turns on what it needs. lblShow is never hidden here; only its text and
            // position change.
            pboxFinished.Visible = false;
            pboxDowning.Visible = false;
            pboxNew.Visible = false;
            btnNoBG.Visible = false;
            btnBG.Visible = false;
            pbarDown.Visible = false;
            lblPercent.Visible = false;
            lblUpdatePic.Visible = false;
            btnNoBG.Enabled = true;
            // status selects one screen of the update dialog: 1 up to date, 2 downloading, 3 new
            // version found, 4 checking, 5 server unreachable, 6 update finished. Any other value
            // hits default and leaves all controls hidden except lblShow, which keeps its previous
            // text.
            switch (status)
            {

                // Status 1: the finished icon, the up-to-date text and one button labelled as
                // done. Positions are fixed pixel coordinates in the dialog.
                case 1:
                    pboxFinished.Visible = true;
                    pboxFinished.Location = new System.Drawing.Point(211, 185);
                    lblShow.Text = "已是最新版本";
                    lblShow.Location = new System.Drawing.Point(253, 186);
                    btnBG.Visible = true;
                    btnBG.Text = "完成";
                    btnBG.Location = new System.Drawing.Point(285, 235);
                    break;
                case 2://下载中
                    pboxDowning.Visible = true;
                    pboxDowning.Location = new System.Drawing.Point(211, 185);
                    lblShow.Text = "正在下载中...";
                    lblShow.Location = new System.Drawing.Point(253, 186);
                    pbarDown.Visible = true;
                    // The bar is reset to 0 on entering the download screen, so a new download
                    // starts from empty.
                    pbarDown.Value = 0;
                    lblPercent.Visible = true;
                    lblPercent.Location = new System.Drawing.Point(406, 187);
                    btnNoBG.Visible = false;
                    btnNoBG.Text = "下载中";
                    btnNoBG.Location = new System.Drawing.Point(285, 235);
                    break;
                case 3://发现新版本
                    pboxNew.Visible = true;
                    pboxNew.Location = new System.Drawing.Point(211, 185);
                    // lastVersion defaults to "", so without it the text ends right after the
                    // colon.
                    lblShow.Text = "发现新版本：" + lastVersion;
                    lblShow.Location = new System.Drawing.Point(253, 186);
                    btnNoBG.Visible = false;
                    btnNoBG.Text = "马上更新";
                    // This is the only case that disables btnNoBG. The reset above re-enables it
                    // on the next call.
                    btnNoBG.Enabled = false;
                    btnNoBG.Location = new System.Drawing.Point(221, 239);
                    btnBG.Visible = true;
                    btnBG.Text = "以后再说";
                    btnBG.Location = new System.Drawing.Point(282, 261);
                    break;
                case 4://检测更新界面
                    // Status 4 shows only the check picture and a text line, and sets no buttons.
                    // Both controls move to coordinates different from the other cases.
                    lblUpdatePic.Visible = true;
                    lblUpdatePic.Location = new System.Drawing.Point(252, 232);
                    lblShow.Text = "检查更新....";
                    lblShow.Location = new System.Drawing.Point(286, 232);
                    break;
                case 5://检测更新异常
                    // Status 5 reuses the check picture at the icon position, next to the error
                    // text.
                    lblUpdatePic.Visible = true;
                    lblUpdatePic.Location = new System.Drawing.Point(211, 185);
                    lblShow.Text = "不能连通升级服务器";
                    lblShow.Location = new System.Drawing.Point(238, 186);
                    btnNoBG.Visible = false;
                    btnNoBG.Text = "重新检测";
                    btnNoBG.Location = new System.Drawing.Point(221, 239);
                    btnBG.Visible = true;
                    btnBG.Text = "退出";
                    btnBG.Location = new System.Drawing.Point(359, 239);
                    break;
                case 6://更新完成,点击关闭按钮
                    // Status 6 places the icon and text further left than status 1, likely to fit
                    // the longer message.
                    pboxFinished.Visible = true;
                    pboxFinished.Location = new System.Drawing.Point(178, 185);
                    lblShow.Text = "更新完成，请点击结束更新，重启客户端";
                    lblShow.Location = new System.Drawing.Point(218, 186);
                    btnBG.Visible = true;
                    btnBG.Text = "结束更新";
                    btnBG.Location = new System.Drawing.Point(285, 235);

                    break;
                default:
                    break;
            }
            Application.DoEvents();
        }

        public delegate void SetLockInfoCallBack(DSkin.Controls.DSkinLabel lblLockInfo, DSkin.Controls.DSkinToolTip dSkinToolTip1, string dwName, string sN);

        /// <summary>
        /// 设置文件加锁信息
        /// </summary>
        /// <param name="lblLockInfo"></param>
        /// <param name="dSkinToolTip1"></param>
        /// <param name="dwName">文件加锁单位</param>
        /// <param name="sN">智能锁编号</param>
        public void SetLockInfo(DSkin.Controls.DSkinLabel lblLockInfo, DSkin.Controls.DSkinToolTip dSkinToolTip1, string dwName, string sN)
        {
            if (lblLockInfo==null)
            {
                return;
            }
            if (lblLockInfo.InvokeRequired)
            {
                SetLockInfoCallBack callBack = new SetLockInfoCallBack(SetLockInfo);
                lblLockInfo.Invoke(callBack, new object[] { lblLockInfo, dSkinToolTip1, dwName, sN });
                return;
            }
            // The text is built before the emptiness check. When either value is empty the label
            // is hidden but still holds the partial text.
            lblLockInfo.Text = "文件加锁单位：" + dwName + ",锁编号：" + sN;
            // The label shows only when both the unit name and the number are non-empty. The
            // tooltip is set only on that path, so a hidden label keeps any earlier tooltip.
            if (string.IsNullOrEmpty(dwName) || string.IsNullOrEmpty(sN))
            {
                lblLockInfo.Visible = false;
            }
            else
            {
                lblLockInfo.Visible = true;
                dSkinToolTip1.SetToolTip(lblLockInfo, lblLockInfo.Text);
            }
        }

        /// <summary>
        /// Private, because it is used only for SetMessageForm's own re-invocation through Invoke.
        /// </summary>
        private delegate void SetMessageFormCallBack(DSkinForm baseForm, string text);

        public void SetMessageForm(DSkinForm baseForm, string msg)
        {
            if (baseForm==null)
            {
                return;
            }
            if (baseForm.InvokeRequired)
            {
                SetMessageFormCallBack callBack = new SetMessageFormCallBack(SetMessageForm);
                baseForm.Invoke(callBack, new object[] { baseForm, msg });

                return;
            }

            // No DoEvents follows here. ShowDialog is modal and pumps messages itself until the
            // dialog closes.
            Alvorio.CommonUI.Forms.MessageForm formMsg = new Alvorio.CommonUI.Forms.MessageForm(msg, 2);
            // baseForm is the dialog's owner. When called from a worker thread, Invoke keeps that
            // thread blocked until the user closes the message.
            formMsg.ShowDialog(baseForm);
        }
    }
}
