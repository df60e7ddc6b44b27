/*
 * Hosts opened modules as pages of mainTabControl under a custom tab strip, keeping each strip
 * item tied to its EpModule through Tag and to its page through the module code used as the page
 * name. AddMenuTabItem and the close paths add or remove strip items, ResetTabBarSize fits their
 * widths to the free space, and ResetTabSelected selects one item and scrolls it into view through
 * ScaleTabItem. ShowMoveButtons runs after every width or scroll change and shows the scroll
 * buttons and the pinned home copy in pnlShade only when the strip overflows. Holding a scroll
 * button fills the shared doActionGo delegate, which a pool-thread timer replays on the UI thread
 * through Invoke. Home and work-area codes are resolved from the embedded menu XML before
 * OpenCustomForm is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.DirectUI;
using AlvorioCtlDSkin.Controls;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.Enum;
using ZaldaLio.Common.Properties;
using System.Xml;
using System.Threading;
using DSkin;


namespace ZaldaLio.Common.BaseForm
{
    /// <summary>
    /// Main window base: a tab strip of opened modules, a pinned copy of the home tab shown while
    /// the strip is scrolled, and the top-right window buttons. Subclasses fill in notices, logout,
    /// login refresh and update.
    /// </summary>
    public class frmTabHomeBase : EpHomeBase
    {
        /// <summary>
        /// Used only to re-enter ShowMoveButtons on the UI thread through Invoke.
        /// </summary>
        public delegate void SetButton();
        /// <summary>
        /// Matches ResetTabSelected's signature, so Invoke can pass the tab item and the SetSelect
        /// flag through unchanged.
        /// </summary>
        public delegate void SetTabBarSelect(MenuTabItem tabItem, bool SetSelect = true);

        #region 字段
        /// <summary>
        /// 按住左右按钮时反复执行的动作
        /// </summary>
        private Action doActionGo;
        /// <summary>
        /// Created on the first press of either scroll button and kept afterwards. It ticks on a
        /// pool thread every 20 ms, so anything it runs must marshal to the UI thread.
        /// </summary>
        private System.Threading.Timer timer;
        #endregion

        #region 构造函数
        public frmTabHomeBase()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it hooks events on pnlTop and lblTitle,
            // which that method creates.
            SetMouseToMoveArea();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 新增TABPAGE项
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ShowCloseButton">是否显示关闭按钮</param>

        public MenuTabItem AddMenuTabItem(EpModule item, bool ShowCloseButton = true, Image logo = null)
        {
            // A module opens at most once. Reopening it only refreshes its caption and selects the
            // existing tab.
            foreach (MenuTabItem tabItem in this.tabBar.Items)
            {
                // Matching uses ModuleCode only, so two EpModule objects with the same code count
                // as one module. Every strip item must carry an EpModule in Tag for this cast and
                // lookup to work.
                if (((EpModule)tabItem.Tag).ModuleCode.Equals(item.ModuleCode))
                {
                    if (!tabItem.Text.Equals(item.ModuleName))
                    {
                        tabItem.Text = item.ModuleName;
                    }
                    ResetTabSelected(tabItem);
                    return tabItem;
                }
            }

            // New items go to the end of the strip, so the first module added sits at index 0. The
            // twin tab, ScaleTabItem and ResetTabBarSize all treat index 0 as the home tab.
            MenuTabItem newTbaItem = new MenuTabItem();
            newTbaItem.Text = item.ModuleName;
            newTbaItem.ToolTip = item.ToolTip;
            newTbaItem.ShowCloseBtn = ShowCloseButton;
            newTbaItem.logo = logo;
            // Tag links the item back to its module. The close handler and CloseTabPageWithTabItem
            // read the module code from it.
            newTbaItem.Tag = item;
            newTbaItem.MouseClick += TabItem_MouseClick;
            // The close handler detaches the click handler before removing the item, then resizes
            // the strip, then removes the page.
            newTbaItem.CloseHandler += new System.EventHandler((aa, bb) =>
                {
                    // The sender is the item being closed, so this one lambda works for whichever
                    // item raises it.
                    MenuTabItem aaMp = aa as MenuTabItem;
                    aaMp.MouseClick -= TabItem_MouseClick;
                    tabBar.Items.Remove(aaMp);

                    //重置tabBar宽度
                    ResetTabBarSize();
                    //移除窗体
                    CloseTabPage(((EpModule)aaMp.Tag).ModuleCode);
                }
            );

            tabBar.Items.Add(newTbaItem);
            // Selection comes before the resize, so ScaleTabItem scrolls using the widths from
            // before this item was added. The resize then calls ShowMoveButtons again with the new
            // widths.
            ResetTabSelected(newTbaItem);
            //重置tabBar宽度
            ResetTabBarSize();

            // The home module also gets a non-closable twin in vShadeTab. That twin covers the
            // strip's left edge while it is scrolled, and clicking it selects the real item 0.
            if (item.ModuleCode == ModuleCodes.Home_index)
            {
                // The twin gets its own click handler, which redirects to the real item 0 instead
                // of selecting itself.
                MenuTabItem newTbaItem1 = new MenuTabItem();
                newTbaItem1.Text = item.ModuleName;
                newTbaItem1.ToolTip = item.ToolTip;
                newTbaItem1.ShowCloseBtn = false;
                newTbaItem1.logo = logo;
                newTbaItem1.Tag = item;
                newTbaItem1.MouseClick += TabItemNew_MouseClick;
                newTbaItem1.IsSelected = true;
                vShadeTab.Items.Add(newTbaItem1);
                // Sizes the shade panel to the twin tab plus the left button, with the button
                // placed just right of the twin.
                vShadeTab.Width = tabBar.Items[0].Width;
                pnlShade.Width = vShadeTab.Width + btnLeft.Width;
                btnLeft.Location = new Point(vShadeTab.Location.X + vShadeTab.Width, 0);
            }
            return newTbaItem;
        }
        /// <summary>
        /// Selects tabBar item 0 with SetSelect left true. With index 0 selected, ScaleTabItem sets
        /// ListTop to 0 when the strip overflows, so the strip scrolls back to its start.
        /// </summary>
        public virtual void TabItemNew_MouseClick(object sender, DuiMouseEventArgs e)
        {
            MenuTabItem item = ((MenuTabItem)tabBar.Items[0]);
            ResetTabSelected(item);
        }

        /// <summary>
        /// Does nothing unless a page with this module code as its name exists. OpenFormInTab names
        /// pages that way.
        /// </summary>
        public virtual void CloseTabPage(string moduleCode)
        {
            //移除 tabpage且设置选中
            if (!(this.mainTabControl.TabPages[moduleCode] == null))
            {
                // Closing home opens the work-area page first, so the tab control is not left
                // without its start page.
                if (moduleCode.Equals(ModuleCodes.Home_index))
                {
                    OpenFormByModuleCode(ModuleCodes.WorkAreaShow, null);
                }
                // RemoveByKey finds the page by its Name.
                this.mainTabControl.TabPages.RemoveByKey(moduleCode);
                foreach (object itemUnknown in this.tabBar.Items)
                {
                    MenuTabItem item = (MenuTabItem)itemUnknown;
                    item.IsSelected = false;
                }

                // After a close, the last remaining tab becomes selected. This assumes at least
                // one tab remains.
                this.tabBar.Items[this.tabBar.Items.Count - 1].IsSelected = true;
                // Both the item's IsSelected flag and the bar's own selection are set, the same
                // pair ResetTabSelected sets.
                this.tabBar.SetSelect(((MenuTabItem)tabBar.Items[tabBar.Items.Count - 1]));
            }
        }

        //用于关闭默认空白页
        public override void CloseTabPageWithTabItem(string moduleCode)
        {
            // The item is removed from the strip before the page, while the tab still finds its
            // module through Tag.
            foreach (object itemUnknown in this.tabBar.Items)
            {
                MenuTabItem item = itemUnknown as MenuTabItem;
                EpModule currModule = ((EpModule)item.Tag);
                // Only the first matching item is removed. The break leaves the loop right after
                // Remove, so enumeration does not go on over the changed collection.
                if (currModule.ModuleCode.Equals(moduleCode))
                {
                    item.MouseClick -= TabItem_MouseClick;
                    this.tabBar.Items.Remove(item);
                    //重置tabBar宽度
                    ResetTabBarSize();
                    break;
                }
            }
            // Runs even when no strip item matched, so a page that has no strip item is still
            // removed.
            CloseTabPage(moduleCode);
        }

        /// <summary>
        /// 选择缩略图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void TabItem_MouseClick(object sender, DuiMouseEventArgs e)
        {
            MenuTabItem currItem = sender as MenuTabItem;
            // Passes false because the bar has already selected the clicked item. Only the flags,
            // the scroll and the twin are updated.
            ResetTabSelected(currItem, false);
        }

        /// <summary>
        /// Selects one strip item, scrolls it into view and syncs the pinned home copy. It is
        /// reached from AddMenuTabItem, the click handlers and subclasses, and may be called off
        /// the UI thread.
        /// </summary>
        public void ResetTabSelected(MenuTabItem tabItem, bool SetSelect = true)
        {
            // May be called from worker threads. It waits for the window handle before invoking,
            // and gives up if the form is being disposed.
            if (this.InvokeRequired)
            {
                // Busy-waits until the handle exists.
                while (!this.IsHandleCreated)
                {
                    if (this.Disposing || this.IsDisposed)
                        return;
                }
                SetTabBarSelect set = new SetTabBarSelect(ResetTabSelected);
                // Re-enters this method on the UI thread with the same arguments. Invoke blocks
                // the caller until that call has finished.
                Invoke(set, tabItem, SetSelect);
            }
            else
            {
                // Exactly one tab stays selected: all are cleared first.
                foreach (MenuTabItem item in this.tabBar.Items)
                {
                    item.IsSelected = false;
                }
                // Any exception below is caught and ignored. With a null tabItem, the first line
                // throws after the loop above has cleared every item, so no item is left selected.
                try
                {
                    tabItem.IsSelected = true;
                    // Mouse clicks pass false here because the tab bar has already selected the
                    // clicked item itself.
                    if (SetSelect)
                    {
                        this.tabBar.SetSelect((DSkinTabItem)tabItem);
                    }
                    // ScaleTabItem reads tabBar.SelectedIndex, so it must run after the selection
                    // is made above or by the mouse click.
                    ScaleTabItem(tabItem);
                    // Keeps the pinned home copy highlighted only while the real home tab is
                    // selected.
                    vShadeTab.Items[0].IsSelected = this.tabBar.SelectedIndex == 0;
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// 放大和缩小
        /// </summary>
        /// <param name="tabItem"></param>
        private void ScaleTabItem(MenuTabItem tabItem)
        {
            // For the sixth tab or later, scroll so the selected tab ends at the strip's right
            // edge. Item 0 is wider than the others, so its extra width is taken off too.
            int x = tabBar.Width - (tabItem.Width * (tabBar.SelectedIndex + 1));
            // Example: strip 600 px, ten tabs, home 100 px, others 94 px, index 8 selected. x =
            // 600 - 94*9 = -246, minus (100-94) gives -252, which puts that tab's right edge
            // (100+8*94 = 852) at 600. Content is 946, and 600-252 < 946, so ListTop becomes -252.
            // If Width + x would reach past the content's end, the current ListTop is kept, and a
            // positive x is clamped to 0.
            if (tabBar.SelectedIndex >= 5)
            {
                x = x - (tabBar.Items[0].Width - tabItem.Width);//其他的宽度
            }
            else
                x = 0;
            //如果小于content的长度需要重置
            if (tabBar.Width + x >= tabBar.ContentLength)
                x = tabBar.ListTop;
            //移动到最左边
            tabBar.ListTop = x > 0 ? 0 : x;
            // Refreshes the scroll buttons for the new ListTop.
            ShowMoveButtons();
        }
        /// <summary>
        /// 重置首页
        /// </summary>
        public virtual void ReplaceHome(Form addFrm) { }

        /// <summary>
        /// 根据内容调整tabBar大小
        /// </summary>
        /// <param name="SetFirstSelected">是否设置首页选中</param>
        public void ResetTabBarSize(bool SetFirstSelected = false)
        {
            // 200 px is both the default and the largest width for non-home tabs, and 80 px the
            // smallest. The 20 px seed is replaced as soon as item 0 exists.
            int currWidth = 200;
            int minWidth = 80;
            int sumWidthBeforeResite = 20;
            int sumWidthFirst = 0;//首页TAB宽度
            int sumWidthAfterResite = 0;
            // Only item 0 keeps its own width. Every later item is counted at the 200 px default
            // before scaling.
            for (int i = 0; i < tabBar.Items.Count; i++)
            {
                // SetFirstSelected only sets item 0's flag. It neither clears other items nor
                // calls SetSelect on the bar.
                if (i == 0 && SetFirstSelected)
                {
                    tabBar.Items[i].IsSelected = true;//首页选中
                }
                if (i == 0)
                {
                    sumWidthBeforeResite = tabBar.Items[i].Width;
                    sumWidthFirst = tabBar.Items[i].Width;
                    sumWidthAfterResite = sumWidthFirst;
                }
                else
                {
                    sumWidthBeforeResite = sumWidthBeforeResite + currWidth;
                }
            }

            // With no items this is still true, because the 20 px seed exceeds 0. The loop below
            // then does nothing and the strip shrinks to the scroll panel's width.
            if (sumWidthBeforeResite > sumWidthFirst)
            {
                // Scales the default width of every non-home tab so all of them fit the space left
                // of the control box. Example: width 1280, box 326, home tab 100, nine other tabs:
                // (1280-326-100)/(9*200) = 0.474, floor(200*0.474) = 94 px each. With four other
                // tabs the scale is above 1, so the width is capped at 200.
                double scale = ((double)(this.Width - this.panControlBox.Width - sumWidthFirst) / (sumWidthBeforeResite - sumWidthFirst));
                int afterWidth = Convert.ToInt32(Math.Floor(currWidth * scale));
                // Tabs never shrink below 80 px, so many tabs can overflow the strip. The scroll
                // buttons handle that case.
                if (afterWidth < minWidth) afterWidth = minWidth;
                if (afterWidth > currWidth) afterWidth = currWidth;
                // Widths are set from index 1 on, so the home tab keeps the width it already has.
                for (int j = 1; j < tabBar.Items.Count; j++)
                {
                    this.tabBar.Items[j].Width = afterWidth;
                    sumWidthAfterResite = sumWidthAfterResite + afterWidth;
                }
            }

            // When the tabs overflow, the strip takes the free width less the right scroll panel.
            // Otherwise it is sized to its content plus that panel. In the example 946 fits in
            // 954, so the strip becomes 946+28 and the scroll controls stay hidden.
            sumWidthBeforeResite = this.Width - this.panControlBox.Width;
            if (sumWidthBeforeResite < sumWidthAfterResite)
                sumWidthBeforeResite -= this.panMoveControl.Width;
            else
                sumWidthBeforeResite = sumWidthAfterResite + this.panMoveControl.Width;

            // Chained assignment gives panMoveControl and vShadeTab the same overflow flag.
            // ShowMoveButtons below then recomputes vShadeTab from the button states.
            this.panMoveControl.Visible = this.vShadeTab.Visible = sumWidthBeforeResite < sumWidthAfterResite;
            this.pnlShade.Visible = this.panMoveControl.Visible;
            // Only the width changes. The strip keeps its designer height.
            this.tabBar.Size = new Size(sumWidthBeforeResite, this.tabBar.Size.Height);

            ShowMoveButtons();
        }
        #endregion

        #region 事件
        /// <summary>
        /// Runs after closing was not cancelled, and ends the whole process rather than just this
        /// window.
        /// </summary>
        protected virtual void frmTabHomeBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            ExitApplication();
        }

        /// <summary>
        /// Window close, btnClose and the system all pass through this confirmation.
        /// </summary>
        protected virtual void frmTabHomeBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the dialog keeps the window open.
            if (!MsgBox.ShowQuestionOKCancel("您确定要退出程序吗？"))
            {
                e.Cancel = true;
            }
        }
        #region 窗口大小修改
        private void frmTabHomeBase_SizeChanged(object sender, EventArgs e)
        {
            // The restore button shows the maximize image only while the window is in normal
            // state.
            btnRestore.Image = base.WindowState == FormWindowState.Normal ? Resources.max_tab : Resources.normal_tab;
            // Maximize, restore and resize change this.Width, so tab widths and scroll buttons are
            // recomputed.
            ResetTabBarSize();
        }
        #endregion
        protected virtual void ExitApplication()
        {
            // Lets pending messages run, then ends the process with exit code 0 so no other forms
            // or threads keep it alive.
            System.Windows.Forms.Application.DoEvents();
            System.Environment.Exit(0);
        }
        #region 拖动窗口
        /// <summary>
        /// 设置拖动区域
        /// </summary>
        public virtual void SetMouseToMoveArea()
        {
            // Called once from the constructor. Calling it again would subscribe these handlers
            // twice.
            pnlTop.MouseDown += new MouseEventHandler(TopMenu_Title_MouseDown);
            lblTitle.MouseDown += new MouseEventHandler(TopMenu_Title_MouseDown);
        }
        void TopMenu_Title_MouseDown(object sender, MouseEventArgs e)
        {
            // Lets the top bar and title area drag the borderless window.
            DSkin.NativeMethods.MouseToMoveControl(this.Handle);
        }
        #endregion
        /// <summary>
        /// 最大化
        /// </summary>
        private void btnReducemain_Click(Object sender, EventArgs e)
        {
            // Toggles only between normal and maximized. SizeChanged then swaps the button image.
            this.WindowState = this.WindowState == FormWindowState.Normal ? FormWindowState.Maximized : FormWindowState.Normal;
        }
        /// <summary>
        /// 最小化
        /// </summary>
        private void btnMin_Click(object sender, EventArgs e)
        {
            // Minimizing also raises SizeChanged, which re-runs ResetTabBarSize with the minimized
            // size.
            this.WindowState = FormWindowState.Minimized;
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, where the user can still cancel.
            this.Close();
        }

        #endregion

        /// <summary>
        /// Menu clicks open the module with no arguments.
        /// </summary>
        public override void DoItemClick(EpModule menuTag)
        {

            //打开窗体
            OpenCustomForm(menuTag, null);


        }
        /// <summary>
        /// Empty hook for subclasses. ShowDialog is passed through to the override.
        /// </summary>
        protected virtual void SoftUpdate(bool ShowDialog)
        {

        }

        /// <summary>
        /// Home and work-area modules are read from the embedded menu XML. For home, fixed values
        /// are used when the node is missing.
        /// </summary>
        public override void OpenFormByModuleCode(string ModuleCode, object[] args)
        {
            // Only ModuleCode is filled here. For codes other than the two below, OpenCustomForm
            // receives a module with just its code set.
            EpModule modu = new EpModule();
            modu.ModuleCode = ModuleCode;

            //模块菜单写死的
            if (modu.ModuleCode == ModuleCodes.Home_index)
            {
                // The XPath matches the first menu element anywhere in the document whose id
                // attribute is Home_index.
                XmlNode node = ResourceHelper.ReadMenuBarXml_From_Resource().SelectSingleNode("//menu[@id='Home_index']");
                if (node != null)
                {
                    // Replaces modu entirely, so every field, the code included, comes from the
                    // parsed node.
                    modu = parseXmlNode2EpModule(node);
                }
                else
                {
                    // Fallback used only when the embedded menu XML has no Home_index node.
                    modu.AssemblyName_Form = "Alvorio.AppStart.dll";
                    modu.FullClassName_Form = "Alvorio.AppStart.HomeForm";
                    modu.ModuleName = "首页";
                    modu.Target = FormTarget.tab;
                }
            }

            //写死的 工作区首页
            if (modu.ModuleCode == ModuleCodes.Main_Index)
            {
                // Unlike home, there is no fallback here. A missing node leaves modu with only its
                // code.
                XmlNode node = ResourceHelper.ReadMenuBarXml_From_Resource().SelectSingleNode("//menu[@id='Main_Index']");
                if (node != null)
                {
                    modu = parseXmlNode2EpModule(node);
                }
            }

            // The work-area page always gets a one-item argument array, whatever the caller
            // passed.
            if (ModuleCode.Equals(ModuleCodes.WorkAreaShow))
            {
                args = new[] { "aa" };
            }

            // ModuleCode is compared as passed in, so the WorkAreaShow override of args applies
            // even to codes that were resolved above.
            OpenCustomForm(modu, args);
        }

        #region 右上角功能操作
        /// <summary>
        /// Wired to btnSetting's Click in InitializeComponent. It opens the company info form with
        /// an empty argument array rather than null.
        /// </summary>
        private void btnBuild_Click(object sender, EventArgs e)
        {
            EpModule modu = new EpModule();
            modu.ModuleCode = ModuleCodes.CorporateProfileManage_Home;
            modu.AssemblyName_Form = "AppStart.dll";
            modu.FullClassName_Form = "AlvorioAppStart.frmCompanyInfo";
            modu.ModuleName = "企业建设 ";
            modu.Target = FormTarget.tab;

            OpenCustomForm(modu, new object[0]);

        }

        private void btnCAMode_Click(object sender, EventArgs e)
        {
            EpModule modu = new EpModule();
            // Uses the same module code as the company info button, so the two share one tab:
            // opening one reselects the other's tab and renames it.
            modu.ModuleCode = ModuleCodes.CorporateProfileManage_Home;
            modu.AssemblyName_Form = "Alvorio.AppStart.dll";
            modu.FullClassName_Form = "ZaldaLio.ExeLib.Form.frmCaManage";
            modu.ModuleName = "CA管理";

            // Passes null args, unlike btnBuild_Click, which passes an empty array.
            OpenCustomForm(modu, null);

        }
        #endregion

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void DoLogout()
        {

        }
        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void ShowBuyVip()
        {

        }

        /// <summary>
        /// A Windows Forms timer, so this runs on the UI thread. timerNotice is enabled in
        /// InitializeComponent and starts counting as soon as the form is built.
        /// </summary>
        private void tmrMsgNotice_Tick(object sender, EventArgs e)
        {
            BindNoticeImg();
        }

        /// <summary>
        /// CheckNotice returns false in this base, so the plain icon stays until a subclass
        /// overrides it.
        /// </summary>
        public void BindNoticeImg()
        {
            if (CheckNotice())
                this.btnNotice.Image = Resources.notificationNew;
            else this.btnNotice.Image = Resources.notification;
        }
        /// <summary>
        /// Resets the icon without consulting CheckNotice.
        /// </summary>
        public void setNoticeRead()
        {
            this.btnNotice.Image = Resources.notification;
        }

        /// <summary>
        /// Subclasses return true when an unread notice exists.
        /// </summary>
        public virtual bool CheckNotice()
        {
            return false;
        }
        /// <summary>
        /// Wired to btnNotice's Click. Empty in this base.
        /// </summary>
        public virtual void BtnNotice_Click(Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void RefreshLogin()
        {

        }





        //移动 上一个
        private void btnLeft_MouseDown(Object sender, MouseEventArgs e)
        {
            // Holding a button scrolls 5 px at once and then again on every timer tick. Releasing
            // the button clears the action, so the timer keeps running but does nothing.
            if (timer == null)
                timer = new System.Threading.Timer(Execute, null, 20, 20);
            doActionGo += MoveLeft;
            // The first 5 px step happens at once, before the timer's next tick.
            MoveLeft();
        }
        private void btnLeft_MouseUp(Object sender, MouseEventArgs e)
        {
            doActionGo -= MoveLeft;
            // Setting this to null drops every queued action, including one added by the other
            // button.
            doActionGo = null;
        }
        /// <summary>
        /// Only scrolls while the list is shifted left, that is, while ListTop is negative.
        /// </summary>
        public void MoveLeft()
        {
            //移动到右侧
            if (tabBar.ListTop < 0)
                tabBar.ListTop += 5;
            ShowMoveButtons();
        }

        /// <summary>
        /// 切换
        /// </summary>
        private void btnRight_MouseDown(Object sender, MouseEventArgs e)
        {
            if (timer == null)
                timer = new System.Threading.Timer(Execute, null, 20, 20);
            // Same pattern as btnLeft_MouseDown. Both buttons share the one timer and the one
            // delegate.
            doActionGo += MoveRight;
            MoveRight();
        }
        private void btnRight_MouseUp(Object sender, MouseEventArgs e)
        {
            doActionGo -= MoveRight;
            doActionGo = null;
        }
        /// <summary>
        /// Has no bound of its own. ShowMoveButtons hides btnRight once the content's end is in
        /// view.
        /// </summary>
        public void MoveRight()
        {
            tabBar.ListTop -= 5;
            ShowMoveButtons();
        }

        #region 反复执行
        /// <summary>
        /// Runs on the timer's pool thread and hands the action to the UI thread.
        /// </summary>
        public void Execute(Object o)
        {
            // Copies the field first, so a MouseUp on the UI thread that nulls it between the
            // check and the call cannot cause an invoke on null. Invoke blocks this pool thread
            // until the move has run.
            Action act = doActionGo;
            if (act != null && this.IsHandleCreated && !this.IsDisposed)
                Invoke(act);
        }
        #endregion

        #region 显示左右按钮
        private void ShowMoveButtons()
        {
            // Reached from the pool-thread timer, so it re-enters itself on the UI thread.
            if (btnLeft.InvokeRequired)
            {
                SetButton set = new SetButton(ShowMoveButtons);
                Invoke(set);
            }
            else
            {
                // Guarded because an empty strip has no item 0 to copy the width from.
                if (tabBar.Items.Count > 0)
                    vShadeTab.Width = tabBar.Items[0].Width;
                // Example: strip 600 px, content 946, ListTop -252. The left button shows because
                // -252 < 0, and the right one shows because 600+252 = 852 < 946. pnlShade then
                // becomes the twin width plus 25.
                this.btnLeft.Visible = tabBar.ListTop < 0;
                // The right button shows while content remains past the strip's visible right
                // edge.
                this.btnRight.Visible = tabBar.Width - tabBar.ListTop < tabBar.ContentLength;
                vShadeTab.Visible = btnLeft.Visible || btnRight.Visible;
                // The shade panel collapses to zero width when no scrolling is possible.
                pnlShade.Width = (vShadeTab.Visible ? vShadeTab.Width : 0) + (vShadeTab.Visible ? btnLeft.Width : 0);
            }
        }
        #endregion

        #region 设置按钮移入移出样式
        /// <summary>
        /// 修改颜色
        /// </summary>
        private void Button_MouseEnter(Object sender, EventArgs e)
        {
            // Only an exact DSkinButton is recoloured. Subclasses of it are skipped by this type
            // check.
            if (sender.GetType() == typeof(DSkinButton))
            {
                (sender as DSkinButton).ForeColor = System.Drawing.Color.FromArgb(46, 108, 249);
            }
        }
        private void btnR_MouseLeave(Object sender, EventArgs e)
        {
            // Restores the designer's grey after the blue set by Button_MouseEnter.
            btnRight.ForeColor = System.Drawing.Color.FromArgb(182, 182, 182);
        }

        private void btnL_MouseLeave(Object sender, EventArgs e)
        {
            // Same grey reset for the left button.
            btnLeft.ForeColor = System.Drawing.Color.FromArgb(182, 182, 182);
        }
        #endregion

        /// <summary>
        /// tab标签滚轮滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabOct_MouseWheel(object sender, MouseEventArgs e)
        {
            // Only refreshes the buttons after a wheel event. ListTop is not changed here.
            ShowMoveButtons();
        }

        #region 窗体设计器生成的代码
        private System.ComponentModel.IContainer components;
        private DSkinPanel pnlTop;
        /// <summary>
        /// Public, so callers outside this form reach the strip and its items directly.
        /// </summary>
        public DSkinTabBar tabBar;
        protected DSkinTabControl mainTabControl;
        protected DSkinPanel panControlBox;
        private DSkinButton btnClose;
        private DSkinButton btnMin;
        private DSkinButton btnRestore;
        private DSkinPanel pnlMain;
        public DSkinButton btnSetting;
        public DSkinButton btnCAMode;
        private DSkinToolTip toolTip;
        private DSkinLabel lblLine;
        public DSkinButton btnNotice;
        /// <summary>
        /// Public, so subclasses can change its interval or stop it.
        /// </summary>
        public System.Windows.Forms.Timer timerNotice;
        /// <summary>
        /// Right-docked panel holding btnRight. Its width is taken off the strip when the tabs
        /// overflow.
        /// </summary>
        private DSkinPanel panMoveControl;
        private DSkinButton btnRight;
        /// <summary>
        /// Holds only the home twin. Its item 0 mirrors whether tabBar item 0 is selected.
        /// </summary>
        private DSkinTabBar vShadeTab;
        /// <summary>
        /// Left-docked container for vShadeTab and btnLeft, drawn over the strip's left edge.
        /// </summary>
        private DSkinPanel pnlShade;
        private DSkinButton btnLeft;
        /// <summary>
        /// A panel that fills the free part of the control box. It acts as a drag area for the
        /// borderless window.
        /// </summary>
        private DSkinPanel lblTitle;

        /// <summary>
        /// Disposes the container that owns toolTip and timerNotice, then the base form.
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
        /// Builds the layout. pnlTop at the top holds pnlShade, the right-docked panMoveControl and
        /// panControlBox, and tabBar. mainTabControl sits below it at y 37 and is linked to tabBar
        /// through its TabControl property. Every button handler is wired here, and timerNotice is
        /// started.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTabHomeBase));
            this.pnlTop = new DSkinPanel();
            this.pnlShade = new DSkinPanel();
            this.btnLeft = new DSkinButton();
            this.vShadeTab = new DSkinTabBar();
            this.panMoveControl = new DSkinPanel();
            this.btnRight = new DSkinButton();
            this.panControlBox = new DSkinPanel();
            this.lblTitle = new DSkinPanel();
            this.btnNotice = new DSkinButton();
            this.lblLine = new DSkinLabel();
            this.btnSetting = new DSkinButton();
            this.btnCAMode = new DSkinButton();
            this.btnMin = new DSkinButton();
            this.btnRestore = new DSkinButton();
            this.btnClose = new DSkinButton();
            this.tabBar = new DSkinTabBar();
            this.mainTabControl = new DSkinTabControl();
            this.pnlMain = new DSkinPanel();
            this.toolTip = new DSkinToolTip(this.components);
            this.timerNotice = new System.Windows.Forms.Timer(this.components);
            this.pnlTop.SuspendLayout();
            this.pnlShade.SuspendLayout();
            this.panMoveControl.SuspendLayout();
            this.panControlBox.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.FromArgb(205, 223, 234);
            this.pnlTop.Controls.Add(this.pnlShade);
            this.pnlTop.Controls.Add(this.panMoveControl);
            this.pnlTop.Controls.Add(this.panControlBox);
            this.pnlTop.Controls.Add(this.tabBar);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlTop.RightBottom")));
            this.pnlTop.Size = new System.Drawing.Size(1280, 38);
            this.pnlTop.TabIndex = 0;
            // 
            // pnlShade
            // 
            this.pnlShade.BackColor = System.Drawing.Color.Transparent;
            this.pnlShade.Controls.Add(this.btnLeft);
            this.pnlShade.Controls.Add(this.vShadeTab);
            this.pnlShade.Location = new System.Drawing.Point(0, 0);
            this.pnlShade.Name = "pnlShade";
            this.pnlShade.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlShade.RightBottom")));
            this.pnlShade.Size = new System.Drawing.Size(253, 38);
            this.pnlShade.TabIndex = 12;
            // 
            // btnLeft
            // 
            this.btnLeft.BackColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnLeft.BaseColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnLeft.Borders.BottomColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnLeft.Borders.LeftColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnLeft.ButtonBorderColor = System.Drawing.Color.Empty;
            this.btnLeft.ButtonBorderWidth = 1;
            this.btnLeft.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLeft.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnLeft.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnLeft.ForeColor = System.Drawing.Color.FromArgb(182, 182, 182);
            this.btnLeft.HoverColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.btnLeft.HoverImage = null;
            this.btnLeft.Location = new System.Drawing.Point(225, 0);
            this.btnLeft.Margin = new System.Windows.Forms.Padding(0);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.NormalImage = null;
            this.btnLeft.PressColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.btnLeft.PressedImage = null;
            this.btnLeft.Radius = 0;
            this.btnLeft.ShowButtonBorder = true;
            this.btnLeft.Size = new System.Drawing.Size(25, 38);
            this.btnLeft.TabIndex = 11;
            this.btnLeft.Text = "<";
            this.btnLeft.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnLeft.TextPadding = 0;
            this.toolTip.SetToolTip(this.btnLeft, "上一个");
            this.btnLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnLeft_MouseDown);
            this.btnLeft.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.btnLeft.MouseLeave += new System.EventHandler(this.btnL_MouseLeave);
            this.btnLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnLeft_MouseUp);
            // 
            // vShadeTab
            // 
            this.vShadeTab.BackColor = System.Drawing.Color.FromArgb(205, 223, 234);
            this.vShadeTab.Dock = System.Windows.Forms.DockStyle.Left;
            this.vShadeTab.EnabledLayoutContent = true;
            this.vShadeTab.Location = new System.Drawing.Point(0, 0);
            this.vShadeTab.Name = "vShadeTab";
            this.vShadeTab.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.vShadeTab.Size = new System.Drawing.Size(225, 38);
            this.vShadeTab.TabIndex = 10;
            this.vShadeTab.Text = "vShadeTab";
            this.vShadeTab.Visible = false;
            // 
            // panMoveControl
            // 
            this.panMoveControl.BackColor = System.Drawing.Color.Transparent;
            this.panMoveControl.Controls.Add(this.btnRight);
            this.panMoveControl.Dock = System.Windows.Forms.DockStyle.Right;
            this.panMoveControl.Location = new System.Drawing.Point(926, 0);
            this.panMoveControl.Margin = new System.Windows.Forms.Padding(0);
            this.panMoveControl.Name = "panMoveControl";
            this.panMoveControl.RightBottom = ((System.Drawing.Image)(resources.GetObject("panMoveControl.RightBottom")));
            this.panMoveControl.Size = new System.Drawing.Size(28, 38);
            this.panMoveControl.TabIndex = 9;
            // 
            // btnRight
            // 
            this.btnRight.BackColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnRight.BaseColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnRight.Borders.BottomColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnRight.ButtonBorderColor = System.Drawing.Color.Empty;
            this.btnRight.ButtonBorderWidth = 1;
            this.btnRight.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRight.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnRight.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnRight.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnRight.ForeColor = System.Drawing.Color.FromArgb(182, 182, 182);
            this.btnRight.HoverColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.btnRight.HoverImage = null;
            this.btnRight.Location = new System.Drawing.Point(0, 0);
            this.btnRight.Margin = new System.Windows.Forms.Padding(0);
            this.btnRight.Name = "btnRight";
            this.btnRight.NormalImage = null;
            this.btnRight.PressColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.btnRight.PressedImage = null;
            this.btnRight.Radius = 0;
            this.btnRight.ShowButtonBorder = true;
            this.btnRight.Size = new System.Drawing.Size(25, 38);
            this.btnRight.TabIndex = 4;
            this.btnRight.Text = ">";
            this.btnRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnRight.TextPadding = 0;
            this.toolTip.SetToolTip(this.btnRight, "下一个");
            this.btnRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnRight_MouseDown);
            this.btnRight.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.btnRight.MouseLeave += new System.EventHandler(this.btnR_MouseLeave);
            this.btnRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnRight_MouseUp);
            // 
            // panControlBox
            // 
            this.panControlBox.BackColor = System.Drawing.Color.Transparent;
            this.panControlBox.Controls.Add(this.lblTitle);
            this.panControlBox.Controls.Add(this.btnNotice);
            this.panControlBox.Controls.Add(this.lblLine);
            this.panControlBox.Controls.Add(this.btnSetting);
            this.panControlBox.Controls.Add(this.btnCAMode);
            this.panControlBox.Controls.Add(this.btnMin);
            this.panControlBox.Controls.Add(this.btnRestore);
            this.panControlBox.Controls.Add(this.btnClose);
            this.panControlBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.panControlBox.Location = new System.Drawing.Point(954, 0);
            this.panControlBox.Name = "panControlBox";
            this.panControlBox.RightBottom = ((System.Drawing.Image)(resources.GetObject("panControlBox.RightBottom")));
            this.panControlBox.Size = new System.Drawing.Size(326, 38);
            this.panControlBox.TabIndex = 1;
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.RightBottom = ((System.Drawing.Image)(resources.GetObject("lblTitle.RightBottom")));
            this.lblTitle.Size = new System.Drawing.Size(44, 38);
            this.lblTitle.TabIndex = 5;
            // 
            // btnNotice
            // 
            this.btnNotice.BaseColor = System.Drawing.Color.Transparent;
            this.btnNotice.ButtonBorderWidth = 1;
            this.btnNotice.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnNotice.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnNotice.HoverColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnNotice.HoverImage = null;
            this.btnNotice.Image = Resources.notification;
            this.btnNotice.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnNotice.Location = new System.Drawing.Point(44, 0);
            this.btnNotice.Name = "btnNotice";
            this.btnNotice.NormalImage = null;
            this.btnNotice.PressColor = System.Drawing.Color.Empty;
            this.btnNotice.PressedImage = null;
            this.btnNotice.Radius = 0;
            this.btnNotice.ShowButtonBorder = false;
            this.btnNotice.Size = new System.Drawing.Size(44, 38);
            this.btnNotice.TabIndex = 6;
            this.btnNotice.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnNotice.TextPadding = 0;
            this.toolTip.SetToolTip(this.btnNotice, "消息通知");
            this.btnNotice.Click += new System.EventHandler(this.BtnNotice_Click);
            // 
            // lblLine
            // 
            this.lblLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLine.BackColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.lblLine.Location = new System.Drawing.Point(176, 9);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(1, 19);
            this.lblLine.TabIndex = 2;
            // 
            // btnSetting
            // 
            this.btnSetting.BaseColor = System.Drawing.Color.Transparent;
            this.btnSetting.ButtonBorderWidth = 1;
            this.btnSetting.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSetting.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSetting.HoverColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnSetting.HoverImage = null;
            this.btnSetting.Image = Resources.setting_tab;
            this.btnSetting.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnSetting.Location = new System.Drawing.Point(88, 0);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.NormalImage = null;
            this.btnSetting.PressColor = System.Drawing.Color.Empty;
            this.btnSetting.PressedImage = null;
            this.btnSetting.Radius = 0;
            this.btnSetting.ShowButtonBorder = false;
            this.btnSetting.Size = new System.Drawing.Size(44, 38);
            this.btnSetting.TabIndex = 4;
            this.btnSetting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnSetting.TextPadding = 0;
            this.toolTip.SetToolTip(this.btnSetting, "企业建设");
            this.btnSetting.Click += new System.EventHandler(this.btnBuild_Click);
            // 
            // btnCAMode
            // 
            this.btnCAMode.BaseColor = System.Drawing.Color.Transparent;
            this.btnCAMode.ButtonBorderWidth = 1;
            this.btnCAMode.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCAMode.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCAMode.HoverColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnCAMode.HoverImage = null;
            this.btnCAMode.Image = Resources.camode;
            this.btnCAMode.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnCAMode.Location = new System.Drawing.Point(132, 0);
            this.btnCAMode.Name = "btnCAMode";
            this.btnCAMode.NormalImage = null;
            this.btnCAMode.PressColor = System.Drawing.Color.Empty;
            this.btnCAMode.PressedImage = null;
            this.btnCAMode.Radius = 0;
            this.btnCAMode.ShowButtonBorder = false;
            this.btnCAMode.Size = new System.Drawing.Size(44, 38);
            this.btnCAMode.TabIndex = 5;
            this.btnCAMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnCAMode.TextPadding = 0;
            this.toolTip.SetToolTip(this.btnCAMode, "CA管理");
            this.btnCAMode.Click += new System.EventHandler(this.btnCAMode_Click);
            // 
            // btnMin
            // 
            this.btnMin.BaseColor = System.Drawing.Color.Transparent;
            this.btnMin.ButtonBorderWidth = 1;
            this.btnMin.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnMin.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnMin.HoverColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnMin.HoverImage = null;
            this.btnMin.Image = Resources.min_tab;
            this.btnMin.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnMin.Location = new System.Drawing.Point(176, 0);
            this.btnMin.Name = "btnMin";
            this.btnMin.NormalImage = null;
            this.btnMin.PressColor = System.Drawing.Color.Empty;
            this.btnMin.PressedImage = null;
            this.btnMin.Radius = 0;
            this.btnMin.ShowButtonBorder = false;
            this.btnMin.Size = new System.Drawing.Size(50, 38);
            this.btnMin.TabIndex = 2;
            this.btnMin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnMin.TextPadding = 0;
            this.btnMin.Click += new System.EventHandler(this.btnMin_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.BaseColor = System.Drawing.Color.Transparent;
            this.btnRestore.ButtonBorderWidth = 1;
            this.btnRestore.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnRestore.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnRestore.HoverColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnRestore.HoverImage = null;
            this.btnRestore.Image = Resources.max_tab;
            this.btnRestore.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnRestore.Location = new System.Drawing.Point(226, 0);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.NormalImage = null;
            this.btnRestore.PressColor = System.Drawing.Color.Empty;
            this.btnRestore.PressedImage = null;
            this.btnRestore.Radius = 0;
            this.btnRestore.ShowButtonBorder = false;
            this.btnRestore.Size = new System.Drawing.Size(50, 38);
            this.btnRestore.TabIndex = 1;
            this.btnRestore.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnRestore.TextPadding = 0;
            this.btnRestore.Click += new System.EventHandler(this.btnReducemain_Click);
            // 
            // btnClose
            // 
            this.btnClose.BaseColor = System.Drawing.Color.Transparent;
            this.btnClose.ButtonBorderWidth = 1;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.HoverColor = System.Drawing.Color.FromArgb(239, 246, 251);
            this.btnClose.HoverImage = null;
            this.btnClose.Image = Resources.close_tab;
            this.btnClose.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnClose.Location = new System.Drawing.Point(276, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.NormalImage = null;
            this.btnClose.PressColor = System.Drawing.Color.Empty;
            this.btnClose.PressedImage = null;
            this.btnClose.Radius = 0;
            this.btnClose.ShowButtonBorder = false;
            this.btnClose.Size = new System.Drawing.Size(50, 38);
            this.btnClose.TabIndex = 0;
            this.btnClose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnClose.TextPadding = 0;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tabBar
            // 
            this.tabBar.EnabledLayoutContent = true;
            this.tabBar.Location = new System.Drawing.Point(0, 0);
            this.tabBar.Name = "tabBar";
            this.tabBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.tabBar.Size = new System.Drawing.Size(330, 43);
            this.tabBar.TabControl = this.mainTabControl;
            this.tabBar.TabIndex = 0;
            // 
            // mainTabControl
            // 
            this.mainTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainTabControl.BitmapCache = false;
            this.mainTabControl.DividingLineWidth = 0;
            this.mainTabControl.HoverBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(224, 224, 224)};
            this.mainTabControl.ImgSize = new System.Drawing.Size(10, 10);
            this.mainTabControl.ItemBackgroundImage = null;
            this.mainTabControl.ItemBackgroundImageHover = null;
            this.mainTabControl.ItemBackgroundImageSelected = null;
            this.mainTabControl.ItemSize = new System.Drawing.Size(1, 1);
            this.mainTabControl.Location = new System.Drawing.Point(0, 37);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.NormalBackColors = new System.Drawing.Color[0];
            this.mainTabControl.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.mainTabControl.SelectedBackColors = new System.Drawing.Color[] {
                System.Drawing.Color.White};
            this.mainTabControl.SelectedBottomLineColor = System.Drawing.Color.FromArgb(64, 158, 255);
            this.mainTabControl.SelectedBottomLineHeight = ((uint)(2u));
            this.mainTabControl.Size = new System.Drawing.Size(1280, 691);
            this.mainTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.mainTabControl.TabIndex = 1;
            this.mainTabControl.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.mainTabControl.UpdownBtnArrowPressColor = System.Drawing.Color.Transparent;
            this.mainTabControl.UpdownBtnBackColor = System.Drawing.Color.White;
            this.mainTabControl.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.Color.Transparent;
            this.pnlMain.Controls.Add(this.mainTabControl);
            this.pnlMain.Controls.Add(this.pnlTop);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlMain.RightBottom")));
            this.pnlMain.Size = new System.Drawing.Size(1280, 728);
            this.pnlMain.TabIndex = 2;
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.ImageSize = new System.Drawing.Size(24, 24);
            this.toolTip.InitialDelay = 500;
            this.toolTip.OwnerDraw = true;
            this.toolTip.ReshowDelay = 800;
            this.toolTip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // timerNotice
            // 
            this.timerNotice.Enabled = true;
            this.timerNotice.Interval = 86400000;
            this.timerNotice.Tick += new System.EventHandler(this.tmrMsgNotice_Tick);
            // 
            // frmTabHomeBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BorderColor = System.Drawing.Color.FromArgb(205, 223, 234);
            this.CaptionHeight = 4;
            this.ClientSize = new System.Drawing.Size(1280, 728);
            this.ControlBox = false;
            this.Controls.Add(this.pnlMain);
            this.DragChangeBackImage = false;
            this.DrawIcon = false;
            this.MinimumSize = new System.Drawing.Size(1200, 700);
            this.Name = "frmTabHomeBase";
            this.Padding = new System.Windows.Forms.Padding(-4);
            this.ShadowColor = System.Drawing.Color.DimGray;
            this.ShadowWidth = 12;
            this.ShowShadow = true;
            this.Text = "";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTabHomeBase_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmTabHomeBase_FormClosed);
            this.SizeChanged += new System.EventHandler(this.frmTabHomeBase_SizeChanged);
            this.pnlTop.ResumeLayout(false);
            this.pnlShade.ResumeLayout(false);
            this.panMoveControl.ResumeLayout(false);
            this.panControlBox.ResumeLayout(false);
            this.panControlBox.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Members 026's frmHomeTab overrides (another version of this base)
        // Plain behaviour: the base's contact button (below) does nothing, and it has no login panel
        // or home desk of its own.
        public virtual void btnContact_Click(object sender, EventArgs e) { }
        /// <summary>
        /// Ignores both arguments and only calls ShowMaskLayer.
        /// </summary>
        public virtual void ShowLoadingMaskLayer(bool HideProcess = false, string Message = "") { ShowMaskLayer(); }
        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void ShowExchangeVIPForm() { }
        /// <summary>
        /// Empty hook. Subclasses that have a home desk control enable or disable it here.
        /// </summary>
        public virtual void SetHomeDeskCtlEnabled(bool enable) { }
        /// <summary>
        /// Empty hook. The login control passed in is not used in this base.
        /// </summary>
        public virtual void LoadLoginTop(DSkinUserControl ctlLogin) { }
        #endregion

        #region Controls 026's frmHomeTab names as another version of this base does
        /// <summary>
        /// Read-only aliases over the designer fields, so subclasses can use these names for the
        /// same controls.
        /// </summary>
        protected DSkinPanel panTop { get { return pnlTop; } }
        protected DSkinButton btnMax { get { return btnRestore; } }
        protected DSkinButton btnMoveLeft { get { return btnLeft; } }
        protected DSkinButton btnMoveRight { get { return btnRight; } }

        /// <summary>
        /// Backing field for btnContact. It stays null until the property is first read.
        /// </summary>
        private DSkinButton contactButton;
        /// <summary>The top bar's contact button, hidden until a window shows it; a click is btnContact_Click.</summary>
        protected DSkinButton btnContact
        {
            get
            {
                // Created on first read and added to panControlBox. Being docked right, it stacks
                // with the other right-docked buttons there.
                if (contactButton == null)
                {
                    contactButton = new DSkinButton { Name = "btnContact", Text = "联系我们", Visible = false, Dock = DockStyle.Right, Width = 70 };
                    // Hooked once, at creation, so the virtual handler runs once per click.
                    contactButton.Click += btnContact_Click;
                    panControlBox.Controls.Add(contactButton);
                }
                return contactButton;
            }
        }

        /// <summary>The auto-save timer's tick: saves the project (AutoSaveProject(true)) off the window's thread.</summary>
        protected void timerAutoSave_Tick(object sender, EventArgs e)
        {
            // Every tick starts a new background thread with true as its start argument.
            // Background threads do not keep the process alive.
            new Thread(AutoSaveProject) { IsBackground = true }.Start(true);
        }
        #endregion

        #region Opening a form in a tab, as 026's frmHomeTab asks its base (it has no OpenFormInTab of its own)
        /// <summary>
        /// Shows the form on a tab page of its own, named by the menu code (CloseTabPage finds and
        /// removes the page by that name), and selects it.
        /// </summary>
        public override void OpenFormInTab(Form _f, string menuText)
        {
            // The page Name is the key that CloseTabPage passes to RemoveByKey. The page caption
            // copies the form's Text.
            DSkinTabPage page = new DSkinTabPage { Name = menuText, Text = _f.Text };
            // A form must stop being top-level before it can be added as a child control.
            _f.TopLevel = false;
            _f.FormBorderStyle = FormBorderStyle.None;
            _f.Dock = DockStyle.Fill;
            // The form fills the page and has no border, so the page's own frame is the only one
            // shown.
            page.Controls.Add(_f);
            mainTabControl.TabPages.Add(page);
            // The page is selected before Show, so the form first appears on the visible page.
            mainTabControl.SelectedTab = page;
            _f.Show();
        }
        #endregion
    }
}
