/*
 * Shows a dialog that gets a QR code from a server, displays it, and closes with a result once the
 * server or a separate helper process answers. On load, a thread-pool item starts a background
 * thread that launches an IPC helper and watches ChannelQueue.qMsg for a matching reply, which
 * sets DialogResult and DetectionContext.Instance.DeviceNum. When the form is shown, RequestQrCode
 * posts the Request context as JSON and draws the returned id. After that, pollTimer asks the
 * server each second whether the code was used, and expireTimer swaps in an expired image after
 * five minutes and offers a refresh. Request must be set before the form is shown, because it
 * supplies serverUrl and the posted body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.MPCAhelper;
using DetectionTool2.Properties;
using MessageObject;
using MessageObject.Helpers;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using StringLookup = ResourceStrings.StringLookup;

namespace DetectionTool2.Forms;

public class CAExistForm2 : Form
{
	private CAExistForm existForm;

	private Thread ipcThread;

	private Process ipcProcess;

	private string serverUrl;

	private string qrCodeId;

	private TBFileCAContext request;

	private RegisteredWaitHandle registeredWaitHandle;

	private AutoResetEvent waitEvent;

	private IContainer components;

	private System.Windows.Forms.Timer pollTimer;

	private System.Windows.Forms.Timer expireTimer;

	private Label titleLabel;

	private Label descriptionLabel;

	private Panel qrPanel;

	private Button refreshButton;

	private PictureBox qrPictureBox;

	public CAExistForm2()
	{
		serverUrl = "";
		waitEvent = new AutoResetEvent(initialState: false);
		InitializeComponent();
	}

	/// <summary>
	/// Runs on a pool thread only to start a dedicated thread for the long wait; IsBackground keeps
	/// that thread from holding the process open.
	/// </summary>
	private void StartIpcThread(object state)
	{
		ipcThread = new Thread(WaitForIpcResult);
		ipcThread.IsBackground = true;
		ipcThread.Start();
	}

	private void CAExistForm2_Load(object sender, EventArgs e)
	{
		ThreadPool.QueueUserWorkItem(StartIpcThread, new object[0]);
	}

	/// <summary>
	/// Checks the queue every 100 ms. A head message with another msgHead stays queued for other
	/// readers, and only a matching one is dequeued and decides the result. The loop also ends when
	/// the helper has exited and the queue is empty.
	/// </summary>
	private void WaitForIpcResult()
	{
		IpcMsg ipcMsg = null;
		// ipcProcess is passed by ref so the call can assign the started helper, which the loop
		// and WaitForExit below rely on.
		IPCHelper.CallIPCServer(ref ipcProcess, StringLookup.UDFpzHcC5w(15658));
		while (true)
		{
			Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
			if (qMsg != null && qMsg.Count > 0)
			{
				ipcMsg = qMsg.Peek().Value;
				if (ipcMsg.msgHead.Equals(StringLookup.UDFpzHcC5w(15688)))
				{
					qMsg.Dequeue();
				}
				else
				{
					Thread.Sleep(100);
					continue;
				}
				if (ipcMsg.rtnResut == StringLookup.UDFpzHcC5w(3474))
				{
					base.DialogResult = DialogResult.Cancel;
				}
				else
				{
					// Any reply not matching the cancel code carries the device number, which is
					// stored for other code to read.
					DetectionContext.Instance.DeviceNum = ipcMsg.rtnMsg;
				}
				break;
			}
			if (ipcProcess.HasExited && (qMsg == null || qMsg.Count == 0))
			{
				ipcMsg = null;
				break;
			}
			Thread.Sleep(100);
		}
		// The final DialogResult is set only after the helper process has ended.
		ipcProcess.WaitForExit();
		// ipcMsg is null when the helper exited without sending a matching message, which counts
		// as Cancel.
		if (ipcMsg == null || ipcMsg.rtnResut == StringLookup.UDFpzHcC5w(3474))
		{
			base.DialogResult = DialogResult.Cancel;
		}
		else
		{
			base.DialogResult = DialogResult.OK;
		}
	}

	private void CAExistForm2_Shown(object sender, EventArgs e)
	{
		RequestQrCode();
		// Polling starts only if a code id was obtained; RequestQrCode also turns it on after any
		// later success. Intervals are 1000 ms for polling and 300000 ms (five minutes) for
		// expiry.
		pollTimer.Enabled = qrCodeId != null;
		pollTimer.Interval = 1000;
		pollTimer.Tick += PollTimer_Tick;
		expireTimer.Enabled = true;
		expireTimer.Interval = 300000;
		expireTimer.Tick += ExpireTimer_Tick;
	}

	/// <summary>
	/// Makes at most two attempts, sleeping one second after each failure, and reports serverUrl
	/// after the second failure. The token is refreshed once, before the first attempt.
	/// </summary>
	private void RequestQrCode()
	{
		descriptionLabel.Text = StringLookup.UDFpzHcC5w(15708) + request.body.qrinfo.des;
		int attempt = 0;
		int maxAttempts = 2;
		request.RefreshToken();
		do
		{
			attempt++;
			RtnMsg rtnMsg = PostJson(string.Format(StringLookup.UDFpzHcC5w(15730), serverUrl), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
			// A failed post or a reply without custom counts as a failed attempt.
			TBFileCAQRResponse tBFileCAQRResponse = rtnMsg.IsGood ? JsonConvert.DeserializeObject<TBFileCAQRResponse>(rtnMsg.RtnContent) : null;
			if (tBFileCAQRResponse != null && tBFileCAQRResponse.custom != null)
			{
				qrCodeId = tBFileCAQRResponse.custom.qrcodeid;
				string qrContent = StringLookup.UDFpzHcC5w(15806) + qrCodeId + StringLookup.UDFpzHcC5w(15836);
				qrPictureBox.Image = CreateQrCode(qrContent);
				// Polling resumes with the new qrCodeId; until the first success it stays off.
				pollTimer.Enabled = true;
				break;
			}
			Thread.Sleep(1000);
			if (attempt == maxAttempts)
			{
				MessageBox.Show(string.Format(StringLookup.UDFpzHcC5w(15844), serverUrl));
			}
		}
		while (attempt < maxAttempts);
	}

	/// <summary>
	/// A good reply with non-null custom ends the dialog with OK. Errors are ignored, and the next
	/// tick simply asks again.
	/// </summary>
	private void PollTimer_Tick(object sender, EventArgs e)
	{
		TBFileCAQuery tBFileCAQuery = new TBFileCAQuery();
		tBFileCAQuery.head = request.head;
		tBFileCAQuery.head.timestamp = GetUnixTimestamp();
		tBFileCAQuery.body = new CustomBean
		{
			qrcodeid = qrCodeId
		};
		RtnMsg rtnMsg = PostJson(string.Format(StringLookup.UDFpzHcC5w(15898), serverUrl), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tBFileCAQuery)));
		if (rtnMsg.IsGood)
		{
			TBFileCAQRResponse tBFileCAQRResponse = JsonConvert.DeserializeObject<TBFileCAQRResponse>(rtnMsg.RtnContent);
			if (tBFileCAQRResponse.custom != null)
			{
				base.DialogResult = DialogResult.OK;
			}
		}
	}

	/// <summary>
	/// The button is reparented onto the picture box so it sits over the expired image; the timer
	/// stops, so it fires once per code.
	/// </summary>
	private void ExpireTimer_Tick(object sender, EventArgs e)
	{
		qrPictureBox.Image = Resources.loseImg;
		refreshButton.Parent = qrPictureBox;
		refreshButton.Visible = true;
		expireTimer.Enabled = false;
	}

	/// <summary>
	/// Never throws: exceptions and empty bodies both come back as RtnMsg.Error carrying a message.
	/// </summary>
	private RtnMsg PostJson(string url, byte[] data)
	{
		try
		{
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Method = StringLookup.UDFpzHcC5w(13596);
			webRequest.ContentType = StringLookup.UDFpzHcC5w(15984);
			webRequest.ContentLength = data.Length;
			Stream requestStream = webRequest.GetRequestStream();
			requestStream.Write(data, 0, data.Length);
			requestStream.Close();
			string responseText = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream(), Encoding.UTF8).ReadToEnd();
			if (string.IsNullOrEmpty(responseText))
			{
				return RtnMsg.Error("", StringLookup.UDFpzHcC5w(16020));
			}
			return new RtnMsg(StringLookup.UDFpzHcC5w(5868), responseText);
		}
		catch (Exception ex)
		{
			return RtnMsg.Error("", ex.Message);
		}
	}

	/// <summary>
	/// Returns null if encoding fails, which leaves the picture box empty.
	/// </summary>
	private Bitmap CreateQrCode(string content)
	{
		try
		{
			return new QRCodeEncoder
			{
				QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
				QRCodeScale = 5,
				QRCodeVersion = 0,
				QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M
			}.Encode(content);
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static long GetUnixTimestamp()
	{
		DateTime now = DateTime.Now;
		now = now.ToUniversalTime();
		// 621355968000000000 is the tick count at 1970-01-01 UTC, and a tick is 100 ns, so
		// dividing by 10^7 gives whole Unix seconds.
		return (now.Ticks - 621355968000000000L) / 10000000;
	}

	public TBFileCAContext Request
	{
		get
		{
			return request;
		}
		set
		{
			request = value;
			// Falls back to the shared MP_ServerURL when the context has no server URL of its own;
			// value must not be null.
			if (string.IsNullOrEmpty(value.mp_serverurl))
			{
				serverUrl = DetectionContext.Instance.MP_ServerURL;
			}
			else
			{
				serverUrl = value.mp_serverurl;
			}
		}
	}

	private void CloseButton_Click(object sender, EventArgs e)
	{
		if (MessageBox.Show(StringLookup.UDFpzHcC5w(16040), StringLookup.UDFpzHcC5w(7982), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
		{
			Close();
		}
	}

	private void CAExistForm2_KeyPress(object sender, KeyPressEventArgs e)
	{
		if (e.KeyChar == '\u001b' && MessageBox.Show(StringLookup.UDFpzHcC5w(16040), StringLookup.UDFpzHcC5w(7982), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
		{
			base.DialogResult = DialogResult.Cancel;
		}
	}

	private void CAExistForm2_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Stops the timers so no poll or expiry tick runs while the form closes.
		pollTimer.Enabled = false;
		expireTimer.Enabled = false;
	}

	/// <summary>
	/// Shows a loading image, asks for a new code and restarts the five-minute expiry.
	/// </summary>
	private void RefreshButton_Click(object sender, EventArgs e)
	{
		refreshButton.Visible = false;
		qrPictureBox.Image = Resources.loadingImg;
		RequestQrCode();
		expireTimer.Enabled = true;
	}

	/// <summary>
	/// Builds a new four-entry dictionary from looked-up strings on each call.
	/// </summary>
	private static Dictionary<string, string> CreateMap()
	{
		return new Dictionary<string, string>
		{
			[StringLookup.UDFpzHcC5w(16062)] = StringLookup.UDFpzHcC5w(16090),
			[StringLookup.UDFpzHcC5w(16182)] = StringLookup.UDFpzHcC5w(16200),
			[StringLookup.UDFpzHcC5w(16216)] = StringLookup.UDFpzHcC5w(16238),
			[StringLookup.UDFpzHcC5w(16314)] = StringLookup.UDFpzHcC5w(16342)
		};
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
		components = new Container();
		pollTimer = new System.Windows.Forms.Timer(components);
		expireTimer = new System.Windows.Forms.Timer(components);
		titleLabel = new Label();
		descriptionLabel = new Label();
		qrPanel = new Panel();
		refreshButton = new Button();
		qrPictureBox = new PictureBox();
		qrPanel.SuspendLayout();
		((ISupportInitialize)qrPictureBox).BeginInit();
		SuspendLayout();
		titleLabel.Anchor = AnchorStyles.Top;
		titleLabel.AutoSize = true;
		titleLabel.BackColor = Color.Transparent;
		titleLabel.Font = new Font(StringLookup.UDFpzHcC5w(1890), 15.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
		titleLabel.ForeColor = Color.Black;
		titleLabel.Location = new Point(15, 35);
		titleLabel.Name = StringLookup.UDFpzHcC5w(16368);
		titleLabel.Size = new Size(400, 21);
		titleLabel.TabIndex = 2;
		titleLabel.Text = StringLookup.UDFpzHcC5w(16386);
		descriptionLabel.Anchor = AnchorStyles.Bottom;
		descriptionLabel.AutoSize = true;
		descriptionLabel.BackColor = Color.Transparent;
		descriptionLabel.Font = new Font(StringLookup.UDFpzHcC5w(1890), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 134);
		descriptionLabel.ForeColor = Color.Black;
		descriptionLabel.Location = new Point(78, 395);
		descriptionLabel.Name = StringLookup.UDFpzHcC5w(16430);
		descriptionLabel.Size = new Size(275, 19);
		descriptionLabel.TabIndex = 3;
		descriptionLabel.Text = StringLookup.UDFpzHcC5w(16464);
		qrPanel.Anchor = AnchorStyles.None;
		qrPanel.BackColor = SystemColors.Control;
		qrPanel.Controls.Add(refreshButton);
		qrPanel.Controls.Add(qrPictureBox);
		qrPanel.Location = new Point(104, 108);
		qrPanel.Name = StringLookup.UDFpzHcC5w(5964);
		qrPanel.Size = new Size(230, 230);
		qrPanel.TabIndex = 4;
		refreshButton.BackColor = Color.Transparent;
		refreshButton.BackgroundImageLayout = ImageLayout.Zoom;
		refreshButton.Cursor = Cursors.Hand;
		refreshButton.FlatAppearance.BorderSize = 0;
		refreshButton.FlatStyle = FlatStyle.Flat;
		refreshButton.Font = new Font(StringLookup.UDFpzHcC5w(3932), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
		refreshButton.ForeColor = SystemColors.ButtonHighlight;
		refreshButton.Location = new Point(77, 122);
		refreshButton.Name = StringLookup.UDFpzHcC5w(16496);
		refreshButton.Size = new Size(80, 30);
		refreshButton.TabIndex = 1;
		refreshButton.Text = StringLookup.UDFpzHcC5w(16514);
		refreshButton.UseVisualStyleBackColor = false;
		refreshButton.Visible = false;
		qrPictureBox.Anchor = AnchorStyles.None;
		qrPictureBox.BackColor = Color.Transparent;
		qrPictureBox.Location = new Point(10, 10);
		qrPictureBox.Name = StringLookup.UDFpzHcC5w(16526);
		qrPictureBox.Padding = new Padding(1, 1, 0, 0);
		qrPictureBox.Size = new Size(210, 210);
		qrPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
		qrPictureBox.TabIndex = 0;
		qrPictureBox.TabStop = false;
		AutoScaleDimensions = new SizeF(6f, 12f);
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.FromArgb(85, 170, 254);
		ClientSize = new Size(439, 446);
		Controls.Add(qrPanel);
		Controls.Add(descriptionLabel);
		Controls.Add(titleLabel);
		Name = StringLookup.UDFpzHcC5w(16546);
		Text = StringLookup.UDFpzHcC5w(16546);
		Load += CAExistForm2_Load;
		qrPanel.ResumeLayout(false);
		((ISupportInitialize)qrPictureBox).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
