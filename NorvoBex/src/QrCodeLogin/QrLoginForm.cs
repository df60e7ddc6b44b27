/*
 * Shows a QR code that the user scans with a phone to approve a signing operation, then polls the
 * server until that operation succeeds, fails or times out. SetCaContext must run before the form
 * is shown, because the Shown handler calls initData, which reads the context and the server
 * address. initData posts the serialized context to getQRCode, keeps the returned qrcodeid and
 * draws it as the QR image. timer1 then queries getRCodeStatus with that id once a second. SUCCESS
 * copies the returned qrinfo into the context and ends the dialog with OK. FAIL, or timer2 after
 * five minutes, replaces the code with an expired image and a refresh button that runs initData
 * again.
 */
using NorvoBex;
using System;
using System.Configuration;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TBFile = NorvoBex.TBFile;

namespace QrCodeLogin
{
    internal class QrLoginForm : Form
    {
        // 服务器地址
        private string serverUrl = "";
        // 二维码id
        private string qrcodeid;

        private TBFile.TBFileCAContext context = null;

        private string appName = "";
        /// <summary>
        /// Template whose {0} is replaced with the app name by SetCaContext.
        /// </summary>
        private string formTitle = "手机签章App将随机生成:{0}";

        private System.ComponentModel.IContainer components;
        private PictureBox pb_qrcode;
        private Label label1;
        private Timer timer1;
        private Timer timer2;
        private Label lbl_desc;
        private Panel panel1;
        private Button button2;

        public QrLoginForm()
        {
            customInitializeComponent();
            // DoubleBuffered is a protected property, so reflection with NonPublic is needed to
            // set it from outside the control's own override.
            this.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, true, null);
           
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;   // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }
        // 获取上下文
        public TBFile.TBFileCAContext GetCaContext()
        {
            return context;
        }
        // 设置上下文
        public void SetCaContext(TBFile.TBFileCAContext context)
        {
            this.context = context;
            // An empty server URL in the context falls back to the CaServerUrl app setting.
            if (string.IsNullOrEmpty(context.mp_serverurl))
            {
                serverUrl = ConfigurationManager.AppSettings["CaServerUrl"];
            }
            else
            {
                serverUrl = context.mp_serverurl;
            }

            // The app name comes from the context first, then from the AppName app setting; if
            // neither is set it stays empty, so the title is formatted with "".
            if (!string.IsNullOrEmpty(context.AppName))
            {
                this.appName = context.AppName;
            }
            else if (ConfigurationManager.AppSettings["AppName"] != null)
            {
                this.appName = ConfigurationManager.AppSettings["AppName"];
            }
            this.formTitle = string.Format(formTitle, appName);
            label1.Text = formTitle;
        }
        // 窗口显示
        private void QRCodeForm_Shown(object sender, EventArgs e)
        {
            // 初始化数据
            initData();
            // Enabled only if initData obtained an id. Both intervals set here override the values
            // assigned in customInitializeComponent.
            timer1.Enabled = qrcodeid != null;
            timer1.Interval = 1000;
            timer1.Tick += new System.EventHandler(timer1_Tick);

            timer2.Enabled = true;
            // 5 * 60 * 1000 ms gives a five-minute lifetime for each displayed code before timer2
            // marks it expired.
            timer2.Interval = 5 * 60 * 1000;
            timer2.Tick += new System.EventHandler(timer2_Tick);
        }
      
          
        // 窗口加载
        private void QRCodeForm_Load(object sender, EventArgs e)
        {

        }
        // 定时器
        void timer1_Tick(object sender, EventArgs e)
        {
            TBFile.TBFileCAQuery tBFileCAQuery = new TBFile.TBFileCAQuery();
            // The query reuses the context's header but stamps it with the current UTC time on
            // every poll.
            tBFileCAQuery.head = context.head;
            tBFileCAQuery.head.timestamp = ComFunction.GetUTCTime();
            TBFile.CustomBean custom = new TBFile.CustomBean();
            custom.qrcodeid = qrcodeid;
            tBFileCAQuery.body = custom;
            // /ca/CaClientService/getRCodeStatus
            TBFile.RtnMsg msg = ComFunction.PostMsg(string.Format("{0}/ca/CaClientService/getRCodeStatus", serverUrl),
                Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(tBFileCAQuery)));
            // A failed post or a reply without custom data ends this tick silently, and polling
            // continues on the next tick.
            if (msg.IsGood)
            {
                TBFile.TBFileCAQRResponse qrResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<TBFile.TBFileCAQRResponse>(msg.RtnContent);

                if (qrResponse.custom != null)
                {
                    if ("SUCCESS".Equals(qrResponse.custom.qrstatus))
                    {
                        // The phone-side result is written back into the context, where
                        // GetCaContext exposes it to the caller after the dialog returns OK.
                        context.body.qrinfo = qrResponse.custom.qrinfo;
                        // Polling stops before DialogResult is set, because setting DialogResult
                        // on a modal form closes it.
                        timer1.Enabled = false;
                        this.DialogResult = DialogResult.OK;
                    }
                    else if ("FAIL".Equals(qrResponse.custom.qrstatus))
                    { 
                        string newFormTitle = "二维码已失效，请轻触画面重新扫描";
                        string appN = "";
                        if (ConfigurationManager.AppSettings["AppName"] != null)
                        {
                            appN = ConfigurationManager.AppSettings["AppName"];
                        }
                        newFormTitle = string.Format(newFormTitle, appN);
                        lbl_desc.Text = newFormTitle;
                        timer1.Enabled = false;
                        // Reuses the timeout handler so a FAIL status shows the same expired image
                        // and refresh button as the five-minute timeout.
                        timer2_Tick(sender, e);
                    }
                }
                else
                {
                    // 错误信息
                    return;
                }
            }
        }
        // 定时器
        void timer2_Tick(object sender, EventArgs e)
        {
            this.pb_qrcode.Image = NorvoBex.Properties.Resources.ImageResource2();
            // The button is reparented onto the picture box so that it is drawn on top of the
            // image.
            this.button2.Parent = this.pb_qrcode;
            this.button2.Visible = true;
            // timer2 is one-shot per code; button2_Click re-enables it after requesting a new
            // code.
            this.timer2.Enabled = false;
        }
      
        // 双击关闭
        private void QRCodeForm_DoubleClick(object sender, EventArgs e)
        {
            if (MessageBox.Show("您确认取消扫码签章吗？", "确认", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                this.Close();
            }
        }
        // 关闭窗口
        private void QRCodeForm_FormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer1.Enabled = false;
            timer2.Enabled = false;
        }
        // 初始化窗口数据
        private void initData()
        {
            

            this.lbl_desc.Text = "您正在进行：" + context.body.qrinfo.des;
            // Centers the label horizontally. For example, a form width of 1000 and a label width
            // of 275 give x = 362.
            this.lbl_desc.Location = new Point((this.Width - this.lbl_desc.Width) / 2, this.lbl_desc.Location.Y);

            int time = 0;
            // At most two getQRCode attempts are made, with a one-second pause after each failure.
            // The error box appears only after the second failure.
            int timerOut = 2;
            TBFile.RtnMsg msg = null;
            context.RefreshToken();
            do
            {
                time++;
                msg = ComFunction.PostMsg(string.Format("{0}/ca/CaClientService/getQRCode", serverUrl),
                    Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(context)));
                TBFile.TBFileCAQRResponse qrResponse = msg.IsGood ? Newtonsoft.Json.JsonConvert.DeserializeObject<TBFile.TBFileCAQRResponse>(msg.RtnContent) : null;
                if (qrResponse != null && qrResponse.custom != null)
                {
                    string content = "";
                    qrcodeid = qrResponse.custom.qrcodeid;
                    // When the server gives no content, the QR payload is built from the id alone.
                    if (qrResponse.custom.content == null)
                    {
                        // 客户端版本太低
                        content = "QRCodeID://" + qrcodeid + "?serverAddress=";
                    }
                    else
                    {
                        content = qrResponse.custom.content.ToString();
                    }


                    // CreateQRCode returns null if encoding throws, which leaves the picture box
                    // without an image.
                    pb_qrcode.Image = CreateQRCode(content);
                    
                    timer1.Enabled = true;
                    return;
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);

                    if (time == timerOut)
                    {
                        MessageBox.Show(string.Format("初始化二维码错误，请检查服务器连接是否正常,连接的服务为{0}", serverUrl));
                    }
                }
            } while (time < timerOut);
        }
     

        

        // 生成图片对象
        private Bitmap CreateQRCode(string codeStr)
        {
            try
            {
                ThoughtWorks.QRCode.Codec.QRCodeEncoder qrCodeEncoder =
                    new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
                qrCodeEncoder.QRCodeEncodeMode =
                    ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                // Each QR module is drawn as a 5-pixel square; the picture box then stretches the
                // bitmap to 210x210.
                qrCodeEncoder.QRCodeScale = 5;
                qrCodeEncoder.QRCodeVersion = 0;
                qrCodeEncoder.QRCodeErrorCorrect =
                    ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;

                System.Drawing.Bitmap bitmap =
                    qrCodeEncoder.Encode(codeStr);

                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
        // 按钮刷新
        private void button2_Click(object sender, EventArgs e)
        {

            this.button2.Visible = false;
            // The placeholder image is shown while initData blocks on the request.
            this.pb_qrcode.Image = NorvoBex.Properties.Resources.ImageResource3();

            initData();
            // Restarts the five-minute countdown for the new code.
            this.timer2.Enabled = true;
        }

        private void QRCodeForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Escape. KeyPreview is set in customInitializeComponent, so the form
            // receives the key even when a child control has focus.
            if (e.KeyChar == (char)27)
            {
                if (MessageBox.Show("您确认取消扫码签章吗？", "确认", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Setting DialogResult closes the modal form with Cancel, so GetCaContext's
                    // qrinfo is not updated.
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls in code. The panel holds the picture box and the hidden refresh
        /// button, and the form opens maximized and semi-transparent.
        /// </summary>
        private void customInitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new Label();
            this.timer1 = new Timer(this.components);
            this.timer2 = new Timer(this.components);
            this.lbl_desc = new Label();
            this.panel1 = new Panel();
            this.button2 = new Button();
            this.pb_qrcode = new PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_qrcode)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top;
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("微软雅黑", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(34, 60);
            this.label1.Name = "label1";
            this.label1.Size = new Size(400, 21);
            this.label1.TabIndex = 1;
            string title = "二维码已失效，请轻触画面重新扫描";
            string titleAppName = "";
            if (ConfigurationManager.AppSettings["AppName"] != null)
            {
                titleAppName = ConfigurationManager.AppSettings["AppName"];
            }
            title = string.Format(title, titleAppName);
            this.label1.Text = title;
            // 
            // timer1
            // 
            this.timer1.Interval = 5000;
            // 
            // timer2
            // 
            this.timer2.Interval = 60000;
            // 
            // lbl_desc
            // 
            this.lbl_desc.Anchor = AnchorStyles.Bottom;
            this.lbl_desc.AutoSize = true;
            this.lbl_desc.BackColor = Color.Transparent;
            this.lbl_desc.Font = new Font("微软雅黑", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lbl_desc.ForeColor = Color.White;
            this.lbl_desc.Location = new Point(88, 342);
            this.lbl_desc.Name = "lbl_desc";
            this.lbl_desc.Size = new Size(275, 19);
            this.lbl_desc.TabIndex = 2;
            this.lbl_desc.Text = "您正在进行：";
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.None;
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.pb_qrcode);
            this.panel1.Location = new Point(105, 95);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(230, 230);
            this.panel1.TabIndex = 3;
            // 
            // button2
            // 
            this.button2.BackColor = Color.Transparent;
            this.button2.BackgroundImage = NorvoBex.Properties.Resources.ImageResource1();
            this.button2.BackgroundImageLayout = ImageLayout.Zoom;
            this.button2.Cursor = Cursors.Hand;
            this.button2.FlatAppearance.BorderSize = 0;
            this.button2.FlatStyle = FlatStyle.Flat;
            this.button2.Font = new Font("宋体", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.button2.ForeColor = SystemColors.ButtonHighlight;
            this.button2.Location = new Point(77, 122);
            this.button2.Name = "button2";
            this.button2.Size = new Size(80, 30);
            this.button2.TabIndex = 1;
            this.button2.Text = "刷新";
            this.button2.UseVisualStyleBackColor = false;
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // pb_qrcode
            // 
            this.pb_qrcode.Anchor = AnchorStyles.None;
            this.pb_qrcode.BackColor = Color.Transparent;
            this.pb_qrcode.Image = NorvoBex.Properties.Resources.ImageResource3();
            this.pb_qrcode.Location = new Point(10, 10);
            this.pb_qrcode.Name = "pb_qrcode";
            this.pb_qrcode.Padding = new Padding(1, 1, 0, 0);
            this.pb_qrcode.Size = new Size(210, 210);
            this.pb_qrcode.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pb_qrcode.TabIndex = 0;
            this.pb_qrcode.TabStop = false;
            // 
            // QrLoginForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.FromArgb(64, 64, 64);
            this.ClientSize = new Size(461, 413);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lbl_desc);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QrLoginForm";
            this.Opacity = 0.88D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "扫码签章";
            this.WindowState = FormWindowState.Maximized;
            this.FormClosing += new FormClosingEventHandler(this.QRCodeForm_FormClosing);
            this.Load += new System.EventHandler(this.QRCodeForm_Load);
            this.Shown += new System.EventHandler(this.QRCodeForm_Shown);
            this.DoubleClick += new System.EventHandler(this.QRCodeForm_DoubleClick);
            this.KeyPress += new KeyPressEventHandler(this.QRCodeForm_KeyPress);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_qrcode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


}
