// The fields, constructor and layout of the checker's main window (frmMain), which the first
// commit's three pieces (frmMain.cs, .2.cs, .3.cs) use but do not hold: written from what they use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.Bizlogic;
using DetectionTool2.UiLibrary;
using MessageObject;

namespace DetectionTool2.Forms
{
    public partial class frmMain
    {
        /// <summary>How many polls a listen loop waits for IPCCheckServer before it gives up.</summary>
        private const int MAXLISTEN = 600;

        /// <summary>The longest FAQ title shown in full on the tip line.</summary>
        private const int FaqPrintTxtLength = 30;

        private System.ComponentModel.IContainer components;

        // ---- state ----
        private readonly SynchronizationContext UiContext;
        private readonly string RunArgs;
        private string CurrentMode = "";
        private string SessionKey = "";
        private string exportMode = "";
        private string reportDir = "";
        private bool IsQuickMode;
        private bool IsScanning;
        private bool IsCheckDone;
        private bool ShouldRunCheck;
        private bool HasFailedCheck;
        private bool isOnline;
        private bool isLimited;
        private bool _checkPass;
        private int ProcessRetryCount;
        private int ProgressBarWidth;
        private int indexprint;
        private Thread WorkerThread;
        private KeyValuePair<string, IpcMsg> CurrentIpcMessage;
        private KeyValuePair<string, IpcMsg> _lastIpcMessage;
        private readonly Dictionary<string, IpcMsg> ResultMessages = new Dictionary<string, IpcMsg>();
        private Dictionary<string, string> certResults = new Dictionary<string, string>();
        private FaqInfo typFAQ;
        private Dictionary<int, List<string>> dicFaqPrint;
        private Point MainPanelLocation;
        private Size MainPanelSize;
        private Size FullPanelSize;
        private Point ProgressPanelLocation;

        // ---- controls ----
        private TabControl mainTabs;
        private Panel MainPanel;
        private Panel StatusPanel;
        private Label StatusLabel;
        private Panel ProgressPanel;
        private Panel ProgressContainer;
        private ProgressBar ProgressBar;
        private FlowLayoutPanel OptionsPanel;
        private Panel ResultPanel;
        private PictureBox statusPicture;
        private ImageList statusImages;
        private Label statusLabel;
        private Button actionButton;
        private LinkLabel helpLink;
        private LinkLabel linkLabelNeedHelp;
        private LinkLabel linkLabelUpdateIe;
        private Label driverWarningLabel;
        private UCCertInfo certInfoControl;
        private UCMemberHomePage ucMemberHomePage;
        private Panel navPanel;
        private PictureBox picline;
        private PictureBox MifUsbNav;
        private PictureBox GxNav;
        private PictureBox OaSeal;
        private PictureBox KmTestTool;
        private PictureBox BjCaTestTool;
        private PictureBox WtTestTool;
        private ContextMenuStrip menuTestTools;
        private Button btn_Setting;
        private Button btn_account;
        private Button btn_Member_ph;
        private Button btn_Advertise;
        private Button btn_CAExist;
        private PictureBox btn_langue;
        private PictureBox pic_IE9;
        private Panel Pnl;
        private Panel languageSwitch;
        private Label lab_QA;
        private Label lab_print;
        private System.Windows.Forms.Timer printTimer;
        private ToolTip toolTip;
        private PictureBox slideImage;
        private PictureBox bmpIcon;
        private PictureBox bmpIconBQ;
        private Label plusTtText;
        private Label noticeInformation;
        private Button Btn_TestTools;
        private Button Btn_SetMain;
        private PictureBox pic_TestTools;

        /// <summary>
        /// runArgs is the launcher's mode. The window hosts the .NET Remoting queue that
        /// IPCCheckServer pushes its results to, before any check is started.
        /// </summary>
        public frmMain(string runArgs)
        {
            RunArgs = runArgs ?? "";
            InitializeComponent();
            UiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            RegisterIpcServer();
            InitializeHelpLink();
            InitializeUpdateAndTipLinks();
            ApplyConfiguredVisibility();
            ApplyDpiLayout();
            LoadFaqTips();
            Shown += OnMainFormShown;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            SuspendLayout();
            Text = "DetectionTool2";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(920, 600);
            BackColor = Color.White;
            MaximizeBox = false;

            navPanel = new Panel { Name = "navPanel", Dock = DockStyle.Left, Width = 180, BackColor = Color.FromArgb(240, 244, 250) };
            picline = new PictureBox { Name = "picline", Location = new Point(0, 200), Size = new Size(4, 200) };
            navPanel.Controls.Add(picline);
            menuTestTools = new ContextMenuStrip(components) { Name = "menuTestTools" };
            MifUsbNav = NavPicture("MifUsbNav");
            GxNav = NavPicture("GxNav");
            OaSeal = NavPicture("OaSeal");
            KmTestTool = NavPicture("KmTestTool");
            BjCaTestTool = NavPicture("BjCaTestTool");
            WtTestTool = NavPicture("WtTestTool");
            // The slots that isHiddenNav names by number: pic_1..pic_5 and their labels, and a
            // menu item per navigation picture.
            string[] navNames = { MifUsbNav.Name, GxNav.Name, OaSeal.Name, KmTestTool.Name, BjCaTestTool.Name };
            for (int i = 1; i <= 5; i++)
            {
                navPanel.Controls.Add(new PictureBox { Name = "pic_" + i, Size = new Size(48, 48), Visible = false });
                navPanel.Controls.Add(new Label { Name = "pic_" + i + "_Name", AutoSize = true, Text = navNames[i - 1], Visible = false });
                menuTestTools.Items.Add(new ToolStripMenuItem(navNames[i - 1]) { Name = navNames[i - 1], Visible = false });
            }
            MifUsbNav.MouseEnter += ShowStatusIconTwo;
            MifUsbNav.MouseLeave += ShowStatusIconOne;
            MifUsbNav.Click += RelaySecondAction;
            GxNav.MouseEnter += ShowLinkIconTwo;
            GxNav.MouseLeave += ShowLinkIconOne;
            GxNav.Click += RelayFirstAction;
            OaSeal.MouseEnter += ShowUpdateIconTwo;
            OaSeal.MouseLeave += ShowUpdateIconOne;
            KmTestTool.Click += RelayThirdAction;
            WtTestTool.Click += ShowMessageAfterBase;

            btn_Setting = new Button { Name = "btn_Setting", Visible = false, Text = "Setting" };
            btn_account = new Button { Name = "btn_account", Visible = false, Text = "Account" };
            btn_Member_ph = new Button { Name = "btn_Member_ph", Text = "Member" };
            btn_Advertise = new Button { Name = "btn_Advertise", Text = "Advertise" };
            btn_CAExist = new Button { Name = "btn_CAExist", Text = "CA" };
            btn_CAExist.Click += OnEnterPinClick;
            btn_langue = new PictureBox { Name = "btn_langue", Size = new Size(24, 24), Location = new Point(880, 4) };
            btn_langue.MouseEnter += ShowHelpIconTwo;
            btn_langue.MouseLeave += ShowHelpIconOne;
            btn_langue.Click += ChangeLanguage;
            pic_IE9 = new PictureBox { Name = "pic_IE9", Size = new Size(120, 30) };
            pic_IE9.MouseDown += ShowBannerImage;
            pic_IE9.MouseUp += ShowAltBannerImage;
            pic_IE9.Click += OnDownloadLinkClick;
            Btn_TestTools = new Button { Name = "Btn_TestTools", Text = "Tools", Width = 80 };
            Btn_SetMain = new Button { Name = "Btn_SetMain", Text = "Main", Width = 80 };
            pic_TestTools = new PictureBox { Name = "pic_TestTools", Size = new Size(24, 24) };
            slideImage = new PictureBox { Name = "slideImage", Size = new Size(160, 60) };
            bmpIcon = new PictureBox { Name = "bmpIcon", Size = new Size(16, 16) };
            bmpIconBQ = new PictureBox { Name = "bmpIconBQ", Size = new Size(16, 16) };
            plusTtText = new Label { Name = "plusTtText", AutoSize = true };
            noticeInformation = new Label { Name = "noticeInformation", AutoSize = true, Font = new Font(FontFamily.GenericSansSerif, 9f) };
            foreach (Control c in new Control[] { btn_Setting, btn_account, btn_Member_ph, btn_Advertise, btn_CAExist, pic_IE9, slideImage, bmpIcon, bmpIconBQ, plusTtText, noticeInformation })
            {
                c.Dock = DockStyle.Bottom;
                navPanel.Controls.Add(c);
            }

            mainTabs = new TabControl { Name = "mainTabs", Dock = DockStyle.Fill };
            foreach (string tab in new[] { "modeSecurityCheck", "modeSuggest", "modeVerify", "modeFAQ", "modeMyCert", "modeLogin", "modeBidOpen" })
            {
                mainTabs.TabPages.Add(new TabPage(tab) { Name = tab });
            }
            TabPage checkPage = mainTabs.TabPages["modeSecurityCheck"];

            // The check page: the status and progress strip on top, the rows of checks below,
            // and the result panel that covers the page once the checks are done.
            MainPanel = new Panel { Name = "MainPanel", Location = new Point(0, 0), Size = new Size(730, 110) };
            StatusPanel = new Panel { Name = "StatusPanel", Location = new Point(0, 0), Size = new Size(730, 110) };
            StatusLabel = new Label { Name = "StatusLabel", AutoSize = true, Location = new Point(20, 40), Font = new Font(FontFamily.GenericSansSerif, 12f) };
            StatusPanel.Controls.Add(StatusLabel);
            ProgressPanel = new Panel { Name = "ProgressPanel", Location = new Point(0, -200), Size = new Size(730, 110) };
            ProgressContainer = new Panel { Name = "ProgressContainer", Location = new Point(20, 50), Size = new Size(690, 24) };
            ProgressBar = new ProgressBar { Name = "ProgressBar", Location = new Point(12, 2), Size = new Size(666, 20) };
            ProgressContainer.Controls.Add(ProgressBar);
            ProgressPanel.Controls.Add(ProgressContainer);
            MainPanel.Controls.Add(StatusPanel);
            MainPanel.Controls.Add(ProgressPanel);
            OptionsPanel = new FlowLayoutPanel { Name = "OptionsPanel", Location = new Point(0, 112), Size = new Size(730, 420), FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };

            ResultPanel = new Panel { Name = "ResultPanel", Location = new Point(0, -600), Size = new Size(730, 110) };
            statusImages = new ImageList(components) { ImageSize = new Size(64, 64) };
            statusImages.Images.Add(new Bitmap(64, 64));
            statusImages.Images.Add(new Bitmap(64, 64));
            statusPicture = new PictureBox { Name = "statusPicture", Location = new Point(20, 20), Size = new Size(64, 64) };
            statusLabel = new Label { Name = "statusLabel", AutoSize = true, Location = new Point(100, 40), Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold) };
            actionButton = new Button { Name = "actionButton", Location = new Point(602, 31), Size = new Size(165, 39) };
            actionButton.Click += btnInstalls_Click;
            helpLink = new LinkLabel { Name = "helpLink", AutoSize = false, Size = new Size(65, 20), Location = new Point(652, 70) };
            helpLink.Click += OnHelpLinkClick;
            helpLink.MouseEnter += OnLinkMouseEnter;
            helpLink.MouseLeave += OnLinkMouseLeave;
            LinkLabel linkLabelDownload3 = new LinkLabel { Name = "linkLabelDownload3", AutoSize = true, Location = new Point(100, 80), Visible = false, Text = "FAQ" };
            linkLabelDownload3.Click += OpenFaqHome;
            LinkLabel linkLabelDownload = new LinkLabel { Name = "linkLabelDownload", AutoSize = true, Location = new Point(160, 80), Visible = false, Text = "IE" };
            linkLabelDownload.Click += OnDownloadLinkClick;
            LinkLabel linkLabel2 = new LinkLabel { Name = "linkLabel2", AutoSize = true, Location = new Point(220, 80), Visible = false, Text = "CA" };
            linkLabel2.Click += OpenFaqHomeAlt;
            Label lbwarn = new Label { Name = "lbwarn", AutoSize = true, Location = new Point(280, 80), Visible = false, ForeColor = Color.FromArgb(248, 126, 128) };
            ResultPanel.Controls.AddRange(new Control[] { statusPicture, statusLabel, actionButton, helpLink, linkLabelDownload3, linkLabelDownload, linkLabel2, lbwarn });
            linkLabelNeedHelp = new LinkLabel();
            linkLabelUpdateIe = new LinkLabel();
            driverWarningLabel = new Label();

            lab_QA = new Label { Name = "lab_QA", AutoSize = true, Location = new Point(10, 540), Text = "FAQ" };
            lab_QA.Click += OpenFaqHome;
            lab_print = new Label { Name = "lab_print", AutoSize = true, Location = new Point(50, 540) };
            lab_print.Click += OpenCurrentFaq;
            printTimer = new System.Windows.Forms.Timer(components);
            toolTip = new ToolTip(components);
            checkPage.Controls.AddRange(new Control[] { ResultPanel, MainPanel, OptionsPanel, lab_QA, lab_print });

            certInfoControl = new UCCertInfo { Name = "certInfoControl", Dock = DockStyle.Fill };
            mainTabs.TabPages["modeMyCert"].Controls.Add(certInfoControl);
            ucMemberHomePage = new UCMemberHomePage { Name = "ucMemberHomePage", Dock = DockStyle.Fill };
            mainTabs.TabPages["modeFAQ"].Controls.Add(ucMemberHomePage);
            mainTabs.SelectedIndexChanged += Main_SelectedIndexChanged;

            languageSwitch = new Panel { Name = "languageSwitch", Dock = DockStyle.Fill };
            Pnl = new Panel { Name = "Pnl", Visible = false, BackColor = Color.White };
            Controls.Add(Pnl);
            Controls.Add(mainTabs);
            Controls.Add(navPanel);
            Controls.Add(btn_langue);
            btn_langue.BringToFront();

            MainPanelLocation = MainPanel.Location;
            MainPanelSize = MainPanel.Size;
            FullPanelSize = new Size(730, 110);
            ProgressPanelLocation = new Point(0, 0);
            ResumeLayout(false);
        }

        private PictureBox NavPicture(string name)
        {
            PictureBox picture = new PictureBox { Name = name, Size = new Size(48, 48), Visible = false, Cursor = Cursors.Hand };
            navPanel.Controls.Add(picture);
            return picture;
        }
    }
}
