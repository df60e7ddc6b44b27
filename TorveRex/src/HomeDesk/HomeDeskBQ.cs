/*
 * Hosts a home screen with a left column of menu tiles and a middle area that shows a home desk
 * control. On load it first builds the tiles from the module list in the menu bar XML, keeping
 * only modules whose type is "菜单", then creates or reuses the home desk and places it in the
 * middle panel. A tile click stores the chosen module, may write an access log, re-highlights the
 * tiles and passes the module to the parent form. ParentForm and TBContext must be assigned before
 * Load fires, because both loading steps dereference them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZaldaLio.Common;
using System.Xml;
using TorveRex.Bizlogic.@global;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.BaseForm;
using TorveRex.Pro.Component;
using DSkin;
using System.Reflection;
using TorveRex.Pro.Base;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;

namespace TorveRex.HomeDesk
{
    public class HomeDeskBQ : DSkin.Controls.DSkinUserControl
    {
        private System.ComponentModel.IContainer components;
        public DSkin.Controls.DSkinPanel pnlMid;
        protected DSkin.Controls.DSkinToolTip dSkinToolTip1;
        protected DSkin.Controls.DSkinFlowLayoutPanel pnlLeft;

         #region 初始化信息
        public HomeDeskBQ()
        {
            InitializeComponent();          
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDeskBQ));
            this.pnlMid = new DSkin.Controls.DSkinPanel();
            this.pnlLeft = new DSkin.Controls.DSkinFlowLayoutPanel();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.SuspendLayout();
            // 
            // pnlMid
            // 
            this.pnlMid.BackColor = System.Drawing.Color.FromArgb(228, 236, 244);
            this.pnlMid.Borders.AllWidth = 0;
            this.pnlMid.Borders.BottomWidth = 0;
            this.pnlMid.Borders.LeftWidth = 0;
            this.pnlMid.Borders.RightWidth = 0;
            this.pnlMid.Borders.TopWidth = 0;
            this.pnlMid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMid.Location = new System.Drawing.Point(80, 0);
            this.pnlMid.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMid.Name = "pnlMid";
            this.pnlMid.Padding = new System.Windows.Forms.Padding(15);
            this.pnlMid.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlMid.RightBottom")));
            this.pnlMid.Size = new System.Drawing.Size(1027, 718);
            this.pnlMid.TabIndex = 5;
            // 
            // pnlLeft
            // 
            this.pnlLeft.BackColor = System.Drawing.Color.FromArgb(237, 243, 249);
            this.pnlLeft.BitmapCache = false;
            this.pnlLeft.Borders.AllWidth = 0;
            this.pnlLeft.Borders.BottomWidth = 0;
            this.pnlLeft.Borders.LeftWidth = 0;
            this.pnlLeft.Borders.RightWidth = 0;
            this.pnlLeft.Borders.TopWidth = 0;
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.DuiBackgroundRender.BorderWidth = 0;
            this.pnlLeft.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.RightBottom = ((System.Drawing.Image)(resources.GetObject("pnlLeft.RightBottom")));
            this.pnlLeft.Size = new System.Drawing.Size(80, 718);
            this.pnlLeft.TabIndex = 6;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // HomeDeskBQ
            // 
            this.BackColor = System.Drawing.Color.FromArgb(237, 243, 249);
            this.Borders.AllWidth = 0;
            this.Borders.BottomWidth = 0;
            this.Borders.LeftWidth = 0;
            this.Borders.RightWidth = 0;
            this.Borders.TopWidth = 0;
            this.Controls.Add(this.pnlMid);
            this.Controls.Add(this.pnlLeft);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HomeDeskBQ";
            this.Size = new System.Drawing.Size(1107, 718);
            this.Load += new System.EventHandler(this.HomeDeskCtl_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Backing fields for the properties below, which add no logic of their own.
        /// </summary>
        frmHomeTab _parentForm;
        TorveRex.Bizlogic.TBContext _TBContext;
        EpModule _selectModuleInfo;
        
        public frmHomeTab ParentForm
        {
            get
            {
                return _parentForm;
            }
            set
            {
                _parentForm = value;
            }
        }

        public TorveRex.Bizlogic.TBContext TBContext
        {
            get { return _TBContext; }
            set { _TBContext = value; }
        }

        public EpModule selectModuleInfo
        {
            get { return _selectModuleInfo; }
            set { _selectModuleInfo = value; }
        }
         /// <summary>
         /// 主页面
         /// </summary>
        public dynamic HomeDesk;
        #endregion

        #region 加载

        /// <summary>
        /// 初始化加载信息
        /// </summary>
        protected virtual void HomeDeskCtl_Load(object sender, EventArgs e)
        {
            // The middle panel is loaded even when LoadLeftPanel hides the left column and returns
            // early.
            this.LoadLeftPanel();
            this.LoadMidPanel();
        }
        #endregion



        #region 载入左侧按钮
        /// <summary>
        /// 载入左侧的功能菜单
        /// </summary>
        //默认使用资源文件中的菜单xml字符串
        public virtual void LoadLeftPanel()
        {
            // With a markdown home desk theme the left column is hidden and no tiles are built.
            if (TBContext.ThemeConfig.HomeDesk.Type == "markdown")
            {
                pnlLeft.Visible = false;
                return;
            }
            // Clearing first lets the method be called again without duplicating tiles.
            if (pnlLeft.Controls.Count > 0)
            {
                pnlLeft.Controls.Clear();
            }
            //获取menubar.xml配置信息
            XmlNodeList moduleNodes = ZaldaLio.Common.ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("ModuleList/Module");
            // The index only grows for menu-type modules, so the first menu module is the one
            // preselected. For example, with nodes [group, menu A, menu B], A gets index 1 and is
            // selected even though it is the second node.
            int index = 1;
            foreach (XmlNode node in moduleNodes)
            {
                EpModule module = this.ParentForm.parseXmlNode2EpModule(node);
                if (module.ModuleType == "菜单")
                {
                    OneFuctionItem1T7 item = new OneFuctionItem1T7();
                    // All three parts of a tile share the module Tag and the click handler, so a
                    // click anywhere on the tile resolves to the same module.
                    item.pnlContent.Tag = item.picFunIcon.Tag = item.lblFunName.Tag = module;
                    item.FunName = module.ModuleName;
                    dSkinToolTip1.SetToolTip(item.lblFunName, module.ModuleName);
                    item.ToolTip = module.ToolTip;
                    item.IconAssemblyName = module.AssemblyName_Icon;
                    item.IconResourceName = module.ResourceName_Icon;
                    item.HoverIconAssemblyName = module.AssemblyName_HoverIcon;
                    item.HoverIconResourceName = module.ResourceName_HoverIcon;
                    item.pnlContent.MouseClick += Item_MouseClick;
                    item.picFunIcon.MouseClick += Item_MouseClick;
                    item.lblFunName.MouseClick += Item_MouseClick;
                    item.Margin = new Padding(0, 0, 0, 0);
                    //首菜单默认选中
                    item.IfSelect = index == 1 ? true : false;
                    pnlLeft.Controls.Add(item);
                    index++;
                }
            }
        }
        #endregion
        #region 载入主页
        public void LoadMidPanel()
        {
            // The home desk is created once and cached, so later calls only re-attach the same
            // instance.
            if (this.HomeDesk == null)
            {
                if (TBContext.ThemeTypelst.ContainsKey(TBCConstParams.Key_THEME_HOME_DESK))
                {
                    // A home desk type registered in the theme takes priority and also sets the
                    // panel background. Otherwise the default type is obtained from TBContext.
                    this.HomeDesk = System.Activator.CreateInstance(TBContext.ThemeTypelst[TBCConstParams.Key_THEME_HOME_DESK]) as HomeDeskCtlBase;
                    this.pnlMid.BackColor = TorveRex.Bizlogic.ComFunction.GetThemeConfigColor(TBContext.ThemeConfig.HomeDesk.NormalBackColor);
                }
                else
                {
                    this.HomeDesk = TBContext.GetExtType<HomeDeskCtlT7>();
                }
                // HomeDesk is dynamic, so these members are bound at run time.
                this.HomeDesk.parentForm = this.ParentForm;
                this.HomeDesk.tBContext = this.TBContext;
                this.HomeDesk.Dock = DockStyle.Fill;
            }
            this.pnlMid.Controls.Clear();
            this.pnlMid.Controls.Add(this.HomeDesk);
        }

        /// <summary>
        /// Only detaches the control and keeps the HomeDesk reference, so a later LoadMidPanel
        /// re-adds the same instance.
        /// </summary>
        public void DisposeHomeDesk()
        {
            this.pnlMid.Controls.Clear();
        }

        #endregion

        #region 载入事件
        protected void Item_MouseClick(object sender, MouseEventArgs e)
        {
            Control ctl = (Control)sender;
            // The Tag holds the EpModule attached in LoadLeftPanel.
            selectModuleInfo = (EpModule)ctl.Tag;
            List<PrefectureApplication> appList = new List<PrefectureApplication>();
            if (TBContext.PrefectureInfo != null && TBContext.PrefectureInfo.applicationlist != null)
            {
                // A log entry is written only when exactly one application number matches
                // RelateCode. Zero or several matches write nothing.
                appList = TBContext.PrefectureInfo.applicationlist.FindAll(p => p.applicationno.Equals(selectModuleInfo.RelateCode));
                if (appList.Count == 1)
                {
                    new TorveRex.Bizlogic.Helper.AccessLogHelper().AddFuncLog(appList[0].applicationguid);
                }
            }
            // Selection is matched by display name, so every tile whose FunName equals the clicked
            // module's name is highlighted.
            foreach (Control item in pnlLeft.Controls)
            {
                if (item.GetType() == typeof(TorveRex.Pro.Component.OneFuctionItem1T7))
                {
                    (item as TorveRex.Pro.Component.OneFuctionItem1T7).IfSelect = (item as TorveRex.Pro.Component.OneFuctionItem1T7).FunName == selectModuleInfo.ModuleName ? true : false;
                }
            }
            // Navigation is handed to the parent form after the highlight has been updated.
            this.ParentForm.DoItemClick((EpModule)ctl.Tag);
        }

        #endregion
    }
}
