/*
 * Builds a home screen control with a picture banner on top and, below it, a row of function tiles
 * beside a right-hand panel. On Load it adds the banner, styles the list's scroll bar, then turns
 * each function entry from the menu XML into an EpModule through parentForm and shows one tile per
 * module. A click on any part of a tile passes that tile's module to parentForm.DoItemClick.
 * Resizing re-splits the bottom area 45/55 and re-lays the tiles using the count kept from the
 * last load. parentForm and tBContext must be assigned before the control loads.
 */
using DSkin.Controls;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Pro.Component;
using ZaldaLio.Common;
using ZaldaLio.Common.Entity;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

namespace TorveRex.HomeDesk
{
	public class HomeDeskCtlT5 : DSkinUserControl
	{
		private DSkinPanel pnlBottom;

		private DSkinPanel pnlLbt;

		private DSkinToolTip dSkinToolTip1;

		private System.ComponentModel.IContainer components;

		private DSkinPanel pnlRightBottom;

		/// <summary>
		/// Holds the function tiles side by side; LoadFunctionList clears and refills it.
		/// </summary>
		private DSkinNewPanel newPnlFunList;

		private OneBFuctionItemT5 oneBFuctionItemT51;

		private frmHomePro _parentForm;

		private TorveRex.Bizlogic.TBContext _tBContext;

		/// <summary>
		/// Created anew by each LoadLbt call, so calling it twice leaves two pictures in the banner
		/// panel.
		/// </summary>
		private DSkinPictureBox picDesk;

		/// <summary>
		/// Zero until LoadFunctionList runs.
		/// </summary>
		private int curFunCount;

		/// <summary>
		/// Host form that parses menu nodes into modules and handles tile clicks.
		/// </summary>
		public frmHomePro parentForm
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

		/// <summary>
		/// Supplies the banner theme and is handed to every tile.
		/// </summary>
		public TBContext tBContext
		{
			get
			{
				return _tBContext;
			}
			set
			{
				_tBContext = value;
			}
		}

		public HomeDeskCtlT5()
		{
			InitializeComponent();
		}

		/// <summary>
		/// pnlBottom docks to the bottom and pnlLbt fills the space above it. Load and SizeChanged
		/// are attached after the size is set, so that first size change does not reach
		/// ResetControl.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TorveRex.HomeDesk.HomeDeskCtlT5));
			pnlBottom = new DSkin.Controls.DSkinPanel();
			newPnlFunList = new DSkin.Controls.DSkinNewPanel();
			pnlRightBottom = new DSkin.Controls.DSkinPanel();
			oneBFuctionItemT51 = new TorveRex.Pro.Component.OneBFuctionItemT5();
			pnlLbt = new DSkin.Controls.DSkinPanel();
			dSkinToolTip1 = new DSkinToolTip(components);
			pnlBottom.SuspendLayout();
			pnlRightBottom.SuspendLayout();
			SuspendLayout();
			pnlBottom.BackColor = System.Drawing.Color.Transparent;
			pnlBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			pnlBottom.Controls.Add(newPnlFunList);
			pnlBottom.Controls.Add(pnlRightBottom);
			pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			pnlBottom.Location = new System.Drawing.Point(5, 324);
			pnlBottom.Margin = new System.Windows.Forms.Padding(0);
			pnlBottom.MinimumSize = new System.Drawing.Size(0, 304);
			pnlBottom.Name = "pnlBottom";
			pnlBottom.RightBottom = (System.Drawing.Image)resources.GetObject("pnlBottom.RightBottom");
			pnlBottom.Size = new System.Drawing.Size(1097, 388);
			pnlBottom.TabIndex = 3;
			newPnlFunList.BackColor = System.Drawing.Color.Transparent;
			newPnlFunList.Borders.AllColor = System.Drawing.Color.Transparent;
			newPnlFunList.Borders.AllWidth = 0;
			newPnlFunList.Borders.BottomColor = System.Drawing.Color.Transparent;
			newPnlFunList.Borders.BottomWidth = 0;
			newPnlFunList.Borders.LeftColor = System.Drawing.Color.Transparent;
			newPnlFunList.Borders.LeftWidth = 0;
			newPnlFunList.Borders.RightColor = System.Drawing.Color.Transparent;
			newPnlFunList.Borders.RightWidth = 0;
			newPnlFunList.Borders.TopColor = System.Drawing.Color.Transparent;
			newPnlFunList.Borders.TopWidth = 0;
			newPnlFunList.Dock = System.Windows.Forms.DockStyle.Fill;
			newPnlFunList.Location = new System.Drawing.Point(0, 0);
			newPnlFunList.Margin = new System.Windows.Forms.Padding(0);
			newPnlFunList.Name = "newPnlFunList";
			newPnlFunList.Size = new System.Drawing.Size(331, 388);
			newPnlFunList.TabIndex = 7;
			pnlRightBottom.BackColor = System.Drawing.Color.Transparent;
			pnlRightBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			pnlRightBottom.Controls.Add(oneBFuctionItemT51);
			pnlRightBottom.Dock = System.Windows.Forms.DockStyle.Right;
			pnlRightBottom.Location = new System.Drawing.Point(331, 0);
			pnlRightBottom.Margin = new System.Windows.Forms.Padding(0);
			pnlRightBottom.MinimumSize = new System.Drawing.Size(766, 368);
			pnlRightBottom.Name = "pnlRightBottom";
			pnlRightBottom.RightBottom = (System.Drawing.Image)resources.GetObject("pnlRightBottom.RightBottom");
			pnlRightBottom.Size = new System.Drawing.Size(766, 388);
			pnlRightBottom.TabIndex = 4;
			oneBFuctionItemT51.BackColor = System.Drawing.Color.Transparent;
			oneBFuctionItemT51.BackgroundImage = (System.Drawing.Image)resources.GetObject("oneBFuctionItemT51.BackgroundImage");
			oneBFuctionItemT51.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			oneBFuctionItemT51.BitmapCache = false;
			oneBFuctionItemT51.Dock = System.Windows.Forms.DockStyle.Fill;
			oneBFuctionItemT51.DuiBackgroundRender.BorderColor = System.Drawing.Color.Transparent;
			oneBFuctionItemT51.Location = new System.Drawing.Point(0, 0);
			oneBFuctionItemT51.Margin = new System.Windows.Forms.Padding(0);
			oneBFuctionItemT51.Name = "oneBFuctionItemT51";
			oneBFuctionItemT51.Padding = new System.Windows.Forms.Padding(20);
			oneBFuctionItemT51.RightBottom = null;
			oneBFuctionItemT51.Size = new System.Drawing.Size(766, 388);
			oneBFuctionItemT51.TabIndex = 0;
			oneBFuctionItemT51.TBContext = null;
			pnlLbt.BackColor = System.Drawing.Color.Transparent;
			pnlLbt.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlLbt.Location = new System.Drawing.Point(5, 5);
			pnlLbt.Margin = new System.Windows.Forms.Padding(0);
			pnlLbt.Name = "pnlLbt";
			pnlLbt.Padding = new System.Windows.Forms.Padding(20, 10, 20, 20);
			pnlLbt.RightBottom = (System.Drawing.Image)resources.GetObject("pnlLbt.RightBottom");
			pnlLbt.Size = new System.Drawing.Size(1097, 319);
			pnlLbt.TabIndex = 2;
			dSkinToolTip1.AutoPopDelay = 10000;
			dSkinToolTip1.BackColor = System.Drawing.Color.FromArgb(49, 46, 46);
			dSkinToolTip1.BackColor2 = System.Drawing.Color.FromArgb(49, 46, 46);
			dSkinToolTip1.Border = System.Drawing.Color.FromArgb(49, 46, 46);
			dSkinToolTip1.InitialDelay = 500;
			dSkinToolTip1.Opacity = 0.9;
			dSkinToolTip1.OwnerDraw = true;
			dSkinToolTip1.ReshowDelay = 800;
			dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			dSkinToolTip1.TipFore = System.Drawing.Color.White;
			base.Controls.Add(pnlLbt);
			base.Controls.Add(pnlBottom);
			base.Name = "HomeDeskCtlT5";
			BackgroundImage = ResourceHelper.GetThemeResource("BackgroundImages.home.homedesk_bg.jpg", "投标文件制作");
			base.Padding = new System.Windows.Forms.Padding(5, 5, 5, 15);
			base.Size = new System.Drawing.Size(1107, 727);
			base.Load += new System.EventHandler(HomeDeskCtlT5_Load);
			base.SizeChanged += new System.EventHandler(HomeDeskCtlT5_SizeChanged);
			pnlBottom.ResumeLayout(false);
			pnlRightBottom.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void HomeDeskCtlT5_Load(object sender, EventArgs e)
		{
			// The banner is built first and the tiles last, because tile sizes read the current
			// control width.
			LoadLbt();
			SetControlsStyle();
			LoadFunctionList();
		}

		/// <summary>
		/// Only the horizontal scroll bar of the tile list is restyled, as a thin rounded bar with
		/// no arrows.
		/// </summary>
		private void SetControlsStyle()
		{
			newPnlFunList.DSkinHScrollBar.Fillet = true;
			newPnlFunList.DSkinHScrollBar.ShowArrow = false;
			newPnlFunList.DSkinHScrollBar.BackColor = System.Drawing.Color.Transparent;
			newPnlFunList.DSkinHScrollBar.Width = 8;
			newPnlFunList.DSkinHScrollBar.ScrollBarNormalColor = System.Drawing.Color.FromArgb(136, 127, 117);
			newPnlFunList.DSkinHScrollBar.ScrollBarHoverColor = System.Drawing.Color.FromArgb(255, 255, 255);
			newPnlFunList.DSkinHScrollBar.ScrollBarPressColor = System.Drawing.Color.FromArgb(255, 255, 255);
		}

		public void LoadLbt()
		{
			picDesk = new DSkin.Controls.DSkinPictureBox();
			picDesk.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			// tBContext must be set before Load, since the theme type is read from it here.
			picDesk.BackgroundImage = ZaldaLio.Common.ResourceHelper.GetThemeResource("BackgroundImages.homedesk.na.jpg", tBContext.BasicDB.ThemeType);
			picDesk.Dock = System.Windows.Forms.DockStyle.Fill;
			// A radius of 15 rounds the banner picture's corners.
			picDesk.DuiBackgroundRender.Radius = 15;
			picDesk.DuiBackgroundRender.RenderBorders = false;
			pnlLbt.Controls.Add(picDesk);
		}

		/// <summary>
		/// Shared by the panel, icon and label of every tile.
		/// </summary>
		private void Item_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Control control = (System.Windows.Forms.Control)sender;
			// Relies on the sender's Tag holding an EpModule; a control without one fails the
			// cast.
			parentForm.DoItemClick((EpModule)control.Tag);
		}

		private void HomeDeskCtlT5_SizeChanged(object sender, EventArgs e)
		{
			ResetControl();
		}

		private void ResetControl()
		{
			// The 45/55 split matches LoadFunctionList, so a resize keeps the same proportions,
			// e.g. width 1107 gives 498 and 609.
			newPnlFunList.Width = Convert.ToInt32((double)Width * 0.45);
			pnlRightBottom.Width = Convert.ToInt32((double)Width * 0.55);
			// Counts from 1, so the first tile sits at x = 0.
			int tileNumber = 1;
			foreach (System.Windows.Forms.Control control in newPnlFunList.Controls)
			{
				// Only exact OneFuctionItemT5 instances are laid out; other children and
				// subclasses keep their position.
				if (control.GetType() == typeof(OneFuctionItemT5))
				{
					// Divides by the count from the last LoadFunctionList. If a resize fires
					// before any load, the count is still zero and this throws.
					control.Width = newPnlFunList.Width / curFunCount;
					control.Height = newPnlFunList.Height;
					// With 166-pixel tiles, the third tile lands at x = 332.
					control.Location = new Point((tileNumber - 1) * control.Width, 0);
					tileNumber++;
				}
			}
		}

		private void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling stops the embedded browser from opening its own window; the address goes
			// to CallWebBrowserRun instead.
			e.Cancel = true;
			// The address to open is taken from the browser's StatusText at the moment the new
			// window is requested.
			ComFunction.CallWebBrowserRun(((WebBrowser)sender).StatusText, false);
		}

		public void LoadFunctionList()
		{
			// Clearing first keeps repeated loads from stacking a second set of tiles.
			if (newPnlFunList.Controls.Count > 0)
			{
				newPnlFunList.Controls.Clear();
			}
			newPnlFunList.Width = Convert.ToInt32((double)Width * 0.45);
			pnlRightBottom.Width = Convert.ToInt32((double)Width * 0.55);
			// Each function element under the functions root becomes one tile, in document order.
			XmlNodeList functionNodes = ResourceHelper.ReadMenuBarXml_From_Resource().SelectNodes("functions/function");
			int tileNumber = 1;
			// The count is kept so ResetControl can re-split the width with the same divisor after
			// a resize.
			curFunCount = functionNodes.Count;
			// Each tile gets an equal share of the list width, integer-divided, e.g. 1000 px over
			// 3 functions gives 333 px and leaves 1 px unused. An empty menu gives no tiles.
			int tileWidth = functionNodes.Count == 0 ? 0 : newPnlFunList.Width / functionNodes.Count;
			foreach (XmlNode item in functionNodes)
			{
				EpModule epModule = parentForm.parseXmlNode2EpModule(item);
				OneFuctionItemT5 tile = new OneFuctionItemT5();
				tile.TBContext = tBContext;
				DSkinPanel pnlContent = tile.pnlContent;
				DSkinPictureBox picFunIcon = tile.picFunIcon;
				DSkinLabel lblFunName = tile.lblFunName;
				lblFunName.Tag = epModule;
				picFunIcon.Tag = epModule;
				pnlContent.Tag = epModule;
				tile.FunName = epModule.ModuleName;
				// The label's hover text is the module name, while the tile's own ToolTip gets the
				// module's ToolTip text.
				dSkinToolTip1.SetToolTip(tile.lblFunName, epModule.ModuleName);
				tile.ToolTip = epModule.ToolTip;
				tile.IconAssemblyName = epModule.AssemblyName_Icon;
				tile.IconResourceName = epModule.ResourceName_Icon;
				// All three parts of a tile carry the same EpModule in Tag, so a click anywhere on
				// the tile resolves to one module.
				tile.pnlContent.MouseClick += Item_MouseClick;
				tile.picFunIcon.MouseClick += Item_MouseClick;
				tile.lblFunName.MouseClick += Item_MouseClick;
				tile.Width = tileWidth;
				// Tiles span the full list height, so they form one horizontal row.
				tile.Height = newPnlFunList.Height;
				// For a 498-pixel list with 3 functions, the tiles are 166 wide at x = 0, 166 and
				// 332.
				tile.Location = new Point((tileNumber - 1) * tile.Width, 0);
				newPnlFunList.Controls.Add(tile);
				tileNumber++;
			}
		}
	}
}
