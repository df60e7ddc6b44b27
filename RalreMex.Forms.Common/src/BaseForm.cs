/*
 * Runs the main window. The constructor loads the area configuration and picks a license record.
 * On load the window is titled from app settings, a dongle callback is registered and the unit
 * name stored on the dongle is shown. Once the window is shown, six service codes are checked and
 * any problems are reported in one dialog. Home tiles open modules only after Sense5.DugeValidate
 * accepts the matching service code, start external tools located through Reg, or open configured
 * web addresses. State is shared through the static GlobalQingBiao.gSet, so the constructor must
 * set AreasInfo and LicenseID before Load, Shown and the click handlers read them.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DSkin.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.ZLGLCommon;
using Alvorio.QB.ZLGLSenDog5;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using TalmeLia.QingBiao.Control.App;
using RalreMex.AnBiaoOptimization;
using RalreMex.AnBiaoOptimization.Bizlogic;

namespace RalreMex.Forms.Common
{
    public partial class BaseForm : DSkinForm
    {
        /// <summary>
        /// 青博项目类型
        /// </summary>
        QingBiaoInfo qbInfo = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseForm()
        {
            // InitializeComponent runs first so every control exists even when the configuration
            // steps below fail and the constructor returns early.
            InitializeComponent();
            // InitQingBiao reports failure through ReturnInfo instead of throwing; on failure only
            // a dialog appears, LicenseID stays unset, and BaseForm_Load later shows its own
            // initialization-failure message.
            Alvorio.QB.QingBiaoModel.ReturnInfo ri = Alvorio.QB.QingBiaoModel.GlobalQingBiao.InitQingBiao();
            if (!ri.isSuccess)
            {
                new MessageForm(ri.msg, 2).ShowDialog();
            }
            else
            {
                // Resolves the path of the area definitions file, which ReadAreaInfo parses into
                // the shared AreasInfo list that Load and the AnBiao tile read later.
                string QingBiaoXMLPath = Alvorio.QB.QingBiaoHelper.QingBiaoCommonHelper.GetResourceXml(@"QingBiaoAreas.xml");

                //青博区域项目基础数据读取
                Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.AreasInfo = new Alvorio.QB.ZLGLCommon.ReadXML().ReadAreaInfo(QingBiaoXMLPath);
                // Only the first entry of AreasInfo decides the project: the first
                // listQingBiaoInfo item whose AreaCode equals AreasInfo[0].QBAreaCode, or null
                // when none does; AreasInfo must hold at least one entry or the index throws.
                qbInfo = Alvorio.QB.QingBiaoModel.GlobalQingBiao.gInfo.listQingBiaoInfo.Where(s => s.AreaCode == Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.AreasInfo[0].QBAreaCode).FirstOrDefault();
                if (qbInfo == null)
                {
                    new MessageForm("青博项目配置信息无效，请联系开发工程师！", 2).ShowDialog();
                    // Returning here skips both the license choice and InitQBProInfo, so LicenseID
                    // stays null while the window still opens.
                    return;
                }
                // With an empty license list LicenseID keeps its previous value, which
                // BaseForm_Load treats as a failure when it is null.
                if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.listLicenseID.Count > 0)
                {
                    // Matches on the first two characters of the project's city code: for CityCode
                    // "3205" the prefix is "32", so the first license whose CityCode starts with
                    // "32" is taken. First throws when no license matches, and Substring throws
                    // when CityCode is shorter than two characters.
                    Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID = Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.listLicenseID.Where(s => s.CityCode.StartsWith(qbInfo.CityCode.Substring(0, 2))).First();
                }
                // Reached only on the success path, after qbInfo is known to be non-null.
                Alvorio.QB.QingBiaoModel.GlobalQingBiao.InitQBProInfo(qbInfo);
            }
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseForm_Load(object sender, EventArgs e)
        {
            // LicenseID is null when the constructor failed or found no licenses; the dialog is
            // informational only and loading continues once it is closed.
            if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID == null)
            {
                new MessageForm("软件初始化失败，请联系开发工程师", 2).ShowDialog();
            }
            // Both AppSettings reads call ToString on the value, so a missing CityName or AreaName
            // key raises NullReferenceException out of Load.
            lblTitle.Text = "江苏建造验评–"+ ConfigurationManager.AppSettings["CityName"].ToString() +"检测软件";
            Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.CurAreaName = ConfigurationManager.AppSettings["AreaName"].ToString();
            // Picks the area whose AreaSmallName equals the configured AreaName. CurAreaInfo is
            // null when none matches, and lblABYH_MouseClick later reads its AnBiao field.
            Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.CurAreaInfo = Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.AreasInfo.Where(a => a.AreaSmallName == Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.CurAreaName).FirstOrDefault();
            // Lays out the title-bar buttons for the current width before the form is first shown;
            // BaseForm_SizeChanged repeats this on every resize.
            ReLocationControls();
            try
            {
                // The delegate is created once and kept in the ckFun field, so the same instance
                // is passed again when handle_service_msg re-registers on message 514 and stays
                // referenced for the form's lifetime.
                if (ckFun == null)
                {
                    ckFun = new callback(this.handle_service_msg);
                }
                // Registers handle_service_msg with Sense5 for dongle notifications; a failure is
                // only logged, and the form stays usable without those notifications.
                Sense5.GetSense5Key(ckFun);
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("灌装线程Sense出现异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            // Runs after registration and outside the try, so the unit name is still read when
            // registration threw.
            ReadDWName();
        }
        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseForm_Shown(object sender, EventArgs e)
        {
            // strSvrTime, strEndDate and strErrMsg are shared ref variables for all six
            // IsVipDateOk calls, so each check starts with the values left by the previous one
            // until the call overwrites them.
            string strSvrTime = "";
            string strEndDate = "";
            string message = "";
            string strErrMsg = "";
            // Starts true and is cleared when any accepted service ends within the 30 threshold
            // below; it only affects which dialog is chosen at the end.
            bool blshwoImage = true;
            // Blocks the UI thread for one second before the checks begin.
            System.Threading.Thread.Sleep(1000);
            try
            {
                // A return of 0 means the code is accepted and strEndDate holds its end date; any
                // other return appends a line built from strErrMsg. Convert.ToUInt32 throws on a
                // non-numeric code, and a null LicenseID throws NullReferenceException; either
                // jumps to the catch, so the remaining checks are skipped.
                if (Sense5.IsVipDateOk(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode), ref strSvrTime, ref strEndDate, ref strErrMsg) == 0)
                {
                    // A Function.DateDiff result below 30 between the end date and now marks the
                    // service as close to its end; Convert.ToDateTime throws if strEndDate cannot
                    // be parsed.
                    if (Alvorio.QB.ZLGLCommon.Function.DateDiff(Convert.ToDateTime(strEndDate), DateTime.Now) < 30)
                    {
                        blshwoImage = false;
                    }
                }
                else
                {
                    // Each failed check appends one line ending in <br/>, so several failures end
                    // up in one combined text.
                    message += "安全：加密锁无效，无法使用" + strErrMsg + "<br/>";
                }
                // Same pattern for the AnBiaoSL code; its failure line is appended after any
                // earlier one.
                if (Sense5.IsVipDateOk(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode), ref strSvrTime, ref strEndDate, ref strErrMsg) == 0)
                {
                    if (Alvorio.QB.ZLGLCommon.Function.DateDiff(Convert.ToDateTime(strEndDate), DateTime.Now) < 30)
                    {
                        blshwoImage = false;
                    }
                }
                else
                {
                    message += "散粮加密锁无效，无法使用" + strErrMsg + "<br/>";
                }
                if (Sense5.IsVipDateOk(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode), ref strSvrTime, ref strEndDate, ref strErrMsg) == 0)
                {
                    if (Alvorio.QB.ZLGLCommon.Function.DateDiff(Convert.ToDateTime(strEndDate), DateTime.Now) < 30)
                    {
                        blshwoImage = false;
                    }
                }
                else
                {
                    message += "基础加密锁无效，无法使用" + strErrMsg + "<br/>";
                }
                if (Sense5.IsVipDateOk(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode), ref strSvrTime, ref strEndDate, ref strErrMsg) == 0)
                {
                    if (Alvorio.QB.ZLGLCommon.Function.DateDiff(Convert.ToDateTime(strEndDate), DateTime.Now) < 30)
                    {
                        blshwoImage = false;
                    }
                }
                else
                {
                    message += "监理加密锁无效，无法使用" + strErrMsg + "<br/>";
                }
                // The QingBiao code checked here is the same one lblBSJC_MouseClick requires
                // before it opens its module.
                if (Sense5.IsVipDateOk(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode), ref strSvrTime, ref strEndDate, ref strErrMsg) == 0)
                {
                    if (Alvorio.QB.ZLGLCommon.Function.DateDiff(Convert.ToDateTime(strEndDate), DateTime.Now) < 30)
                    {
                        blshwoImage = false;
                    }
                }
                else
                {
                    message += "青博加密锁无效，无法使用" + strErrMsg + "<br/>";
                }
                // ChengXiKuServiceCode is also the code lblCXK_MouseClick validates before it
                // launches the console program.
                if (Sense5.IsVipDateOk(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode), ref strSvrTime, ref strEndDate, ref strErrMsg) == 0)
                {
                    if (Alvorio.QB.ZLGLCommon.Function.DateDiff(Convert.ToDateTime(strEndDate), DateTime.Now) < 30)
                    {
                        blshwoImage = false;
                    }
                }
                else
                {
                    message += "程序库加密锁无效，无法使用" + strErrMsg + "<br/>";
                }
                // Case trace. No failures and no service near its end: nothing is shown. No
                // failures but at least one service near its end: the driver-install text is
                // shown. Failures whose text contains the no-driver phrase: the install prompt is
                // shown and the form closes. Any other failures: the collected text is shown
                // unless it contains 过期.
                if (string.IsNullOrEmpty(message) && !blshwoImage)
                {
                    message += "请先安装加密锁驱动后拔插加密锁！";
                    new MessageForm(message, 2).ShowDialog();
                }
                else
                {
                    // Looks for the phrase in the strErrMsg text that Sense5 returned and replaces
                    // the whole collected message with the install prompt.
                    if (!string.IsNullOrEmpty(message) && message.Contains("您还没有安装安全加密锁的驱动"))
                    {
                        message = "请先安装加密锁驱动后拔插加密锁！";
                        new MessageForm(message, 2).ShowDialog();
                        // Closes only this window after the prompt; unlike lblClose_MouseClick it
                        // does not call Environment.Exit.
                        this.Close();
                    }
                    else if (!string.IsNullOrEmpty(message) && !message.Contains("过期"))
                    {
                        // A message containing 过期 is never shown, even when the same text also
                        // holds other failures.
                        new MessageForm(message, 2).ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the six checks, including parse failures, is only logged
                // and no dialog appears.
                Log.Write2LogFiles("加密锁验证出现异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 重辅助控件布局
        /// </summary>
        private void ReLocationControls()
        {
            //布局控件大小有所变化
            lblClose.Location = new System.Drawing.Point(this.Width - 15 - lblClose.Width, 10);
            // Buttons are chained right to left from lblClose with 10-pixel gaps. At width 1366
            // with 30-pixel labels, lblClose X = 1366 - 15 - 30 = 1321, lblMax = 1281, lblMin =
            // 1241 and lblTip = 1201.
            lblMax.Location = new System.Drawing.Point(lblClose.Location.X - lblMax.Width - 10, 10);
            lblMin.Location = new System.Drawing.Point(lblMax.Location.X - lblMin.Width - 10, 10);
            lblTip.Location = new System.Drawing.Point(lblMin.Location.X - lblTip.Width - 10, 10);

            // Keeps the drop-down menu 3 pixels left of lblTip (1198 in the example above) while
            // preserving its vertical position.
            panelTip.Location = new System.Drawing.Point(lblTip.Location.X - 3, panelTip.Location.Y);

            // Right-aligns the unit-name panel against lblTip: with its 642-pixel width that gives
            // 1201 - 642 = 559.
            panelDW.Location = new System.Drawing.Point(lblTip.Location.X - panelDW.Width, panelDW.Location.Y);

            // Stretches the one-pixel divider under the title to the full form width.
            lblTitleSplit.Width = this.Width;
            // The primary screen's bounds, not the form's own size, choose between the two layouts
            // below.
            int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            int screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            // Below 1366x768 in either dimension, the content panels are sized to their parents
            // and given styled scroll bars; otherwise they keep their designed size and are
            // centred.
            if (screenWidth < 1366 || screenHeight < 768)
            {
                //设置滚动条样式
                panelTopMiddle.DSkinVScrollBar.Width = 10;
                panelTopMiddle.DSkinVScrollBar.ArrowNormalColor = Color.FromArgb(22, 159, 244);
                panelTopMiddle.DSkinVScrollBar.ArrowHoverColor = panelTopMiddle.DSkinVScrollBar.ArrowPressColor = Color.FromArgb(37, 129, 240);
                panelTopMiddle.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(22, 159, 244);
                panelTopMiddle.DSkinVScrollBar.ScrollBarHoverColor = panelTopMiddle.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(37, 129, 240);

                panelTopMiddle.DSkinHScrollBar.Width = 10;
                panelTopMiddle.DSkinHScrollBar.ArrowNormalColor = Color.FromArgb(22, 159, 244);
                panelTopMiddle.DSkinHScrollBar.ArrowHoverColor = panelTopMiddle.DSkinHScrollBar.ArrowPressColor = Color.FromArgb(37, 129, 240);
                panelTopMiddle.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(22, 159, 244);
                panelTopMiddle.DSkinHScrollBar.ScrollBarHoverColor = panelTopMiddle.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(37, 129, 240);


                panelDownMiddle.DSkinVScrollBar.Width = 10;
                panelDownMiddle.DSkinVScrollBar.ArrowNormalColor = Color.FromArgb(22, 159, 244);
                panelDownMiddle.DSkinVScrollBar.ArrowHoverColor = panelDownMiddle.DSkinVScrollBar.ArrowPressColor = Color.FromArgb(37, 129, 240);
                panelDownMiddle.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(22, 159, 244);
                panelDownMiddle.DSkinVScrollBar.ScrollBarHoverColor = panelDownMiddle.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(37, 129, 240);

                panelDownMiddle.DSkinHScrollBar.Width = 10;
                panelDownMiddle.DSkinHScrollBar.ArrowNormalColor = Color.FromArgb(22, 159, 244);
                panelDownMiddle.DSkinHScrollBar.ArrowHoverColor = panelDownMiddle.DSkinHScrollBar.ArrowPressColor = Color.FromArgb(37, 129, 240);
                panelDownMiddle.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(22, 159, 244);
                panelDownMiddle.DSkinHScrollBar.ScrollBarHoverColor = panelDownMiddle.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(37, 129, 240);

                // The top panel loses the title bar's height so panelTopMiddle fits below it;
                // panelDownMiddle takes the whole lower panel.
                panelTopMiddle.Width = panelTop.Width;
                panelTopMiddle.Height = panelTop.Height - panelTitle.Height;
                panelDownMiddle.Width = panelDown.Width;
                panelDownMiddle.Height = panelDown.Height;
            }
            else
            {
                // Centres each panel, with the top one shifted down by half the title height. With
                // the designed sizes (panelTop 1366x430, panelTopMiddle 1366x378, title 52) this
                // gives X = 0 and Y = 26 + 26 = 52, right under the title bar.
                panelTopMiddle.Location = new Point((panelTop.Width - panelTopMiddle.Width) / 2, (panelTop.Height - panelTopMiddle.Height) / 2 + panelTitle.Height / 2);
                // With panelDownMiddle as large as panelDown (1366x338) the result is (0, 0); a
                // smaller panel would be centred.
                panelDownMiddle.Location = new Point((panelDown.Width - panelDownMiddle.Width) / 2, (panelDown.Height - panelDownMiddle.Height) / 2);
            }
        }
        #region 事件

        /// <summary>
        /// 编审检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblBSJC_MouseClick(object sender, MouseEventArgs e)
        {
            //授权
            if (e.Button == MouseButtons.Left)
            {
                // Opens the module only when DugeValidate accepts the QingBiaoServiceCode of the
                // selected license.
                if (Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode), this, true))
                {
                    QingBiaoChoseFile frm = new QingBiaoChoseFile();
                    // Gives the chooser a reference back to this form before showing it modally
                    // with this form as owner.
                    frm.baseForm = this;
                    frm.ShowDialog(this);
                }
                else
                {
                    new MessageForm("您没有此模块的使用权限！", 2).ShowDialog();
                }
            }
        }

        /// <summary>
        /// 安标优化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblABYH_MouseClick(object sender, MouseEventArgs e)
        {
            //授权
            if (e.Button == MouseButtons.Left)
            {
                // Any one of the four AnBiao codes is enough; || stops at the first accepted code,
                // so later codes are not checked once one passes.
                if (Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode), this, false)
                    || Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode), this, false)
                    || Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode), this, false)
                    || Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode), this, false))
                {
                    // Also requires the current area to be flagged 是 for AnBiao and at least one
                    // project entry to exist. CurAreaInfo comes from BaseForm_Load and is null
                    // when no area matched the configured AreaName.
                    if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.CurAreaInfo.AnBiao == "是"
                        && Alvorio.QB.QingBiaoModel.GlobalQingBiao.gInfo.listQingBiaoInfo.Count > 0)
                    {
                        frmChooseFile frmchoosefile = new frmChooseFile() { EnableAnimation = false };
                        frmchoosefile.ShowDialog(this);
                    }
                    else
                    {
                        new MessageForm("本地市安标优化中没有任何市政文件及配置、请联系开发工程师！", 2).ShowDialog(this);
                    }
                }
                else
                {
                    new MessageForm("您没有此模块的使用权限(加密锁权限错误)！", 2).ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// 报审组配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblBSZZ_MouseClick(object sender, MouseEventArgs e)
        {
            // The try covers finding and launching the helper as well as the download prompt; any
            // exception is logged with its message only.
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    string name = "BSZP.exe";
                    // Reg().GetExePath gives the helper's install path; File.Exists decides
                    // between launching it and offering a download.
                    string filePath = new Reg().GetExePath(name);
                    if (File.Exists(filePath))
                    {
                        Process.Start(filePath);
                    }
                    else
                    {
                        DialogResult dr = new ConfirmDialogForm("您还没有安装报审组配助手，是否立即下载安装？").ShowDialog(this);
                        if (dr == DialogResult.OK)
                        {
                            // Confirming opens the download page in a browser; any other dialog
                            // result does nothing.
                            string s = "http://download.example:18001/AC01/AttachDownload.aspx?attachguid=FA5E3FBA384243CEBCFE95B6622D1FAA&istemplet=0";
                            QingBiaoCommonHelper.CallWebBrowserRun(s);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles(ex.Message);
            }
        }

        /// <summary>
        /// 市围标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSWB_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                string name = "CSBJC.exe";
                string filePath = new Reg().GetExePath(name);
                string bzName = "QB-PMAJChecker.exe";
                string bzfilePath = new Reg().GetExePath(bzName);
                // Both executables are looked up before either starts; QB-PMAJChecker.exe is
                // preferred, and CSBJC.exe is used only when the first is absent.
                if (File.Exists(bzfilePath))
                {
                    Process.Start(bzfilePath);
                }
                else if (File.Exists(filePath))
                {
                    Process.Start(filePath);
                }
                else
                {
                    // The download offer appears only when neither program is found.
                    DialogResult dr = new ConfirmDialogForm("您还没有安装市城建围标围串检查软件，是否立即下载安装？").ShowDialog(this);
                    if (dr == DialogResult.OK)
                    {
                        string s = "https://download2.example:10121/AC01/AttachDownload.aspx?istemplet=0&attachguid=9EE071F46BFE47D898F0583BEAC7E651";
                        QingBiaoCommonHelper.CallWebBrowserRun(s);
                    }
                }
            }
        }

        /// <summary>
        /// 程序库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCXK_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a left click whose ChengXiKuServiceCode passes DugeValidate launches the
            // program; this handler shows no message when the code is rejected.
            if (e.Button == MouseButtons.Left)
            {
                //授权
                if (Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode), this, true))
                {
                    // The console program is expected under a ChengXiKu folder beside the running
                    // application, and frmKGCSKSearch is passed as its single command-line
                    // argument.
                    string luyangxmlPath = Application.StartupPath + @"\ChengXiKu\CZConsole.exe";
                    Process.Start(luyangxmlPath, @"frmKGCSKSearch");
                }
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                string txt = "确定要退出系统吗？";
                // Only DialogResult.OK from the confirmation ends the application; any other
                // result keeps it running.
                if (new ConfirmDialogForm(txt).ShowDialog(this) == DialogResult.OK)
                {
                    // Environment.Exit ends the whole process at once with code 0, without going
                    // through the form's normal Close path.
                    Environment.Exit(0);
                }
            }
        }
        /// <summary>
        /// 最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblMax_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Toggles between Normal and Maximized and swaps the icon to match; in any other
                // state nothing changes, but the layout is still recomputed.
                if (this.WindowState == FormWindowState.Normal)
                {
                    lblMax.BackgroundImage = RalreMex.Properties.Resources.frmRecover;
                    this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                }
                else if (this.WindowState == FormWindowState.Maximized)
                {
                    lblMax.BackgroundImage = RalreMex.Properties.Resources.frmMax;
                    this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
                // Re-anchors the title buttons for the new width. Running it again from
                // BaseForm_SizeChanged gives the same positions, because they are derived from the
                // current sizes.
                ReLocationControls();
            }
        }
        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblMin_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.WindowState = FormWindowState.Minimized;
            }
        }
        /// <summary>
        /// 更多
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblTip_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // panelTip is hidden at design time and placed directly on the form, so toggling
                // it shows or hides the small menu over the content; ReLocationControls keeps it
                // under lblTip.
                panelTip.Visible = !panelTip.Visible;
            }
        }
        /// <summary>
        /// 关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbout_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The menu is hidden before the modal dialog opens, so it is not left open behind
                // the dialog.
                if (this.panelTip.Visible)
                {
                    this.panelTip.Hide();
                }
                // Animation is turned off on the about dialog, matching the setting the designer
                // gives this window.
                AboutForm frm = new AboutForm() { EnableAnimation = false };
                frm.ShowDialog(this);
            }
        }
        /// <summary>
        /// 加密锁刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSoftUpdate_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // As in btnAbout_MouseClick, the menu closes before the lock dialog opens modally.
                if (this.panelTip.Visible)
                {
                    this.panelTip.Hide();
                }
                WriteLockForm frm = new WriteLockForm();
                frm.ShowDialog(this);
            }
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdate_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The menu closes before the update starts, so it does not stay open during any
                // dialog the update shows.
                if (this.panelTip.Visible)
                {
                    this.panelTip.Hide();
                }
                try
                {
                    // SoftUpdate receives true and this form; any exception is shown in full,
                    // stack trace included, in a message dialog.
                    UpdateThread ut = new UpdateThread();
                    ut.SoftUpdate(true, this);
                }
                catch (Exception ex)
                {
                    new MessageForm(ex.ToString(), 2).ShowDialog();
                }
            }
        }
        /// <summary>
        /// 鼠标按住拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panelTitle_MouseDown(object sender, MouseEventArgs e)
        {
            // The designer wires this handler to the MouseDown events of both the title panel and
            // the form, and it runs for any mouse button; passing the window handle lets DSkin
            // start moving the window.
            DSkin.NativeMethods.MouseToMoveControl(this.Handle);
        }
        /// <summary>
        /// 鼠标悬浮 图片变化 市围标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSWB_MouseHover(object sender, EventArgs e)
        {
            // Each tile has a hover and leave pair: MouseHover swaps in the _hover image and
            // MouseLeave puts back the normal one.
            lblSWB.BackgroundImage = RalreMex.Properties.Resources.homeSWB_hover;
        }
        /// <summary>
        /// 鼠标离开  图片变化 市围标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSWB_MouseLeave(object sender, EventArgs e)
        {
            // homeSWB is also the image the designer assigns, so leaving returns the tile to its
            // start-up look.
            lblSWB.BackgroundImage = RalreMex.Properties.Resources.homeSWB;
        }
        /// <summary>
        /// 鼠标悬浮 图片变化 程序库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCXK_MouseHover(object sender, EventArgs e)
        {
            // For this tile the designer takes the start-up image from the form's resource file,
            // while MouseLeave sets Resources.homeCXK.
            lblCXK.BackgroundImage = RalreMex.Properties.Resources.homeCXK_hover;
        }
        /// <summary>
        /// 鼠标离开  图片变化 程序库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCXK_MouseLeave(object sender, EventArgs e)
        {
            lblCXK.BackgroundImage = RalreMex.Properties.Resources.homeCXK;
        }
        /// <summary>
        /// 鼠标悬浮 图片变化 报审组配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblBSZZ_MouseHover(object sender, EventArgs e)
        {
            lblBSZZ.BackgroundImage = RalreMex.Properties.Resources.homeBSZZ_hover;
        }
        /// <summary>
        /// 鼠标离开  图片变化 报审组配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblBSZZ_MouseLeave(object sender, EventArgs e)
        {
            lblBSZZ.BackgroundImage = RalreMex.Properties.Resources.homeBSZZ;
        }
        /// <summary>
        /// 鼠标离开  关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LblClose_MouseLeave(object sender, EventArgs e)
        {
            lblClose.BackColor = Color.Transparent;
        }
        /// <summary>
        /// 鼠标悬浮  关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LblClose_MouseHover(object sender, EventArgs e)
        {
            // Paints the close label red while hovered; the leave handler returns it to
            // transparent.
            lblClose.BackColor = Color.FromArgb(227, 62, 35);
        }
        /// <summary>
        /// 鼠标悬浮  编审检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblBSJC_MouseHover(object sender, EventArgs e)
        {
            lblBSJC.BackgroundImage = RalreMex.Properties.Resources.homeBSJC_hover;
        }
        /// <summary>
        /// 鼠标离开  编审检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblBSJC_MouseLeave(object sender, EventArgs e)
        {
            lblBSJC.BackgroundImage = RalreMex.Properties.Resources.homeBSJC;
        }
        /// <summary>
        /// 鼠标悬浮  安标优化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblABYH_MouseHover(object sender, EventArgs e)
        {
            lblABYH.BackgroundImage = RalreMex.Properties.Resources.homeABYH_hover;
        }
        /// <summary>
        /// 鼠标离开  安标优化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblABYH_MouseLeave(object sender, EventArgs e)
        {
            lblABYH.BackgroundImage = RalreMex.Properties.Resources.homeABYH;
        }
        /// <summary>
        /// 鼠标悬浮 招标资料库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblZBInfo_MouseHover(object sender, EventArgs e)
        {
            lblZBInfo.BackgroundImage = RalreMex.Properties.Resources.homeZBInfo_hover;
        }
        /// <summary>
        /// 鼠标离开 招标资料库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblZBInfo_MouseLeave(object sender, EventArgs e)
        {
            lblZBInfo.BackgroundImage = RalreMex.Properties.Resources.homeZBInfo;
        }
        /// <summary>
        /// 鼠标悬浮  图算研审
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblYS_MouseHover(object sender, EventArgs e)
        {
            lblYS.BackgroundImage = RalreMex.Properties.Resources.homeYS_hover;
        }
        /// <summary>
        /// 鼠标离开  图算研审
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblYS_MouseLeave(object sender, EventArgs e)
        {
            lblYS.BackgroundImage = RalreMex.Properties.Resources.homeYS;
        }
        /// <summary>
        /// 鼠标悬浮  电子标书-课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCourse_MouseHover(object sender, EventArgs e)
        {
            lblCourse.BackgroundImage = RalreMex.Properties.Resources.homeCourse_hover;
        }
        /// <summary>
        /// 鼠标离开  电子标书-课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCourse_MouseLeave(object sender, EventArgs e)
        {
            lblCourse.BackgroundImage = RalreMex.Properties.Resources.homeCourse;
        }
        /// <summary>
        /// 鼠标悬浮  市场
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSC_MouseHover(object sender, EventArgs e)
        {
            lblSC.BackgroundImage = RalreMex.Properties.Resources.homeSC_hover;
        }
        /// <summary>
        /// 鼠标离开  市场
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSC_MouseLeave(object sender, EventArgs e)
        {
            lblSC.BackgroundImage = RalreMex.Properties.Resources.homeSC;
        }
        /// <summary>
        /// 鼠标悬浮  刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdate_MouseHover(object sender, EventArgs e)
        {
            //鼠标悬浮时按钮背景色
            this.btnUpdate.BaseColor = Color.FromArgb(229, 240, 255);
            // Hover style for the menu buttons: background 229,240,255 (the same as their
            // PressColor), blue text and the _hover icon. The leave handler restores white, gray
            // 102,102,102 and the normal icon, matching the designer values.
            this.btnUpdate.Image = RalreMex.Properties.Resources.refresh_hover;
            this.btnUpdate.ForeColor = Color.FromArgb(30, 124, 253);
        }
        /// <summary>
        /// 鼠标离开  刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdate_MouseLeave(object sender, EventArgs e)
        {
            //鼠标离开时按钮背景色
            this.btnUpdate.BaseColor = Color.White;
            // Restores exactly the designer's BaseColor, icon and ForeColor, so the button looks
            // as it did at start-up.
            this.btnUpdate.Image = RalreMex.Properties.Resources.refresh;
            this.btnUpdate.ForeColor = Color.FromArgb(102, 102, 102);
        }
        /// <summary>
        /// 鼠标悬浮  加密锁刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSoftUpdate_MouseHover(object sender, EventArgs e)
        {
            //鼠标悬浮时按钮背景色
            this.btnSoftUpdate.BaseColor = Color.FromArgb(229, 240, 255);
            // Same hover style as btnUpdate, with the lock icon variant.
            this.btnSoftUpdate.Image = RalreMex.Properties.Resources.suo_hover;
            this.btnSoftUpdate.ForeColor = Color.FromArgb(30, 124, 253);
        }
        /// <summary>
        /// 鼠标离开  加密锁刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSoftUpdate_MouseLeave(object sender, EventArgs e)
        {
            //鼠标离开时按钮背景色
            this.btnSoftUpdate.BaseColor = Color.White;
            this.btnSoftUpdate.Image = RalreMex.Properties.Resources.suo;
            this.btnSoftUpdate.ForeColor = Color.FromArgb(102, 102, 102);
        }
        /// <summary>
        /// 鼠标悬浮  关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbout_MouseHover(object sender, EventArgs e)
        {
            //鼠标悬浮时按钮背景色
            this.btnAbout.BaseColor = Color.FromArgb(229, 240, 255);
            // Same hover style as btnUpdate, with the about icon variant.
            this.btnAbout.Image = RalreMex.Properties.Resources.about_hover;
            this.btnAbout.ForeColor = Color.FromArgb(30, 124, 253);
        }
        /// <summary>
        /// 鼠标离开  关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbout_MouseLeave(object sender, EventArgs e)
        {
            //鼠标离开时按钮背景色
            this.btnAbout.BaseColor = Color.White;
            this.btnAbout.Image = RalreMex.Properties.Resources.about;
            this.btnAbout.ForeColor = Color.FromArgb(102, 102, 102);
        }
        /// <summary>
        /// 点击  招标资料库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblZBInfo_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Each web tile passes a key that OpenIEBqpoint maps to an AppSettings entry.
                OpenIEBqpoint("zbfile");
            }
        }
        /// <summary>
        /// 点击  图算研审
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblYS_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OpenIEBqpoint("tsys");
            }
        }
        /// <summary>
        /// 点击  电子标书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCourse_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OpenIEBqpoint("dzbs");
            }
        }
        /// <summary>
        /// 点击  线上线下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblXBF_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Passes bids, which selects the bqpointbids setting.
                OpenIEBqpoint("bids");
            }
        }
        /// <summary>
        /// 点击  市场
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSC_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // An empty type matches no case, so the base bqpoint address is opened.
                OpenIEBqpoint("");
            }
        }

        /// <summary>
        /// 浏览器访问网页
        /// </summary>
        /// <param name="type"></param>
        private void OpenIEBqpoint(string type)
        {
            // Starts from the bqpoint setting as the default and overrides it for the four known
            // keys; an unknown or empty type keeps the default. Example: zbfile opens the address
            // stored under bqpointzbfile.
            string url = ConfigurationManager.AppSettings["bqpoint"];
            switch (type)
            {
                case "zbfile":
                    url = ConfigurationManager.AppSettings["bqpointzbfile"];
                    break;
                case "dzbs":
                    url = ConfigurationManager.AppSettings["bqpointdzbs"];
                    break;
                case "tsys":
                    url = ConfigurationManager.AppSettings["bqpointtsys"];
                    break;
                case "bids":
                    url = ConfigurationManager.AppSettings["bqpointbids"];
                    break;
            }
            // The chosen address goes as-is to CallWebBrowserRun; a missing AppSettings key yields
            // null here.
            QingBiaoCommonHelper.CallWebBrowserRun(url);
        }

        /// <summary>
        /// 窗体大小变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseForm_SizeChanged(object sender, EventArgs e)
        {
            // Every resize, including maximize and restore, re-runs the layout.
            ReLocationControls();
        }

        #endregion

        #region 加密锁

        /// <summary>
        /// 收到更新程序的关闭消息时退出
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            Int32 msg = m.Msg;
            switch (msg)
            {
                // 0x10 is the Windows WM_CLOSE message. Only a close carrying exactly this LParam
                // value takes the exit path; every other close goes on to base.WndProc as usual.
                case 0x10:
                    if (m.LParam == (IntPtr)194571952)
                    {
                        // Stores the LParam value in the static UpdateThread.ReceiveParm just
                        // before Environment.Exit ends the process.
                        UpdateThread.ReceiveParm = 194571952;
                        Environment.Exit(0);
                    }
                    break;
            }

            // Exceptions thrown while the base class handles any message are caught and discarded,
            // so message processing goes on.
            try
            {
                base.WndProc(ref m);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="message"></param>
        /// <param name="wparam"></param>
        /// <param name="lparam"></param>
        /// <returns></returns>
        private uint handle_service_msg(uint message, UIntPtr wparam, UIntPtr lparam)
        {
            // Always returns 0 whatever the message number; the number decides only the side
            // effects.
            uint retvalue;
            switch (message)
            {
                // 257 and any unlisted number are acknowledged with no action.
                case 257:
                    break;

                case 258:

                    // 258 writes a log line saying the lock was unplugged, then the whole process
                    // exits.
                    Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("青博系统-用户拔出了加密锁");
                    Environment.Exit(0);
                    break;

                case 514:

                    // 514 re-registers the same ckFun delegate and reads the unit name again,
                    // which shows panelDW when the name is non-empty.
                    Sense5.GetSense5Key(ckFun);
                    ReadDWName();
                    break;

                case 515:

                    // 515 clears the unit name, which also hides panelDW.
                    SetDWName("");
                    break;

                default:
                    break;
            }
            retvalue = 0;
            return retvalue;
        }

        /// <summary>
        /// 设置单位名称
        /// </summary>
        /// <param name="text"></param>
        private void SetDWName(string text)
        {
            // The callback can run off the UI thread. Invoke re-enters this method on the UI
            // thread with the same text and waits until it finishes.
            if (this.lblDWName.InvokeRequired)
            {
                SetDWNameCallBack callBack = new SetDWNameCallBack(SetDWName);
                this.Invoke(callBack, new object[] { text });
            }

            else
            {
                lblDWName.Text = text;
                // The tooltip carries the full name, because lblDWName uses AutoEllipsis and may
                // cut the name short on screen.
                dSkinToolTip1.SetToolTip(lblDWName, lblDWName.Text);
                // A null or empty name hides the whole unit panel, including the | separator; any
                // other text shows it.
                if (String.IsNullOrEmpty(text))
                {
                    panelDW.Visible = false;
                }
                else
                {
                    panelDW.Visible = true;
                }
            }
        }

        /// <summary>
        /// 跨线程显示提示
        /// </summary>
        private delegate void SetMessageFormCallBack(string text);

        /// <summary>
        /// 设置提示
        /// </summary>
        /// <param name="msg"></param>
        public void SetMessageForm(string msg)
        {
            // Lets other threads raise a dialog owned by this form. Because Invoke is synchronous,
            // the calling thread waits until the user closes the MessageForm.
            if (this.InvokeRequired)
            {
                SetMessageFormCallBack callBack = new SetMessageFormCallBack(SetMessageForm);
                this.Invoke(callBack, new object[] { msg });
            }
            else
            {
                new MessageForm(msg, 2).ShowDialog(this);
            }
        }

        /// <summary>
        /// 读取单位
        /// </summary>
        private void ReadDWName()
        {
            string dwName = "";
            // GetDWName fills dwName through ref and returns 0 on success. Any other value is
            // logged with its code, and the label keeps its previous text.
            uint i = Sense5.GetDWName(ref dwName);
            if (i == 0)
            {
                SetDWName(dwName);
            }
            else
            {
                Log.Write2LogFiles("获取单位名称失败：" + i);

            }
        }
        #endregion
    }
}
