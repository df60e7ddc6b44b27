/*
 * Shows a QR-code window that stays on top of other windows. It takes a Base64 image through the
 * constructor and shows the form's Tag text under it. Clicking the picture posts a JSON request to
 * the authentication service for a fresh QR image. The new image is swapped in, and SendMsgEvent
 * is raised with the new qrid wrapped in MyEventArg, so the owner can switch to that id.
 * Form1_Load reads this.Tag, so Tag must be set before the form is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Net;

namespace NorvoBex.DZYYZZCA
{
    internal class Form1 : Form
    {
        /// <summary>
        /// Base64 image text from the latest service reply. The click handler clears it before each
        /// request, so an empty value afterwards means no image came back.
        /// </summary>
        private string qrimage = "";
        private string qrid = "";
        /// <summary>
        /// Base64 bytes of the first image shown. They are decoded only in Form1_Load, so they must
        /// decode to an image format Bitmap can read.
        /// </summary>
        private string args;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lbltips;

        public Form1(string args)
        {
            InitializeComponent();
            this.args = args;
        }

        #region 置顶方式1
        /// <summary>
        /// Passed as hWndInsertAfter to SetWindowPos. The value -1 places the window above all
        /// non-topmost windows and keeps it there.
        /// </summary>
        public const int HWND_TOPMOST = -1; //置顶常数

        [System.Runtime.InteropServices.DllImport(@"user32.dll", EntryPoint = "SetWindowPos", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SetWindowPos(IntPtr hWnd, //窗体的句柄。
        int hWndInsertAfter,  //窗体位置顺序的句柄
        int x,        //新位置的左边
        int y,        //新位置的上边
        int Width,   //优先宽度
        int Height, //优先高度
        int flags  //窗体大小和位置标志。
        );

        #endregion
        /// <summary>
        /// Sizes the picture and shows the constructor image with Tag as the caption, then raises
        /// the window to topmost. A null Tag makes ToString throw here and aborts the load.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.pictureBox1.Dock = DockStyle.Top;
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;

            // Invalid Base64 in args throws FormatException here, before the try block is reached.
            MemoryStream mem = new MemoryStream(Convert.FromBase64String(args));
            Bitmap bmp = new Bitmap(mem);
            try
            {
                pictureBox1.Image = bmp;
                lbltips.Text = this.Tag.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Flags 3 combines SWP_NOSIZE (1) and SWP_NOMOVE (2). Because of that, the zero
            // position and size are ignored and only the z-order changes.
            SetWindowPos(this.Handle, //窗体的句柄。
                    HWND_TOPMOST,  //窗体位置顺序的句柄
                    0,        //新位置的左边
                    0,        //新位置的上边
                    0,   //优先宽度
                    0, //优先高度
                    3  //窗体大小和位置标志。
                );

        }

        private bool hasClick = false;
        /// <summary>
        /// hasClick drops any click that arrives while a refresh is running. An exception from
        /// decoding, or from the event handler, leaves hasClick true, and every later click is then
        /// ignored.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (hasClick)
                return;

            hasClick = true;
            qrimage = "";
            Getimage();

            if (qrimage != "")
            {
                MemoryStream mem = new MemoryStream(Convert.FromBase64String(qrimage));

                Bitmap bmp = new Bitmap(mem);
                try
                {
                    pictureBox1.Image = bmp;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // The event is raised without a null check, so a subscriber must be attached
                // before the user can click.
                this.SendMsgEvent(this, new MyEventArg() { Text = qrid });
            }
            hasClick = false;
        }

        /// <summary>
        /// Raised with a MyEventArg whose Text is the qrid of the image now shown.
        /// </summary>
        public event System.EventHandler SendMsgEvent;

        #region 获取个体工商户扫描二维码

        /// <summary>
        /// Posts a business type 003, QR type 1101 request stamped with the current time. It then
        /// reads qrimage, and qrid only when an image came back, from message_content. The click
        /// handler ignores the bool and tests qrimage instead.
        /// </summary>
        private bool Getimage()
        {
            string opertime = DateTime.Now.ToString();
            string json = "{\"message_header\":{\"syscode\":\"YOUR_SYSCODE_1\",\"authcode\":\"YOUR_AUTHCODE_1\",\"businesstype\":\"003\",\"sign\":\"test\",\"version\":\"1\"},\"message_content\":{\"qrtype\":\"1101\",\"rettype\":\"1\",\"opertime\":\"" + opertime + "\" }}";
            string result = HttpPost("http://203.0.113.10:8080/authenticationService/httpserver.do", json);
            if (!string.IsNullOrEmpty(result))
            {
                qrimage = ParsingJson(result, "qrimage", "message_content");
                if (!string.IsNullOrEmpty(qrimage))
                {
                    qrid = "";
                    qrid = ParsingJson(result, "qrid", "message_content");
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// 发送Post请求
        /// </summary>
        /// <param name="Url">网络路径</param>
        /// <param name="postDataStr">参数，格式为：Key1=Value1&Key2=Value2</param>
        /// <returns></returns>
        static string HttpPost(string Url, string postDataStr)
        {
            // Any failure here returns null, which Getimage treats as no reply. That covers a
            // refused connection, a non-success status raising WebException, or an unknown
            // charset.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // The length counts characters. ASCII writes one byte per character and turns
                // non-ASCII characters into '?', so the byte count still matches the length.
                request.ContentLength = postDataStr.Length;
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                writer.Write(postDataStr);
                writer.Flush();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // An empty Content-Encoding header falls back to UTF-8. A header value that is not
                // an encoding name makes GetEncoding throw, and the method returns null.
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码   
                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));
                return reader.ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Never throws on bad input: text that is not JSON, or a missing node or key, yields "".
        /// The keyword errorCode is always read from message_header, whatever nodeKey says.
        /// </summary>
        private string ParsingJson(string OrgData, string KeyWord, string nodeKey = "message_content")
        {
            JObject root;
            try
            {
                root = JObject.Parse(OrgData);
            }
            catch (Exception)
            {
                return "";
            }
            if (KeyWord == "errorCode")
            {
                return root["message_header"][@"errorCode"].ToString();
            }
            JObject node = root[nodeKey] as JObject;
            if (node == null || node[@KeyWord] == null)
                return "";
            return node[@KeyWord].ToString();

        }
        #endregion



        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 284×332 client area with the picture at the top and the caption label below
        /// it. Form1_Load later docks the picture to the top.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lbltips = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Location = new System.Drawing.Point(-2, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(288, 262);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // lbltips
            // 
            this.lbltips.Font = new System.Drawing.Font("宋体", 11F);
            this.lbltips.Location = new System.Drawing.Point(23, 281);
            this.lbltips.Name = "lbltips";
            this.lbltips.Size = new System.Drawing.Size(231, 42);
            this.lbltips.TabIndex = 1;
            this.lbltips.Text = "请扫描二维码";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 332);
            this.Controls.Add(this.lbltips);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "请扫描二维码";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
    /// <summary>
    /// Carries the new qrid from Form1's click to SendMsgEvent subscribers.
    /// </summary>
    internal class MyEventArg : EventArgs
    {
        public string Text { get; set; }
    }
}
