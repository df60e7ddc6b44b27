/*
 * Updates WinForms and DSkin controls from any thread. Each public method checks InvokeRequired on
 * its first control argument. When called off the owning thread, it re-invokes itself through the
 * matching delegate type with the same arguments, so the changes are made on the thread that owns
 * that control. A null first control makes the method return without doing anything, while the
 * other controls are used without a null check. After applying changes, each method calls
 * Application.DoEvents so the result is painted before control returns.
 */
using DSkin.Controls;
using DSkin.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Alvorio.QB.QingBiaoCommon
{
    public class FormControlShow
    {
        /// <summary>
        /// The four delegate types mirror the parameter lists of the methods below, so a method can
        /// pass itself to Control.Invoke. The object array passed there must list the arguments in
        /// exactly this order.
        /// </summary>
        public delegate void UpdateForm(DSkinPictureBox pboxFinished, DSkinPictureBox pboxDowning, DSkinPictureBox pboxNew, DSkinButton btnNoBG, DSkinButton btnBG, DSkinProgressBar pbarDown, DSkinLabel lblPercent, DSkinLabel lblShow, Label lblUpdatePic, int status, string lastVersion = "");

        public delegate void ProgressBar(DSkinProgressBar bar, DSkinLabel msgLb, DSkinLabel percentLb, int progressValue, string progressInfo);

        public delegate void FormContrl(DSkinForm showFrom, int controlType);

        public delegate void LabelContrl(Label lblFinish, Label lblCheckInfo, string lblFinishText, string lblCheckInfoText);

        /// <summary>
        /// Switches the update panel between six states. It first hides the pictures, buttons,
        /// progress bar, percent label and picture label, then shows and positions only the ones
        /// the status needs. This method never hides lblShow, so a status outside 1 to 6 leaves
        /// lblShow visible with its previous text and nothing else shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUpdateForm(DSkinPictureBox pboxFinished, DSkinPictureBox pboxDowning, DSkinPictureBox pboxNew, DSkinButton btnNoBG, DSkinButton btnBG, DSkinProgressBar pbarDown, DSkinLabel lblPercent, DSkinLabel lblShow, Label lblUpdatePic, int status, string lastVersion = "")
        {
            if (pboxFinished == null)
            {
                return;
            }
            if (pboxFinished.InvokeRequired)
            {
                // Control.Invoke blocks until the owning thread has run the call, so the caller
                // continues only after the controls are updated. lastVersion is passed explicitly
                // because Invoke does not fill in optional parameter defaults.
                FormControlShow.UpdateForm method = new FormControlShow.UpdateForm(this.SetUpdateForm);
                pboxFinished.Invoke(method, new object[]
                {
                    pboxFinished,
                    pboxDowning,
                    pboxNew,
                    btnNoBG,
                    btnBG,
                    pbarDown,
                    lblPercent,
                    lblShow,
                    lblUpdatePic,
                    status,
                    lastVersion
                });
                return;
            }
            pboxFinished.Visible = false;
            pboxDowning.Visible = false;
            pboxNew.Visible = false;
            btnNoBG.Visible = false;
            btnBG.Visible = false;
            pbarDown.Visible = false;
            lblPercent.Visible = false;
            lblUpdatePic.Visible = false;
            // Enabled is reset here because only status 3 disables btnNoBG. Without this reset,
            // the button would stay disabled after the panel leaves status 3.
            btnNoBG.Enabled = true;
            switch (status)
            {
                case 1:
                    pboxFinished.Visible = true;
                    pboxFinished.Location = new System.Drawing.Point(211, 185);
                    lblShow.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38182);
                    lblShow.Location = new System.Drawing.Point(253, 186);
                    btnBG.Visible = true;
                    btnBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38208);
                    btnBG.Location = new System.Drawing.Point(285, 235);
                    break;
                case 2:
                    pboxDowning.Visible = true;
                    pboxDowning.Location = new System.Drawing.Point(211, 185);
                    lblShow.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38220);
                    lblShow.Location = new System.Drawing.Point(253, 186);
                    pbarDown.Visible = true;
                    // The bar restarts at 0 each time the downloading state is entered.
                    pbarDown.Value = 0;
                    lblPercent.Visible = true;
                    lblPercent.Location = new System.Drawing.Point(406, 187);
                    // Every case that touches btnNoBG sets it hidden, so statuses 2, 3 and 5 only
                    // prepare its text and position.
                    btnNoBG.Visible = false;
                    btnNoBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38244);
                    btnNoBG.Location = new System.Drawing.Point(285, 235);
                    break;
                case 3:
                    pboxNew.Visible = true;
                    pboxNew.Location = new System.Drawing.Point(211, 185);
                    // The version text passed in is appended to the fixed message. With the
                    // default empty lastVersion, the message appears on its own.
                    lblShow.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38256) + lastVersion;
                    lblShow.Location = new System.Drawing.Point(253, 186);
                    btnNoBG.Visible = false;
                    btnNoBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38272);
                    btnNoBG.Enabled = false;
                    btnNoBG.Location = new System.Drawing.Point(221, 239);
                    btnBG.Visible = true;
                    btnBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38284);
                    btnBG.Location = new System.Drawing.Point(359, 239);
                    break;
                // Status 4 shows only the picture label and the message, placed on a lower line,
                // with no buttons.
                case 4:
                    lblUpdatePic.Visible = true;
                    lblUpdatePic.Location = new System.Drawing.Point(252, 232);
                    lblShow.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38296);
                    lblShow.Location = new System.Drawing.Point(286, 232);
                    break;
                case 5:
                    lblUpdatePic.Visible = true;
                    lblUpdatePic.Location = new System.Drawing.Point(211, 185);
                    lblShow.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38312);
                    lblShow.Location = new System.Drawing.Point(238, 186);
                    btnNoBG.Visible = false;
                    btnNoBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38342);
                    btnNoBG.Location = new System.Drawing.Point(221, 239);
                    btnBG.Visible = true;
                    btnBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38354);
                    btnBG.Location = new System.Drawing.Point(359, 239);
                    break;
                case 6:
                    pboxFinished.Visible = true;
                    // Status 6 uses the same controls as status 1 but places the picture and
                    // message further left.
                    pboxFinished.Location = new System.Drawing.Point(178, 185);
                    lblShow.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38366);
                    lblShow.Location = new System.Drawing.Point(218, 186);
                    btnBG.Visible = true;
                    btnBG.Text = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38400);
                    btnBG.Location = new System.Drawing.Point(285, 235);
                    break;
            }
            // DoEvents processes pending window messages, so the new layout is painted at once.
            // Other queued event handlers may also run before this method returns.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Sets the bar value, the message text and the percent label in one call on the owning
        /// thread. For example, a progressValue of 40 shows 40 followed by a fixed suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProgressBar(DSkinProgressBar bar, DSkinLabel msgLb, DSkinLabel percentLb, int progressValue, string progressInfo)
        {
            if (bar == null)
            {
                return;
            }
            if (bar.InvokeRequired)
            {
                FormControlShow.ProgressBar method = new FormControlShow.ProgressBar(this.SetProgressBar);
                bar.Invoke(method, new object[]
                {
                    bar,
                    msgLb,
                    percentLb,
                    progressValue,
                    progressInfo
                });
                return;
            }
            // Only bar is null-checked, so msgLb and percentLb must be non-null when this runs.
            bar.Value = progressValue;
            msgLb.Text = progressInfo;
            percentLb.Text = progressValue.ToString() + a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38408);
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// A controlType of 1 hides the form and any other value shows it. Hide only makes the form
        /// invisible, so a later call can show it again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFormShow(DSkinForm showFrom, int controlType)
        {
            if (showFrom == null)
            {
                return;
            }
            if (showFrom.InvokeRequired)
            {
                FormControlShow.FormContrl method = new FormControlShow.FormContrl(this.SetFormShow);
                showFrom.Invoke(method, new object[]
                {
                    showFrom,
                    controlType
                });
                return;
            }
            if (controlType == 1)
            {
                showFrom.Hide();
            }
            else
            {
                showFrom.Show();
            }
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Sets both label texts in a single call on the owning thread, so they change together.
        /// Only lblFinish is null-checked, so lblCheckInfo must be non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFormatView(Label lblFinish, Label lblCheckInfo, string lblFinishText, string lblCheckInfoText)
        {
            if (lblFinish == null)
            {
                return;
            }
            if (lblFinish.InvokeRequired)
            {
                FormControlShow.LabelContrl method = new FormControlShow.LabelContrl(this.SetFormatView);
                lblFinish.Invoke(method, new object[]
                {
                    lblFinish,
                    lblCheckInfo,
                    lblFinishText,
                    lblCheckInfoText
                });
                return;
            }
            lblFinish.Text = lblFinishText;
            lblCheckInfo.Text = lblCheckInfoText;
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
