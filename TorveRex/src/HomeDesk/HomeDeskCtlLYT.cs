/*
 * Builds a home desk view with three areas: a top banner that shows a web page (or a stretched
 * default picture when offline), a list of recently opened files below it, and a right-hand column
 * of function tiles with a row of toolbar buttons from the menu XML resource. The constructor lays
 * out the controls and fills the banner, and the Load event then styles the scroll bars, fills the
 * file list and builds the function tiles. File clicks open the file through two module codes on
 * the parent form, and tile or button clicks pass the EpModule stored in the control's Tag to
 * parentForm.DoItemClick. Resizing recomputes the banner height and item widths, then clips the
 * browser to rounded corners again.
 */
using DSkin.Controls;
using AlvorioCtlDSkin.Entities;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using static TorveRex.Bizlogic.Golobal;
using TorveRex.Bizlogic.Profile;
using TorveRex.Pro.Component;
using TorveRex.Properties;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
namespace TorveRex.HomeDesk
{
	public class HomeDeskCtlLYT : DSkinUserControl
	{
		private DSkinPanel pnlLeftBottom;

		private DSkinPanel pnlLbt;

		private ControlHost controlHost;

		private DSkinToolTip dSkinToolTip1;

		private IContainer components;

		private DSkinNewPanel newPnlFunctions;

		private DSkinPanel pnlLeft;

		private DSkinNewPanel newPnlFileList;

		private WebBrowser webBrowser;

		private DSkinPanel pnlFileListTile;

		private DSkinLabel lblSplit;

		private DSkinFlowLayoutPanel flowPnlButtons;

		private AlvorioCtlDSkin.Controls.GridTitle lblFileInfoTitle;

		private DSkinPictureBox picDesk;

		/// <summary>
		/// Must be assigned before Load fires, because LoadFunctionList and both click handlers
		/// dereference it.
		/// </summary>
		public frmHomePro parentForm
		{
			get;
			set;
		}

		public TBContext tBContext
		{
			get;
			set;
		}

		public HomeDeskCtlLYT()
		{
			this.InitializeComponent();
			this.LoadLbt();
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(HomeDeskCtlLYT));
			this.pnlLeftBottom = new DSkinPanel();
			this.newPnlFileList = new DSkinNewPanel();
			this.pnlFileListTile = new DSkinPanel();
			this.lblSplit = new DSkinLabel();
			this.flowPnlButtons = new DSkinFlowLayoutPanel();
			this.lblFileInfoTitle = new AlvorioCtlDSkin.Controls.GridTitle();
			this.pnlLbt = new DSkinPanel();
			this.controlHost = new ControlHost();
			this.webBrowser = new WebBrowser();
			this.dSkinToolTip1 = new DSkinToolTip(this.components);
			this.newPnlFunctions = new DSkinNewPanel();
			this.pnlLeft = new DSkinPanel();
			this.pnlLeftBottom.SuspendLayout();
			this.pnlFileListTile.SuspendLayout();
			this.pnlLbt.SuspendLayout();
			this.controlHost.SuspendLayout();
			this.pnlLeft.SuspendLayout();
			this.SuspendLayout();
			this.pnlLeftBottom.BackColor = Color.White;
			this.pnlLeftBottom.Controls.Add(this.newPnlFileList);
			this.pnlLeftBottom.Controls.Add(this.pnlFileListTile);
			this.pnlLeftBottom.Dock = DockStyle.Fill;
			this.pnlLeftBottom.DuiBackgroundRender.BorderColor = Color.FromArgb(241, 243, 247);
			this.pnlLeftBottom.DuiBackgroundRender.Radius = 10;
			this.pnlLeftBottom.DuiBackgroundRender.RenderBorders = true;
			this.pnlLeftBottom.Location = new Point(0, 350);
			this.pnlLeftBottom.Margin = new Padding(0);
			this.pnlLeftBottom.MinimumSize = new Size(0, 304);
			this.pnlLeftBottom.Name = "pnlLeftBottom";
			this.pnlLeftBottom.RightBottom = (Image)componentResourceManager.GetObject("pnlLeftBottom.RightBottom");
			this.pnlLeftBottom.Size = new Size(802, 337);
			this.pnlLeftBottom.TabIndex = 3;
			this.newPnlFileList.BackColor = Color.White;
			this.newPnlFileList.Dock = DockStyle.Fill;
			this.newPnlFileList.Location = new Point(0, 42);
			this.newPnlFileList.Margin = new Padding(0);
			this.newPnlFileList.Name = "newPnlFileList";
			this.newPnlFileList.Size = new Size(802, 295);
			this.newPnlFileList.TabIndex = 5;
			this.pnlFileListTile.BackColor = Color.Transparent;
			this.pnlFileListTile.Controls.Add(this.lblSplit);
			this.pnlFileListTile.Controls.Add(this.flowPnlButtons);
			this.pnlFileListTile.Controls.Add(this.lblFileInfoTitle);
			this.pnlFileListTile.Dock = DockStyle.Top;
			this.pnlFileListTile.Location = new Point(0, 0);
			this.pnlFileListTile.Margin = new Padding(0);
			this.pnlFileListTile.Name = "pnlFileListTile";
			this.pnlFileListTile.RightBottom = (Image)componentResourceManager.GetObject("pnlFileListTile.RightBottom");
			this.pnlFileListTile.Size = new Size(802, 42);
			this.pnlFileListTile.TabIndex = 3;
			this.lblSplit.Anchor = ((AnchorStyles.Right | AnchorStyles.Left) | AnchorStyles.Top);
			this.lblSplit.BackColor = Color.FromArgb(240, 240, 240);
			this.lblSplit.Location = new Point(1, 40);
			this.lblSplit.Margin = new Padding(0);
			this.lblSplit.Name = "lblSplit";
			this.lblSplit.Size = new Size(800, 1);
			this.lblSplit.TabIndex = 5;
			this.flowPnlButtons.Anchor = (AnchorStyles.Right | AnchorStyles.Top);
			this.flowPnlButtons.BackColor = Color.Transparent;
			this.flowPnlButtons.BitmapCache = false;
			this.flowPnlButtons.Location = new Point(550, 6);
			this.flowPnlButtons.Name = "flowPnlButtons";
			this.flowPnlButtons.RightBottom = (Image)componentResourceManager.GetObject("flowPnlButtons.RightBottom");
			this.flowPnlButtons.Size = new Size(240, 30);
			this.flowPnlButtons.TabIndex = 4;
			this.lblFileInfoTitle.Cursor = Cursors.Default;
			this.lblFileInfoTitle.Font = new Font("微软雅黑", 15f, FontStyle.Bold, GraphicsUnit.Pixel);
			this.lblFileInfoTitle.ForeColor = Color.FromArgb(51, 51, 51);
			this.lblFileInfoTitle.Location = new Point(15, 10);
			this.lblFileInfoTitle.Margin = new Padding(0);
			this.lblFileInfoTitle.Name = "lblFileInfoTitle";
			this.lblFileInfoTitle.Size = new Size(67, 22);
			this.lblFileInfoTitle.TabIndex = 2;
			this.lblFileInfoTitle.Text = "文件列表";
			this.lblFileInfoTitle.TextAlign = ContentAlignment.MiddleLeft;
			this.lblFileInfoTitle.TextRenderMode = TextRenderingHint.ClearTypeGridFit;
			this.pnlLbt.BackColor = Color.Transparent;
			this.pnlLbt.Controls.Add(this.controlHost);
			this.pnlLbt.Dock = DockStyle.Top;
			this.pnlLbt.DuiBackgroundRender.BorderColor = Color.FromArgb(241, 243, 247);
			this.pnlLbt.DuiBackgroundRender.Radius = 10;
			this.pnlLbt.DuiBackgroundRender.RenderBorders = true;
			this.pnlLbt.Location = new Point(0, 0);
			this.pnlLbt.Margin = new Padding(0);
			this.pnlLbt.Name = "pnlLbt";
			this.pnlLbt.Padding = new Padding(1, 1, 1, 20);
			this.pnlLbt.RightBottom = (Image)componentResourceManager.GetObject("pnlLbt.RightBottom");
			this.pnlLbt.Size = new Size(802, 350);
			this.pnlLbt.TabIndex = 2;
			this.controlHost.Controls.Add(this.webBrowser);
			this.controlHost.Dock = DockStyle.Fill;
			this.controlHost.Location = new Point(1, 1);
			this.controlHost.Margin = new Padding(0);
			this.controlHost.Name = "controlHost";
			this.controlHost.Size = new Size(800, 329);
			this.controlHost.TabIndex = 0;
			this.controlHost.Text = "controlHost";
			this.controlHost.TransparencyKey = Color.Empty;
			this.webBrowser.Dock = DockStyle.Fill;
			this.webBrowser.Location = new Point(0, 0);
			this.webBrowser.Margin = new Padding(0);
			this.webBrowser.MinimumSize = new Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new Size(800, 329);
			this.webBrowser.TabIndex = 0;
			this.dSkinToolTip1.AutoPopDelay = 5000;
			this.dSkinToolTip1.InitialDelay = 500;
			this.dSkinToolTip1.OwnerDraw = true;
			this.dSkinToolTip1.ReshowDelay = 800;
			this.dSkinToolTip1.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			this.newPnlFunctions.BackColor = Color.Transparent;
			this.newPnlFunctions.Dock = DockStyle.Right;
			this.newPnlFunctions.Location = new Point(837, 20);
			this.newPnlFunctions.Margin = new Padding(0);
			this.newPnlFunctions.Name = "newPnlFunctions";
			this.newPnlFunctions.Size = new Size(260, 687);
			this.newPnlFunctions.TabIndex = 4;
			this.pnlLeft.BackColor = Color.Transparent;
			this.pnlLeft.Controls.Add(this.pnlLeftBottom);
			this.pnlLeft.Controls.Add(this.pnlLbt);
			this.pnlLeft.Dock = DockStyle.Fill;
			this.pnlLeft.Location = new Point(20, 20);
			this.pnlLeft.Margin = new Padding(0);
			this.pnlLeft.Name = "pnlLeft";
			this.pnlLeft.Padding = new Padding(0, 0, 15, 0);
			this.pnlLeft.RightBottom = (Image)componentResourceManager.GetObject("pnlLeft.RightBottom");
			this.pnlLeft.Size = new Size(817, 687);
			this.pnlLeft.TabIndex = 5;
			this.BackColor = Color.FromArgb(241, 243, 247);
			base.Controls.Add(this.pnlLeft);
			base.Controls.Add(this.newPnlFunctions);
			base.Margin = new Padding(0);
			base.Name = "HomeDeskCtlLYT";
			base.Padding = new Padding(20, 20, 10, 20);
			base.Size = new Size(1107, 727);
			base.Load += new EventHandler(this.HomeDeskCtl_Load);
			base.SizeChanged += new EventHandler(this.HomeDeskCtl_SizeChanged);
			this.pnlLeftBottom.ResumeLayout(false);
			this.pnlFileListTile.ResumeLayout(false);
			this.pnlFileListTile.PerformLayout();
			this.pnlLbt.ResumeLayout(false);
			this.controlHost.ResumeLayout(false);
			this.pnlLeft.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// The scroll bars are styled first, then the file list is filled, then the function tiles
		/// and toolbar buttons are built.
		/// </summary>
		private void HomeDeskCtl_Load(object sender, EventArgs e)
		{
			this.SetControlsStyle();
			this.LoadFileList();
			this.LoadFunctionList();
		}

		private void SetControlsStyle()
		{
			this.newPnlFunctions.DSkinVScrollBar.Fillet = true;
			this.newPnlFunctions.DSkinVScrollBar.ShowArrow = false;
			this.newPnlFunctions.DSkinVScrollBar.BackColor = Color.Transparent;
			this.newPnlFunctions.DSkinVScrollBar.Width = 12;
			this.newPnlFunctions.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(220, 225, 234);
			this.newPnlFunctions.DSkinVScrollBar.ScrollBarHoverColor = Color.FromArgb(46, 108, 249);
			this.newPnlFunctions.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(46, 108, 249);
			this.newPnlFileList.DSkinVScrollBar.Fillet = true;
			this.newPnlFileList.DSkinVScrollBar.ShowArrow = false;
			this.newPnlFileList.DSkinVScrollBar.BackColor = Color.Transparent;
			this.newPnlFileList.DSkinVScrollBar.Width = 12;
			this.newPnlFileList.DSkinVScrollBar.ScrollBarNormalColor = Color.FromArgb(220, 225, 234);
			this.newPnlFileList.DSkinVScrollBar.ScrollBarHoverColor = Color.FromArgb(46, 108, 249);
			this.newPnlFileList.DSkinVScrollBar.ScrollBarPressColor = Color.FromArgb(46, 108, 249);
			// The rounded region is taken from the browser's current size, so ResetControl applies
			// it again after every resize.
			this.SetFormRoundRectRgn(this.webBrowser, 10);
		}

		/// <summary>
		/// Runs from the constructor, before parentForm can be set. picDesk is created only in the
		/// offline branch, so it stays null when a network connection is found.
		/// </summary>
		public void LoadLbt()
		{
			if (!ComFunction.IsNetConnect())
			{
				this.picDesk = new DSkinPictureBox();
				this.picDesk.BackgroundImageLayout = ImageLayout.Stretch;
				this.picDesk.BackgroundImage = Resources.deskDefalut;
				this.picDesk.Dock = DockStyle.Fill;
				this.pnlLbt.Controls.Add(this.picDesk);
				this.controlHost.Visible = false;
			}
			else
			{
				this.controlHost.Visible = true;
				string url = BasicDB.Instance.AdvancedRollImagePath;
				this.webBrowser.ScriptErrorsSuppressed = true;
				this.webBrowser.Navigate(url);
			}
		}

		/// <summary>
		/// Rebuilds the list from scratch. History entries are walked from last to first, so the
		/// newest entry appears at the top. Paths whose files no longer exist are skipped but stay
		/// in the history.
		/// </summary>
		public void LoadFileList()
		{
			if (this.newPnlFileList.Controls.Count > 0)
			{
				this.newPnlFileList.Controls.Clear();
			}
			List<HistroyViewFileInfo> historyFiles = new List<HistroyViewFileInfo>();
			string[] listAll = new ProHistory().ShowHistory();
			if (listAll != null && listAll.Length != 0)
			{
				for (int i = listAll.Length - 1; i >= 0; i--)
				{
					string path = listAll[i];
					if (File.Exists(path))
					{
						HistroyViewFileInfo viewFileInfo = new HistroyViewFileInfo();
						viewFileInfo.FilePath = path;
						viewFileInfo.FileName = Path.GetFileName(path);
						// The shown time is the file's last write time, formatted to the second.
						viewFileInfo.FileLastOpenTime = File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss");
						FileInfo info = new FileInfo(path);
						// Rounds up to whole kilobytes: 1500 bytes gives 1.46, shown as "2KB", and
						// an empty file gives "0KB".
						viewFileInfo.FileSize = Math.Ceiling((double)info.Length / 1024.0) + "KB";
						historyFiles.Add(viewFileInfo);
					}
				}
				// j counts placed items, not history positions, so skipped files leave no gaps:
				// the k-th item sits at y = 10 + (k-1) * item height.
				int j = 1;
				foreach (HistroyViewFileInfo hfi in historyFiles)
				{
					OneFileInfoItem oneFileInfoItem = new OneFileInfoItem();
					oneFileInfoItem.FileName = hfi.FileName;
					oneFileInfoItem.FilePath = hfi.FilePath;
					oneFileInfoItem.FileSize = hfi.FileSize;
					oneFileInfoItem.LastOpenTime = hfi.FileLastOpenTime;
					oneFileInfoItem.Width = this.newPnlFileList.Width - 30;
					oneFileInfoItem.Location = new Point(10, 10 + (j - 1) * oneFileInfoItem.Height);
					// Every child label carries the path in its Tag, so whichever part receives
					// the click, OneFile_MouseClick can read the path from the sender.
					oneFileInfoItem.lblLastOpenTime.Tag = hfi.FilePath;
					oneFileInfoItem.lblFileSize.Tag = hfi.FilePath;
					oneFileInfoItem.lblFilePath.Tag = hfi.FilePath;
					oneFileInfoItem.lblFileName.Tag = hfi.FilePath;
					oneFileInfoItem.Tag = hfi.FilePath;
					oneFileInfoItem.MouseClick += OneFile_MouseClick;
					oneFileInfoItem.lblFileName.MouseClick += OneFile_MouseClick;
					oneFileInfoItem.lblFilePath.MouseClick += OneFile_MouseClick;
					oneFileInfoItem.lblFileSize.MouseClick += OneFile_MouseClick;
					oneFileInfoItem.lblLastOpenTime.MouseClick += OneFile_MouseClick;
					this.newPnlFileList.Controls.Add(oneFileInfoItem);
					j++;
				}
			}
		}

		/// <summary>
		/// For an existing file, the two module codes are opened in order, and an exception from
		/// the first stops the second. A missing file prompts the user; on yes, the path is removed
		/// from the history and the list is rebuilt.
		/// </summary>
		private void OneFile_MouseClick(object sender, MouseEventArgs e)
		{
			string path = ((Control)sender).Tag.ToString();
			if (File.Exists(path))
			{
				try
				{
					this.parentForm.OpenFormByModuleCode("yjs_bdcgl", path);
					this.parentForm.OpenFormByModuleCode("yjs_bdwjj", path);
				}
				catch (Exception ex)
				{
					Log.Error("打开文件", ex);
					MsgBox.ShowError("文件打开失败，错误信息：" + ex.Message);
				}
			}
			else if (MsgBox.ShowQuestionYesNo("文件不存在，是否移除记录？"))
			{
				new ProHistory().RemoveHistory(path);
				this.LoadFileList();
			}
		}

		/// <summary>
		/// Clears and recreates both the tiles and the toolbar buttons, so repeated calls do not
		/// duplicate them.
		/// </summary>
		public void LoadFunctionList()
		{
			if (this.newPnlFunctions.Controls.Count > 0)
			{
				this.newPnlFunctions.Controls.Clear();
			}
			XmlDocument xmlDoc = ResourceHelper.ReadMenuBarXml_From_Resource();
			XmlNodeList mainModules = xmlDoc.SelectNodes("APP/MainModuleCollection/MainModule");
			int index = 1;
			int spacing = 20;
			foreach (XmlNode item in mainModules)
			{
				EpModule module = this.parentForm.parseXmlNode2EpModule(item);
				OneFuctionItemLYT oneFuctionItem = new OneFuctionItemLYT();
				oneFuctionItem.lblFunName.Tag = module;
				oneFuctionItem.picFunIcon.Tag = module;
				oneFuctionItem.pnlContent.Tag = module;
				oneFuctionItem.FunName = module.ModuleName;
				this.dSkinToolTip1.SetToolTip(oneFuctionItem.lblFunName, module.ModuleName);
				oneFuctionItem.ToolTip = module.ToolTip;
				oneFuctionItem.IconAssemblyName = module.AssemblyName_Icon;
				oneFuctionItem.IconResourceName = module.ResourceName_Icon;
				// Tiles are stacked with a 20 px gap: with a tile height of 80, tiles 1, 2 and 3
				// land at y = 0, 100 and 200.
				oneFuctionItem.Location = new Point(5, oneFuctionItem.Height * (index - 1) + spacing * (index - 1));
				oneFuctionItem.pnlContent.MouseClick += Item_MouseClick;
				oneFuctionItem.picFunIcon.MouseClick += Item_MouseClick;
				oneFuctionItem.lblFunName.MouseClick += Item_MouseClick;
				this.newPnlFunctions.Controls.Add(oneFuctionItem);
				index++;
			}
			if (this.flowPnlButtons.Controls.Count > 0)
			{
				this.flowPnlButtons.Controls.Clear();
			}
			int buttonsWidth = 0;
			foreach (XmlNode buttonNode in xmlDoc.SelectNodes("APP/ToolBar/Button"))
			{
				EpModule buttonModule = this.parentForm.parseXmlNode2EpModule(buttonNode);
				Button4LYTHome button4LYTHome = new Button4LYTHome();
				button4LYTHome.Tag = buttonModule;
				button4LYTHome.Text = buttonModule.ModuleName;
				button4LYTHome.MouseClick += Item_MouseClick;
				this.flowPnlButtons.Controls.Add(button4LYTHome);
				// The panel width is the sum of each button's width plus its left and right
				// margins, so the buttons fit in one row. With no ToolBar buttons the width
				// becomes 0.
				buttonsWidth = buttonsWidth + button4LYTHome.Width + button4LYTHome.Margin.Left + button4LYTHome.Margin.Right;
			}
			this.flowPnlButtons.Width = buttonsWidth;
		}

		/// <summary>
		/// Every control wired to this handler has an EpModule in its Tag, set in LoadFunctionList.
		/// </summary>
		private void Item_MouseClick(object sender, MouseEventArgs e)
		{
			Control control = (Control)sender;
			this.parentForm.DoItemClick((EpModule)control.Tag);
		}

		private void HomeDeskCtl_SizeChanged(object sender, EventArgs e)
		{
			this.ResetControl();
		}

		private void ResetControl()
		{
			// Below 604 px of control height, 320 px is reserved for the lower area, otherwise 420
			// px: a height of 727 gives a banner of 307, and 600 gives 280.
			this.pnlLbt.Height = ((base.Height < 604) ? (base.Height - 320) : (base.Height - 420));
			foreach (Control item in this.newPnlFileList.Controls)
			{
				// The exact type check leaves any other control in the panel at its own width.
				if (item.GetType() == typeof(OneFileInfoItem))
				{
					item.Width = this.newPnlFileList.Width - 30;
				}
			}
			this.SetFormRoundRectRgn(this.webBrowser, 10);
		}

		/// <summary>
		/// Cancels the browser's own new window and passes the browser's StatusText to
		/// ComFunction.CallWebBrowserRun.
		/// </summary>
		private void webBrowser_NewWindow(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			WebBrowser browser = sender as WebBrowser;
			ComFunction.CallWebBrowserRun(browser.StatusText, false);
		}

		/// <summary>
		/// The region extends one pixel past the control's width and height, with corner ellipses
		/// rgnRadius wide and high. Reading form.Handle creates the window handle if it does not
		/// exist yet.
		/// </summary>
		public void SetFormRoundRectRgn(Control form, int rgnRadius)
		{
			int i = CreateRoundRectRgn(0, 0, form.Width + 1, form.Height + 1, rgnRadius, rgnRadius);
			SetWindowRgn(form.Handle, i, true);
			DeleteObject(i);
		}

		/// <summary>
		/// Region handles are passed as int between these native region calls.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
		public static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int x3, int y3);

		[DllImport("User32.dll", EntryPoint = "SetWindowRgn")]
		public static extern int SetWindowRgn(IntPtr hwnd, int hRgn, bool bRedraw);

		[DllImport("gdi32.dll", EntryPoint = "DeleteObject", CharSet = CharSet.Ansi)]
		public static extern int DeleteObject(int hObject);
	}
}
