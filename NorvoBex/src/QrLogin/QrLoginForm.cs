/*
 * Shows a borderless login dialog that gets a QR code from the server and waits for a phone to
 * confirm the login. The caller must call SetContext before the form is shown: it stores the
 * context and picks the server URL and app name. On Shown, LoadQRCode posts the whole context to
 * GetQrCodeInfo, keeps the returned qrcodeid and displays a QR image. Two timers then run side by
 * side: one polls GetQrCodeStatus with that id, and the other swaps in a timeout image and offers
 * a refresh. Confirmation copies qrinfo back into the shared context and sets DialogResult OK,
 * while Esc or the close icon ask before leaving.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;
using System.Threading;
using ThoughtWorks.QRCode.Codec;
using NorvoBex.TBFile;
using NorvoBex.ALVELIO;
using NorvoBex;

namespace QrLogin
{
    /// <summary>
    ///  扫码登录窗口
    /// </summary>
    internal class QrLoginForm : Form
    {
        #region 私有成员变量

        /// <summary>
        /// 服务器地址
        /// </summary>
        string serverURL;

        /// <summary>
        /// Id of the QR code currently shown; each successful load replaces it, and every status
        /// poll sends it.
        /// </summary>
        string qrcodeid;

        /// <summary>
        /// 扫码上下文
        /// </summary>
        TBFileCAContext m_TBFileCAContext;

        /// <summary>
        /// Starts as a resource default and may be replaced in SetContext.
        /// </summary>
        string appName ;
        /// <summary>
        /// Holds a format string whose {0} SetContext fills with appName.
        /// </summary>
        string timeOutMsg;

        private System.ComponentModel.IContainer components;
        private PictureBox pb_QRImage;
        private Label lbl_APPMorethan;
        private System.Windows.Forms.Timer timer_Refresh;
        private System.Windows.Forms.Timer timer_TimeOut;
        private Label lbl_date;
        private Panel pn_QRCode;
        private Button btn_ReFresh;
        private Panel pn_Title;
        private DownloadTips downloadTips;
        private PictureBox p_Close;
        private PictureBox lk_Refresh;
        #endregion

        #region 覆盖系统对话框方法

        /// <summary>
        /// 减少窗口绘制时的闪烁
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // WS_EX_COMPOSITED paints the form and all its children in one off-screen pass, so
                // the transparent overlays do not flicker.
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }
        #endregion



        public TBFileCAContext GetContext()
        {
            return m_TBFileCAContext;
        }

        /// <summary>
        /// Precedence for the server URL is the context's mp_serverurl, then the "HZ.YT" app
        /// setting. For the app name it is the context's AppName, then the "AppName" setting, then
        /// the constructor's resource default.
        /// </summary>
        public void SetContext(TBFileCAContext value)
        {
            m_TBFileCAContext = value;
            if (string.IsNullOrEmpty(value.mp_serverurl))
            {
                serverURL = ConfigurationManager.AppSettings["HZ.YT"];
            }
            else
            {
                serverURL = value.mp_serverurl;
            }
            if (!string.IsNullOrEmpty(value.AppName))
            {
                appName = value.AppName;
            }
            else if (ConfigurationManager.AppSettings["AppName"] != null)
            {
                appName = ConfigurationManager.AppSettings["AppName"];
            }
            timeOutMsg = string.Format(timeOutMsg, appName);
            lbl_APPMorethan.Text = timeOutMsg;

        }

        #region 可视化设计

        /// <summary>
        /// 初始化<see cref="QrLogin.QrLoginForm"/>类的新实例。
        /// </summary>
        public QrLoginForm()
        {
            serverURL = "";
            appName = NorvoBex.Resources.TBFileResource.TBFileCA_AJ;
            timeOutMsg = NorvoBex.Resources.TBFileResource.TBFileCA_BJ;
            InitializeComponent();
            // DoubleBuffered is a protected property, so it is set through reflection with
            // NonPublic | Instance binding.
            this.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(this, true, null);


            // Centers the tips horizontally across the title panel, for example (338 - 196) / 2 =
            // 71, and keeps its designer Y of 310.
            int cx = (this.pn_Title.Width - this.downloadTips.Width) / 2;
            int cy = this.downloadTips.Location.Y;
            this.downloadTips.Location = new Point(cx, cy);

            this.downloadTips.Location = new Point(cx, cy);

            // A transparent control draws its parent behind it, so reparenting makes the refresh
            // icon show the QR picture rather than the panel.
            this.lk_Refresh.Parent = this.pb_QRImage;
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl_APPMorethan = new Label();
            this.timer_Refresh = new System.Windows.Forms.Timer(this.components);
            this.timer_TimeOut = new System.Windows.Forms.Timer(this.components);
            this.lbl_date = new Label();
            this.pn_QRCode = new Panel();
            this.btn_ReFresh = new Button();
            this.lk_Refresh = new PictureBox();
            this.pb_QRImage = new PictureBox();
            this.pn_Title = new Panel();
            this.p_Close = new PictureBox();
            this.downloadTips = new DownloadTips();
            this.pn_QRCode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lk_Refresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_QRImage)).BeginInit();
            this.pn_Title.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_APPMorethan
            // 
            this.lbl_APPMorethan.Anchor = AnchorStyles.Top;
            this.lbl_APPMorethan.AutoSize = true;
            this.lbl_APPMorethan.BackColor = Color.Transparent;
            this.lbl_APPMorethan.Font = new Font("宋体", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lbl_APPMorethan.ForeColor = Color.White;
            this.lbl_APPMorethan.Location = new Point(38, 89);
            this.lbl_APPMorethan.Name = "lbl_APPMorethan";
            this.lbl_APPMorethan.Size = new Size(232, 21);
            this.lbl_APPMorethan.TabIndex = 1;
            this.lbl_APPMorethan.Text = "已扫码，请在{0}上确认登录";
            this.lbl_APPMorethan.Visible = false;
            // 
            // timer_Refresh
            // 
            this.timer_Refresh.Interval = 5000;
            // 
            // timer_TimeOut
            // 
            this.timer_TimeOut.Interval = 60000;
            // 
            // lbl_date
            // 
            this.lbl_date.Anchor = AnchorStyles.Bottom;
            this.lbl_date.BackColor = Color.Transparent;
            this.lbl_date.Font = new Font("微软雅黑", 13F);
            this.lbl_date.ForeColor = Color.White;
            this.lbl_date.Location = new Point(61, 7);
            this.lbl_date.Name = "lbl_date";
            this.lbl_date.Size = new Size(242, 26);
            this.lbl_date.TabIndex = 2;
            this.lbl_date.Text = "扫码登录";
            this.lbl_date.TextAlign = ContentAlignment.TopCenter;
            // 
            // pn_QRCode
            // 
            this.pn_QRCode.Anchor = AnchorStyles.None;
            this.pn_QRCode.BackColor = SystemColors.Control;
            this.pn_QRCode.Controls.Add(this.btn_ReFresh);
            this.pn_QRCode.Controls.Add(this.lk_Refresh);
            this.pn_QRCode.Controls.Add(this.pb_QRImage);
            this.pn_QRCode.Location = new Point(55, 67);
            this.pn_QRCode.Name = "pn_QRCode";
            this.pn_QRCode.Size = new Size(230, 230);
            this.pn_QRCode.TabIndex = 3;
            // 
            // btn_ReFresh
            // 
            this.btn_ReFresh.BackColor = Color.Transparent;
            this.btn_ReFresh.BackgroundImageLayout = ImageLayout.Zoom;
            this.btn_ReFresh.Cursor = Cursors.Hand;
            this.btn_ReFresh.FlatAppearance.BorderSize = 0;
            this.btn_ReFresh.FlatStyle = FlatStyle.Flat;
            this.btn_ReFresh.Font = new Font("微软雅黑", 13.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btn_ReFresh.ForeColor = SystemColors.ControlText;
            this.btn_ReFresh.Location = new Point(48, 156);
            this.btn_ReFresh.Name = "btn_ReFresh";
            this.btn_ReFresh.Size = new Size(149, 49);
            this.btn_ReFresh.TabIndex = 1;
            this.btn_ReFresh.Text = "点击刷新";
            this.btn_ReFresh.UseVisualStyleBackColor = false;
            this.btn_ReFresh.Visible = false;
            this.btn_ReFresh.Click += new EventHandler(this.btn_ReFresh_Click);
            // 
            // lk_Refresh
            // 
            this.lk_Refresh.BackColor = Color.Transparent;
            this.lk_Refresh.Cursor = Cursors.Hand;
            this.lk_Refresh.Image = NorvoBex.Properties.Resources.refresh;
            this.lk_Refresh.Location = new Point(74, 86);
            this.lk_Refresh.Margin = new Padding(2, 2, 2, 2);
            this.lk_Refresh.Name = "lk_Refresh";
            this.lk_Refresh.Size = new Size(86, 64);
            this.lk_Refresh.SizeMode = PictureBoxSizeMode.CenterImage;
            this.lk_Refresh.TabIndex = 1;
            this.lk_Refresh.TabStop = false;
            this.lk_Refresh.Visible = false;
            this.lk_Refresh.Click += new EventHandler(this.btn_ReFresh_Click);
            // 
            // pb_QRImage
            // 
            this.pb_QRImage.Anchor = AnchorStyles.None;
            this.pb_QRImage.BackColor = Color.Transparent;
            this.pb_QRImage.Image = NorvoBex.Properties.Resources.loading10s;
            this.pb_QRImage.Location = new Point(0, 0);
            this.pb_QRImage.Name = "pb_QRImage";
            this.pb_QRImage.Padding = new Padding(1, 1, 0, 0);
            this.pb_QRImage.Size = new Size(230, 230);
            this.pb_QRImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pb_QRImage.TabIndex = 0;
            this.pb_QRImage.TabStop = false;
            // 
            // pn_Title
            // 
            this.pn_Title.BackColor = Color.FromArgb(75, 146, 255);
            this.pn_Title.Controls.Add(this.p_Close);
            this.pn_Title.Controls.Add(this.lbl_date);
            this.pn_Title.Location = new Point(-1, 4);
            this.pn_Title.Margin = new Padding(2, 2, 2, 2);
            this.pn_Title.Name = "pn_Title";
            this.pn_Title.Size = new Size(338, 41);
            this.pn_Title.TabIndex = 4;
            // 
            // p_Close
            // 
            this.p_Close.Cursor = Cursors.Hand;
            this.p_Close.Image = NorvoBex.Properties.Resources.close;
            this.p_Close.Location = new Point(309, 7);
            this.p_Close.Margin = new Padding(2, 2, 2, 2);
            this.p_Close.Name = "p_Close";
            this.p_Close.Size = new Size(26, 26);
            this.p_Close.SizeMode = PictureBoxSizeMode.CenterImage;
            this.p_Close.TabIndex = 3;
            this.p_Close.TabStop = false;
            this.p_Close.Click += new EventHandler(this.btn_Close_Click);
            // 
            // downloadTips
            // 
            this.downloadTips.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.downloadTips.Location = new Point(78, 310);
            this.downloadTips.Margin = new Padding(2, 2, 2, 2);
            this.downloadTips.Name = "downloadTips";
            this.downloadTips.Size = new Size(196, 30);
            this.downloadTips.TabIndex = 5;
            // 
            // QrLoginForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.FromArgb(230, 242, 255);
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(338, 349);
            this.Controls.Add(this.downloadTips);
            this.Controls.Add(this.pn_Title);
            this.Controls.Add(this.pn_QRCode);
            this.Controls.Add(this.lbl_APPMorethan);
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QrLoginForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "扫码登录";
            this.FormClosing += new FormClosingEventHandler(this.QrLoginForm_FormClosing);
            this.Load += new EventHandler(this.QrLoginForm_Load);
            this.Shown += new EventHandler(this.QrLoginForm_Shown);
            this.DoubleClick += new EventHandler(this.btn_Close_Click);
            this.KeyPress += new KeyPressEventHandler(this.QrLoginForm_KeyPress);
            this.pn_QRCode.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lk_Refresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_QRImage)).EndInit();
            this.pn_Title.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.p_Close)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The components container owns both timers, so disposing it also disposes them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion



        private void QrLoginForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// LoadQRCode runs synchronously first. After it, the poll interval is set to 1000 ms and
        /// the timeout to 300000 ms (5 minutes), replacing the designer values of 5000 and 60000.
        /// </summary>
        private void QrLoginForm_Shown(object sender, EventArgs e)
        {
            LoadQRCode();
            timer_Refresh.Enabled = true;
            timer_Refresh.Interval = 1000;
            timer_Refresh.Tick += new EventHandler(timer_Refresh_Tick);
            timer_TimeOut.Enabled = true;
            timer_TimeOut.Interval = 300000;
            timer_TimeOut.Tick += new EventHandler(timer_TimeOut_Tick);
        }

        //查询扫码状态
        private void timer_Refresh_Tick(object sender, EventArgs e)
        {
            TBFileCAQuery query = new TBFileCAQuery();
            query.head = m_TBFileCAContext.head;
            // The query reuses the context's head object and stamps it with the current UTC time;
            // the body carries only qrcodeid.
            query.head.timestamp = ComFunction.GetUTCTime();
            query.body = new CustomBean() { qrcodeid = qrcodeid };
            string url = string.Format("{0}/TBFile/TBFileCa/GetQrCodeStatus", serverURL);
            RtnMsg rtnMsg = ComFunction.PostMsg(url, System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(query)));
            // A failed post, or a reply without custom, leaves the form as it is until the next
            // tick.
            if (!rtnMsg.IsGood)
            {
                return;
            }
            TBFileCAQRResponse response = JsonConvert.DeserializeObject<TBFileCAQRResponse>(rtnMsg.RtnContent);
            if (response.custom == null)
            {
                return;
            }
            string status = response.custom.qrstatus;
            // The title text here comes from a fixed format plus the "AppName" setting or the
            // resource default, not from the appName chosen in SetContext.
            if (status == "scanned")
            {
                string tips = "已扫码，请在{0}上确认登录";
                string name = NorvoBex.Resources.TBFileResource.TBFileCA_AJ;
                if (ConfigurationManager.AppSettings["AppName"] != null)
                {
                    name = ConfigurationManager.AppSettings["AppName"];
                }
                tips = string.Format(tips, name);
                lbl_date.Text = tips;
            }
            else if (status == "confirmed")
            {
                // The caller reads qrinfo back through GetContext. Polling stops, and setting
                // DialogResult closes a dialog opened with ShowDialog.
                m_TBFileCAContext.body.qrinfo = response.custom.qrinfo;
                timer_Refresh.Enabled = false;
                this.DialogResult = DialogResult.OK;
            }
        }

        //二维码超时
        private void timer_TimeOut_Tick(object sender, EventArgs e)
        {
            // Puts the refresh button on top of the timeout image. Only the timeout timer is
            // stopped, and btn_ReFresh_Click starts it again.
            pb_QRImage.Image = NorvoBex.Properties.Resources.qrcode_timeout;
            btn_ReFresh.Parent = pb_QRImage;
            btn_ReFresh.Visible = true;
            lk_Refresh.Visible = true;
            timer_TimeOut.Enabled = false;
        }

        private void LoadQRCode()
        {
            // Shows the context's description as the title and centers it in the form, for example
            // (338 - 242) / 2 = 48.
            lbl_date.Text = m_TBFileCAContext.body.qrinfo.des;
            this.lbl_date.Location = new System.Drawing.Point((this.Width - this.lbl_date.Width) / 2, this.lbl_date.Location.Y);

            int maxTry = 0;
            int repeat = 2;
            // Calls RefreshToken on the context before it is serialized and posted below.
            m_TBFileCAContext.RefreshToken();
            do
            {
                maxTry++;
                RtnMsg rtnMsg = new RtnMsg();
                string url = string.Format("{0}/TBFile/TBFileCa/GetQrCodeInfo", serverURL);
                rtnMsg = ComFunction.PostMsg(url, System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(m_TBFileCAContext)));
                // A failed post counts as a failed attempt, the same as an empty reply.
                TBFileCAQRResponse m_TBFileCAQRResponse = rtnMsg.IsGood ? JsonConvert.DeserializeObject<TBFileCAQRResponse>(rtnMsg.RtnContent) : null;
                if (m_TBFileCAQRResponse != null && m_TBFileCAQRResponse.custom != null)
                {


                    string content = "";
                    this.qrcodeid = m_TBFileCAQRResponse.custom.qrcodeid;
                    // Image precedence is the server's base64 bitmap, then custom.content, then a
                    // fallback text built from qrcodeid.
                    if (!string.IsNullOrEmpty(m_TBFileCAQRResponse.custom.qrimagebase64))
                    {

                        byte[] arr = Convert.FromBase64String(m_TBFileCAQRResponse.custom.qrimagebase64);

                        Bitmap bmp = new Bitmap(new MemoryStream(arr));

                        pb_QRImage.Image = bmp;
                    }
                    else
                    {
                        if (m_TBFileCAQRResponse.custom.content != null)
                        {
                            content = m_TBFileCAQRResponse.custom.content.ToString();
                        }
                        else
                        {
                            content = "http://" + qrcodeid + "/RrKaH1wpK";
                        }
                        pb_QRImage.Image = CreateQRCodeBitmap(content);
                    }

                    // A successful load returns at once, so the retry sleep and error message
                    // apply only to failures.
                    timer_Refresh.Enabled = true;
                    return;
                }
                // With repeat = 2, attempt 1 fails, sleeps 1 s and loops; attempt 2 fails, sleeps,
                // shows the message and exits. The previous image stays in that case.
                Thread.Sleep(1000);
                if (maxTry == repeat)
                {
                    //服务异常提示(扫码方案)
                    MessageBox.Show(string.Format(NorvoBex.Resources.TBFileResource.TBFileCA_BK, serverURL));
                }
            }
            while (maxTry < repeat);
        }

        //生成二维码图片
        private System.Drawing.Bitmap CreateQRCodeBitmap(string content)
        {
            try
            {
                // Uses byte mode at 5 pixels per module with error correction level M. Any
                // exception returns null, which leaves the picture box empty.
                QRCodeEncoder encoder = new QRCodeEncoder();
                encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                encoder.QRCodeScale = 5;
                encoder.QRCodeVersion = 0;
                encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                System.Drawing.Bitmap image = encoder.Encode(content);
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void QrLoginForm_FormClosing(object sender, FormClosingEventArgs e)
        {

            // Stopping both timers keeps their ticks from posting or touching controls while the
            // form closes.
            this.timer_Refresh.Enabled = false;
            this.timer_TimeOut.Enabled = false;
        }


        /// <summary>
        /// Also wired to the refresh icon. It hides both overlays, shows the loading image, loads a
        /// new code and restarts the timeout countdown.
        /// </summary>
        private void btn_ReFresh_Click(object sender, EventArgs e)
        {
            this.btn_ReFresh.Visible = false;
            this.lk_Refresh.Visible = false;
            pb_QRImage.Image = NorvoBex.Properties.Resources.loading10s;
            LoadQRCode();
            timer_TimeOut.Enabled = true;
        }

        #region 关闭窗体

        /// <summary>
        /// Also handles a double-click on the form. The form closes only when the user answers OK.
        /// </summary>
        private void btn_Close_Click(object sender, EventArgs e)
        {
            DialogResult d = MessageBox.Show(NorvoBex.Resources.TBFileResource.TBFileCA_BM,
            NorvoBex.Resources.TBFileResource.TBFileCA_BI,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (d == DialogResult.OK)
            {
                this.Close();
            }
        }

        private void QrLoginForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview is on, so Esc (char 27) reaches the form even when a child control has
            // focus. OK sets DialogResult to Cancel, which closes a modal dialog.
            if (e.KeyChar == 27)
            {
                DialogResult d = MessageBox.Show(NorvoBex.Resources.TBFileResource.TBFileCA_BM,
           NorvoBex.Resources.TBFileResource.TBFileCA_BI,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (d == DialogResult.OK)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }
        #endregion
    }
}
