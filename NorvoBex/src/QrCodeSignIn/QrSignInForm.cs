/*
 * Shows a borderless, topmost dialog that fetches a sign-in QR code from a server and polls until
 * the server reports a result for it. The caller builds the form, then must call SetContext before
 * showing it, because Shown runs LoadQrCode, which reads context and serverUrl. LoadQrCode posts
 * the serialized context, keeps the returned qrCodeId and shows either a server-supplied image or
 * a QR code encoded locally. A one-second poll posts qrCodeId; one status rewrites the title,
 * another copies qrinfo into context and ends the dialog with OK. A five-minute timer swaps in an
 * expired image and offers a refresh button that reloads the code.
 */
using System;

using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvoBex;
using NorvoBex.Properties;
using NorvoBex.TBFile;
using Newtonsoft.Json;

using ThoughtWorks.QRCode.Codec;

namespace QrCodeSignIn
{
    using Resources = NorvoBex.Properties.Resources;
    internal class QrSignInForm : Form
    {
        /// <summary>
        /// Base address put into the request URL formats; SetContext takes it from the context, or
        /// from an app setting when the context has none.
        /// </summary>
        private string serverUrl;
        /// <summary>
        /// Stays null until LoadQrCode gets a usable response; every poll sends it back to the
        /// server.
        /// </summary>
        private string qrCodeId;
        /// <summary>
        /// State shared with the caller: its head is reused by each poll, its body.qrinfo feeds the
        /// title and is overwritten when the server confirms.
        /// </summary>
        private TBFileCAContext context;
        private string appName;
        /// <summary>
        /// Used as a format string with appName as argument; SetContext stores the formatted result
        /// back here, so the placeholder is consumed by the first call.
        /// </summary>
        private string hintText;
        private string installUrl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox qrPictureBox;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Timer pollTimer;
        private System.Windows.Forms.Timer expireTimer;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Panel qrPanel;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.PictureBox closePictureBox;
        private System.Windows.Forms.Label prefixLabel;
        private System.Windows.Forms.Label appLinkLabel;
        private System.Windows.Forms.Label suffixLabel;

        /// <summary>
        /// Text and target of the download link come from the arguments unless an app setting
        /// overrides them; the link row is then centred on the form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QrSignInForm(string appLinkText, string downloadUrl)
        {
            serverUrl = "";
            appName = StringTable.StringResolver.GetString(3251486);
            hintText = StringTable.StringResolver.GetString(3251506);
            installUrl = "";

            InitializeComponent();
            GetType().GetProperty(StringTable.StringResolver.GetString(3251540), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(this, true, null);

            // Only the presence of the first key is tested; when it exists, the second key is read
            // as the URL even if it is absent, which yields null.
            if (System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144670)] != null)
            {
                appLinkText = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144670)];
                downloadUrl = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144702)];
            }
            appLinkLabel.Text = appLinkText;

            // Row width is the three label widths plus the 4 and 10 pixel gaps used below. With
            // designer widths 109 + 79 + 169 + 14 = 371 on a 552-wide form, x = (552 - 371) / 2 =
            // 90.
            int x = (this.Width - (prefixLabel.Width + suffixLabel.Width + appLinkLabel.Width+14)) / 2;
            int y = prefixLabel.Location.Y;
            prefixLabel.Location = new System.Drawing.Point(x, y);
            int left = prefixLabel.Location.X + prefixLabel.Width + 4;
            appLinkLabel.Location = new System.Drawing.Point(left, y);
            int left2=appLinkLabel.Location.X+ appLinkLabel.Width+10;
            suffixLabel.Location = new System.Drawing.Point(left2 , y);

            // These fonts are applied after the positions above, so the centring uses the widths
            // under the designer fonts; a failure here leaves the designer fonts in place.
            try
            {
                this.titleLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 17F, System.Drawing.FontStyle.Regular);
                this.prefixLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 17F, System.Drawing.FontStyle.Regular);
                this.appLinkLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 17F, System.Drawing.FontStyle.Regular);
                this.suffixLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 17F, System.Drawing.FontStyle.Regular);
            }
            catch { }
            installUrl = downloadUrl;
        }

        /// <summary>
        /// Adds one extended window style bit to those the base Form asks for; it is read when the
        /// window handle is created, so it applies from creation.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x02000000;
                return createParams;
            }
        }

        /// <summary>
        /// Returns the same object passed to SetContext, so after an OK result the caller finds the
        /// server's qrinfo in its body.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TBFileCAContext GetContext()
        {
            return context;
        }

        /// <summary>
        /// Must run before the form is shown; a null value throws at the first property read. The
        /// app name comes from the context first, then the app setting, else the string-table
        /// default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetContext(TBFileCAContext value)
        {
            context = value;
            if (string.IsNullOrEmpty(value.mp_serverurl))
            {
                serverUrl = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144602)];
            }
            else
            {
                serverUrl = value.mp_serverurl;//网站
            }
            if (!string.IsNullOrEmpty(value.AppName))
            {
                appName = value.AppName;
            }
            else if (System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144670)] != null)
            {
                appName = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144670)];
            }
            hintText = string.Format(hintText, appName);
            hintLabel.Text = hintText;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QrSignInForm_Shown(object sender, EventArgs e)
        {
            // The QR code is fetched before the timers start, so the first poll already has a
            // qrCodeId; if every attempt failed, polling stays off.
            LoadQrCode();
            pollTimer.Enabled = qrCodeId != null;
            // Overrides the designer interval of 5000 ms, so the server is polled each second.
            pollTimer.Interval = 1000;
            pollTimer.Tick += PollTimer_Tick;

            expireTimer.Enabled = true;
            // 300000 ms is five minutes, replacing the designer value of 60000 ms.
            expireTimer.Interval = 300000;
            expireTimer.Tick += ExpireTimer_Tick;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QrSignInForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A failed post, an unreadable body or an unrecognised status is ignored; the next tick
        /// simply asks again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PollTimer_Tick(object sender, EventArgs e)
        {
            TBFileCAQuery rtnjson = new TBFileCAQuery();
            rtnjson.head = context.head;
            // A fresh timestamp is set on each poll before the head is serialized.
            rtnjson.head.timestamp = ComFunction.GetUTCTime();
            rtnjson.body = new CustomBean()
            {
                qrcodeid = this.qrCodeId
            };
            RtnMsg msg = ComFunction.PostMsg(string.Format(StringTable.StringResolver.GetString(3251572), serverUrl), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rtnjson)));
            if (msg.IsGood)
            {
                TBFileCAQRResponse dd = JsonConvert.DeserializeObject<TBFileCAQRResponse>(msg.RtnContent);
                if (dd.custom != null)
                {
                    string st;
                    string status = dd.custom.qrstatus;
                    // This status only changes the title; its app name comes from the setting or
                    // the string-table default, not from the appName field, and the label is
                    // recentred because AutoSize changed its width.
                    if (status == StringTable.StringResolver.GetString(3251658))
                    {
                        st = StringTable.StringResolver.GetString(3252116);
                        string strxm = StringTable.StringResolver.GetString(3251486);
                        if (System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144670)] != null)
                        {
                            strxm = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringResolver.GetString(2144670)];
                        }

                        st = string.Format(st, strxm);
                        titleLabel.Text = st;

                        titleLabel.Location = new System.Drawing.Point((this.Width - titleLabel.Width) / 2, titleLabel.Location.Y);
                    }
                    else if (status == StringTable.StringResolver.GetString(3251666))
                    {
                        // Polling stops before DialogResult is set; on a modal form setting
                        // DialogResult closes it, which also runs FormClosing.
                        context.body.qrinfo = dd.custom.qrinfo;
                        pollTimer.Enabled = false;
                        this.DialogResult = DialogResult.OK;
                    }
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExpireTimer_Tick(object sender, EventArgs e)
        {
            // The poll timer is not stopped here. The refresh button is moved into the picture box
            // so it is drawn over the expired image.
            qrPictureBox.Image = Resources.QrExpiredImage();
            refreshButton.Parent = qrPictureBox;
            refreshButton.Visible = true;
            expireTimer.Enabled = false;
        }

        /// <summary>
        /// Wired to the close icon and to a double-click on the form; nothing happens unless the
        /// user confirms.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Close_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(StringTable.StringResolver.GetString(3251702), StringTable.StringResolver.GetString(338), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                this.Close();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QrSignInForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 27 is the Escape character; KeyPreview lets the form see it before any child control
            // does.
            if (e.KeyChar == 27 && MessageBox.Show(StringTable.StringResolver.GetString(3251702), StringTable.StringResolver.GetString(338), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Makes at most two attempts. Example: first post fails, sleep 1 s, setnum is 1 so loop
        /// again; second fails, sleep 1 s, setnum equals 2 so the error box is shown and the loop
        /// ends. On failure qrCodeId keeps its old value, null on the first load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadQrCode()
        {
            titleLabel.Text = StringTable.StringResolver.GetString(3252144) + System.Environment.NewLine + context.body.qrinfo.des;
            titleLabel.Location = new System.Drawing.Point((this.Width - titleLabel.Width) / 2, titleLabel.Location.Y);

            int setnum = 0;//当前循环次数
            int setnummax = 2;//循环次数
            // The token is renewed once before the loop; both attempts send the same context.
            context.RefreshToken();
            do
            {
                setnum++;
                RtnMsg msg = ComFunction.PostMsg(string.Format(StringTable.StringResolver.GetString(3251724), serverUrl), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(context)));
                TBFileCAQRResponse dd = msg.IsGood ? JsonConvert.DeserializeObject<TBFileCAQRResponse>(msg.RtnContent) : null;
                if (dd != null && dd.custom != null)
                {
                    string qrtxt = "";
                    qrCodeId = dd.custom.qrcodeid;
                    if (!string.IsNullOrEmpty(dd.custom.qrimagebase64))
                    {
                        // The stream stays referenced by the Bitmap, which GDI+ needs for as long
                        // as the image is used.
                        System.Drawing.Bitmap bmpResults = new Bitmap(new MemoryStream(Convert.FromBase64String(dd.custom.qrimagebase64)));
                        qrPictureBox.Image = bmpResults;
                    }
                    else
                    {
                        if (dd.custom.content == null)
                        {
                            // Without explicit content, the text to encode is built from qrCodeId
                            // between two fixed strings.
                            qrtxt = StringTable.StringResolver.GetString(3251800) + qrCodeId + StringTable.StringResolver.GetString(1273040);
                        }
                        else
                        {
                            qrtxt = dd.custom.content.ToString();
                        }
                        // CreateQrCode returns null on an encoding error, which leaves the picture
                        // box empty.
                        qrPictureBox.Image = CreateQrCode(qrtxt);
                    }

                    pollTimer.Enabled = true;
                    return;
                }
                // Sleeps on the UI thread, so the form does not respond during the pause.
                Thread.Sleep(1000);
                if (setnum == setnummax)
                {
                    MessageBox.Show(string.Format(StringTable.StringResolver.GetString(3251830),serverUrl));
                }
            } while (setnum < setnummax);
        }

        /// <summary>
        /// Byte mode with 5 pixels per module and medium error correction; version 0 lets the
        /// encoder choose the size from the content length. Any exception gives null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Bitmap CreateQrCode(string content)
        {
            //生成二维码
            try
            {
                QRCodeEncoder encoder = new QRCodeEncoder();
                encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                encoder.QRCodeScale = 5;
                encoder.QRCodeVersion = 0;
                encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                return encoder.Encode(content);
            }
            catch (Exception)
            {
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QrSignInForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops both timers so no tick runs against a closing form, whichever way it closes.
            pollTimer.Enabled = false;
            expireTimer.Enabled = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshButton_Click(object sender, EventArgs e)
        {
            // The button stays parented to the picture box; restarting the expire timer begins a
            // new five-minute countdown after the reload.
            refreshButton.Visible = false;
            qrPictureBox.Image = Resources.QrPlaceholderImage();
            LoadQrCode();
            expireTimer.Enabled = true;
        }


        /// <summary>
        /// Tries the per-user default browser first, then the machine-wide one, then fixed
        /// fallbacks; any exception shows a message and puts the URL on the clipboard.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OpenInBrowser(string url)
        {

            string value = "";
            try
            {
                RegistryKey classesKey = Registry.ClassesRoot.OpenSubKey(StringTable.StringResolver.GetString(3250902));
                RegistryKey userKey = Registry.CurrentUser.OpenSubKey(StringTable.StringResolver.GetString(3250954));
                if (userKey != null)
                {
                    //获取当前用户的默认浏览器
                    if (userKey.GetValue(StringTable.StringResolver.GetString(3251114)) != null)
                    {
                        value = userKey.GetValue(StringTable.StringResolver.GetString(3251114)).ToString();
                        string progId = value.ToString();
                        // The registry path is built around the per-user prog id to read its open
                        // command.
                        string command = Registry.GetValue(StringTable.StringResolver.GetString(3251130) + progId + StringTable.StringResolver.GetString(3251170), null, null) as string;
                        if (command != null)
                        {
                            // Takes the text between the first two quotes as the program path.
                            // Example: "C:\B\b.exe" --x "%1" splits into "", C:\B\b.exe, " --x ",
                            // "%1", "", so parts[1] is C:\B\b.exe.
                            string[] parts = command.Split(new char[] { '"' });
                            command = parts.Length >= 2 ? parts[1] : "";
                            if (command != "")
                            {
                                System.Diagnostics.Process.Start(command, url);
                                return;
                            }
                        }
                    }
                }

                // Reached when the per-user lookup finds no value or no quoted path. If the key
                // exists but has no default value, nothing is started and no message is shown.
                if (classesKey != null)
                {
                    //获取当前机器的默认浏览器
                    if (classesKey.GetValue("") != null)
                    {
                        value = classesKey.GetValue("").ToString();
                        string browserCommand = value.ToString();
                        int exeIndex = browserCommand.IndexOf(StringTable.StringResolver.GetString(3251212), StringComparison.Ordinal);
                        if (exeIndex == -1)
                        {
                            exeIndex = browserCommand.IndexOf(StringTable.StringResolver.GetString(3251224), StringComparison.Ordinal);
                        }

                        // Skips the first character and keeps exeIndex + 3 characters; a marker
                        // found at index 9 gives characters 1 to 11. If neither marker is found,
                        // exeIndex is -1 and only two characters are taken.
                        Process browserProcess = System.Diagnostics.Process.Start(browserCommand.Substring(1, exeIndex + 3), url);
                        if (browserProcess == null)
                        {
                            Process fallbackProcess = System.Diagnostics.Process.Start(StringTable.StringResolver.GetString(3251236), url);
                            if (fallbackProcess == null)
                            {
                                System.Diagnostics.Process.Start(url);
                            }
                        }
                    }
                }
                else
                {
                    // Without the machine key, a fixed program is started with the URL, and if
                    // that yields no process the URL itself is handed to the shell.
                    Process fallbackProcess = System.Diagnostics.Process.Start(StringTable.StringResolver.GetString(3251236), url);
                    if (fallbackProcess == null)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                }

            }
            catch
            {
                MessageBox.Show(StringTable.StringResolver.GetString(3251264));
                Clipboard.SetText(url);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppLinkLabel_Click(object sender, EventArgs e)
        {
            OpenInBrowser(installUrl);
        }
        /// <summary>
        /// components owns both timers, created with it in InitializeComponent, so disposing it
        /// also disposes them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout; the constructor and Shown later override the label fonts, the link row
        /// positions and both timer intervals. TransparencyKey matches BackColor, so areas painted
        /// in that colour show through the window.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.hintLabel = new System.Windows.Forms.Label();
            this.pollTimer = new System.Windows.Forms.Timer(this.components);
            this.expireTimer = new System.Windows.Forms.Timer(this.components);
            this.titleLabel = new System.Windows.Forms.Label();
            this.qrPanel = new System.Windows.Forms.Panel();
            this.refreshButton = new System.Windows.Forms.Button();
            this.qrPictureBox = new System.Windows.Forms.PictureBox();
            this.closePictureBox = new System.Windows.Forms.PictureBox();
            this.prefixLabel = new System.Windows.Forms.Label();
            this.appLinkLabel = new System.Windows.Forms.Label();
            this.suffixLabel = new System.Windows.Forms.Label();
            this.qrPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.qrPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.closePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            this.hintLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.hintLabel.AutoSize = true;
            this.hintLabel.BackColor = System.Drawing.Color.Transparent;
            this.hintLabel.Font = new System.Drawing.Font(StringTable.StringResolver.GetString(1272732), 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.hintLabel.ForeColor = System.Drawing.Color.White;
            this.hintLabel.Location = new System.Drawing.Point(133, 595);
            this.hintLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.hintLabel.Name = StringTable.StringResolver.GetString(3251884);
            this.hintLabel.Size = new System.Drawing.Size(297, 27);
            this.hintLabel.TabIndex = 1;
            this.hintLabel.Text = StringTable.StringResolver.GetString(3251674);
            this.hintLabel.Visible = false;
            // 
            // pollTimer
            // 
            this.pollTimer.Interval = 5000;
            // 
            // expireTimer
            // 
            this.expireTimer.Interval = 60000;
            // 
            // titleLabel
            // 
            this.titleLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.titleLabel.AutoSize = true;
            this.titleLabel.BackColor = System.Drawing.Color.Transparent;
            this.titleLabel.Font = new System.Drawing.Font(StringTable.StringResolver.GetString(3252164), 17F, System.Drawing.FontStyle.Bold);
            this.titleLabel.ForeColor = System.Drawing.Color.Black;
            this.titleLabel.Location = new System.Drawing.Point(141, 31);
            this.titleLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.titleLabel.Name = StringTable.StringResolver.GetString(3251902);
            this.titleLabel.Size = new System.Drawing.Size(530, 53);
            this.titleLabel.TabIndex = 2;
            this.titleLabel.Text = StringTable.StringResolver.GetString(3251936);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // qrPanel
            // 
            this.qrPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.qrPanel.BackColor = System.Drawing.SystemColors.Control;
            this.qrPanel.Controls.Add(this.refreshButton);
            this.qrPanel.Controls.Add(this.qrPictureBox);
            this.qrPanel.Location = new System.Drawing.Point(123, 191);
            this.qrPanel.Margin = new System.Windows.Forms.Padding(4);
            this.qrPanel.Name = StringTable.StringResolver.GetString(3251968);
            this.qrPanel.Size = new System.Drawing.Size(307, 288);
            this.qrPanel.TabIndex = 3;
            // 
            // refreshButton
            // 
            this.refreshButton.BackColor = System.Drawing.Color.Transparent;
            this.refreshButton.BackgroundImage = global::NorvoBex.Properties.Resources.RefreshButtonImage();
            this.refreshButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.refreshButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.refreshButton.FlatAppearance.BorderSize = 0;
            this.refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.refreshButton.Font = new System.Drawing.Font(StringTable.StringResolver.GetString(3252192), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.refreshButton.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.refreshButton.Location = new System.Drawing.Point(103, 152);
            this.refreshButton.Margin = new System.Windows.Forms.Padding(4);
            this.refreshButton.Name = StringTable.StringResolver.GetString(97424);
            this.refreshButton.Size = new System.Drawing.Size(107, 38);
            this.refreshButton.TabIndex = 1;
            this.refreshButton.Text = StringTable.StringResolver.GetString(3252200);
            this.refreshButton.UseVisualStyleBackColor = false;
            this.refreshButton.Visible = false;
            this.refreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            // 
            // qrPictureBox
            // 
            this.qrPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.qrPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.qrPictureBox.Image = global::NorvoBex.Properties.Resources.QrPlaceholderImage();
            this.qrPictureBox.Location = new System.Drawing.Point(13, 12);
            this.qrPictureBox.Margin = new System.Windows.Forms.Padding(4);
            this.qrPictureBox.Name = StringTable.StringResolver.GetString(3252030);
            this.qrPictureBox.Padding = new System.Windows.Forms.Padding(1, 1, 0, 0);
            this.qrPictureBox.Size = new System.Drawing.Size(280, 262);
            this.qrPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.qrPictureBox.TabIndex = 0;
            this.qrPictureBox.TabStop = false;
            // 
            // closePictureBox
            // 
            this.closePictureBox.BackColor = System.Drawing.Color.Transparent;
            this.closePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.closePictureBox.Image = global::NorvoBex.Properties.Resources.CloseIconImage();
            this.closePictureBox.Location = new System.Drawing.Point(501, 17);
            this.closePictureBox.Name = StringTable.StringResolver.GetString(1272706);
            this.closePictureBox.Size = new System.Drawing.Size(37, 33);
            this.closePictureBox.TabIndex = 4;
            this.closePictureBox.TabStop = false;
            this.closePictureBox.Click += new System.EventHandler(this.Close_Click);
            // 
            // prefixLabel
            // 
            this.prefixLabel.AutoSize = true;
            this.prefixLabel.BackColor = System.Drawing.Color.Transparent;
            this.prefixLabel.Font = new System.Drawing.Font(StringTable.StringResolver.GetString(3252212), 14F, System.Drawing.FontStyle.Bold);
            this.prefixLabel.Location = new System.Drawing.Point(151, 557);
            this.prefixLabel.Name = StringTable.StringResolver.GetString(3252248);
            this.prefixLabel.Size = new System.Drawing.Size(109, 43);
            this.prefixLabel.TabIndex = 5;
            this.prefixLabel.Text = StringTable.StringResolver.GetString(3251376);
            // 
            // appLinkLabel
            // 
            this.appLinkLabel.AutoSize = true;
            this.appLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.appLinkLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.appLinkLabel.Font = new System.Drawing.Font(StringTable.StringResolver.GetString(3252212), 14F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            this.appLinkLabel.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.appLinkLabel.Location = new System.Drawing.Point(225, 557);
            this.appLinkLabel.Name = StringTable.StringResolver.GetString(3252268);
            this.appLinkLabel.Size = new System.Drawing.Size(169, 43);
            this.appLinkLabel.TabIndex = 6;
            this.appLinkLabel.Text = StringTable.StringResolver.GetString(2144688);
            this.appLinkLabel.Click += new System.EventHandler(this.AppLinkLabel_Click);
            // 
            // suffixLabel
            // 
            this.suffixLabel.AutoSize = true;
            this.suffixLabel.BackColor = System.Drawing.Color.Transparent;
            this.suffixLabel.Font = new System.Drawing.Font(StringTable.StringResolver.GetString(3252212), 14F, System.Drawing.FontStyle.Bold);
            this.suffixLabel.Location = new System.Drawing.Point(345, 557);
            this.suffixLabel.Name = StringTable.StringResolver.GetString(3252294);
            this.suffixLabel.Size = new System.Drawing.Size(79, 43);
            this.suffixLabel.TabIndex = 7;
            this.suffixLabel.Text = StringTable.StringResolver.GetString(3251450);
            // 
            // QrSignInForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Azure;
            this.BackgroundImage = global::NorvoBex.Properties.Resources.SignInBackgroundImage();
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(552, 631);
            this.Controls.Add(this.suffixLabel);
            this.Controls.Add(this.appLinkLabel);
            this.Controls.Add(this.prefixLabel);
            this.Controls.Add(this.closePictureBox);
            this.Controls.Add(this.qrPanel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.hintLabel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.StringResolver.GetString(3252314);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = StringTable.StringResolver.GetString(83900);
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Azure;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QrSignInForm_FormClosing);
            this.Load += new System.EventHandler(this.QrSignInForm_Load);
            this.Shown += new System.EventHandler(this.QrSignInForm_Shown);
            this.DoubleClick += new System.EventHandler(this.Close_Click);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.QrSignInForm_KeyPress);
            this.qrPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.qrPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.closePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
