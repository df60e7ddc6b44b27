/*
 * A skinned warning dialog that returns a DialogResult to its caller: OK from the right image
 * button, Ignore from skipCheckCA, and Cancel from the title-bar button. ChangePage and Closeme
 * can be called from any thread and marshal onto the UI thread with Invoke. ChangePage swaps in
 * the noCaTips panel, which InitializeComponent parks off-screen. The cancel path tears down
 * whichever background pieces are set: the worker thread, the child process and the registered
 * wait.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.SkinControl;
using DetectionTool2.UiLibrary;
using MessageObject;
using MessageObject.Helpers;
using ResourceStrings;

namespace DetectionTool2.Forms
{
    public class WarningForm : BaseForm
    {
        private WarningForm currentForm;

        private Thread workerThread;

        private System.Diagnostics.Process checkProcess;

        private System.Threading.RegisteredWaitHandle waitHandle;
        /// <summary>
        /// Passed to Unregister so that it is signaled once the wait registration has been removed.
        /// </summary>
        private AutoResetEvent waitEvent;

        private IContainer components;
        private Label lblTitle;
        private SkinButton btnClose;
        private SkinPanel mainPanel;
        private SkinPanel titlePanel;
        private NoCATips noCaTips;
        private SkinPictureBox picCloseButton;
        private SkinPictureBox picOkButton;
        private PictureBox picIcon;
        private PictureBox picMessage;
        
        /// <summary>
        /// DialogResult is set before the teardown. An exception in any step is swallowed, which
        /// skips the remaining steps, including Close.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                if (workerThread != null)
                {
                    workerThread.Abort();
                }
                if (checkProcess != null && !checkProcess.HasExited)
                {
                    checkProcess.Kill();
                }
                if (waitHandle != null)
                {
                    waitHandle.Unregister(waitEvent);
                }
                Close();
            }
            catch (Exception)
            {
            }
        }

        public WarningForm()
        {
            waitEvent = new AutoResetEvent(false);
            InitializeComponent();
            if (!SysHelper.ISzhCN())
            {
                SetWarningForm4Language();
            }
            titlePanel.MouseDown += Form_MouseDown;
            titlePanel.MouseMove += Form_MouseMove;
            titlePanel.MouseUp += Form_MouseUp;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one skips the language check and does not
        /// hook the title-panel mouse handlers.
        /// </summary>
        public WarningForm(string style)
        {
            waitEvent = new AutoResetEvent(false);
            InitializeComponent();
            // A style equal to the looked-up string removes the title-bar close button, leaving
            // only the two image buttons.
            if (style.Equals(StringLookup.UDFpzHcC5w(14412)))
            {
                HideCloseButton();
            }
        }

        private void HideCloseButton()
        {
            btnClose.Visible = false;
        }

        private void ChangeForm1_Load(object a, EventArgs b)
        {
            // Clears the device number in the shared DetectionContext each time the dialog loads.
            DetectionContext.Instance.DeviceNum = "";
            currentForm = this;
        }


        private void OnWaitCallback(object a)
        {
        }

        /// <summary>
        /// Matches the WaitOrTimerCallback shape. The timed-out flag is ignored, so the page
        /// switches either way.
        /// </summary>
        private void OnWaitCompleted(object a, bool b)
        {
            ChangePage("");
        }

        private delegate void CloseHandler(string str);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Closeme(string str)
        {
            // From another thread, this spins until the window handle exists and gives up if the
            // form is disposed meanwhile. Invoke then re-enters synchronously on the UI thread and
            // takes the else branch.
            if (this.InvokeRequired)
            {
                while (!this.IsHandleCreated)
                {
                    if (this.Disposing || this.IsDisposed)
                    {
                        return;
                    }
                }
                CloseHandler handler = Closeme;
                this.Invoke(handler, str);
            }
            else
            {
                this.Close();
            }
        }

        private delegate void TextAction(string str);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangePage(string str)
        {
            if (this.InvokeRequired)
            {
                while (!this.IsHandleCreated)
                {
                    if (this.Disposing || this.IsDisposed)
                    {
                        return;
                    }
                }
                ChangePageHandler handler = ChangePage;
                this.Invoke(handler, str);
            }
            else
            {
                // The panel starts at x = -20000, so moving it to (3, 39) is what brings it into
                // view over the main panel.
                noCaTips.Location = new System.Drawing.Point(3, 39);
                noCaTips.Visible = true;
                if (workerThread != null)
                {
                    workerThread.Abort();
                }
            }
        }

        private delegate void ChangePageHandler(string str);

        private void ActivateOnMouseDown(object a, MouseEventArgs b)
        {
            Activate();
        }

        public void SetWarningForm4Language()
        {
            
        }



        /// <summary>
        /// Returns false at the first running process whose name contains the looked-up text. With
        /// no match, or no processes, it returns true.
        /// </summary>
        private bool NoConflictingProcessRunning()
        {
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            for (int i = 0; i < processes.Length; i = i + 1)
            {
                if (processes[i].ProcessName.Contains(StringLookup.UDFpzHcC5w(14450)))
                {
                    return false;
                }
            }
            return true;
        }





        public void skipCheckCA(object sender, EventArgs e)
        {
            // Ignore lets the caller tell a skip apart from OK or Cancel.
            base.DialogResult = DialogResult.Ignore;
            Closeme("");
        }

        private void PicClose_Click(object a, EventArgs b)
        {
            Closeme("");
        }

        private void PicOk_Click(object a, EventArgs b)
        {
            // On a form shown with ShowDialog, setting DialogResult closes it without an explicit
            // Close.
            DialogResult = DialogResult.OK;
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
        /// Both image buttons share TabIndex 4. noCaTips is placed far off-screen so that it stays
        /// hidden until ChangePage moves it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            mainPanel = new SkinPanel();
            picMessage = new PictureBox();
            picIcon = new PictureBox();
            picOkButton = new SkinPictureBox();
            noCaTips = new NoCATips();
            picCloseButton = new SkinPictureBox();
            titlePanel = new SkinPanel();
            btnClose = new SkinButton();
            lblTitle = new Label();
            mainPanel.SuspendLayout();
            ((ISupportInitialize)picMessage).BeginInit();
            ((ISupportInitialize)picIcon).BeginInit();
            ((ISupportInitialize)picOkButton).BeginInit();
            ((ISupportInitialize)picCloseButton).BeginInit();
            titlePanel.SuspendLayout();
            SuspendLayout();

            mainPanel.BackColor = Color.White;
            mainPanel.BorderColor = Color.FromArgb(84, 171, 255);
            mainPanel.Controls.Add(picMessage);
            mainPanel.Controls.Add(picIcon);
            mainPanel.Controls.Add(picOkButton);
            mainPanel.Controls.Add(noCaTips);
            mainPanel.Controls.Add(picCloseButton);
            mainPanel.Controls.Add(titlePanel);
            mainPanel.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
            mainPanel.DownBack = null;
            mainPanel.ForeColor = Color.FromArgb(85, 170, 254);
            mainPanel.Location = new Point(0, 0);
            mainPanel.Margin = new Padding(6);
            mainPanel.MouseBack = null;
            mainPanel.Name = StringLookup.UDFpzHcC5w(14466);
            mainPanel.NormlBack = null;
            mainPanel.Size = new Size(884, 596);
            mainPanel.TabIndex = 3;

            picMessage.Image = DetectionTool2.Properties.Resources.flu7eUaxSE();
            picMessage.Location = new Point(148, 351);
            picMessage.Name = StringLookup.UDFpzHcC5w(14490);
            picMessage.Size = new Size(588, 67);
            picMessage.SizeMode = PictureBoxSizeMode.StretchImage;
            picMessage.TabIndex = 6;
            picMessage.TabStop = false;

            picIcon.Image = DetectionTool2.Properties.Resources.Mh07pMdejA();
            picIcon.Location = new Point(373, 163);
            picIcon.Name = StringLookup.UDFpzHcC5w(14508);
            picIcon.Size = new Size(138, 138);
            picIcon.SizeMode = PictureBoxSizeMode.StretchImage;
            picIcon.TabIndex = 5;
            picIcon.TabStop = false;

            picOkButton.BackColor = Color.Transparent;
            picOkButton.Cursor = Cursors.Hand;
            picOkButton.Image = DetectionTool2.Properties.Resources.Ti7gZsJ20R();
            picOkButton.Location = new Point(469, 478);
            picOkButton.Margin = new Padding(6);
            picOkButton.Name = StringLookup.UDFpzHcC5w(14536);
            picOkButton.Size = new Size(267, 67);
            picOkButton.SizeMode = PictureBoxSizeMode.StretchImage;
            picOkButton.TabIndex = 4;
            picOkButton.TabStop = false;
            picOkButton.Click += PicOk_Click;

            noCaTips.BackColor = SystemColors.ButtonHighlight;
            noCaTips.Location = new Point(-20000, 78);
            noCaTips.Margin = new Padding(8);
            noCaTips.Name = StringLookup.UDFpzHcC5w(14550);
            noCaTips.Size = new Size(870, 512);
            noCaTips.TabIndex = 3;

            picCloseButton.BackColor = Color.Transparent;
            picCloseButton.Cursor = Cursors.Hand;
            picCloseButton.Image = DetectionTool2.Properties.Resources.qF0gvyhaj5();
            picCloseButton.Location = new Point(148, 478);
            picCloseButton.Margin = new Padding(6);
            picCloseButton.Name = StringLookup.UDFpzHcC5w(14572);
            picCloseButton.Size = new Size(267, 67);
            picCloseButton.SizeMode = PictureBoxSizeMode.StretchImage;
            picCloseButton.TabIndex = 4;
            picCloseButton.TabStop = false;
            picCloseButton.Click += PicClose_Click;

            titlePanel.BackColor = Color.FromArgb(85, 170, 254);
            titlePanel.Controls.Add(btnClose);
            titlePanel.Controls.Add(lblTitle);
            titlePanel.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
            titlePanel.DownBack = null;
            titlePanel.Location = new Point(0, 0);
            titlePanel.Margin = new Padding(6);
            titlePanel.MouseBack = null;
            titlePanel.Name = StringLookup.UDFpzHcC5w(14594);
            titlePanel.NormlBack = null;
            titlePanel.Size = new Size(884, 74);
            titlePanel.TabIndex = 0;

            btnClose.BackColor = Color.Transparent;
            btnClose.BaseColor = Color.Transparent;
            btnClose.BorderColor = Color.Transparent;
            btnClose.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
            btnClose.DownBack = null;
            btnClose.DownBaseColor = Color.Red;
            btnClose.Image = DetectionTool2.Properties.Resources.关闭;
            btnClose.ImageSize = new Size(10, 10);
            btnClose.InnerBorderColor = Color.Gray;
            btnClose.IsDrawBorder = false;
            btnClose.IsDrawGlass = false;
            btnClose.Location = new Point(824, 18);
            btnClose.Margin = new Padding(6);
            btnClose.MouseBack = null;
            btnClose.MouseBaseColor = Color.FromArgb(255, 128, 128);
            btnClose.Name = StringLookup.UDFpzHcC5w(14618);
            btnClose.NormlBack = null;
            btnClose.Size = new Size(32, 32);
            btnClose.TabIndex = 2;
            btnClose.UseVisualStyleBackColor = false;
            btnClose.Click += BtnCancel_Click;

            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(StringLookup.UDFpzHcC5w(1268), 9.75f, FontStyle.Bold);
            lblTitle.ForeColor = Color.White;
            lblTitle.Location = new Point(24, 18);
            lblTitle.Margin = new Padding(6, 0, 6, 0);
            lblTitle.Name = StringLookup.UDFpzHcC5w(3698);
            lblTitle.Size = new Size(67, 34);
            lblTitle.TabIndex = 1;
            lblTitle.Text = StringLookup.UDFpzHcC5w(7982);

            AutoScaleDimensions = new SizeF(12f, 24f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(884, 596);
            Controls.Add(mainPanel);
            ForeColor = Color.Transparent;
            Margin = new Padding(6);
            Name = StringLookup.UDFpzHcC5w(14642);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = StringLookup.UDFpzHcC5w(14642);
            Load += ChangeForm1_Load;
            mainPanel.ResumeLayout(false);
            ((ISupportInitialize)picMessage).EndInit();
            ((ISupportInitialize)picIcon).EndInit();
            ((ISupportInitialize)picOkButton).EndInit();
            ((ISupportInitialize)picCloseButton).EndInit();
            titlePanel.ResumeLayout(false);
            titlePanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
