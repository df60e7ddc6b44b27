/*
 * Shows a borderless, topmost QR-code login dialog and waits for the user to confirm on a phone
 * app. The caller must assign Request before the form is shown, because it supplies the server
 * URL, the token and the operation text. On Shown, RefreshQRImage posts the request to the
 * server's createQR endpoint and draws the QR code. A one-second poll timer then asks
 * queryQRResult about that qrcodeid. Status "02" copies qrinfo back into the request and sets
 * DialogResult OK. A second timer later swaps in an expired image and a refresh button, which runs
 * the create step again.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NorvoBex;
using NorvoBex.TBFile;
using Newtonsoft.Json;
using System.Diagnostics;
using ThoughtWorks.QRCode.Codec;
using NorvoBex.Properties;

namespace NorvoBex.ALVELIO
{
    using Resources = NorvoBex.Properties.Resources;
    internal partial class Form3 : System.Windows.Forms.Form
    {

        public Form3(String appName, String appUrl)
        {
            InitializeComponent();
            // DoubleBuffered is protected, so it is set through reflection; together with the
            // composited style below this reduces flicker over the stretched background image.
            GetType().GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, true, null);
            // When the config file has an AppName key, it overrides both constructor arguments,
            // and AppUrl is then read from config even if that key is absent.
            if (System.Configuration.ConfigurationManager.AppSettings["AppName"] != null)
            {
                appName = System.Configuration.ConfigurationManager.AppSettings["AppName"];
                appUrl = System.Configuration.ConfigurationManager.AppSettings["AppUrl"];
            }
            lbl_APPLink.Text = appName;

            //计算三个部分的宽度，应用控件居中
            int beginX = (Width - (lbl_Tip1.Width + lbl_Tip2.Width + lbl_APPLink.Width + 14)) / 2;
            var locY = lbl_Tip1.Location.Y;
            lbl_Tip1.Location = new Point(beginX, locY);

            int x2 = lbl_Tip1.Location.X + lbl_Tip1.Width + 4;
            lbl_APPLink.Location = new Point(x2, locY);
            int x3 = lbl_APPLink.Location.X + lbl_APPLink.Width + 10;
            lbl_Tip2.Location = new Point(x3, locY);

            // If the system message-box font family cannot be built into a Font, the designer
            // fonts are kept silently.
            try
            {
                lbl_CurrentOper.Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 17, FontStyle.Regular);
                lbl_Tip1.Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 17, FontStyle.Regular);
                lbl_APPLink.Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 17, FontStyle.Regular);
                lbl_Tip2.Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 17, FontStyle.Regular);
            }
            catch { }

            // AppUrl is only used when the app link label is clicked.
            AppUrl = appUrl;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x02000000 is WS_EX_COMPOSITED, which makes Windows paint the window and all its
                // children bottom-to-top with double buffering.
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        private TBFileCAContext request;

        public TBFileCAContext Request
        {
            get { return request; }
            // The setter also derives the server URL, falling back to MP_ServerURL in config when
            // the request has none. It chooses AppName from the request first, then from config,
            // then the field default. That name is formatted into the hidden lblTips text.
            set
            {
                request = value;
                if (String.IsNullOrEmpty(value.mp_serverurl))
                {
                    STR_MP_SERVERURL = ConfigurationManager.AppSettings["MP_ServerURL"];
                }
                else
                {
                    STR_MP_SERVERURL = value.mp_serverurl;
                }
                if (!String.IsNullOrEmpty(value.AppName))
                {
                    this.AppName = value.AppName;
                }
                else if (System.Configuration.ConfigurationManager.AppSettings["AppName"] != null)
                {
                    this.AppName = System.Configuration.ConfigurationManager.AppSettings["AppName"];
                }
                tipStr = String.Format(tipStr, AppName);
                lblTips.Text = tipStr;
            }
        }
        string STR_MP_SERVERURL = "";
        String strQRInfoCode = null;

        String AppName = "新点标证通APP";
        String tipStr = "请在{0}上扫码后点击确认按钮";

        private void Form3_Shown(object sender, EventArgs e)
        {
            //刷新二维码
            RefreshQRImage();

            // RefreshQRImage already enables polling on success; this line keeps it off when no
            // qrcodeid was obtained. Interval and Tick are set here because the designer wires
            // neither handler.
            timer_GetRst.Enabled = strQRInfoCode != null;
            timer_GetRst.Interval = 1000;
            timer_GetRst.Tick += new System.EventHandler(this.timer_GetRst_Tick);

            timer_RefreshQR.Enabled = true;
            // 300000 ms means the QR code is marked expired five minutes after it is shown.
            timer_RefreshQR.Interval = 300000;
            timer_RefreshQR.Tick += new System.EventHandler(this.timer_RefreshQR_Tick);

        }

        private void Form3_Load(object sender, EventArgs e)
        {
        }

        //定时获取用户确认信息
        private void timer_GetRst_Tick(object sender, EventArgs e)
        {
            TBFileCAQuery query = new TBFileCAQuery();
            query.head = request.head;
            // The timestamp is renewed on every poll, while the rest of the head comes from the
            // request.
            query.head.timestamp = ComFunction.GetUTCTime();
            query.body = new NorvoBex.TBFile.CustomBean();
            query.body.qrcodeid = strQRInfoCode;
            RtnMsg rtn = ComFunction.PostMsg(String.Format("{0}/rest/mcert/frame/qrinfo/queryQRResult", STR_MP_SERVERURL), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(query)));
            // A failed post, or a reply without custom data, is ignored, and the next tick simply
            // tries again.
            if (rtn.IsGood)
            {
                TBFileCAQRResponse response = JsonConvert.DeserializeObject<TBFileCAQRResponse>(rtn.RtnContent);
                if (response.custom != null)
                {
                    switch (response.custom.qrstatus)
                    {
                        //已扫码，继续等待
                        case "01":
                            {
                                string tip = "请在APP上点击确认按钮";
                                string appName = "新点标证通APP";
                                if (ConfigurationManager.AppSettings["AppName"] != null)
                                {
                                    appName = ConfigurationManager.AppSettings["AppName"];
                                }
                                tip = String.Format(tip, appName);
                                lbl_CurrentOper.Text = tip;
                                // The label is AutoSize, so its width changes with the text; it is
                                // re-centred horizontally after every text change.
                                lbl_CurrentOper.Location = new Point((Width - lbl_CurrentOper.Width) / 2, lbl_CurrentOper.Location.Y);
                                break;
                            }
                        //成功
                        case "02":
                            {
                                //获取信息，返回
                                request.body.qrinfo = response.custom.qrinfo;
                                // Polling is stopped before DialogResult is set, so no further
                                // request goes out while the form closes. The caller then reads
                                // the result from request.body.qrinfo.
                                timer_GetRst.Enabled = false;
                                this.DialogResult = DialogResult.OK;
                                break;
                            }
                        default:
                            break;
                    }
                }
                else
                {
                    //继续等待
                    return;
                }
            }
            else
            {
                //继续等待
                return;
            }
        }


        //定时刷新二维码
        private void timer_RefreshQR_Tick(object sender, EventArgs e)
        {
            // When the timer fires, the code stops showing the old code and moves the refresh
            // button into the picture box so it draws on top of it. Only one expiry happens per
            // display, because the timer switches itself off here and button1_Click turns it back
            // on.
            PicImage.Image = Resources.QRCodesx;
            ((Control)button1).Parent = PicImage;
            button1.Visible = true;
            timer_RefreshQR.Enabled = false;
        }
        //双击退出
        private void Form3_DoubleClick(object sender, EventArgs e)
        {
            // This handler is also wired to the close icon, so clicking that icon asks for
            // confirmation before closing.
            if (MessageBox.Show("是否退出扫码操作？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                this.Close();
            }
        }
        private void Form3_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Esc键退出
            if (e.KeyChar == 27)
            {
                if (MessageBox.Show("是否退出扫码操作？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        //刷新二维码信息
        private void RefreshQRImage()
        {
            // This line dereferences request.body.qrinfo, so a request without qrinfo fails here
            // before any network call.
            lbl_CurrentOper.Text = "正在进行的操作是" + Environment.NewLine + request.body.qrinfo.des;
            lbl_CurrentOper.Location = new Point((Width - lbl_CurrentOper.Width) / 2, lbl_CurrentOper.Location.Y);

            int times = 0;
            int RetryTimes = 2;
            // The token is refreshed once per QR generation, not once per attempt.
            request.RefreshToken();
            // Two attempts at most, 1 s apart. After the second failure a message is shown and the
            // dialog stays open with no QR code; the poll timer is not started in Shown then, and
            // after a failed refresh it keeps running with the old qrcodeid.
            do
            {
                times++;
                RtnMsg rtn = ComFunction.PostMsg(String.Format("{0}/rest/mcert/frame/qrinfo/createQR", STR_MP_SERVERURL), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
                TBFileCAQRResponse response = rtn.IsGood ? JsonConvert.DeserializeObject<TBFileCAQRResponse>(rtn.RtnContent) : null;
                if (response != null && response.custom != null)
                {
                    String content = "";
                    // The qrcodeid is what the poll timer sends back to queryQRResult.
                    strQRInfoCode = response.custom.qrcodeid;
                    // A server-rendered image is preferred. Otherwise the code encodes the content
                    // locally; when the content is null it builds a minimal JSON payload, for
                    // example qrcodeid abc gives {"qrcodeid":"abc"}.
                    if (!String.IsNullOrEmpty(response.custom.qrimagebase64))
                    {
                        Bitmap qrImage = new Bitmap(new MemoryStream(Convert.FromBase64String(response.custom.qrimagebase64)));
                        PicImage.Image = qrImage;
                    }
                    else
                    {
                        if (response.custom.content == null)
                        {
                            content = "{\"qrcodeid\":\"" + strQRInfoCode + "\"}";
                        }
                        else
                        {
                            content = response.custom.content.ToString();
                        }
                        //把内容转成二维码
                        PicImage.Image = ConvertImage(content);
                    }
                    timer_GetRst.Enabled = true;
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                    if (times == RetryTimes)
                    {
                        MessageBox.Show(String.Format("同步服务器失败，请检查网络是否正常。\r\n[{0}]", STR_MP_SERVERURL));
                    }
                }
            } while (times < RetryTimes);
        }

        //转换图片
        Bitmap ConvertImage(String strContent)
        {
            // The code uses byte mode with 5 pixels per module and medium error correction.
            // Version 0 lets the encoder pick the smallest version that fits the content. Any
            // encoding exception yields null, which leaves the picture box blank.
            try
            {
                ThoughtWorks.QRCode.Codec.QRCodeEncoder encoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
                encoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                encoder.QRCodeScale = 5;
                encoder.QRCodeVersion = 0;
                encoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
                return encoder.Encode(strContent);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        //退出窗口
        private void Form3_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both timers are stopped so that no poll or expiry tick runs against a closing form.
            timer_GetRst.Enabled = false;
            timer_RefreshQR.Enabled = false;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The button is hidden and the loading image is restored before the blocking refresh.
            // The expiry timer is then restarted for the new code.
            button1.Visible = false;
            PicImage.Image = Resources.Refreshing;
            RefreshQRImage();
            timer_RefreshQR.Enabled = true;
        }

        /// <summary>
        /// The code opens a URL with the user's default browser. It first tries the per-user
        /// UserChoice ProgId and its open command. It then falls back to the machine-wide http
        /// command, and finally to explorer.exe or a plain shell start of the URL.
        /// </summary>
        private static void OuterVisit(string url)
        {
            String progIDCls = "";
            try
            {
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command\");
                RegistryKey key2 = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice\");
                if (key2 != null)
                {
                    if (key2.GetValue("ProgId") != null)
                    {
                        progIDCls = key2.GetValue("ProgId").ToString();
                        string ProgID = progIDCls.ToString();
                        string sPath = Registry.GetValue(@"HKEY_CLASSES_ROOT\" + ProgID + @"\shell\open\command", "", null) as string;
                        if (sPath != null)
                        {
                            // The browser path is taken from between the first pair of quotes. A
                            // command like "C:\b\x.exe" --x "%1" splits into an empty string, the
                            // path, " --x ", "%1" and an empty string, so index 1 holds the path.
                            String[] browser_path = sPath.Split('"');
                            sPath = browser_path.Length >= 2 ? browser_path[1] : "";
                            if (sPath != "")
                            {
                                Process.Start(sPath, url);
                                return;
                            }
                        }
                    }
                }
                if (key != null)
                {
                    if (key.GetValue("") != null)
                    {
                        progIDCls = key.GetValue("").ToString();
                        String progID = progIDCls.ToString();
                        int temp = progID.IndexOf(".exe", StringComparison.Ordinal);
                        if (temp == -1)
                            temp = progID.IndexOf(".EXE", StringComparison.Ordinal);
                        // The code assumes the command starts with a quote. For "C:\x.exe" %1,
                        // IndexOf gives 5, and Substring(1, 8) yields C:\x.exe. A null return from
                        // Process.Start means no new process was started, so the next launcher is
                        // tried.
                        if (Process.Start(progID.Substring(1, temp + 3), url) == null)
                            if (Process.Start("explorer.exe", url) == null)
                                Process.Start(url);
                    }
                }
                else
                {
                    if (Process.Start("explorer.exe", url) == null)
                        Process.Start(url);
                }
            }
            catch
            {
                // Any exception in the lookup or launch ends here, and the link is copied for
                // manual use.
                MessageBox.Show("调用浏览器失败。链接已经被复制到您的剪贴板，请手动操作。");
                Clipboard.SetText(url);
            }
        }
        String AppUrl = "";
        private void lbl_APPLink_Click(object sender, EventArgs e)
        {
            OuterVisit(AppUrl);
        }
    }

}
