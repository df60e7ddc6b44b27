/*
 * Runs a modal QR-code scan dialog. Once the form is shown, it asks the server to create a QR code
 * for the caller's request and displays the returned image, or encodes one locally. It then polls
 * the server every second for the scan status. Status "01" updates the prompt. Status "02" copies
 * the returned qrinfo back into the request and closes with OK. After five minutes an expiry image
 * and a refresh button replace the QR code. Request must be set before the form is shown.
 */
namespace NorvoBex.ALVELIO
{
    using NorvoBex;
    using NorvoBex.Properties;
    using NorvoBex.TBFile;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using ThoughtWorks.QRCode.Codec;

    internal class Form2 : Form
    {
        /// <summary>
        /// Default app name shown in the prompt, replaced by the Request setter when the request or
        /// app config supplies one.
        /// </summary>
        private string AppName = "新点标证通APP";
        private IContainer components;
        private DownloadTips downloadTips1;
        private string STR_MP_SERVERURL = "";
        /// <summary>
        /// Id from the last successful createQR call. It stays null until one succeeds, and a
        /// failed later refresh keeps the previous id.
        /// </summary>
        private string strQRInfoCode;
        /// <summary>
        /// Placeholder template. The Request setter fills it in once, so a second assignment finds
        /// no {0} and keeps the first app name.
        /// </summary>
        private string tipStr = "请在{0}上扫码后点击确认按钮";
        private PictureBox picClose;
        private Label lbl_CurrentOper;
        private Timer timer_GetRst;
        private Timer timer_RefreshQR;
        private Panel panel1;
        private Button button1;
        private PictureBox picRefreshQR;
        private PictureBox PicImage;
        private Panel panel2;
        private Label lblTips;
        private TBFileCAContext request;

        public Form2()
        {
            this.InitializeComponent();
            // DoubleBuffered is protected on Control, so it is set through reflection with
            // NonPublic binding.
            base.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, true, null);
            int x = (this.panel2.Width - this.downloadTips1.Width) / 2;
            int y = this.downloadTips1.Location.Y;
            // Centers downloadTips1 horizontally using panel2's width while keeping its designer Y
            // position.
            this.downloadTips1.Location = new System.Drawing.Point(x, y);
            this.downloadTips1.Location = new System.Drawing.Point(x, y);
            // Parenting the refresh icon to the picture box lets its transparent background show
            // the image beneath instead of the panel.
            this.picRefreshQR.Parent = this.PicImage;
        }

        private System.Drawing.Bitmap ConvertImage(string strContent)
        {
            try
            {
                QRCodeEncoder encoder = new QRCodeEncoder
                {
                    QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
                    QRCodeScale = 5,
                    QRCodeVersion = 0,
                    QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M
                };
                // Byte mode, 5 pixels per module, error correction level M.
                return encoder.Encode(strContent);
            }
            catch (Exception)
            {
                // On an encoding failure the picture box receives null and shows no image.
                return null;
            }
        }

        private void Form2_DoubleClick(object sender, EventArgs e)
        {
            if (MessageBox.Show("是否退出扫码操作？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                base.Close();
            }
        }

        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.timer_GetRst.Enabled = false;
            this.timer_RefreshQR.Enabled = false;
        }

        private void Form2_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 0x1B is Escape; KeyPreview lets the form see it before child controls do. Setting
            // DialogResult closes a modal dialog.
            if ((e.KeyChar == '\x001b') && 
                (MessageBox.Show("是否退出扫码操作？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK))
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        private void Form2_Load(object sender, EventArgs e)
        {
        }

        private void Form2_Shown(object sender, EventArgs e)
        {
            // Fetches the first QR code before the timers start. The intervals below replace the
            // designer's 5000 and 60000 ms values.
            this.RefreshQRImage();
            // Polling starts only if a QR id was obtained. RefreshQRImage also enables the timer
            // itself on success.
            this.timer_GetRst.Enabled = this.strQRInfoCode != null;
            this.timer_GetRst.Interval = 0x3e8;
            this.timer_GetRst.Tick += new EventHandler(this.timer_GetRst_Tick);
            this.timer_RefreshQR.Enabled = true;
            // 300000 ms is five minutes, after which timer_RefreshQR_Tick marks the code as
            // expired.
            this.timer_RefreshQR.Interval = 300000;
            this.timer_RefreshQR.Tick += new EventHandler(this.timer_RefreshQR_Tick);
        }

        /// <summary>
        /// Reads request.body.qrinfo.des, so Request must hold a body with qrinfo. Up to two
        /// createQR attempts are made: failure on attempt 1 waits 1000 ms and retries; failure on
        /// attempt 2 waits again, then shows the server URL in an error box.
        /// </summary>
        private void RefreshQRImage()
        {
            this.lbl_CurrentOper.Text = this.request.body.qrinfo.des;
            this.lbl_CurrentOper.Location = new System.Drawing.Point((base.Width - this.lbl_CurrentOper.Width) / 2, this.lbl_CurrentOper.Location.Y);
            int attempt = 0;
            int maxAttempts = 2;
            // Called once per refresh, before the attempt loop, not once per attempt.
            this.request.RefreshToken();
            do
            {
                attempt++;
                RtnMsg msg = ComFunction.PostMsg(string.Format("{0}/rest/mcert/frame/qrinfo/createQR", this.STR_MP_SERVERURL), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this.request)));
                TBFileCAQRResponse response = msg.IsGood ? JsonConvert.DeserializeObject<TBFileCAQRResponse>(msg.RtnContent) : null;
                if ((response != null) && (response.custom != null))
                {
                    string strContent = "";
                    this.strQRInfoCode = response.custom.qrcodeid;
                    // A server-rendered image takes priority. Otherwise the QR code is drawn
                    // locally from content, or from the id alone.
                    if (!string.IsNullOrEmpty(response.custom.qrimagebase64))
                    {
                        Bitmap qrBitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(response.custom.qrimagebase64)));
                        this.PicImage.Image = qrBitmap;
                    }
                    else
                    {
                        if (response.custom.content == null)
                        {
                            // For an id of abc this builds {"qrcodeid":"abc"}.
                            strContent = "{\"qrcodeid\":\"" + this.strQRInfoCode + "\"}";
                        }
                        else
                        {
                            strContent = response.custom.content.ToString();
                        }
                        this.PicImage.Image = this.ConvertImage(strContent);
                    }
                    this.timer_GetRst.Enabled = true;
                    break;
                }
                System.Threading.Thread.Sleep(0x3e8);
                if (attempt == maxAttempts)
                {
                    MessageBox.Show(string.Format("同步服务器失败，请检查网络是否正常。\r\n[{0}]", this.STR_MP_SERVERURL));
                }
            }
            while (attempt < maxAttempts);
        }

        /// <summary>
        /// Posts the current id with the request's head and a new UTC timestamp. Responses that
        /// fail or carry another status leave the timer running for the next tick.
        /// </summary>
        private void timer_GetRst_Tick(object sender, EventArgs e)
        {
            TBFileCAQuery query = new TBFileCAQuery
            {
                head = this.request.head
            };
            query.head.timestamp = ComFunction.GetUTCTime();
            query.body = new CustomBean
            {
                qrcodeid = this.strQRInfoCode
            };
            RtnMsg msg = ComFunction.PostMsg(string.Format("{0}/rest/mcert/frame/qrinfo/queryQRResult", this.STR_MP_SERVERURL), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(query)));
            if (msg.IsGood)
            {
                TBFileCAQRResponse response = JsonConvert.DeserializeObject<TBFileCAQRResponse>(msg.RtnContent);
                if (response.custom != null)
                {
                    string des;
                    string appName;
                    string qrstatus = response.custom.qrstatus;
                    if (!(qrstatus == "01"))
                    {
                        if (!(qrstatus == "02"))
                        {
                            return;
                        }
                    }
                    else
                    {
                        des = "请在{0}上点击确认按钮";
                        appName = "新点标证通APP";
                        // This prompt takes the app name from app config only, not from the
                        // request's AppName.
                        if (ConfigurationManager.AppSettings["AppName"] != null)
                        {
                            appName = ConfigurationManager.AppSettings["AppName"];
                        }
                        des = string.Format(des, appName);
                        this.lbl_CurrentOper.Text = des;
                        return;
                    }
                    // Hands the scanned result back through Request so the caller can read it
                    // after OK.
                    this.request.body.qrinfo = response.custom.qrinfo;
                    this.timer_GetRst.Enabled = false;
                    base.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
        }

        private void timer_RefreshQR_Tick(object sender, EventArgs e)
        {
            // Swaps the QR code for the expiry image and shows the refresh button over it. Polling
            // is not stopped here.
            this.PicImage.Image = Resources.QRCodesx;
            this.button1.Parent = this.PicImage;
            this.button1.Visible = true;
            this.picRefreshQR.Visible = true;
            this.timer_RefreshQR.Enabled = false;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // 0x2000000 is WS_EX_COMPOSITED, which paints the form and its children together
                // to reduce flicker.
                createParams.ExStyle |= 0x2000000;
                return createParams;
            }
        }

        public TBFileCAContext Request
        {
            get
            {
                return this.request;
            }
            set
            {
                this.request = value;
                // An empty mp_serverurl on the request falls back to the MP_ServerURL app setting.
                this.STR_MP_SERVERURL = string.IsNullOrEmpty(value.mp_serverurl) ? ConfigurationManager.AppSettings["MP_ServerURL"] : value.mp_serverurl;
                if (!string.IsNullOrEmpty(value.AppName))
                {
                    this.AppName = value.AppName;
                }
                else if (ConfigurationManager.AppSettings["AppName"] != null)
                {
                    this.AppName = ConfigurationManager.AppSettings["AppName"];
                }
                this.tipStr = string.Format(this.tipStr, this.AppName);
                this.lblTips.Text = this.tipStr;
            }
        }

        /// <summary>
        /// Also wired to picRefreshQR's click. It fetches a new code and restarts the five-minute
        /// expiry countdown.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.picRefreshQR.Visible = false;
            this.button1.Visible = false;
            this.PicImage.Image = Resources.Refreshing;
            this.RefreshQRImage();
            this.timer_RefreshQR.Enabled = true;
        }

        /// <summary>
        /// components owns both timers, so disposing it stops and releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. picClose's click reuses the confirm-and-close handler from
        /// double-click. The form is borderless and hidden from the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblTips = new Label();
            this.timer_GetRst = new Timer(this.components);
            this.timer_RefreshQR = new Timer(this.components);
            this.lbl_CurrentOper = new Label();
            this.panel1 = new Panel();
            this.button1 = new Button();
            this.picRefreshQR = new PictureBox();
            this.PicImage = new PictureBox();
            this.panel2 = new Panel();
            this.picClose = new PictureBox();
            this.downloadTips1 = new DownloadTips();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.picRefreshQR).BeginInit();
            ((ISupportInitialize)this.PicImage).BeginInit();
            this.panel2.SuspendLayout();
            ((ISupportInitialize)this.picClose).BeginInit();
            base.SuspendLayout();
            this.lblTips.Anchor = AnchorStyles.Top;
            this.lblTips.AutoSize = true;
            this.lblTips.BackColor = Color.Transparent;
            this.lblTips.Font = new System.Drawing.Font("宋体", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.lblTips.ForeColor = Color.White;
            this.lblTips.Location = new System.Drawing.Point(0x26, 0x59);
            this.lblTips.Name = "lblTips";
            this.lblTips.Size = new System.Drawing.Size(0xe8, 0x15);
            this.lblTips.TabIndex = 1;
            this.lblTips.Text = "请在{0}上点击确认按钮";
            this.lblTips.Visible = false;
            this.timer_GetRst.Interval = 0x1388;
            this.timer_RefreshQR.Interval = 0xea60;
            this.lbl_CurrentOper.Anchor = AnchorStyles.Bottom;
            this.lbl_CurrentOper.BackColor = Color.Transparent;
            this.lbl_CurrentOper.Font = new System.Drawing.Font("思源黑体 CN Regular", 13f);
            this.lbl_CurrentOper.ForeColor = Color.White;
            this.lbl_CurrentOper.Location = new System.Drawing.Point(0x3d, 7);
            this.lbl_CurrentOper.Name = "lbl_CurrentOper";
            this.lbl_CurrentOper.Size = new System.Drawing.Size(0xf2, 0x1a);
            this.lbl_CurrentOper.TabIndex = 2;
            this.lbl_CurrentOper.Text = "正在进行的操作：获取证书信息";
            this.lbl_CurrentOper.TextAlign = ContentAlignment.TopCenter;
            this.panel1.Anchor = AnchorStyles.None;
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.picRefreshQR);
            this.panel1.Controls.Add(this.PicImage);
            this.panel1.Location = new System.Drawing.Point(0x37, 0x43);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(230, 230);
            this.panel1.TabIndex = 3;
            this.button1.BackColor = Color.Transparent;
            this.button1.BackgroundImageLayout = ImageLayout.Zoom;
            this.button1.Cursor = Cursors.Hand;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = FlatStyle.Flat;
            this.button1.Font = new System.Drawing.Font("思源黑体 CN Regular", 13.2f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.button1.ForeColor = SystemColors.ControlText;
            this.button1.Location = new System.Drawing.Point(0x30, 0x9c);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(0x95, 0x31);
            this.button1.TabIndex = 1;
            this.button1.Text = "点击刷新二维码";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Visible = false;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.picRefreshQR.BackColor = Color.Transparent;
            this.picRefreshQR.Cursor = Cursors.Hand;
            this.picRefreshQR.Image = Resources.Vector;
            this.picRefreshQR.Location = new System.Drawing.Point(0x4a, 0x56);
            this.picRefreshQR.Margin = new Padding(2);
            this.picRefreshQR.Name = "picRefreshQR";
            this.picRefreshQR.Size = new System.Drawing.Size(0x56, 0x40);
            this.picRefreshQR.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picRefreshQR.TabIndex = 1;
            this.picRefreshQR.TabStop = false;
            this.picRefreshQR.Visible = false;
            this.picRefreshQR.Click += new EventHandler(this.button1_Click);
            this.PicImage.Anchor = AnchorStyles.None;
            this.PicImage.BackColor = Color.Transparent;
            this.PicImage.Image = Resources.Refreshing;
            this.PicImage.Location = new System.Drawing.Point(0, 0);
            this.PicImage.Name = "PicImage";
            this.PicImage.Padding = new Padding(1, 1, 0, 0);
            this.PicImage.Size = new System.Drawing.Size(230, 230);
            this.PicImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.PicImage.TabIndex = 0;
            this.PicImage.TabStop = false;
            this.panel2.BackColor = Color.FromArgb(0x4b, 0x92, 0xff);
            this.panel2.Controls.Add(this.picClose);
            this.panel2.Controls.Add(this.lbl_CurrentOper);
            this.panel2.Location = new System.Drawing.Point(-1, 4);
            this.panel2.Margin = new Padding(2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(0x152, 0x29);
            this.panel2.TabIndex = 4;
            this.picClose.Cursor = Cursors.Hand;
            this.picClose.Image = Resources.close;
            this.picClose.Location = new System.Drawing.Point(0x135, 7);
            this.picClose.Margin = new Padding(2);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(0x1a, 0x1a);
            this.picClose.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picClose.TabIndex = 3;
            this.picClose.TabStop = false;
            this.picClose.Click += new EventHandler(this.Form2_DoubleClick);
            this.downloadTips1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.downloadTips1.Location = new System.Drawing.Point(0x4e, 0x136);
            this.downloadTips1.Margin = new Padding(2);
            this.downloadTips1.Name = "downloadTips1";
            this.downloadTips1.Size = new System.Drawing.Size(0xc4, 30);
            this.downloadTips1.TabIndex = 5;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.FromArgb(230, 0xf2, 0xff);
            this.BackgroundImageLayout = ImageLayout.Stretch;
            base.ClientSize = new System.Drawing.Size(0x152, 0x15d);
            base.Controls.Add(this.downloadTips1);
            base.Controls.Add(this.panel2);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.lblTips);
            base.FormBorderStyle = FormBorderStyle.None;
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Form2";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            this.Text = "Alvorio";
            base.FormClosing += new FormClosingEventHandler(this.Form2_FormClosing);
            base.Load += new EventHandler(this.Form2_Load);
            base.Shown += new EventHandler(this.Form2_Shown);
            base.DoubleClick += new EventHandler(this.Form2_DoubleClick);
            base.KeyPress += new KeyPressEventHandler(this.Form2_KeyPress);
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)this.picRefreshQR).EndInit();
            ((ISupportInitialize)this.PicImage).EndInit();
            this.panel2.ResumeLayout(false);
            ((ISupportInitialize)this.picClose).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
