/*
 * A window that shows a base64-encoded picture with a caption and pins itself above other windows.
 * Clicking the picture sends a POST to a local gateway URL, then reads device_info.device_img and
 * device_info.device_name from the JSON reply. A non-empty image replaces the picture, and
 * ContentReady then hands the name to subscribers. Get fills deviceImage and deviceName, and the
 * click handler reads them, with isBusy blocking overlapping clicks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using BannerMessages;

namespace RemoteBanner
{

	internal class BannerForm : System.Windows.Forms.Form
	{
		[DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Auto)]
		private static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

		public event EventHandler ContentReady;

		private string img;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox PictureBox1;
		private System.Windows.Forms.Label Label1;

		/// <summary>
		/// Only stores the string; decoding waits for Load, so Tag must also be set before the form
		/// is shown.
		/// </summary>
		public BannerForm(string img)
		{
			this.deviceImage = "";
			this.deviceName = "";
			this.InitializeComponent();
			this.img = img;
		}

		private void BannerForm_Load(System.Object sender, System.EventArgs e)
		{
			this.PictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.PictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.PictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			System.Drawing.Bitmap bitmap;
			// A string that is not valid base64 throws here, before the try.
			bitmap = new Bitmap(new MemoryStream(System.Convert.FromBase64String(this.img)));
			try
			{
				this.PictureBox1.Image = bitmap;
				this.Label1.Text = this.Tag.ToString();

			}
			catch (Exception ex)
			{
				throw ex;
			}
			// -1 puts the window in the topmost band, and flags 3 keep its current size and
			// position.
			SetWindowPos(this.Handle, -1, 0, 0, 0, 0, 3);
		}

		/// <summary>
		/// Makes a click that arrives while a request is running return at once; the finally clears
		/// it even when decoding throws.
		/// </summary>
		private bool isBusy = false;
		private void PictureBox1_Click(System.Object sender, System.EventArgs e)
		{
			if (isBusy)
			{
				return;
			}

			isBusy = true;
			try
			{
			// Cleared first so that an empty or failed reply skips the image swap and the event
			// below.
			this.deviceImage = "";
			Get();

			if (this.deviceImage != "")
			{
				System.Drawing.Bitmap bitmap;
				bitmap = new Bitmap(new MemoryStream(System.Convert.FromBase64String(this.deviceImage)));
				try
				{
					this.PictureBox1.Image = bitmap;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				ContentEventArgs args = new ContentEventArgs();
				args.Content = this.deviceName;
				// Handlers receive the name in ContentEventArgs.Content and must cast the
				// EventArgs to read it.
				this.ContentReady?.Invoke(this, args);
			}
			}
			finally
			{
				isBusy = false;
			}
		}

		/// <summary>
		/// Returns true only when the reply is non-empty and holds a non-empty device_img, and only
		/// then sets deviceName.
		/// </summary>
		private bool Get()
		{
			string resultstr;
			string hour = DateTime.Now.ToString();

			// Joins host, path, fixed query, the current local time unescaped, and a trailing
			// empty userguid.
			string sReq = sUrl + sApi1 + sBody1 + hour + sBody2;
			resultstr = Post(sReq, "");
			if (!string.IsNullOrEmpty(resultstr) == true)
			{
				this.deviceImage = getvalue(resultstr, "device_img", "device_info");
				if (!string.IsNullOrEmpty(this.deviceImage) == true)
				{
					this.deviceName = "";
					this.deviceName = getvalue(resultstr, "device_name", "device_info");
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		private const string sApi1 = "/webcore/servlet/gateway";
		private const string sUrl = "http://127.0.0.1:18278";
		private const string sBody1 = "?msg_type=10&key=YOUR_API_KEY&cmd=3005&data_type=1&data_info=YOUR_DATA_ID&networt_id=5&client_hour=";
		private const string sBody2 = "&onetime=100&next_flag=0&userguid=";

		/// <summary>
		/// Any exception, including an error HTTP status from GetResponse, yields null; the body is
		/// decoded with the Content-Encoding header's name, or UTF-8 when it is empty.
		/// </summary>
		private static string Post(string path, string postdata)
		{

			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path);
				request.Method = "POST";
				request.ContentType = "text/xml";
				// The character count equals the byte count because the writer uses ASCII.
				request.ContentLength = postdata.Length;

				StreamWriter sw = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);

				sw.Write(postdata);
				sw.Flush();

				HttpWebResponse response = (HttpWebResponse)request.GetResponse();


				string ContentEncoding = response.ContentEncoding;
				if (ContentEncoding == null || ContentEncoding.Length < 1)
				{
					ContentEncoding = "UTF-8";
				}
				StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(ContentEncoding));

				var k = reader.ReadToEnd();
				return k;
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Parses the reply again on every call; a missing key or invalid JSON throws out of the
		/// click handler.
		/// </summary>
		private string getvalue(string sString, string sType, string sItem = "message_content")
		{
			JObject content = JObject.Parse(sString);
			if (sType == "reponse_info")
			{
				return content["reponse_info"]["reponse_info"].ToString();
			}
			else
			{
				return content[sItem][sType].ToString();
			}

		}

		/// <summary>
		/// Written by Get and read by the click handler.
		/// </summary>
		private string deviceImage;
		private string deviceName;

		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BannerForm));
			this.PictureBox1 = new System.Windows.Forms.PictureBox();
			this.Label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)this.PictureBox1).BeginInit();
			this.SuspendLayout();
			//
			//PictureBox1
			//
			this.PictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.PictureBox1.Location = new System.Drawing.Point(-2, 1);
			this.PictureBox1.Name = "PictureBox1";
			this.PictureBox1.Size = new System.Drawing.Size(288, 262);
			this.PictureBox1.TabIndex = 0;
			this.PictureBox1.TabStop = false;
			this.PictureBox1.Click += new System.EventHandler(this.PictureBox1_Click);
			//
			//Label1
			//
			this.Label1.Font = new Font("宋体", 11.0F);
			this.Label1.Location = new System.Drawing.Point(23, 281);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(231, 42);
			this.Label1.TabIndex = 1;
			this.Label1.Text = "审批确认";
			//
			//BannerForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 12.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 332);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.PictureBox1);
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.Name = "BannerForm";
			this.Text = "审批确认";
			this.Load += new System.EventHandler(this.BannerForm_Load);
			((System.ComponentModel.ISupportInitialize)this.PictureBox1).EndInit();
			this.ResumeLayout(false);
		}
	}
}
