/*
 * Shows a window with a QR code image of a given text and a caption taken from the form's Tag. The
 * constructor builds the controls and stores the text. The Load handler encodes the text through
 * CreateQrCode, copies Tag into the title and label, and keeps the window above other windows with
 * SetWindowPos. Handlers for the completion delegate are added and removed without locks.
 */
using QrCodeViewer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;

#nullable disable
namespace QrCodeViewer;

internal class QrCodeForm : Form
{
  private string content;
  private EventHandler renderCompleted;
  private string firstValue;
  private bool flag;
  private string secondValue;
  private IContainer components;
  private PictureBox pictureBox;
  private Label captionLabel;

  [DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Auto)]
  private static extern int SetWindowPos(
    IntPtr hWnd,
    int hWndInsertAfter,
    int x,
    int y,
    int cx,
    int cy,
    int flags);

  [MethodImpl(MethodImplOptions.NoInlining)]
  public QrCodeForm(string content)
  {
    this.firstValue = "";
    this.secondValue = "";
    this.InitializeComponent();
    // The text is read only in the Load handler, so it has to be stored before the form is shown.
    this.content = content;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void AddRenderCompleted(EventHandler value)
  {
    // Lock-free add: combine with a snapshot, publish only if the field still holds that snapshot,
    // otherwise retry with the value CompareExchange returned, so a concurrent add or remove is
    // never lost.
    EventHandler current = this.renderCompleted;
    EventHandler expected;
    do
    {
      expected = current;
      EventHandler combined = (EventHandler) Delegate.Combine((Delegate) expected, (Delegate) value);
      current = Interlocked.CompareExchange<EventHandler>(ref this.renderCompleted, combined, expected);
    }
    while (current != expected);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void RemoveRenderCompleted(EventHandler value)
  {
    // Same retry loop as the add, using Delegate.Remove, so a concurrent change is never
    // overwritten.
    EventHandler current = this.renderCompleted;
    EventHandler expected;
    do
    {
      expected = current;
      EventHandler reduced = (EventHandler) Delegate.Remove((Delegate) expected, (Delegate) value);
      current = Interlocked.CompareExchange<EventHandler>(ref this.renderCompleted, reduced, expected);
    }
    while (current != expected);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void QrCodeForm_Load(object sender, EventArgs e)
  {
    this.pictureBox.Dock = DockStyle.Top;
    this.pictureBox.BackColor = Color.Transparent;
    this.pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
    string qrContent = this.content;
    try
    {
      this.pictureBox.Image = (Image) this.CreateQrCode(qrContent);
      // Tag must be set before the form loads, since a null Tag throws here.
      this.Text = this.Tag.ToString();
      this.captionLabel.Text = this.Tag.ToString();
    }
    catch (Exception ex)
    {
      throw ex;
    }
    // -1 is HWND_TOPMOST and flags 3 are SWP_NOSIZE plus SWP_NOMOVE, so the zero position and size
    // are ignored and only the Z-order changes.
    QrCodeForm.SetWindowPos(this.Handle, -1, 0, 0, 0, 0, 3);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void pictureBox_Click(object sender, EventArgs e)
  {
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private Bitmap CreateQrCode(string text)
  {
    try
    {
      // Byte mode with five pixels per module and medium error correction; version 0 lets the
      // encoder choose the symbol size.
      return new QRCodeEncoder()
      {
        QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
        QRCodeScale = 5,
        QRCodeVersion = 0,
        QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M
      }.Encode(text);
    }
    catch (Exception)
    {
      // A failed encode gives a null image, so the picture box stays empty instead of Load
      // throwing.
      return (Bitmap) null;
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void InitializeComponent()
  {
    ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (QrCodeForm));
    this.pictureBox = new PictureBox();
    this.captionLabel = new Label();
    ((ISupportInitialize) this.pictureBox).BeginInit();
    this.SuspendLayout();
    this.pictureBox.Cursor = Cursors.Hand;
    this.pictureBox.Location = new Point(-3, -1);
    this.pictureBox.Margin = new Padding(4);
    this.pictureBox.Name = StringTable.StringTable.GetString2(1270746);
    this.pictureBox.Size = new Size(384, 328);
    this.pictureBox.TabIndex = 0;
    this.pictureBox.TabStop = false;
    this.pictureBox.Click += new EventHandler(this.pictureBox_Click);
    this.captionLabel.AutoSize = true;
    this.captionLabel.Font = new Font(StringTable.StringTable.GetString2(1270772), 10f);
    this.captionLabel.Location = new Point(-3, 334);
    this.captionLabel.Name = StringTable.StringTable.GetString2(2073124);
    this.captionLabel.Size = new Size(290, 17);
    this.captionLabel.TabIndex = 1;
    this.captionLabel.Text = StringTable.StringTable.GetString2(3084166);
    this.AutoScaleDimensions = new SizeF(8f, 15f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(379, 360);
    this.Controls.Add((Control) this.captionLabel);
    this.Controls.Add((Control) this.pictureBox);
    this.Icon = (Icon) componentResourceManager.GetObject(StringTable.StringTable.GetString2(1270814));
    this.Margin = new Padding(4);
    this.Name = StringTable.StringTable.GetString2(501592);
    this.Text = StringTable.StringTable.GetString2(3084206);
    this.Load += new EventHandler(this.QrCodeForm_Load);
    ((ISupportInitialize) this.pictureBox).EndInit();
    this.ResumeLayout(false);
    this.PerformLayout();
  }
}
