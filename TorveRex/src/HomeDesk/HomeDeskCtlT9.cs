/*
 * A user control for the home desk. On Load it fills pnlLbt with a theme background picture,
 * styles the horizontal scrollbar of the shortcut panel, and then builds one OneFuctionItemT9 per
 * shortcut menu node read from the menu XML resource. Each item's label and icon carry the parsed
 * EpModule in Tag, and a click on either hands that module to parentForm.DoItemClick. Both
 * parentForm and tBContext must be assigned before Load, because the picture lookup and the XML
 * parsing use them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Forms;
using DSkin.Controls;

using TorveRex.Bizlogic;

using ZaldaLio.Common;
using ZaldaLio.Common.Entity;

using TorveRex.Bizlogic.global;

using TorveRex.Pro.Component;
using TorveRex.HomeDesk;
using System.Xml;
using System.CodeDom;

namespace TorveRex.HomeDesk
{
    public partial class HomeDeskCtlT9 : DSkinUserControl
    {
        #region 字段
        private DSkinPanel pnlBottom;
        private DSkinPanel pnlLbt;
        private DSkin.Controls.DSkinToolTip dSkinToolTip1;
        private DSkinPictureBox picDesk;

        frmHomePro _parentForm = null;

        /// <summary>
        /// 母窗体
        /// </summary>
        public frmHomePro parentForm
        {
            get { return _parentForm; }
            set { _parentForm = value; }
        }
        /// <summary>
        /// 上下文
        /// </summary>
        TBContext _tBContext;
        /// <summary>
        /// 上下文
        /// </summary>
        public TBContext tBContext
        {
            get { return _tBContext; }
            set { _tBContext = value; }
        }
        #endregion
        public HomeDeskCtlT9()
        {
            InitializeComponent();
        }
        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void HomeDeskCtlT9_Load(object sender, EventArgs e)
        {
            //加载轮播图
            LoadLbt();

            //加载设置控件风格
            SetControlsStyle();

            // Runs last, after the theme picture and the scrollbar style are in place.
            LoadFunctionList();
        }

        /// <summary>
        /// 设置控件风格
        /// </summary>
        private void SetControlsStyle()
        {
            //快捷菜单
            newPnlFunList.DSkinHScrollBar.Fillet = true;
            newPnlFunList.DSkinHScrollBar.ShowArrow = false;
            newPnlFunList.DSkinHScrollBar.BackColor = Color.Transparent;
            newPnlFunList.DSkinHScrollBar.Width = 8;
            newPnlFunList.DSkinHScrollBar.ScrollBarNormalColor = Color.FromArgb(136, 127, 117);
            newPnlFunList.DSkinHScrollBar.ScrollBarHoverColor = Color.FromArgb(255, 255, 255);
            newPnlFunList.DSkinHScrollBar.ScrollBarPressColor = Color.FromArgb(255, 255, 255);
        }
        #endregion

        #region 轮播图
        public void LoadLbt()
        {
            picDesk = new DSkinPictureBox();
            picDesk.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            // Reads tBContext.BasicDB, so a null tBContext throws here during Load.
            picDesk.BackgroundImage = ZaldaLio.Common.ResourceHelper.GetThemeResource("TB_Them_总_版本_淡蓝.jpg", tBContext.BasicDB.ThemeType); ;
            picDesk.Dock = System.Windows.Forms.DockStyle.Fill;
            // Each call adds another picture box to pnlLbt; earlier ones are not removed.
            pnlLbt.Controls.Add(picDesk);
        }
        #endregion

        /// <summary>
        /// 打开模块界面
        /// </summary>
        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            // The sender is either the label or the icon of an item, and LoadFunctionList put the
            // same EpModule in both Tags.
            Control lbl = (Control)sender;
            parentForm.DoItemClick((EpModule)lbl.Tag);
        }
        private void HomeDeskCtlT9_SizeChanged(object sender, EventArgs e)
        {
            ResetControl();
        }
        private void ResetControl()
        {
        }

        private void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the browser from opening its own window. The link taken from
            // StatusText is opened through ComFunction instead.
            e.Cancel = true;
            WebBrowser webBrowser = (WebBrowser)sender;
            string linkUrl = webBrowser.StatusText;
            ComFunction.CallWebBrowserRun(linkUrl, false);
        }

        /// <summary>
        /// 加载快捷菜单
        /// </summary>
        public void LoadFunctionList()
        {
            // Clearing first means that calling this again replaces the shortcut items rather than
            // adding a second set.
            if (newPnlFunList.Controls.Count > 0)
            {
                newPnlFunList.Controls.Clear();
            }
            XmlDocument jDoc = ZaldaLio.Common.ResourceHelper.ReadMenuBarXml_From_Resource();
            // Selects only the MyEle nodes whose Page is "home" inside the menu named '快捷菜单'.
            // Their document order sets the left-to-right order of the items.
            XmlNodeList menuBarNodes = jDoc.SelectNodes("/root/MyPanel/MyGroup/MyMenu[@MenuName='快捷菜单']/MyEle[@Page='home']");

            int ix = 1, iWidth = 0;
            foreach (XmlNode node in menuBarNodes)
            {
                EpModule module = parentForm.parseXmlNode2EpModule(node);
                
                OneFuctionItemT9 item = new OneFuctionItemT9();
                item.TBContext = tBContext;

                item.lblFunName.Tag = item.picFunIcon.Tag = module;
                item.FunName = module.ModuleName;
                dSkinToolTip1.SetToolTip(item.lblFunName, module.ModuleName);
                item.ToolTip = module.ToolTip;
                item.IconAssemblyName = module.AssemblyName_Icon;
                item.IconResourceName = module.ResourceName_Icon;

                item.picFunIcon.MouseClick += this.Item_MouseClick;
                item.lblFunName.MouseClick += this.Item_MouseClick;
                // With item width w, item 1 sits at x=25 and item 2 at x=50+w, so each item has a
                // 25-pixel gap before it. The y position is always 25.
                item.Location = new Point(ix * 25 + (ix - 1) * item.Width, 25);
                newPnlFunList.Controls.Add(item);
                ix++;
                iWidth+=item.Width + 25;
            }
            // iWidth is n*(w+25), which is the right edge of the last item. The left-docked panel
            // therefore fits all items exactly, and its width becomes 0 when no node matches.
            newPnlFunList.Size = new Size(iWidth, newPnlFunList.Height);
        }
    }
}
