/*
 * On load, builds a one-time URL by posting a signed token request; if a URL comes back, it writes
 * a browser emulation value to the registry and then opens the URL in the embedded browser, and
 * otherwise it shows a message. GetBZTTokenUrl splits the configured renew setting on '@' and
 * decrypts a secret with a key derived from the access key. It then appends a value from the JSON
 * reply to the first part. SetIEEmulation uses GetSysAddressWidth to pick a registry path and
 * GetIEVersionEmulation for the value to write.
 */
using log4net;
using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace DetectionTool2.Forms
{
	public class RenewCertMsgWeb : BaseForm
	{
		private static ILog log = LogManager.GetLogger(typeof(RenewCertMsgWeb));
		private System.ComponentModel.IContainer components;
		private DetectionTool2.SkinControl.SkinPanel skinPanelMain;
		private System.Windows.Forms.Panel panelTitle;
		private System.Windows.Forms.Label labelTitle;

		private DetectionTool2.SkinControl.SkinButton buttonClose;

		private System.Windows.Forms.WebBrowser webBrowser;

		public RenewCertMsgWeb()
		{
			InitializeComponent();
			// The title panel covers the top 30 pixels, so its mouse events, not the form's, reach
			// these handlers there.
			panelTitle.MouseDown += new MouseEventHandler(Form_MouseDown);
			panelTitle.MouseMove += new MouseEventHandler(Form_MouseMove);
			panelTitle.MouseUp += new MouseEventHandler(Form_MouseUp);
		}

		private void RenewCertMsgWeb_Load(object sender, EventArgs e)
		{
			// Every failure inside GetBZTTokenUrl ends as an empty string, so after the message
			// the form stays open with a blank browser.
			string bZTTokenUrl = GetBZTTokenUrl();
			if (string.IsNullOrEmpty(bZTTokenUrl))
			{
				MessageBoxEx.Show(ResourceStrings.StringLookup.UDFpzHcC5w(25742));
				return;
			}
			SetIEEmulation(ResourceStrings.StringLookup.UDFpzHcC5w(4428));
			webBrowser.Url = new Uri(bZTTokenUrl, UriKind.Absolute);
			webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Opens a key under LocalMachine with write access and writes appName with the emulation
		/// number, but only when that number is nonzero. Exceptions are logged and swallowed, so
		/// loading continues.
		/// </summary>
		public static void SetIEEmulation(string appName)
		{
			try
			{
				Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
				Microsoft.Win32.RegistryKey emulationKey = localMachine.OpenSubKey(ResourceStrings.StringLookup.UDFpzHcC5w(25810), Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
				// GetSysAddressWidth returns this same looked-up string from its first branch, so
				// the second path is used exactly in that case.
				if (GetSysAddressWidth() == ResourceStrings.StringLookup.UDFpzHcC5w(19418))
				{
					emulationKey = localMachine.OpenSubKey(ResourceStrings.StringLookup.UDFpzHcC5w(26002), Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				if (emulationKey != null)
				{
					try
					{
						int iEVersionEmulation = GetIEVersionEmulation();
						// Zero means the version was unreadable, below 8 or above 11, and no value
						// is written.
						if (iEVersionEmulation != 0)
						{
							emulationKey.SetValue(appName, iEVersionEmulation);
						}
					}
					catch (Exception ex)
					{
						log.Error(ResourceStrings.StringLookup.UDFpzHcC5w(26170) + ex.Message);
					}
				}
				localMachine.Close();
			}
			catch (Exception ex2)
			{
				log.Error(ResourceStrings.StringLookup.UDFpzHcC5w(26188) + ex2.Message);
			}
		}

		/// <summary>
		/// Prefers the first registry value over the second and keeps the text before the first
		/// '.'. For example, "11.0.1" gives 11 and returns 11000; 8 to 11 map to 8000 to 11000, and
		/// anything else to 0. Exceptions reach the caller.
		/// </summary>
		public static int GetIEVersionEmulation()
		{
			int ieMajorVersion = 0;
			Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
			registryKey = registryKey.CreateSubKey(ResourceStrings.StringLookup.UDFpzHcC5w(26208));
			object value = registryKey.GetValue(ResourceStrings.StringLookup.UDFpzHcC5w(26284));
			object value2 = registryKey.GetValue(ResourceStrings.StringLookup.UDFpzHcC5w(26308));
			if (value != null)
			{
				registryKey.Close();
				ieMajorVersion = int.Parse(value.ToString().Split('.')[0]);
			}
			else if (value2 != null)
			{
				registryKey.Close();
				ieMajorVersion = int.Parse(value2.ToString().Split('.')[0]);
			}
			if (ieMajorVersion < 8)
			{
				return 0;
			}
			if (ieMajorVersion == 8)
			{
				return 8000;
			}
			if (ieMajorVersion == 9)
			{
				return 9000;
			}
			if (ieMajorVersion == 10)
			{
				return 10000;
			}
			if (ieMajorVersion == 11)
			{
				return 11000;
			}
			return 0;
		}

		/// <summary>
		/// Keeps the named property of the last object the WMI query returns. A match with the
		/// first constant returns it; anything else, including no objects, returns the second.
		/// </summary>
		public static string GetSysAddressWidth()
		{
			string addressWidth = string.Empty;
			ConnectionOptions options = new ConnectionOptions();
			ManagementScope scope = new ManagementScope(ResourceStrings.StringLookup.UDFpzHcC5w(26326), options);
			ObjectQuery query = new ObjectQuery(ResourceStrings.StringLookup.UDFpzHcC5w(19524));
			ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(scope, query);
			foreach (ManagementObject item in managementObjectSearcher.Get())
			{
				addressWidth = item[ResourceStrings.StringLookup.UDFpzHcC5w(19608)].ToString();
			}
			if (addressWidth.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(19418)))
			{
				return ResourceStrings.StringLookup.UDFpzHcC5w(19418);
			}
			return ResourceStrings.StringLookup.UDFpzHcC5w(19450);
		}

		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Needs at least four '@'-separated parts: base URL, access key, encrypted secret and a
		/// field sent in the request body.
		/// </summary>
		public string GetBZTTokenUrl()
		{
			try
			{
				string tokenUrl = MessageObject.DetectionContext.Instance.BZTRenewCertUrl.Split('@')[0];
				string accessKey = MessageObject.DetectionContext.Instance.BZTRenewCertUrl.Split('@')[1];
				string secretKey = MessageObject.DetectionContext.Instance.BZTRenewCertUrl.Split('@')[2];
				string text4 = MessageObject.DetectionContext.Instance.BZTRenewCertUrl.Split('@')[3];
				string postUrl = ResourceStrings.StringLookup.UDFpzHcC5w(26948);
				if (tokenUrl.Contains(ResourceStrings.StringLookup.UDFpzHcC5w(27110)))
				{
					postUrl = ResourceStrings.StringLookup.UDFpzHcC5w(27122);
				}
				// The 3DES key is the MD5 of the access key, so the secret decrypts only with its
				// matching access key.
				string desKey = NorvoBex.ComFunction.GetMD5(accessKey);
				secretKey = NorvoBex.ComFunction.Decrypt3DES(secretKey, desKey);
				long uTCTime = NorvoBex.ComFunction.GetUTCTime();
				// The request body carries the access key, the UTC time, this token and the fourth
				// field.
				string token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(accessKey, System.Text.Encoding.UTF8.GetBytes(secretKey)), 120L);
				string requestBody = string.Format(ResourceStrings.StringLookup.UDFpzHcC5w(27290), accessKey, uTCTime, token, text4);
				string rtnContent = NorvoBex.ComFunction.PostMsg(postUrl, System.Text.Encoding.UTF8.GetBytes(requestBody)).RtnContent;
				Newtonsoft.Json.Linq.JObject responseJson = Newtonsoft.Json.Linq.JObject.Parse(rtnContent);
				// A reply that is not a JSON object makes Parse throw before this test. A reply
				// equal to the sentinel falls through to the empty return.
				if (rtnContent != ResourceStrings.StringLookup.UDFpzHcC5w(16020))
				{
					string str = responseJson[ResourceStrings.StringLookup.UDFpzHcC5w(27658)][ResourceStrings.StringLookup.UDFpzHcC5w(13528)].ToString();
					// The reply value is appended to the base URL unchanged.
					tokenUrl += str;
					return tokenUrl;
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.Message);
			}
			return "";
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
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(RenewCertMsgWeb));
			skinPanelMain = new DetectionTool2.SkinControl.SkinPanel();
			webBrowser = new System.Windows.Forms.WebBrowser();
			panelTitle = new System.Windows.Forms.Panel();
			buttonClose = new DetectionTool2.SkinControl.SkinButton();
			labelTitle = new System.Windows.Forms.Label();
			skinPanelMain.SuspendLayout();
			panelTitle.SuspendLayout();
			SuspendLayout();
			skinPanelMain.BackColor = System.Drawing.Color.White;
			skinPanelMain.BorderColor = System.Drawing.Color.FromArgb(84, 171, 255);
			skinPanelMain.Controls.Add(webBrowser);
			skinPanelMain.Controls.Add(panelTitle);
			skinPanelMain.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
			skinPanelMain.DownBack = null;
			skinPanelMain.Location = new System.Drawing.Point(0, 0);
			skinPanelMain.Margin = new System.Windows.Forms.Padding(6);
			skinPanelMain.MouseBack = null;
			skinPanelMain.Name = ResourceStrings.StringLookup.UDFpzHcC5w(14466);
			skinPanelMain.NormlBack = null;
			skinPanelMain.Size = new System.Drawing.Size(821, 547);
			skinPanelMain.TabIndex = 2;
			webBrowser.Location = new System.Drawing.Point(1, 31);
			webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			webBrowser.Name = ResourceStrings.StringLookup.UDFpzHcC5w(27674);
			webBrowser.Size = new System.Drawing.Size(818, 514);
			webBrowser.TabIndex = 4;
			panelTitle.BackColor = System.Drawing.Color.White;
			panelTitle.Controls.Add(buttonClose);
			panelTitle.Controls.Add(labelTitle);
			panelTitle.Location = new System.Drawing.Point(1, 1);
			panelTitle.Margin = new System.Windows.Forms.Padding(6);
			panelTitle.Name = ResourceStrings.StringLookup.UDFpzHcC5w(5640);
			panelTitle.Size = new System.Drawing.Size(818, 30);
			panelTitle.TabIndex = 3;
			buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			buttonClose.BackColor = System.Drawing.Color.Transparent;
			buttonClose.BaseColor = System.Drawing.Color.Transparent;
			buttonClose.BorderColor = System.Drawing.Color.Transparent;
			buttonClose.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
			buttonClose.Cursor = System.Windows.Forms.Cursors.Hand;
			buttonClose.DownBack = null;
			buttonClose.DownBaseColor = System.Drawing.Color.Transparent;
			buttonClose.ForeColor = System.Drawing.Color.Black;
			buttonClose.Image = DetectionTool2.Properties.Resources.YrD7Xty2EI();
			buttonClose.ImageSize = new System.Drawing.Size(10, 10);
			buttonClose.IsDrawBorder = false;
			buttonClose.IsDrawGlass = false;
			buttonClose.Location = new System.Drawing.Point(786, 1);
			buttonClose.Margin = new System.Windows.Forms.Padding(6);
			buttonClose.MouseBack = null;
			buttonClose.MouseBaseColor = System.Drawing.Color.Transparent;
			buttonClose.Name = ResourceStrings.StringLookup.UDFpzHcC5w(25612);
			buttonClose.NormlBack = null;
			buttonClose.Size = new System.Drawing.Size(27, 26);
			buttonClose.TabIndex = 1;
			buttonClose.UseVisualStyleBackColor = false;
			buttonClose.Click += new EventHandler(buttonClose_Click);
			labelTitle.AutoSize = true;
			labelTitle.BackColor = System.Drawing.Color.Transparent;
			labelTitle.Font = new System.Drawing.Font(ResourceStrings.StringLookup.UDFpzHcC5w(1268), 10.125f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
			labelTitle.ForeColor = System.Drawing.Color.Black;
			labelTitle.Location = new System.Drawing.Point(6, 5);
			labelTitle.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
			labelTitle.Name = ResourceStrings.StringLookup.UDFpzHcC5w(27690);
			labelTitle.Size = new System.Drawing.Size(84, 20);
			labelTitle.TabIndex = 0;
			labelTitle.Text = ResourceStrings.StringLookup.UDFpzHcC5w(27742);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			ClientSize = new System.Drawing.Size(821, 547);
			Controls.Add(skinPanelMain);
			Icon = (System.Drawing.Icon)componentResourceManager.GetObject(ResourceStrings.StringLookup.UDFpzHcC5w(25036));
			KeyPreview = true;
			Margin = new System.Windows.Forms.Padding(6);
			Name = ResourceStrings.StringLookup.UDFpzHcC5w(27758);
			Text = ResourceStrings.StringLookup.UDFpzHcC5w(27742);
			Load += new EventHandler(RenewCertMsgWeb_Load);
			skinPanelMain.ResumeLayout(false);
			panelTitle.ResumeLayout(false);
			panelTitle.PerformLayout();
			ResumeLayout(false);
		}
	}
}
