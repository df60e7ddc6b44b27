/*
 * Builds a home screen with a web or picture banner on top and, below it, a centred row of
 * function buttons above a footer line with logo, version text and contact text. The constructor
 * lays out the controls and loads the banner. The Load handler fills the footer from settings and
 * the optional tBContext, then builds buttons from the embedded menu XML, with each node parsed
 * into an EpModule by parentForm. Every clickable part of a button keeps its EpModule in Tag, and
 * a click hands that module back to parentForm. A resize first recomputes the banner height, then
 * chooses the large or the small button size and re-centres the row.
 */
using DSkin.Common;
using DSkin.DirectUI;
using AlvorioCtlDSkin;
using TorveRex.Bizlogic.@global;
using TorveRex.Pro;
using TorveRex.Pro.Component;
using TorveRex.Properties;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Alvorio.CtlSkin;
using DSkin;
using DSkin.Controls;
using System.Xml;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;

namespace TorveRex.HomeDesk
{
    /// <summary>
    /// desc:工具首页
    /// </summary>
    public partial class HomeDeskCtl : DSkin.Controls.DSkinUserControl
    {
        /// <summary>
        /// Layout tree: pnlBottom fills the space under pnlLbt and holds the button row
        /// flowPnlFunctions plus pnlBottomDown, which is docked at its bottom and holds the
        /// auto-sized footer fpnlSoftInfo.
        /// </summary>
        private DSkin.Controls.DSkinPanel pnlBottom;
        private DSkin.Controls.DSkinFlowLayoutPanel flowPnlFunctions;
        private DSkin.Controls.DSkinPanel pnlLbt;
        /// <summary>
        /// Wraps the WebBrowser so it can sit inside the skinned banner panel; LoadLbt hides it
        /// when there is no network.
        /// </summary>
        private DSkin.Controls.ControlHost controlHost;
        private DSkin.Controls.DSkinToolTip dSkinToolTip1;
        private System.ComponentModel.IContainer components;
        private DSkin.Controls.DSkinPanel pnlBottomDown;
        private DSkin.Controls.DSkinFlowLayoutPanel fpnlSoftInfo;
        /// <summary>
        /// Its visibility is set in the Load handler from the WindowImg setting.
        /// </summary>
        public DSkin.Controls.DSkinPictureBox picLogo;
        private DSkin.Controls.DSkinLabel lblVersion;
        private DSkin.Controls.DSkinLabel lblContactInfo;
        private System.Windows.Forms.WebBrowser webBrowser;
        #region 属性
        /// <summary>
        /// Created only by LoadLbt in offline mode; otherwise it stays null.
        /// </summary>
        private DSkin.Controls.DSkinPictureBox picDesk;
        private frmHomePro dj;

        /// <summary>
        /// Must be assigned before the Load handler runs, because LoadFunctionList and both click
        /// handlers use it with no null check.
        /// </summary>
        public frmHomePro parentForm
        {
            get { return dj; }
            set { dj = value; }
        }
        private TorveRex.Bizlogic.TBContext dk;

        /// <summary>
        /// Optional; the Load handler and LoadSoftInfo check for null and fall back to a reduced
        /// footer.
        /// </summary>
        public TorveRex.Bizlogic.TBContext tBContext
        {
            get { return dk; }
            set { dk = value; }
        }

        public bool ifShowLogo = false;

        /// <summary>
        /// There are two button layouts, large at 230x300 with a 25 px gap and small at 190x260
        /// with a 15 px gap; ResetFunsList picks between them.
        /// </summary>
        private int btnMinMargin = 15;
        private int btnMaxMargin = 25;
        private int btnMinWidth = 190;//一列按钮的宽度
        private int btnMinHeight = 260;//一列按钮的高度

        private int btnMaxWidth = 230;//二列按钮的宽度
        private int btnMaxHeight = 300;//二列按钮的高度

        /// <summary>
        /// A two-slot button counts once, and only when it is actually added; ResetFunsList uses
        /// this count to find the last button.
        /// </summary>
        private int funsCount = 0;//功能按钮个数
        /// <summary>
        /// This is the sum of each button's width plus its right margin. A value of 0 means no
        /// buttons, and ResetFunsList then returns early.
        /// </summary>
        private int sumFunsWidth = 0;//功能按钮总宽度
        #endregion

        /// <summary>
        /// Only the banner loads here, because properties cannot be set yet; the buttons and footer
        /// wait for the Load event.
        /// </summary>
        public HomeDeskCtl()
        {
            InitializeComponent();
            LoadLbt();
        }

        /// <summary>
        /// pnlBottom is added before pnlLbt, so the Top-docked banner is laid out first and the
        /// Fill panel takes the remaining height. The Load and SizeChanged handlers and the
        /// browser's NewWindow handler are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDeskCtl));

            this.pnlBottom = new DSkin.Controls.DSkinPanel();
            this.pnlBottomDown = new DSkin.Controls.DSkinPanel();
            this.fpnlSoftInfo = new DSkin.Controls.DSkinFlowLayoutPanel();
            this.picLogo = new DSkin.Controls.DSkinPictureBox();
            this.lblVersion = new DSkin.Controls.DSkinLabel();
            this.lblContactInfo = new DSkin.Controls.DSkinLabel();
            this.flowPnlFunctions = new DSkin.Controls.DSkinFlowLayoutPanel();
            this.pnlLbt = new DSkin.Controls.DSkinPanel();
            this.controlHost = new DSkin.Controls.ControlHost();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.pnlBottom.SuspendLayout();
            this.pnlBottomDown.SuspendLayout();
            this.fpnlSoftInfo.SuspendLayout();
            this.pnlLbt.SuspendLayout();
            this.controlHost.SuspendLayout();
            this.SuspendLayout();

            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.FromArgb(241, 243, 247);

            this.pnlBottom.Controls.Add(this.pnlBottomDown);
            this.pnlBottom.Controls.Add(this.flowPnlFunctions);

            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBottom.Location = new System.Drawing.Point(0, 320);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBottom.MinimumSize = new System.Drawing.Size(0, 304);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.RightBottom = (System.Drawing.Image)(resources.GetObject("pnlBottom.RightBottom"));
            this.pnlBottom.Size = new System.Drawing.Size(1107, 407);
            this.pnlBottom.TabIndex = 3;
            // 
            // pnlBottomDown
            // 
            this.pnlBottomDown.BackColor = System.Drawing.Color.Transparent;

            this.pnlBottomDown.Controls.Add(this.fpnlSoftInfo);
            this.pnlBottomDown.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomDown.Location = new System.Drawing.Point(0, 377);
            this.pnlBottomDown.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBottomDown.Name = "pnlBottomDown";
            this.pnlBottomDown.RightBottom = (System.Drawing.Image)(resources.GetObject("pnlBottomDown.RightBottom"));
            this.pnlBottomDown.Size = new System.Drawing.Size(1107, 30);
            this.pnlBottomDown.TabIndex = 3;
            // 
            // fpnlSoftInfo
            // 
            this.fpnlSoftInfo.Anchor = AnchorStyles.None;
            this.fpnlSoftInfo.AutoSize = true;
            this.fpnlSoftInfo.BackColor = System.Drawing.Color.Transparent;
            this.fpnlSoftInfo.BitmapCache = false;

            this.fpnlSoftInfo.Controls.Add(this.picLogo);
            this.fpnlSoftInfo.Controls.Add(this.lblVersion);
            this.fpnlSoftInfo.Controls.Add(this.lblContactInfo);

            this.fpnlSoftInfo.Location = new System.Drawing.Point(466, 3);
            this.fpnlSoftInfo.Name = "fpnlSoftInfo";
            this.fpnlSoftInfo.RightBottom = (System.Drawing.Image)(resources.GetObject("fpnlSoftInfo.RightBottom"));
            this.fpnlSoftInfo.Size = new System.Drawing.Size(175, 25);
            this.fpnlSoftInfo.TabIndex = 3;
            // 
            // picLogo
            // 
            this.picLogo.BackgroundImage = global::TorveRex.Properties.Resources.deskLogo;
            this.picLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.picLogo.Image = null;
            this.picLogo.Images = null;
            this.picLogo.Location = new System.Drawing.Point(0, 5);
            this.picLogo.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(49, 17);
            this.picLogo.TabIndex = 30;
            // 
            // lblVersion
            // 
            this.lblVersion.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblVersion.ForeColor = System.Drawing.Color.FromArgb(160, 180, 219);
            this.lblVersion.Location = new System.Drawing.Point(59, 6);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(10, 6, 1, 3);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(2, 14);
            this.lblVersion.TabIndex = 29;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblContactInfo
            // 
            this.lblContactInfo.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblContactInfo.ForeColor = System.Drawing.Color.FromArgb(160, 180, 219);
            this.lblContactInfo.Location = new System.Drawing.Point(72, 6);
            this.lblContactInfo.Margin = new System.Windows.Forms.Padding(10, 6, 1, 3);
            this.lblContactInfo.Name = "lblContactInfo";
            this.lblContactInfo.Size = new System.Drawing.Size(2, 14);
            this.lblContactInfo.TabIndex = 31;
            this.lblContactInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // flowPnlFunctions
            // 
            this.flowPnlFunctions.BackColor = System.Drawing.Color.Transparent;
            this.flowPnlFunctions.BitmapCache = false;
            this.flowPnlFunctions.Location = new System.Drawing.Point(25, 14);
            this.flowPnlFunctions.Margin = new System.Windows.Forms.Padding(0);
            this.flowPnlFunctions.Name = "flowPnlFunctions";
            this.flowPnlFunctions.RightBottom = (System.Drawing.Image)(resources.GetObject("flowPnlFunctions.RightBottom"));
            this.flowPnlFunctions.Size = new System.Drawing.Size(1057, 350);
            this.flowPnlFunctions.TabIndex = 1;


            // 展示网页
            this.pnlLbt.BackColor = System.Drawing.Color.Transparent;
            this.pnlLbt.Controls.Add(this.controlHost);
            this.pnlLbt.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLbt.Location = new System.Drawing.Point(0, 0);
            this.pnlLbt.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLbt.Name = "pnlLbt";
            this.pnlLbt.RightBottom = (System.Drawing.Image)(resources.GetObject("pnlLbt.RightBottom"));
            this.pnlLbt.Size = new System.Drawing.Size(1107, 320);
            this.pnlLbt.TabIndex = 2;


            // 
            // controlHost
            // 
            this.controlHost.Controls.Add(this.webBrowser);
            this.controlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlHost.Location = new System.Drawing.Point(0, 0);
            this.controlHost.Name = "controlHost";
            this.controlHost.Size = new System.Drawing.Size(1107, 320);
            this.controlHost.TabIndex = 0;
            this.controlHost.Text = "controlHost";
            this.controlHost.TransparencyKey = System.Drawing.Color.Empty;
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(1107, 320);
            this.webBrowser.TabIndex = 0;
            this.webBrowser.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser_NewWindow);
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // HomeDesk
            // 
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlLbt);
            this.Name = "HomeDesk";
            this.Size = new System.Drawing.Size(1107, 727);
            this.Load += new System.EventHandler(this.HomeDeskCtl_Load);
            this.SizeChanged += new System.EventHandler(this.HomeDeskCtl_SizeChanged);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottomDown.ResumeLayout(false);
            this.pnlBottomDown.PerformLayout();
            this.fpnlSoftInfo.ResumeLayout(false);
            this.fpnlSoftInfo.PerformLayout();
            this.pnlLbt.ResumeLayout(false);
            this.controlHost.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs when the control first loads, after the host has had the chance to set parentForm
        /// and tBContext.
        /// </summary>
        private void HomeDeskCtl_Load(object sender, EventArgs e)
        {
            // The logo is shown only when the WindowImg setting has a value.
            picLogo.Visible = string.IsNullOrEmpty(AppSetting.ConfigGetValue("WindowImg")) ? false : true;

            // The footer is centred inside this call using its width at that moment.
            LoadSoftInfo();

            // This throws if parentForm has not been set yet.
            LoadFunctionList();

            //厂家信息
            if (tBContext != null) lblContactInfo.Text = tBContext.BasicDB.HomeDeskExtInfo;
        }

        /// <summary>
        /// 加载软件信息
        /// </summary>
        private void LoadSoftInfo()
        {
            // 加载软件名称和版本
            string title = "";
            // Without a context the title stays empty, so only the repository line below can
            // appear.
            if (tBContext != null)
            {
                // When ChageFormBasicInfo returns true it has already filled the version label.
                // The label text and the centring below are then skipped.
                if (tBContext.ChageFormBasicInfo(lblVersion))
                {
                    return;
                }

                // A non-empty title from ChangeTitle replaces the default built below.
                title = tBContext.ChangeTitle();//修改标题
                // This is the default title built from project name, the area title resource and
                // the version number. It is used only when ChangeTitle returns nothing.
                if (string.IsNullOrEmpty(title))
                {
                    // The parts are joined directly: "-" separates the project name from the area
                    // title resource, and the version follows the resource text with no separator.
                    title = title + tBContext.BasicDB.ProjectName + "-" +
                        ResourceCulture.GetString(tBContext.BasicDB.AreaAliasName + "-Title")
                        + BasicDB.Instance.BanBenHao;
                }

                //单位名称
                string dwmc = ComFunction.GetCompanyName();
                // The company name, when present, goes on its own second line followed by the
                // suffix 专用.
                if (!string.IsNullOrEmpty(dwmc))
                {
                    title = title + "\r\n" + dwmc + "专用";
                }
            }

            // 是否是内部资源文件
            string path = ComFunction.GetRepositoryFile();
            // The repository path is appended even without a context. With no context, the label
            // can then show only this line.
            if (!string.IsNullOrEmpty(path))
            {
                // Added as one more line after the title.
                title = title + "\r\nApp:" + path + "]";
            }

            // After this the footer is centred on this control's width with its Y kept. Example:
            // width 1107 and footer width 175 give x = 553 - 87 = 466, the designer's position.
            this.lblVersion.Text = title;
            // 重置位置
            this.fpnlSoftInfo.Location = new Point((this.Width / 2 - this.fpnlSoftInfo.Width / 2), this.fpnlSoftInfo.Location.Y);
        }

        /// <summary>
        /// This runs from the constructor, before the parent form or context can be assigned, so it
        /// uses BasicDB.Instance. Offline, a stretched default picture replaces the hidden browser
        /// host.
        /// </summary>
        public void LoadLbt()
        {
            // The connection is checked only once, at construction, so a later change in
            // connectivity does not switch the banner mode.
            bool includeNoneZero = ComFunction.IsNetConnect();
            if (!includeNoneZero)
            {
                // The picture is added to pnlLbt next to the hidden host instead of replacing it.
                this.picDesk = new DSkin.Controls.DSkinPictureBox();
                this.picDesk.BackgroundImageLayout = ImageLayout.Stretch;
                this.picDesk.BackgroundImage = Resources.deskDefalut;
                this.picDesk.Dock = DockStyle.Fill;
                this.pnlLbt.Controls.Add(this.picDesk);
                this.controlHost.Visible = false;
                return;
            }
            this.controlHost.Visible = true;
            // The banner URL comes from the global BasicDB instance, because tBContext is not yet
            // set here.
            string newPhotoCloc = BasicDB.Instance.AdvancedRollImagePath;
            // This keeps script error dialogs from the banner page from reaching the user.
            this.webBrowser.ScriptErrorsSuppressed = true;
            // Navigation is asynchronous, so the constructor returns before the page loads.
            this.webBrowser.Navigate(newPhotoCloc);
        }

        /// <summary>
        /// 主页按钮
        /// </summary>
        public void LoadFunctionList()
        {
            // Counters are reset and old buttons are cleared so that reloading does not add
            // duplicates. Handlers on the removed items go with them.
            funsCount = 0;

            if (flowPnlFunctions.Controls.Count > 0)
            {
                flowPnlFunctions.Controls.Clear();
            }

            //获取功能列表信息
            XmlNodeList menuList = ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("/AlvorioToolMenuBar/menuitems/menuitem");

            // itemUp and itemDown keep a half-built two-slot button across loop iterations until
            // its Down entry arrives.
            sumFunsWidth = 0;
            TwoFuctionItem itemUp = null;
            TwoFuctionItem_Down itemDown = null;
            // Each menuitem node becomes at most one slot; nodes whose ButtonType matches none of
            // the three values below add nothing.
            foreach (XmlNode module in menuList)
            {

                // parentForm must already be assigned before buttons load. Every menu node is
                // parsed through it.
                EpModule epModule = parentForm.parseXmlNode2EpModule(module);

                // A one-icon button is complete in a single node, so it is added straight away.
                if (epModule.ButtonType == "OneIcon")
                {
                    var item = new OneFuctionItem();
                    // Every clickable part carries the module in its Tag, because Item_MouseClick
                    // casts Tag back to EpModule.
                    item.pnlContent.Tag = item.picFunIcon.Tag = item.lblFunName.Tag = item.lblFunIntro.Tag = epModule;
                    // Icon and labels come from the item's own properties, which take the assembly
                    // and resource names rather than a loaded image.
                    item.FunName = epModule.ModuleName;
                    dSkinToolTip1.SetToolTip(item.lblFunName, epModule.ModuleName);
                    item.ToolTip = epModule.ToolTip;
                    item.IconAssemblyName = epModule.AssemblyName_Icon;
                    item.IconResourceName = epModule.ResourceName_Icon;
                    // The VIP badge shows only when IfVIP is set and HideVipIcon is not.
                    item.ifVip = epModule.IfVIP && !epModule.HideVipIcon ? true : false;
                    item.ifUnLine = epModule.IfUnLine ? true : false;
                    item.Introduce = epModule.Introduce;
                    if (epModule.IfIntroduce)
                    {
                        // The intro button carries the intro text rather than the module, and
                        // btnIntro_MouseClick reads it back with ToString.
                        item.btnIntro.Tag = epModule.Introduce;
                        item.btnIntro.MouseClick += btnIntro_MouseClick;
                    }
                    // Every button starts at the large size; ResetFunsList later shrinks it if the
                    // space is too small.
                    item.Width = btnMaxWidth;
                    item.Height = btnMaxHeight;
                    item.Margin = new Padding(0, 0, btnMaxMargin, 0);
                    // All four parts share one handler, so a click anywhere on the button opens
                    // the same module.
                    item.pnlContent.MouseClick += Item_MouseClick;
                    item.picFunIcon.MouseClick += Item_MouseClick;
                    item.lblFunName.MouseClick += Item_MouseClick;
                    item.lblFunIntro.MouseClick += Item_MouseClick;
                    flowPnlFunctions.Controls.Add(item);
                    // Example: after three one-icon buttons, sumFunsWidth is 3 * (230 + 25) = 765.
                    funsCount++;
                    sumFunsWidth = sumFunsWidth + item.Width + item.Margin.Right;
                }
                else if (epModule.ButtonType == "TwoIcon")
                {
                    // An Up entry always starts a new TwoFuctionItem and drops any pair that is
                    // still incomplete.
                    if (epModule.Location == "Up")
                    {
                        itemUp = new TwoFuctionItem();
                        // The intro label text and intro button are set only when IfIntroduce is
                        // true; otherwise they keep their defaults.
                        itemUp.pnlUp.Tag = itemUp.picFunIconUp.Tag = itemUp.lblFunNameUp.Tag = itemUp.lblFunIntroUp.Tag = epModule;
                        itemUp.lblFunNameUp.Text = epModule.ModuleName;
                        dSkinToolTip1.SetToolTip(itemUp.lblFunNameUp, itemUp.lblFunNameUp.Text);
                        itemUp.picVipUp.Visible = epModule.IfVIP && !epModule.HideVipIcon ? true : false;
                        if (epModule.IfIntroduce)
                        {
                            itemUp.btnIntroUp.Tag = epModule.Introduce;
                            itemUp.btnIntroUp.MouseClick += btnIntro_MouseClick;
                            itemUp.lblFunIntroUp.Text = epModule.Introduce;
                        }
                        // Unlike the one-icon button, the icon image is loaded here and assigned
                        // directly.
                        itemUp.picFunIconUp.BackgroundImage = ResourceHelper.GetImage(epModule.AssemblyName_Icon, epModule.ResourceName_Icon);

                        itemUp.pnlUp.MouseClick += Item_MouseClick;
                        itemUp.picFunIconUp.MouseClick += Item_MouseClick;
                        itemUp.lblFunNameUp.MouseClick += Item_MouseClick;
                        itemUp.lblFunIntroUp.MouseClick += Item_MouseClick;
                    }
                    else if (epModule.Location == "Down")
                    {
                        // The Down slot writes into itemUp, so itemUp must be non-null here, which
                        // means an Up entry has to precede it.
                        itemUp.pnlDown.Tag = itemUp.picFunIconDown.Tag = itemUp.lblFunNameDown.Tag = itemUp.lblFunIntroDown.Tag = epModule;
                        itemUp.lblFunNameDown.Text = epModule.ModuleName;
                        dSkinToolTip1.SetToolTip(itemUp.lblFunNameDown, itemUp.lblFunNameDown.Text);
                        itemUp.picVipDown.Visible = epModule.IfVIP && !epModule.HideVipIcon ? true : false;
                        if (epModule.IfIntroduce)
                        {
                            itemUp.btnIntroDown.Tag = epModule.Introduce;
                            itemUp.btnIntroDown.MouseClick += btnIntro_MouseClick;
                            itemUp.lblFunIntroDown.Text = epModule.Introduce;
                        }
                        itemUp.picFunIconDown.BackgroundImage = ResourceHelper.GetImage(epModule.AssemblyName_Icon, epModule.ResourceName_Icon);
                        itemUp.pnlDown.MouseClick += Item_MouseClick;
                        itemUp.picFunIconDown.MouseClick += Item_MouseClick;
                        itemUp.lblFunNameDown.MouseClick += Item_MouseClick;
                        itemUp.lblFunIntroDown.MouseClick += Item_MouseClick;
                    }

                    // A two-slot button is added only once both its Up and Down entries have
                    // filled their Tags. A lone Up entry is never shown. The menu must list Up
                    // before Down, because a Down entry writes into the item the preceding Up
                    // created.
                    if (itemUp.pnlDown.Tag != null && itemUp.pnlUp.Tag != null)
                    {
                        // Once both slots are filled, the pair gets the same large size and gap as
                        // a one-icon button.
                        itemUp.Width = btnMaxWidth;
                        itemUp.Height = btnMaxHeight;
                        itemUp.Margin = new Padding(0, 0, btnMaxMargin, 0);
                        flowPnlFunctions.Controls.Add(itemUp);
                        funsCount++;
                        sumFunsWidth = sumFunsWidth + itemUp.Width + itemUp.Margin.Right;
                        // Clearing the reference makes the next Up entry start a fresh item.
                        itemUp = null;
                    }
                }
                else if (epModule.ButtonType == "TwoIcon_Down")
                {
                    // This variant has no intro button or intro label; only the panel, icon and
                    // name of each slot carry the module.
                    if (epModule.Location == "Up")
                    {
                        itemDown = new TwoFuctionItem_Down();
                        // Setting pnlUp.Tag also marks the top slot as filled for the completion
                        // check below.
                        itemDown.pnlUp.Tag = itemDown.picFunIconUp.Tag = itemDown.lblFunNameUp.Tag = epModule;
                        itemDown.lblFunNameUp.Text = epModule.ModuleName;
                        dSkinToolTip1.SetToolTip(itemDown.lblFunNameUp, itemDown.lblFunNameUp.Text);
                        itemDown.picVipUp.Visible = epModule.IfVIP && !epModule.HideVipIcon ? true : false;
                        itemDown.picFunIconUp.BackgroundImage = ResourceHelper.GetImage(epModule.AssemblyName_Icon, epModule.ResourceName_Icon);
                        itemDown.pnlUp.MouseClick += Item_MouseClick;
                        itemDown.picFunIconUp.MouseClick += Item_MouseClick;
                        itemDown.lblFunNameUp.MouseClick += Item_MouseClick;
                    }
                    else if (epModule.Location == "Down")
                    {
                        // Like the TwoIcon case, this relies on a preceding Up entry having
                        // created itemDown.
                        itemDown.pnlDown.Tag = itemDown.picFunIconDown.Tag = itemDown.lblFunNameDown.Tag = epModule;
                        itemDown.lblFunNameDown.Text = epModule.ModuleName;
                        dSkinToolTip1.SetToolTip(itemDown.lblFunNameDown, itemDown.lblFunNameDown.Text);
                        itemDown.picVipDown.Visible = epModule.IfVIP && !epModule.HideVipIcon ? true : false;
                        itemDown.picFunIconDown.BackgroundImage = ResourceHelper.GetImage(epModule.AssemblyName_Icon, epModule.ResourceName_Icon);
                        itemDown.pnlDown.MouseClick += Item_MouseClick;
                        itemDown.picFunIconDown.MouseClick += Item_MouseClick;
                        itemDown.lblFunNameDown.MouseClick += Item_MouseClick;
                    }

                    // The same completion rule applies: the pair is added only after both slots
                    // hold a module.
                    if (itemDown.pnlDown.Tag != null && itemDown.pnlUp.Tag != null)
                    {
                        itemDown.Width = btnMaxWidth;
                        itemDown.Height = btnMaxHeight;
                        itemDown.Margin = new Padding(0, 0, btnMaxMargin, 0);
                        flowPnlFunctions.Controls.Add(itemDown);
                        funsCount++;
                        sumFunsWidth = sumFunsWidth + itemDown.Width + itemDown.Margin.Right;
                        // Clearing the reference lets the next Up entry start a fresh pair.
                        itemDown = null;
                    }
                }
            }

            //工具条高度
            flowPnlFunctions.Width = sumFunsWidth;
            // Height is set for the large layout to match the initial button sizes.
            this.flowPnlFunctions.Height = btnMaxHeight;
            // This first placement uses large sizes and margins on every item. ResetFunsList then
            // picks the real size and removes the last margin.
            this.flowPnlFunctions.Location = new Point((this.pnlBottom.Width - this.flowPnlFunctions.Width) / 2, (this.pnlBottom.Height - this.flowPnlFunctions.Height) / 2);

          // The final size, margins, width and centring are decided by ResetFunsList.
          this.ResetFunsList();
        }

        /// <summary>
        /// 重置功能列表的位置
        /// </summary>
        private void ResetFunsList()
        {
            // With no buttons there is nothing to size or centre. The panel keeps whatever size it
            // already has.
            if (sumFunsWidth == 0)
            {
                return;
            }
            // This counts buttons in panel order so that the one equal to funsCount is recognised
            // as the last.
            int placedCount = 0;
            bool tag = false;

            //高度足够且总宽度不超过pnlBottom的宽度时，使用大按钮
            if (this.pnlBottom.Height >= 380 && funsCount * (btnMaxWidth + btnMaxMargin) - btnMaxMargin <= this.pnlBottom.Width)
            {
                // Large buttons need a bottom panel of at least 380 px and a row width that fits.
                // Example with pnlBottom at 1107x407: 4 buttons need 4*255-25=995 px and fit; 5
                // need 1250 px and fall back to small.
                tag = true;
            }

            if (tag)
            {
                sumFunsWidth = 0;
                // Only the three button types are sized and counted; any other control in the
                // panel is left as it is.
                foreach (Control control in flowPnlFunctions.Controls)
                {
                    if (control.GetType() == typeof(OneFuctionItem) || control.GetType() == typeof(TwoFuctionItem) || control.GetType() == typeof(TwoFuctionItem_Down))
                    {
                        placedCount++;
                        control.Width = btnMaxWidth;
                        control.Height = btnMaxHeight;
                        // The last button gets no right margin so the row stays centred. This
                        // relies on funsCount matching the number of button controls in the panel;
                        // LoadFunctionList keeps them in step.
                        if (placedCount == funsCount)
                        {
                            control.Margin = new Padding(0);
                        }
                        else
                        {
                            control.Margin = new Padding(0, 0, btnMaxMargin, 0);
                        }
                        // The row width is rebuilt from the sizes just set. Example with 4 large
                        // buttons: 3*(230+25)+230=995 px. This value sets the panel width and
                        // position.
                        sumFunsWidth = sumFunsWidth + control.Width + control.Margin.Right;
                    }
                }
                // The panel height follows the chosen button height so that vertical centring uses
                // the real row.
                this.flowPnlFunctions.Height = btnMaxHeight;
            }
            else
            {
                sumFunsWidth = 0;
                foreach (Control control in flowPnlFunctions.Controls)
                {
                    if (control.GetType() == typeof(OneFuctionItem) || control.GetType() == typeof(TwoFuctionItem) || control.GetType() == typeof(TwoFuctionItem_Down))
                    {
                        placedCount++;
                        control.Width = btnMinWidth;
                        control.Height = btnMinHeight;
                        if (placedCount == funsCount)
                        {
                            control.Margin = new Padding(0);
                        }
                        else
                        {
                            control.Margin = new Padding(0, 0, btnMinMargin, 0);
                        }
                        // Small layout example with 4 buttons: 3*(190+15)+190=805 px.
                        sumFunsWidth = sumFunsWidth + control.Width + control.Margin.Right;
                    }
                }
                // Small layout: the panel shrinks to 260 px high to match the buttons.
                this.flowPnlFunctions.Height = btnMinHeight;
            }
            // The panel is centred in pnlBottom. Example: 1107x407 with 4 large buttons gives x =
            // (1107 - 995) / 2 = 56 and y = (407 - 300) / 2 = 53.
            flowPnlFunctions.Width = sumFunsWidth;
            this.flowPnlFunctions.Location = new Point((this.pnlBottom.Width - this.flowPnlFunctions.Width) / 2, (this.pnlBottom.Height - this.flowPnlFunctions.Height) / 2);

        }

        /// <summary>
        /// The intro button's Tag holds the intro text string set in LoadFunctionList, not an
        /// EpModule.
        /// </summary>
        private void btnIntro_MouseClick(object sender, MouseEventArgs e)
        {
            Control item = (Control)sender;
            var content = item.Tag.ToString();
            // The intro dialog gets the parent form's bounds, and it is shown modal to this
            // control.
            var frm = new FunIntroduceForm(this.parentForm.Location.X, this.parentForm.Location.Y, this.parentForm.Width, this.parentForm.Height);
            // The dialog shows the intro text it is given here, and parentForm must be set for its
            // bounds.
            frm.introContent = content;
            // This blocks until the intro dialog closes.
            frm.ShowDialog(this);
        }

        /// <summary>
        /// The sender is one of the parts whose Tag was set to an EpModule in LoadFunctionList; the
        /// cast fails for any other Tag.
        /// </summary>
        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            Control item = (Control)sender;
            EpModule epModule = (EpModule)item.Tag;
            // Opening the function is left to the parent form.
            parentForm.DoItemClick(epModule);
        }

		#region UI
        /// <summary>
        /// This fires on every resize of the control, including docking changes made by the host.
        /// </summary>
        private void HomeDeskCtl_SizeChanged(object sender, EventArgs e)
        {
            this.ResetControl();
        }

        /// <summary>
        /// This can run before any buttons exist; ResetFunsList then returns at once because
        /// sumFunsWidth is still 0.
        /// </summary>
        private void ResetControl()
        {
            // Below 604 px the banner takes whatever is left above 320 px for the bottom panel;
            // from 604 up it keeps all but 420 px. Example: height 727 gives a 307 px banner,
            // height 600 gives 280. Resizing the banner changes pnlBottom's height, so
            // ResetFunsList must run after this line.
            pnlLbt.Height = (Height < 604 ? Height - 320 : Height - 420);
            ResetFunsList();
        }
		#endregion

        /// <summary>
        /// The WebBrowser raises this before the banner page opens a separate window.
        /// </summary>
        private void webBrowser_NewWindow(object sender, CancelEventArgs e)
        {
            // Popups are cancelled and handed to ComFunction.CallWebBrowserRun, which is passed
            // the browser's status text.
            e.Cancel = true;
            ComFunction.CallWebBrowserRun(webBrowser.StatusText, false);
        }
    }
}
