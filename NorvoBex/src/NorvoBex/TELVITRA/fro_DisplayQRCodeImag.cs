/*
 * Shows a QR code that a hidden ActiveX control produces for a cloud authorization, then waits for
 * that authorization to be approved. Load and the refresh button both run DisplayErweimaImg, which
 * first stores a new transid and then uses it for the mode-specific authorization call. The
 * control encodes the returned oid and opuserid into an image file, and a copy of that image is
 * shown. A one-second timer polls with the same transid, and a ucid in a reply becomes ServerToken
 * and closes the dialog with DialogResult.Yes. A second timer replaces the code with an expired
 * image and shows the refresh button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorvoBex.Properties;

namespace NorvoBex.TELVITRA
{
	using Resources = NorvoBex.Properties.Resources;
	public class fro_DisplayQRCodeImag : Form
	{
		/// <summary>
		/// Written only by GetGreateOidFromInit, read by every authorization and poll call, and
		/// exposed through Transid.
		/// </summary>
		private string transidStr;

		private string modeStr;

		/// <summary>
		/// Starts empty; a non-empty value is what makes timerCheck_Tick close the dialog.
		/// </summary>
		private string ucidStr;

		/// <summary>
		/// Stays empty until a poll yields a ucid, so callers can tell approval from a plain close.
		/// </summary>
		private string serverTokenStr;

		/// <summary>
		/// Shown in the picture box; at closing it is disposed through pictureBoxQRCode.Image when
		/// it is still the displayed image.
		/// </summary>
		private Image qrImage;

		private IContainer components;

		private PictureBox pictureBoxQRCode;

		private Label labelTip;

		private Timer timerCheck;

		private Timer timerExpire;

		private Label labelMode;

		private Panel panelQRCode;

		private Button buttonRefresh;

		private AxRS_CertSafeLib.AxRS_CertSafe axCertSafe;

		public string ServerToken
		{
			get
			{
				return this.serverTokenStr;
			}
		}

		public string Transid
		{
			get
			{
				return this.transidStr;
			}
		}

		/// <summary>
		/// The mode string chooses the authorization call in DisplayErweimaImg and is appended to
		/// labelMode's text. A mode matching none of the five branches makes no authorization call.
		/// </summary>
		public fro_DisplayQRCodeImag(string mode)
		{
			this.ucidStr = "";
			this.serverTokenStr = "";
			this.modeStr = mode;
			this.InitializeComponent();
		}

		/// <summary>
		/// Disposes whatever image is displayed at closing, whether the generated code or a
		/// resource image.
		/// </summary>
		private void fro_DisplayQRCodeImag_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.pictureBoxQRCode.Image != null)
			{
				this.pictureBoxQRCode.Image.Dispose();
			}
		}

		private void fro_DisplayQRCodeImag_Load(object sender, EventArgs e)
		{
			this.labelMode.Text = "二维码" + this.modeStr;
			base.Size = new Size(477, 452);
			this.DisplayErweimaImg();
			this.timerExpire.Enabled = true;
			// 210000 ms is 3.5 minutes; this overrides the designer's 60000 before the first tick.
			this.timerExpire.Interval = 210000;
			// Each call subscribes timerCheck_Tick again; timerCheck is already running from
			// InitializeComponent, so approval polling begins before Load, possibly with a null
			// transid.
			this.timerCheck.Tick += this.timerCheck_Tick;
			this.timerExpire.Tick += this.timerExpire_Tick;
		}

		/// <summary>
		/// Expects JSON shaped like {"result":"1","content":{"transid":...}} from the control.
		/// </summary>
		private void GetGreateOidFromInit()
		{
			JObject transidJson = (JObject)JsonConvert.DeserializeObject(this.axCertSafe.RS_GetTransid("sessionKey"));
			// On any result other than "1" transidStr keeps its previous value, which is null
			// before the first success.
			if (transidJson["result"].ToString() == "1")
			{
				this.transidStr = transidJson["content"]["transid"].ToString();
			}
		}

		/// <summary>
		/// Returns true only when both the authorization call and the QR call report result "1".
		/// For example, content.oid "A" and opuserid "B" become the QR text
		/// {"oid":"A","opuserid":"B"}. The control writes the image to a fixed file under the
		/// startup folder.
		/// </summary>
		private bool DisplayErweimaImg()
		{
			string authResult = string.Empty;
			this.GetGreateOidFromInit();
			if (this.modeStr == "印章加密")
			{
				authResult = this.axCertSafe.RS_CloudEncryptAuth(this.transidStr);
			}
			else if (this.modeStr == "文档解密")
			{
				authResult = this.axCertSafe.RS_CloudDevryptAuth(this.transidStr);
			}
			else if (this.modeStr == "印章签章")
			{
				authResult = this.axCertSafe.RS_CloudSealAuth(this.transidStr);
			}
			else if (this.modeStr == "扫码二维码")
			{
				// This mode uses the same decrypt authorization call as the document-decryption
				// mode.
				authResult = this.axCertSafe.RS_CloudDevryptAuth(this.transidStr);
			}
			else if (this.modeStr == "登录二维码")
			{
				authResult = this.axCertSafe.RS_CloudLoginAuth(this.transidStr);
			}
			JObject authResultJson = (JObject)JsonConvert.DeserializeObject(authResult);
			if (authResultJson["result"].ToString() == "1")
			{
				string oid = authResultJson["content"]["oid"].ToString();
				string opUserId = authResultJson["content"]["opuserid"].ToString();
				string qrContent = new JObject
				{
					{
						"oid",
						oid
					},
					{
						"opuserid",
						opUserId
					}
				}.ToString();
				string qrFilePath = Path.Combine(Application.StartupPath, "FDTTsdf.ewm");
				string qrResult = "";
				qrResult = this.axCertSafe.RS_GreateQRCode(qrContent, qrFilePath);
				JObject qrResultJson = (JObject)JsonConvert.DeserializeObject(qrResult);
				if (qrResultJson["result"].ToString() == "1")
				{
					MemoryStream jpegStream = new MemoryStream();
					// A Bitmap loaded from a file keeps that file locked until it is disposed, and
					// qrBitmap is disposed a few lines below.
					Bitmap qrBitmap = new Bitmap(qrFilePath);
					qrBitmap.Save(jpegStream, System.Drawing.Imaging.ImageFormat.Jpeg);
					// GetBuffer returns the whole backing array, which can be longer than the JPEG
					// written; the copy is decoded so qrImage no longer depends on the file at
					// qrFilePath, which the next refresh overwrites.
					MemoryStream jpegCopyStream = new MemoryStream(jpegStream.GetBuffer());
					Image streamImage = Image.FromStream(jpegCopyStream);
					// Image.FromStream needs its stream kept open for the image's lifetime, so
					// copying into a new Bitmap allows jpegCopyStream to be disposed.
					this.qrImage = new Bitmap(streamImage);
					streamImage.Dispose();
					qrBitmap.Dispose();
					jpegCopyStream.Dispose();
					jpegStream.Dispose();
					this.pictureBoxQRCode.Image = this.qrImage;
					return true;
				}
				// Shows the control's raw JSON reply as the error text.
				MessageBox.Show(qrResult, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			// Returns false with no message when the authorization call fails.
			return false;
		}

		/// <summary>
		/// Runs every 1000 ms and passes whatever transid is currently stored.
		/// </summary>
		private void timerCheck_Tick(object sender, EventArgs e)
		{
			JObject cloudAuthJson = (JObject)JsonConvert.DeserializeObject(this.axCertSafe.RS_CloudGetAuth(this.transidStr));
			if (cloudAuthJson["result"].ToString() == "1")
			{
				this.ucidStr = cloudAuthJson["content"]["ucid"].ToString();
			}
			// ucidStr keeps its last value, so once any poll returns a ucid, every later tick
			// would close the dialog with it.
			if (this.ucidStr != "")
			{
				this.serverTokenStr = this.ucidStr;
				this.timerCheck.Enabled = false;
				// Setting DialogResult on a modal form closes it; callers then read ServerToken.
				base.DialogResult = DialogResult.Yes;
			}
		}

		/// <summary>
		/// Puts the placeholder image back before regenerating, so that image stays visible if
		/// generation fails.
		/// </summary>
		private void buttonRefresh_Click(object sender, EventArgs e)
		{
			this.buttonRefresh.Visible = false;
			this.pictureBoxQRCode.Image = Resources.ImageResource3();
			this.labelMode.Text = "二维码" + this.modeStr;
			base.Size = new Size(477, 452);
			this.DisplayErweimaImg();
			this.timerExpire.Enabled = true;
			this.timerExpire.Interval = 210000;
			// These += run on every refresh, so each click adds another handler and the check and
			// expiry handlers then fire once more per tick.
			this.timerCheck.Tick += this.timerCheck_Tick;
			this.timerExpire.Tick += this.timerExpire_Tick;
		}

		/// <summary>
		/// Disables itself so the expired image is set once per generated code, while approval
		/// polling keeps running.
		/// </summary>
		private void timerExpire_Tick(object sender, EventArgs e)
		{
			this.pictureBoxQRCode.Image = Resources.ImageResource2();
			// Reparenting onto the picture box lets the button draw over the expired image, with
			// its transparent background showing that image.
			this.buttonRefresh.Parent = this.pictureBoxQRCode;
			this.buttonRefresh.Visible = true;
			this.timerExpire.Enabled = false;
		}

		/// <summary>
		/// Both timers were created with components, so disposing it also stops and releases them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// timerCheck is enabled here with a 1000 ms interval, while timerExpire starts disabled.
		/// The ActiveX control is hidden and restores its saved state from the form's resources,
		/// and buttonRefresh starts hidden inside panelQRCode.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(fro_DisplayQRCodeImag));
			this.labelTip = new Label();
			this.timerExpire = new Timer(this.components);
			this.timerCheck = new Timer(this.components);
			this.labelMode = new Label();
			this.panelQRCode = new Panel();
			this.buttonRefresh = new Button();
			this.pictureBoxQRCode = new PictureBox();
			this.axCertSafe = new AxRS_CertSafeLib.AxRS_CertSafe();
			this.panelQRCode.SuspendLayout();
			((ISupportInitialize)this.pictureBoxQRCode).BeginInit();
			((ISupportInitialize)this.axCertSafe).BeginInit();
			base.SuspendLayout();
			this.labelTip.Anchor = AnchorStyles.Top;
			this.labelTip.AutoSize = true;
			this.labelTip.BackColor = Color.Transparent;
			this.labelTip.Font = new Font("", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
			this.labelTip.ForeColor = Color.White;
			this.labelTip.Location = new Point(51, 45);
			this.labelTip.Name = "labelTip";
			this.labelTip.Size = new Size(358, 21);
			this.labelTip.TabIndex = 1;
			this.labelTip.Text = "";
			this.timerExpire.Interval = 60000;
			this.timerCheck.Enabled = true;
			this.timerCheck.Interval = 1000;
			this.labelMode.Anchor = AnchorStyles.Bottom;
			this.labelMode.AutoSize = true;
			this.labelMode.BackColor = Color.Transparent;
			this.labelMode.Font = new Font("", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 134);
			this.labelMode.ForeColor = Color.White;
			this.labelMode.Location = new Point(88, 342);
			this.labelMode.Name = "labelMode";
			this.labelMode.Size = new Size(275, 19);
			this.labelMode.TabIndex = 2;
			this.labelMode.Text = "";
			this.panelQRCode.Anchor = AnchorStyles.None;
			this.panelQRCode.BackColor = SystemColors.Control;
			this.panelQRCode.Controls.Add(this.buttonRefresh);
			this.panelQRCode.Controls.Add(this.pictureBoxQRCode);
			this.panelQRCode.Location = new Point(105, 95);
			this.panelQRCode.Name = "panelQRCode";
			this.panelQRCode.Size = new Size(230, 230);
			this.panelQRCode.TabIndex = 3;
			this.buttonRefresh.BackColor = Color.Transparent;
			this.buttonRefresh.BackgroundImage = Resources.ImageResource1();
			this.buttonRefresh.BackgroundImageLayout = ImageLayout.Zoom;
			this.buttonRefresh.Cursor = Cursors.Hand;
			this.buttonRefresh.FlatAppearance.BorderSize = 0;
			this.buttonRefresh.FlatStyle = FlatStyle.Flat;
			this.buttonRefresh.Font = new Font("", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
			this.buttonRefresh.ForeColor = SystemColors.ButtonHighlight;
			this.buttonRefresh.Location = new Point(77, 122);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new Size(80, 30);
			this.buttonRefresh.TabIndex = 1;
			this.buttonRefresh.Text = "";
			this.buttonRefresh.UseVisualStyleBackColor = false;
			this.buttonRefresh.Visible = false;
			this.buttonRefresh.Click += this.buttonRefresh_Click;
			this.pictureBoxQRCode.Anchor = AnchorStyles.None;
			this.pictureBoxQRCode.BackColor = Color.Transparent;
			this.pictureBoxQRCode.Image = Resources.ImageResource3();
			this.pictureBoxQRCode.Location = new Point(10, 10);
			this.pictureBoxQRCode.Name = "pictureBoxQRCode";
			this.pictureBoxQRCode.Padding = new Padding(1, 1, 0, 0);
			this.pictureBoxQRCode.Size = new Size(210, 210);
			this.pictureBoxQRCode.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBoxQRCode.TabIndex = 0;
			this.pictureBoxQRCode.TabStop = false;
			this.axCertSafe.Enabled = true;
			this.axCertSafe.Location = new Point(74, 69);
			this.axCertSafe.Name = "axCertSafe";
			this.axCertSafe.OcxState = (AxHost.State)resources.GetObject("axCertSafe.OcxState");
			this.axCertSafe.Size = new Size(54, 30);
			this.axCertSafe.TabIndex = 4;
			this.axCertSafe.Visible = false;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.BackColor = Color.FromArgb(0, 0, 64);
			base.ClientSize = new Size(461, 413);
			base.Controls.Add(this.axCertSafe);
			base.Controls.Add(this.panelQRCode);
			base.Controls.Add(this.labelMode);
			base.Controls.Add(this.labelTip);
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "fro_DisplayQRCodeImag";
			base.Opacity = 0.96;
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "";
			base.FormClosing += this.fro_DisplayQRCodeImag_FormClosing;
			base.Load += this.fro_DisplayQRCodeImag_Load;
			this.panelQRCode.ResumeLayout(false);
			((ISupportInitialize)this.pictureBoxQRCode).EndInit();
			((ISupportInitialize)this.axCertSafe).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
