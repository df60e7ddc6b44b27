/*
 * Builds a home page control that fills its panels when the Load event fires: a banner area, a
 * login panel, a rotating strip of bqbk entries, a recent-file list, function tiles and a floating
 * button. NetConnect is computed once at load, and the banner, login, bqbk and function-list code
 * each switch to offline placeholders when it is false. LoadFunctionList first rebuilds the
 * context's module lists and then recreates the tiles, so it can run again at any time. It is
 * triggered by the login control's events, by the offline login path, or by accepting the delayed
 * tip dialog. Clicks on tiles, buttons, entries and files become EpModule descriptions handed to
 * parentForm. Sizes are proportional to the control and are reapplied on every SizeChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using ZaldaLio.Common;
using AlvorioCtlDSkin.Controls;
using AlvorioCtlDSkin.Entities;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.Profile;
using TorveRex.Properties;
using TorveRex.Pro.Component;
using TorveRex.Pro.QuickMenu;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.Enum;
using static TorveRex.Bizlogic.Golobal;
using TorveRex.Bizlogic.Helper;
using DSkin.Controls;
using TorveRex.Bizlogic.EntityPro;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using NorvoBex;
using ComFunction = TorveRex.Bizlogic.ComFunction;

namespace TorveRex.HomeDesk
{
    public partial class HomeDeskCtlT7 : DSkinUserControl
    {
        /// <summary>
        /// 调用API函数创建一个圆角矩形型剪裁区域句柄，返回该剪裁区域的句柄
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int CreateRoundRectRgn(int x1, //指定区域左上角的水平坐标
            int y1, //指定区域左上角的垂直坐标
            int x2, //指定区域右下角的水平坐标
            int y2, //指定区域右下角的垂直坐标
            int x3, //指定区域的圆角长度
            int y3  //指定区域的圆角寛度
            );

        /// <summary>
        /// 调用API函数对指定控件的可视区域进行剪裁，使其符合剪裁区域hRgn，设定是否剪裁后重画或是直接重画
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetWindowRgn(
            IntPtr hwnd,// 需要设置的控件句柄  
            int hRgn,// 设置为窗口构建的剪裁区域句柄  
            bool bRedraw// 设定是否剪裁后重画  （或是直接重画窗口）
            );

        /// <summary>
        /// Releases a GDI object by handle; SetFormRoundRectRgn calls it right after passing the
        /// region to SetWindowRgn.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Ansi)]
        public static extern int DeleteObject(int hObject); 

        /// <summary>
        /// Host tab form that receives every module click and the login control, so it must be set
        /// before the Load event fires.
        /// </summary>
        public frmHomeTab parentForm { set; get; }

        /// <summary>
        /// Shared context that supplies module lists, bqbk entries, area and platform info; it too
        /// must be set before Load.
        /// </summary>
        public TBContext tBContext { get; set; }

        /// <summary>
        /// Created on the first ShowFloatForm call and reused afterwards; SizeChanged keeps it 10
        /// px in from the bottom-right corner of pnlMid's parent.
        /// </summary>
        protected FloatControl floatControl;

        /// <summary>
        /// Entries shown in the bqbk strip, taken from tBContext.bqbkList at load; curBqCount is a
        /// 1-based position into this list.
        /// </summary>
        protected List<BqbkInfomation> bqInfos;

        /// <summary>
        /// Defaults to true and is overwritten once at load; later calls to LoadFunctionList reuse
        /// that value and do not recheck it.
        /// </summary>
        protected bool NetConnect = true;

        /// <summary>
        /// Size handed to every NoNetConnectControl placeholder created here.
        /// </summary>
        protected Size nonetSize = new Size(300, 140);

        /// <summary>
        /// Only assigned when a local desk picture exists for the area; otherwise it stays null.
        /// </summary>
        protected DSkinPictureBox picDesk;

        #region 1.构造函数
        /// <summary>
        /// Only builds the designer layout; no data is loaded until the Load event.
        /// </summary>
        public HomeDeskCtlT7()
        {
            InitializeComponent();
        }
        #endregion

        #region 2.PageLoad
        /// <summary>
        /// The order matters: NetConnect must be set before LoadLbt, LoadLoginInfo and LoadBqbkInfo
        /// read it, and bqInfos must be assigned before LoadBqbkInfo uses it. The function tiles
        /// are not built here; they come from LoadLoginInfo's offline path or from the login
        /// control's events.
        /// </summary>
        protected virtual void HomeDeskCtl_Load(object sender, EventArgs e)
        {
            NetConnect = ComFunction.IsNetConnectOrNoPlatform();
            tBContext.PrefecturePlatformInfo = new ProPlatformHistory().GetNowPlatformInfo(tBContext.PrefectureInfo);
            LoadLbt();
            SetControlsStyle();
            LoadLoginInfo();
            bqInfos = tBContext.bqbkList;
            LoadBqbkInfo();
            LoadFileList();
            ShowFloatForm();
            // Not awaited: the async void method returns at its Task.Delay, so Load finishes and
            // the tip check runs about two seconds later.
            ShowAddEconMakeTipsAsync();
        }

        /// <summary>
        /// Offline, the chained assignment makes AllModuleList and ConfigModuleList the same list
        /// instance. Online, two separate lists are built, and only the last flag argument differs
        /// between the two calls.
        /// </summary>
        protected virtual void SetFunctionList()
        {
            if (!NetConnect)
            {
                tBContext.AllModuleList = tBContext.ConfigModuleList = ModuleHelper.ResetEpModulesNoNet(tBContext, parentForm);
            }
            else
            {
                tBContext.AllModuleList = ModuleHelper.ResetEpModulesByAppNew(tBContext, parentForm, false);
                tBContext.ConfigModuleList = ModuleHelper.ResetEpModulesByAppNew(tBContext, parentForm, true);
            }
        }

        /// <summary>
        /// Gives the horizontal tile strip, the file list and the function grid the same thin
        /// scroll bar: 8 px, no arrows, rounded, light blue at rest and blue on hover or press.
        /// </summary>
        protected virtual void SetControlsStyle()
        {
            newPnlRmService.DSkinHScrollBar.Fillet = true;
            newPnlRmService.DSkinHScrollBar.ShowArrow = false;
            newPnlRmService.DSkinHScrollBar.BackColor = Color.Transparent;
            newPnlRmService.DSkinHScrollBar.Height = 8;
            newPnlRmService.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(186, 220, 239);
            newPnlRmService.DSkinHScrollBar.ScrollBarHoverColor = Color.FromArgb(13, 94, 250);
            newPnlRmService.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(13, 94, 250);

            newPnlPrjList.DSkinVScrollBar.Fillet = true;
            newPnlPrjList.DSkinVScrollBar.ShowArrow = false;
            newPnlPrjList.DSkinVScrollBar.BackColor = Color.Transparent;
            newPnlPrjList.DSkinVScrollBar.Width = 8;
            newPnlPrjList.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(186, 220, 239);
            newPnlPrjList.DSkinVScrollBar.ScrollBarHoverColor = Color.FromArgb(13, 94, 250);
            newPnlPrjList.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(13, 94, 250);

            flowPnlCYFunList.VScrollBar.Fillet = true;
            flowPnlCYFunList.VScrollBar.Width = 8;
            flowPnlCYFunList.VScrollBar.ShowArrow = false;
            flowPnlCYFunList.VScrollBar.BackColor = Color.Transparent;
            flowPnlCYFunList.VScrollBar.ScrollBarNormalColor = Color.FromArgb(186, 220, 239);
            flowPnlCYFunList.VScrollBar.ScrollBarHoverColor = Color.FromArgb(13, 94, 250);
            flowPnlCYFunList.VScrollBar.ScrollBarPressColor = Color.FromArgb(13, 94, 250);

            // Clips the browser to a rounded rectangle sized to its current bounds; ResetControl
            // repeats this after every resize.
            SetFormRoundRectRgn(webBrowser, 4);
        }

        /// <summary>
        /// The offline branch applies only when the user is also not logged in. There, a no-network
        /// login control replaces the panel content and the function list is loaded directly,
        /// because no login events will fire. Otherwise the login control comes from GetExtType, is
        /// registered as parentForm.loginTop, and both of its events reload the function list.
        /// </summary>
        public virtual void LoadLoginInfo()
        {
            if (!NetConnect && !AdvanceTBGlobalInfo.gUser.IsLogin)
            {
                CtrLoginInfoNoNet ctl = new CtrLoginInfoNoNet();
                ctl.TBContext = tBContext;
                ctl.Dock = DockStyle.Fill;
                pnlLogin.Controls.Clear();
                pnlLogin.Controls.Add(ctl);
                LoadFunctionList();
                return;
            }

            CtrLoginRight4 login = TBContext.Instance.GetExtType<CtrLoginRight4>();
            login.TBContext = tBContext;
            login.BackColor = Color.White;
            login.Dock = DockStyle.Fill;
            parentForm.loginTop = login;
            login.parentForm = parentForm;
            login.AfterChoosePlatForm += CtrLogin_AfterChoosePlatForm;
            login.DoChangeHomePage += CtrLogin_DoChangeHomePage;
            pnlLogin.Controls.Add(login);
        }

        /// <summary>
        /// Rebuilds the function tiles whenever the login control asks for a home page change.
        /// </summary>
        protected void CtrLogin_DoChangeHomePage(object sender, EventArgs e)
        {
            LoadFunctionList();
        }

        /// <summary>
        /// After a platform is chosen, the tiles are rebuilt and any already open tabs for the two
        /// ZJFill module codes reload their content through ShowLoad.
        /// </summary>
        public void CtrLogin_AfterChoosePlatForm(object sender, EventArgs e)
        {
            LoadFunctionList();
            if (parentForm.TabBaseForms.ContainsKey(ModuleCodeDefine.CtrZJFill))
            {
                parentForm.TabBaseForms[ModuleCodeDefine.CtrZJFill].ShowLoad();
            }
            if (parentForm.TabBaseForms.ContainsKey(ModuleCodeDefine.CtrZJFillCYQ))
            {
                parentForm.TabBaseForms[ModuleCodeDefine.CtrZJFillCYQ].ShowLoad();
            }
        }
        #endregion

        #region 2.2.轮播条
        /// <summary>
        /// Chooses the banner content in priority order: a local picture, then an offline
        /// placeholder, then a web page. For an Area value of "A", the local path is
        /// StartupPath\Resources\ADeskPic.JPG. The first two branches clear pnlLbt, which removes
        /// controlHost and its browser.
        /// </summary>
        public virtual void LoadLbt()
        {
            string picPath = Application.StartupPath + "\\Resources\\" + tBContext.Area + "DeskPic.JPG";
            if (File.Exists(picPath))
            {
                picDesk = new DSkinPictureBox();
                picDesk.BackgroundImage = Image.FromFile(picPath);
                picDesk.BackgroundImageLayout = ImageLayout.Stretch;
                picDesk.Dock = DockStyle.Fill;
                pnlLbt.Controls.Clear();
                pnlLbt.Controls.Add(picDesk);
                return;
            }
            if (!NetConnect)
            {
                NoNetConnectControl netConnect = new NoNetConnectControl(nonetSize);
                netConnect.Dock = DockStyle.Fill;
                netConnect.DuiBackgroundRender.Radius = 8;
                netConnect.DuiBackgroundRender.BorderColor = System.Drawing.Color.White;
                netConnect.DuiBackgroundRender.RenderBorders = true;
                netConnect.BackColor = System.Drawing.Color.White;
                pnlLbt.Controls.Clear();
                pnlLbt.Controls.Add(netConnect);
                return;
            }
            controlHost.Visible = true;
            string liveRollImagePath = BasicDB.Instance.AdvancedRollImagePath;
            // Adds the right separator before appending pass_thr: ".../page?x=1" becomes
            // ".../page?x=1&pass_thr=", while ".../page" becomes ".../page?pass_thr=". The
            // parameter is always left empty.
            if (liveRollImagePath.Contains("?"))
            {
                liveRollImagePath += "&";
            }
            else
            {
                liveRollImagePath += "?";
            }
            liveRollImagePath += "pass_thr=";
            webBrowser.ScriptErrorsSuppressed = true;
            // Page scripts can call into this JsEvents object through the browser's scripting
            // bridge; its DoGetRedirectUrl event sends URLs to DoGetRedirectUrl.
            var jsEvent = new JsEvents();
            jsEvent.DoGetRedirectUrl += DoGetRedirectUrl;
            webBrowser.ObjectForScripting = jsEvent;
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.IsWebBrowserContextMenuEnabled = false;
            webBrowser.Navigate(liveRollImagePath);
        }

        /// <summary>
        /// The URL arrives as the sender object itself; an empty string is ignored, and anything
        /// else is opened in the system default browser.
        /// </summary>
        private void DoGetRedirectUrl(object sender, EventArgs e)
        {
            string url = sender.ToString();
            if (!string.IsNullOrEmpty(url))
            {
                TorveRex.Bizlogic.ComFunction.OpenUrlInDefaultBrowser(url);
            }
        }
        #endregion

        #region 2.3.项目列表
        /// <summary>
        /// Rebuilds the recent-file list from ProHistory. When the history is null or empty, the
        /// NoContent image is shown instead. Entries are walked from last to first, so the last
        /// history entry is listed at the top, and paths no longer on disk are skipped.
        /// </summary>
        public void LoadFileList()
        {
            if (newPnlPrjList.Controls.Count > 0)
            {
                newPnlPrjList.Controls.Clear();
            }

            List<HistroyViewFileInfo> fileLst = new List<HistroyViewFileInfo>();

            ProHistory history = new ProHistory();
            var fileList = history.ShowHistory();
            if (fileList == null || fileList.Length == 0)
            {
                newPnlPrjList.BackgroundImage = TorveRex.Properties.Resources.NoContent;
                newPnlPrjList.BackgroundImageLayout = ImageLayout.Center;
                return;
            }
            newPnlPrjList.BackgroundImage = null;
            for (int i = fileList.Length - 1; i >= 0; i--)
            {
                string historyFileName = fileList[i];
                if (File.Exists(historyFileName))
                {
                    HistroyViewFileInfo fileInfo = new HistroyViewFileInfo();
                    fileInfo.FilePath = historyFileName;
                    fileInfo.FileName = Path.GetFileName(historyFileName);
                    // The time shown is the file's last write time, formatted as yyyy-MM-dd
                    // HH:mm:ss.
                    fileInfo.FileLastOpenTime =
                        File.GetLastWriteTime(historyFileName).ToString("yyyy-MM-dd HH:mm:ss");
                    FileInfo fInfo = new FileInfo(historyFileName);
                    // Converts bytes to megabytes with one decimal place, e.g. 1,572,864 bytes
                    // gives "1.5M".
                    fileInfo.FileSize = (fInfo.Length / 1024.0 / 1024.0).ToString("0.0") +
                                        "M";
                    fileLst.Add(fileInfo);
                }
            }

            // j is the 1-based row. The top is 10*j + (j-1)*Height, so with a 60 px item, row 1
            // sits at 10 and row 2 at 80, leaving a 10 px gap. Items sit 18 px from the left and
            // are 40 px narrower than the panel.
            var j = 1;
            foreach (HistroyViewFileInfo fileInfo in fileLst)
            {
                OneFileInfoItemT7 item = new OneFileInfoItemT7();
                item.FileName = fileInfo.FileName;
                item.FileSize = fileInfo.FileSize;
                item.FilePath = Path.GetDirectoryName(fileInfo.FilePath);
                item.LastOpenTime = fileInfo.FileLastOpenTime;
                item.Width = newPnlPrjList.Width - 40;
                item.Location = new Point(18, 10 * j + (j - 1) * item.Height);

                // The full path is stored on the item and on all three labels, so
                // OneFile_MouseClick can read it from whichever part was clicked.
                item.Tag = item.lblFileName.Tag = item.lblFileSize.Tag = item.lblLastOpenTime.Tag = fileInfo.FilePath;
                item.MouseClick += OneFile_MouseClick;
                item.lblFileName.MouseClick += OneFile_MouseClick;
                item.lblFileSize.MouseClick += OneFile_MouseClick;
                item.lblLastOpenTime.MouseClick += OneFile_MouseClick;
                newPnlPrjList.Controls.Add(item);
                j++;
            }
        }

        /// <summary>
        /// Disables the whole control while a click is handled and re-enables it on each exit path.
        /// If the file is the project already open in the context, its existing tool tab is
        /// selected instead of opening the file again. Open failures are logged and shown to the
        /// user. A missing file leads to an offer to drop it from history, which then reloads the
        /// list.
        /// </summary>
        protected virtual void OneFile_MouseClick(object sender, MouseEventArgs e)
        {
            this.Enabled = false;
            var ctr = (Control) sender;
            var itemPath = ctr.Tag.ToString();
            if (File.Exists(itemPath))
            {
                if (itemPath.Equals(tBContext.ProjectFilePathName))
                {
                    EpModule module = new EpModule();
                    module.ModuleCode = ModuleCodeDefine.CtrSuperTool;
                    module.ModuleName = tBContext.ShowZfTBTool ? tBContext.BasicDB.ZfTBTool : "造价文件制作";
                    MenuTabItem tabItem = parentForm.AddMenuTabItem(module, true, null);
                    parentForm.ResetTabSelected(tabItem, true);
                    this.Enabled = true;
                    return;
                }
                try
                {
                    parentForm.OpenFormByModuleCode(ModuleCodeDefine.CtrSuperTool, itemPath);
                }
                catch (Exception ex)
                {
                    Log.Error("打开菜单文件出现异常：", ex);
                    MsgBox.ShowError("打开文件出现异常：" + ex.Message);
                }
            }
            else
            {
                if (MsgBox.ShowQuestionYesNo("该文件在磁盘上不存在，是否从历史记录中删除该文件记录？请您留意。"))
                {
                    new ProHistory().RemoveHistory(itemPath);
                    LoadFileList();
                }
            }
            this.Enabled = true;
        }
        #endregion

        #region 2.4.功能列表
        /// <summary>
        /// Recomputes the module lists, appends the optional extra module, then clears both tile
        /// containers before refilling them. Offline, every config module becomes a grid tile
        /// whatever its ModuleType; the strip only holds a placeholder and the three "All" buttons
        /// are hidden. Online, ModuleType "0" goes to the grid, "1" goes to the horizontal strip,
        /// and any other type is skipped.
        /// </summary>
        public virtual void LoadFunctionList()
        {
            SetFunctionList();
            AddExtFunctionList();
            if (flowPnlCYFunList.Controls.Count > 0)
            {
                flowPnlCYFunList.Controls.Clear();
            }

            if (newPnlRmService.Controls.Count > 0)
            {
                newPnlRmService.Controls.Clear();
            }

            if (!NetConnect)
            {
                NoNetConnectControl netConnect = new NoNetConnectControl(nonetSize);
                netConnect.Dock = DockStyle.Fill;
                newPnlRmService.Controls.Add(netConnect);
                this.btnAllCy.Visible = false;
                this.btnAllBk.Visible = false;
                this.btnAllRm.Visible = false;
                // Iterates over a copy, so later changes to ConfigModuleList do not affect this
                // loop.
                List<EpModule> tmpListCY =
                    new List<EpModule>(tBContext.ConfigModuleList);
                foreach (var epModule in tmpListCY)
                {
                    OneFuctionItem2T7 ctrItem = new OneFuctionItem2T7();
                    // The EpModule is stored in the Tag of each clickable part so Item_MouseClick
                    // can recover it from the sender.
                    ctrItem.pnlContent.Tag = ctrItem.picFunIcon.Tag = ctrItem.lblFunName.Tag = epModule;
                    ctrItem.FunName = epModule.ModuleName;

                    ctrItem.WebLogoInfo = epModule.LogoInfo;
                    dSkinToolTip1.SetToolTip(ctrItem.lblFunName, epModule.ModuleName);
                    dSkinToolTip1.SetToolTip(ctrItem.pnlContent, ComFunction.CutToolTip(epModule.Introduce));
                    // The VIP marker is shown only when the module is VIP and IfShowVip is also
                    // set; IsVip keeps the raw IfVIP flag.
                    ctrItem.IfVIP = epModule.IfVIP && epModule.IfShowVip;
                    ctrItem.Beta = epModule.IsBeta;
                    ctrItem.IsVip = epModule.IfVIP;
                    ctrItem.IconAssemblyName = epModule.AssemblyName_Icon;
                    ctrItem.IconResourceName = epModule.ResourceName_Icon;
                    ctrItem.pnlContent.MouseClick += Item_MouseClick;
                    ctrItem.picFunIcon.MouseClick += Item_MouseClick;
                    ctrItem.lblFunName.MouseClick += Item_MouseClick;
                    ctrItem.Margin = new Padding(20, 0, 0, 16);
                    ctrItem.viptype = epModule.viptype;
                    ctrItem.viplogo = epModule.viplogo;
                    flowPnlCYFunList.Controls.Add(ctrItem);
                }
            }
            else
            {
                List<EpModule> tmpListCY = new List<EpModule>(tBContext.ConfigModuleList);
                int i = 1;
                foreach (var epModule in tmpListCY)
                {
                    switch (epModule.ModuleType)
                    {
                        case "0":
                            OneFuctionItem2T7 ctrItem = new OneFuctionItem2T7();
                            ctrItem.pnlContent.Tag = ctrItem.picFunIcon.Tag = ctrItem.lblFunName.Tag = epModule;
                            ctrItem.FunName = epModule.ModuleName;
                            ctrItem.WebLogoInfo = epModule.LogoInfo;
                            dSkinToolTip1.SetToolTip(ctrItem.lblFunName, epModule.ModuleName);
                            dSkinToolTip1.SetToolTip(ctrItem.pnlContent, ComFunction.CutToolTip(epModule.Introduce));
                            ctrItem.IfVIP = epModule.IfVIP && epModule.IfShowVip;
                            ctrItem.Beta = epModule.IsBeta;
                            ctrItem.IsVip = epModule.IfVIP;
                            ctrItem.IconAssemblyName = epModule.AssemblyName_Icon;
                            ctrItem.IconResourceName = epModule.ResourceName_Icon;
                            ctrItem.pnlContent.MouseClick += Item_MouseClick;
                            ctrItem.picFunIcon.MouseClick += Item_MouseClick;
                            ctrItem.lblFunName.MouseClick += Item_MouseClick;
                            ctrItem.Margin = new Padding(20, 0, 0, 16);
                            ctrItem.viptype = epModule.viptype;
                            ctrItem.viplogo = epModule.viplogo;
                            ctrItem.logocdnurl = epModule.logocdnurl;
                            ctrItem.viplogocdnurl = epModule.viplogocdnurl;
                            flowPnlCYFunList.Controls.Add(ctrItem);
                            break;
                        case "1":
                            OneFuctionItem4T7 ctrItemRm = new OneFuctionItem4T7();
                            ctrItemRm.pnlContent.Tag = ctrItemRm.lblFunIntro.Tag = ctrItemRm.lblFunName.Tag = epModule;
                            ctrItemRm.FunName = epModule.ModuleName;
                            ctrItemRm.WebLogoInfo = epModule.LogoInfo;
                            dSkinToolTip1.SetToolTip(ctrItemRm.lblFunName, epModule.ModuleName);
                            ctrItemRm.FunIntro = epModule.Introduce;
                            dSkinToolTip1.SetToolTip(ctrItemRm.lblFunIntro, ComFunction.CutToolTip(epModule.Introduce));
                            ctrItemRm.IfVIP = epModule.IfVIP && epModule.IfShowVip;
                            ctrItemRm.Beta = epModule.IsBeta;
                            ctrItemRm.IsVip = epModule.IfVIP;
                            ctrItemRm.IconAssemblyName = epModule.AssemblyName_Icon;
                            ctrItemRm.IconResourceName = epModule.ResourceName_Icon;
                            // i counts only type "1" tiles, and x = 13*i + Width*(i-1). With 200
                            // px tiles, the first sits at 13 and the second at 226, leaving a 13
                            // px gap between tiles.
                            ctrItemRm.Location = new Point(13 * i + ctrItemRm.Width * (i - 1), 0);
                            ctrItemRm.pnlContent.MouseClick += Item_MouseClick;
                            ctrItemRm.lblFunIntro.MouseClick += Item_MouseClick;
                            ctrItemRm.lblFunName.MouseClick += Item_MouseClick;
                            ctrItemRm.viptype = epModule.viptype;
                            ctrItemRm.viplogo = epModule.viplogo;
                            ctrItemRm.logocdnurl = epModule.logocdnurl;
                            ctrItemRm.viplogocdnurl = epModule.viplogocdnurl;
                            newPnlRmService.Controls.Add(ctrItemRm);
                            i = i + 1;
                            break;
                    }
                }

                // Sizes the new grid tiles to three per row and refits the other panels; the
                // offline branch does not call it here.
                ResetControl();
            }
        }
        #endregion

        #region 2.5.标前标后大家查 窗口
        /// <summary>
        /// Offline, the info panel's content and background are replaced by a placeholder, but the
        /// method goes on. With no entries, the arrows are hidden and the timer is never started.
        /// With exactly one entry, the arrows are hidden but the entry is shown and the timer still
        /// runs.
        /// </summary>
        public virtual void LoadBqbkInfo()
        {
            if (!NetConnect)
            {
                NoNetConnectControl netConnect = new NoNetConnectControl(nonetSize);
                netConnect.Dock = DockStyle.Fill;
                pnlBKInfo.Controls.Clear();
                pnlBKInfo.Controls.Add(netConnect);
                pnlBKInfo.BackgroundImage = null;
            }

            if (bqInfos == null || bqInfos.Count < 1)
            {
                this.btnPre.Visible = false;
                this.btnNext.Visible = false;
                return;
            }

            if (bqInfos.Count <= 1)
            {
                this.btnPre.Visible = false;
                this.btnNext.Visible = false;
            }
            ShowCurBqbkInfo();
            // The designer interval of 60000 ms makes the strip advance once a minute.
            this.timer1.Enabled = true;
            this.timer1.Start();
        }
        #endregion

        #region 2.6.公共函数
        /// <summary>
        /// Hands the EpModule from the clicked part's Tag to parentForm, then writes an access log
        /// only when the module has an applicationGuid.
        /// </summary>
        protected void Item_MouseClick(object sender, MouseEventArgs e)
        {
            Control ctrItem = (Control) sender;

            parentForm.DoItemClick((EpModule) ctrItem.Tag);
            if (!string.IsNullOrEmpty(((EpModule) ctrItem.Tag).applicationGuid))
            {
                new AccessLogHelper().AddFuncLog(((EpModule) ctrItem.Tag).applicationGuid);
            }
        }

        /// <summary>
        /// Moves the floating button 10 px in from the bottom-right corner of pnlMid's parent, then
        /// refits the layout.
        /// </summary>
        protected async void HomeDeskCtl_SizeChanged(object sender, EventArgs e)
        {
            if (floatControl != null)
            {
                var p = pnlMid.Parent;
                floatControl.Location = new Point(p.Width - floatControl.Width - 10,
                    p.Height - floatControl.Height - 10);
            }

            AsyncResetControl();
        }

        /// <summary>
        /// Skips work while the control has zero height. The right column takes 37% of the width
        /// and the banner half of that: a width of 1207 gives 446.59, which rounds to 447, and
        /// 223.5 then rounds to even, giving 224.
        /// </summary>
        protected virtual void ResetControl()
        {
            if (this.Height == 0)
            {
                return;
            }
            this.SuspendLayout();

            pnlRight.Width = System.Convert.ToInt32(this.Width * 0.37);
            pnlLbt.Height = System.Convert.ToInt32(pnlRight.Width * 0.5);
            this.ResumeLayout();
            flowPnlCYFunList.SuspendLayout();
            foreach (Control ctr in flowPnlCYFunList.Controls)
            {
                if (ctr is OneFuctionItem2T7)
                {
                    // Three tiles per row: for an 835 px grid, (835 - 80) / 3 is 251 after integer
                    // division.
                    ctr.Width = (flowPnlCYFunList.Width - 80) / 3;
                }
            }

            // While vertical scrolling is visible, the bar is forced back to 8 px, and
            // VScrollBar_SizeChanged is hooked to reapply that width when the bar resizes.
            if (flowPnlCYFunList.VerticalScroll.Visible)
            {
                flowPnlCYFunList.VScrollBar.Width = 8;
                flowPnlCYFunList.VScrollBar.SizeChanged += VScrollBar_SizeChanged;
            }

            flowPnlCYFunList.ResumeLayout();

            // Keeps each file item 40 px narrower than the list, matching LoadFileList.
            foreach (Control ctr in newPnlPrjList.Controls)
            {
                if (ctr is OneFileInfoItemT7)
                {
                    ctr.Width = newPnlPrjList.Width - 40;
                }
            }

            // Re-clips the browser because the clipping region was computed for its old size.
            SetFormRoundRectRgn(webBrowser, 4);
        }

        /// <summary>
        /// Runs ResetControl synchronously on the calling thread.
        /// </summary>
        private void AsyncResetControl()
        {
            ResetControl();
        }

        /// <summary>
        /// Suppresses the browser's own new window and passes the current StatusText to
        /// CallWebBrowserRun instead.
        /// </summary>
        private void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true; //用本窗口打开
            var wabBrowser = ((WebBrowser) sender);
            ComFunction.CallWebBrowserRun(wabBrowser.StatusText, false);
        }

        /// <summary>
        /// Puts the grid's scroll bar back to 8 px whenever its size changes while it is visible.
        /// </summary>
        private void VScrollBar_SizeChanged(object sender, EventArgs e)
        {
            if (flowPnlCYFunList.VerticalScroll.Visible)
            {
                if (flowPnlCYFunList.VScrollBar.Width != 8)
                {
                    flowPnlCYFunList.VScrollBar.Width = 8;
                }
            }
        }

        /// <summary>
        /// Builds a region from (0,0) to (Width+1, Height+1) with corner ellipses of rgnRadius by
        /// rgnRadius, and applies it with a repaint. Reading form.Handle creates the window handle
        /// if it does not exist yet.
        /// </summary>
        public void SetFormRoundRectRgn(Control form, int rgnRadius)
        {
            int hRgn = CreateRoundRectRgn(0,
                0,
                form.Width + 1, form.Height + 1,
                rgnRadius, rgnRadius);
            SetWindowRgn(form.Handle, hRgn, true);
            DeleteObject(hRgn);
        }
        #endregion

        /// <summary>
        /// Opens the file-making tool as a new form. Its caption comes from BasicDB.ZfTBTool when
        /// ShowZfTBTool is set, and its VIP check follows IfProjectCheckVip.
        /// </summary>
        public virtual void btnOpenPrj_MouseClick(object sender, MouseEventArgs e)
        {
            EpModule epModule = new EpModule();
            epModule.ModuleCode = ModuleCodeDefine.CtrSuperTool;
            epModule.AssemblyName_Form = "TorveRex.Pro.dll";
            epModule.FullClassName_Form = "TorveRex.Pro.Component.CtrSuperTool";
            epModule.ModuleName = tBContext.ShowZfTBTool ? tBContext.BasicDB.ZfTBTool : "造价文件制作";
            epModule.Target = FormTarget.NewForm;
            epModule.IfVIP = BasicDB.Instance.IfProjectCheckVip;
            parentForm.DoItemClick(epModule);
        }

        /// <summary>
        /// Opens the new-file module as a dialog, with the same VIP rule as the open button.
        /// </summary>
        public virtual void btnNewPrj_MouseClick(object sender, MouseEventArgs e)
        {
            EpModule epModule = new EpModule();
            epModule.ModuleCode = ModuleCodeDefine.CtrTenderProjectNew;
            epModule.AssemblyName_Form = "TorveRex.Pro.dll";
            epModule.FullClassName_Form = "TorveRex.Pro.Component.CtrTenderProjectNew";
            epModule.ModuleName = "新建文件";
            epModule.Target = FormTarget.Dialog;
            epModule.IfVIP = BasicDB.Instance.IfProjectCheckVip;
            parentForm.DoItemClick(epModule);
        }

        /// <summary>
        /// Handler for btnAllCy; it targets the CtrZJFill code whose open tab
        /// CtrLogin_AfterChoosePlatForm reloads.
        /// </summary>
        protected void lblAllCy_Click(object sender, EventArgs e)
        {
            EpModule epModule = new EpModule();
            epModule.ModuleCode = ModuleCodeDefine.CtrZJFill;
            epModule.AssemblyName_Form = "LorroLin.dll";
            epModule.FullClassName_Form = "TorveRex.PlugIn.CtrZJFillBakSunB";
            epModule.ModuleName = "优秀商务标";
            epModule.Target = FormTarget.NewForm;
            parentForm.DoItemClick(epModule);
        }

        /// <summary>
        /// Handler for btnAllRm; it targets the CtrZJFillCYQ code, which is also reloaded after a
        /// platform is chosen.
        /// </summary>
        protected void lblAllRm_Click(object sender, EventArgs e)
        {
            EpModule epModule = new EpModule();
            epModule.ModuleCode = ModuleCodeDefine.CtrZJFillCYQ;
            epModule.AssemblyName_Form = "LorroLin.dll";
            epModule.FullClassName_Form = "TorveRex.PlugIn.CtrZJFillBakSunY";
            epModule.ModuleName = "常用函";
            epModule.Target = FormTarget.NewForm;
            parentForm.DoItemClick(epModule);
        }

        /// <summary>
        /// 1-based position of the shown bqbk entry, kept between 1 and bqInfos.Count by wrapping.
        /// </summary>
        int curBqCount = 1;

        /// <summary>
        /// Stops the timer before advancing and restarts it afterwards, so the next automatic step
        /// comes a full interval after the click.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            this.timer1.Stop();
            // Wraps from the last entry to the first: with 3 entries, position 3 goes to 1.
            if (curBqCount == bqInfos.Count)
            {
                curBqCount = 1;
            }
            else
            {
                curBqCount++;
            }
            ShowCurBqbkInfo();
            this.timer1.Start();
        }

        /// <summary>
        /// Steps back and wraps from the first entry to the last: with 3 entries, position 1 goes
        /// to 3.
        /// </summary>
        protected void btnPre_Click(object sender, EventArgs e)
        {
            this.timer1.Stop();
            if (curBqCount == 1)
            {
                curBqCount = bqInfos.Count;
            }
            else
            {
                curBqCount--;
            }
            ShowCurBqbkInfo();
            this.timer1.Start();
        }

        /// <summary>
        /// Advances with the same wrap as btnNext_Click but leaves the timer running.
        /// </summary>
        protected void timer1_Tick(object sender, EventArgs e)
        {
            if (curBqCount == bqInfos.Count)
            {
                curBqCount = 1;
            }
            else
            {
                curBqCount++;
            }
            ShowCurBqbkInfo();
        }

        /// <summary>
        /// The title depends on infotype: "0" and "1" each set their own text, and any other value
        /// keeps the previous title. Non-empty BkTitle, BkContent and BkDetail in BasicDB override
        /// the entry's text. BkDetail also disables both labels, so their Click no longer fires.
        /// Each label's Tag holds the current entry for lblBqInfo_Click.
        /// </summary>
        private void ShowCurBqbkInfo()
        {
            if (bqInfos[curBqCount - 1].infotype == "0")
            {
                this.lblBKTitle.Text = "标前大家查";
            }
            else if (bqInfos[curBqCount - 1].infotype == "1")
            {
                this.lblBKTitle.Text = "标后大家查";
            }
            if (!string.IsNullOrEmpty(tBContext.BasicDB.BkTitle))
            {
                this.lblBKTitle.Text = tBContext.BasicDB.BkTitle;
            }
            this.lblBqInfoTitle.Text = bqInfos[curBqCount - 1].infotitle;
            if (!string.IsNullOrEmpty(tBContext.BasicDB.BkContent))
            {
                this.lblBqInfoTitle.Text = tBContext.BasicDB.BkContent;
            }
            this.lblBqInfoTitle.Tag = bqInfos[curBqCount - 1];
            dSkinToolTip1.SetToolTip(this.lblBqInfoTitle, this.lblBqInfoTitle.Text);
            this.lblBqInfo.Text = bqInfos[curBqCount - 1].briefcontent;
            if (!string.IsNullOrEmpty(tBContext.BasicDB.BkDetail))
            {
                this.lblBqInfo.Text = tBContext.BasicDB.BkDetail;
                this.lblBqInfo.Enabled = false;
                this.lblBqInfoTitle.Enabled = false;
            }
            this.lblBqInfo.Tag = bqInfos[curBqCount - 1];
            dSkinToolTip1.SetToolTip(this.lblBqInfo, ComFunction.CutToolTip(this.lblBqInfo.Text));
            // Renders the position as HTML with red numbers, e.g. 第 2 / 5 条 for the second of five
            // entries.
            this.hlBqInfo.Text = "<center>第<font color='#ff0000'> " + curBqCount.ToString() + " </font>/ <font color='#ff0000'> " + bqInfos.Count.ToString() + "</font> 条</center>";
        }

        /// <summary>
        /// Opens BqbkAllUrl inside the HTML browser module under a single fixed module code, and
        /// logs the function use before dispatching.
        /// </summary>
        protected void lblAllBk_Click(object sender, EventArgs e)
        {
            string urlPath = this.tBContext.BasicDB.BqbkAllUrl;

            EpModule epModule = new EpModule();
            epModule.ModuleCode = "标前标后大家查Web";
            epModule.ApplicationUrl = urlPath;
            epModule.AssemblyName_Form = "LorroLin.dll";
            epModule.FullClassName_Form = "TorveRex.Pro.Component.CtrHtmlWebBrowser";
            epModule.ModuleName = "标前大家查";
            epModule.Target = FormTarget.NewForm;
            ModuleHelper.AddFunsLogByCode(tBContext, FunLogDefine_I.oBC18);
            this.parentForm.DoItemClick(epModule);
        }

        /// <summary>
        /// The entry comes from the label's Tag, which stays null until ShowCurBqbkInfo has run,
        /// and then the click does nothing. The module code includes the entry's rowguid, so each
        /// entry gets its own code.
        /// </summary>
        protected void lblBqInfo_Click(object sender, EventArgs e)
        {
            BqbkInfomation model = (BqbkInfomation) ((Control) sender).Tag;
            if (model == null)
            {
                return;
            }
            string urlPath = model.linkurl;

            EpModule epModule = new EpModule();
            epModule.ModuleCode = $"标前标后大家查Web_{model.rowguid}";
            epModule.ApplicationUrl = urlPath;
            epModule.AssemblyName_Form = "LorroLin.dll";
            epModule.FullClassName_Form = "TorveRex.Pro.Component.CtrHtmlWebBrowser";
            epModule.ModuleName = model.infotitle;
            epModule.Target = FormTarget.NewForm;
            ModuleHelper.AddFunsLogByCode(tBContext, FunLogDefine_I.oBC18);
            this.parentForm.DoItemClick(epModule);
        }

        /// <summary>
        /// Looks up the child app state by a fixed id and returns early in the 不显示入口 state. The
        /// button is created only once, with the state converted to int. It is re-added to pnlMid's
        /// parent and brought to the front on each call so it floats over the panels.
        /// </summary>
        protected virtual void ShowFloatForm()
        {
            var childAppInfo = ModuleHelper.GetAppState("857130822e06450d9d66d61c61655fa8", tBContext);
            if (childAppInfo.ChildAppState == ModuleHelper.ChildAppState.不显示入口)
            {
                return;
            }

            var parent = pnlMid.Parent;
            if (floatControl == null)
            {
                floatControl = new FloatControl("一键报价", Convert.ToInt32(childAppInfo.ChildAppState));
                floatControl.Location = new Point(parent.Width - floatControl.Width - 10,
                    parent.Height - floatControl.Height - 10);
                floatControl.ItemClick += FloatForm_MouseClick;
            }

            parent.Controls.Add(floatControl);
            floatControl.BringToFront();
        }

        /// <summary>
        /// Resolves the presenter by a fixed key prefix plus SoftWareArea, then opens it with the
        /// current context.
        /// </summary>
        private void FloatForm_MouseClick(object sender, EventArgs e)
        {
            TBContext.Instance.GetExtType<MainFormPresenter>("FormCreator_金安一键报价" + BasicDB.Instance.SoftWareArea).OpenFeFu(tBContext);
        }

        /// <summary>
        /// Once set to true, it stays true for this control's lifetime, so AddExtFunctionList
        /// appends the extra module on every later reload.
        /// </summary>
        private bool IsAddZJModule { get; set; }

        /// <summary>
        /// The two-second delay runs after Load; being awaited from the UI thread, the continuation
        /// resumes there before the tip check.
        /// </summary>
        protected async void ShowAddEconMakeTipsAsync()
        {
            await Task.Delay(2000);
            LoadAddEconMakeTips();
        }

        /// <summary>
        /// Does nothing unless JJB.IsShowZJInfo is true. The dialog appears only when IsNotShowTips
        /// is not "0", and choosing OK turns on the extra module and rebuilds the tiles.
        /// </summary>
        private void LoadAddEconMakeTips()
        {
            if (!JJB.IsShowZJInfo())
            {
                return;
            }

            if (JJB.IsNotShowTips != "0")
            {
                ZJMessageForm tMsgForm = new ZJMessageForm(BasicDB.Instance.SWB_SoftName);
                if (tMsgForm.ShowDialog() == DialogResult.OK)
                {
                    IsAddZJModule = true;
                    LoadFunctionListAgain();
                }
            }
        }

        /// <summary>
        /// Called from LoadFunctionList right after the lists are rebuilt. When both JJB flags are
        /// "0", the module is turned on without showing any dialog.
        /// </summary>
        protected void AddExtFunctionList()
        {
            if (!JJB.IsShowZJInfo())
            {
                return;
            }

            if (JJB.IsNotShowTips == "0" && JJB.IsAddZJModule == "0")
            {
                IsAddZJModule = true;
            }

            if (IsAddZJModule)
            {
                AddEconMakeFunc();
            }
        }

        /// <summary>
        /// Fetches the plugin module by its item code and quits if it is missing. The module takes
        /// the type of the first prefecture application type with the matching typename, and is
        /// then appended to both module lists.
        /// </summary>
        private void AddEconMakeFunc()
        {
            var appFrom = ModuleHelper.GetPlugInActionFormByItemCode("标前经济文件制作", parentForm);
            if (appFrom == null)
            {
                return;
            }

            foreach (var info in tBContext.PrefectureInfo.applicationtypelist)
            {
                if (info.typename == "投标文件制作")
                {
                    appFrom.ApplicationType = info.type;
                    break;
                }
            }

            tBContext.ConfigModuleList.Add(appFrom);
            tBContext.AllModuleList.Add(appFrom);
        }

        /// <summary>
        /// When called off the UI thread, it re-posts itself through BeginInvoke; on the UI thread
        /// it reloads the tiles directly.
        /// </summary>
        private void LoadFunctionListAgain()
        {
            if (InvokeRequired)
            {
                DoLoadFunction doLoadFunction = new DoLoadFunction(LoadFunctionListAgain);
                this.BeginInvoke(doLoadFunction, new object[] { });
            }
            else
            {
                LoadFunctionList();
            }
        }

        /// <summary>
        /// Parameterless delegate used to marshal LoadFunctionListAgain onto the UI thread.
        /// </summary>
        delegate void DoLoadFunction();
    }
}
