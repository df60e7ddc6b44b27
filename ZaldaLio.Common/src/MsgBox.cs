/*
 * Static helpers that show modal MessageForm dialogs of a chosen MsgBoxType and turn the closing
 * result into a bool or a DialogResult. Each one takes the same path: in mock mode it writes the
 * text to Trace and returns a fixed answer; otherwise a null text returns early, and a new
 * MessageForm is built and shown with ShowDialog, which blocks until it closes. ZaldaLioMock is
 * one shared static flag, so setting it changes every caller in the process. The countdown variant
 * adds a WinForms timer that rewrites the title each second and closes the dialog by itself.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace ZaldaLio.Common
{
	/// <summary>
	/// Every method checks ZaldaLioMock before the null check, so in test mode even a null message
	/// goes to the trace log and no dialog is created.
	/// </summary>
	public class MsgBox
	{
        /// <summary>
        /// Static and unsynchronized, so set it before any dialog could appear, for example at test
        /// startup; while it is true, every question is answered yes or OK and nothing is shown.
        /// </summary>
        static public bool ZaldaLioMock;
		#region Error

		static public void ShowError(string inStr)
		{
	        if (ZaldaLioMock)
	        {
                Trace.WriteLine(inStr);
		        return;
	        }
		    if (inStr == null) return;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Error, null);
            inMsg.ShowDialog();
		}

        /// <summary>
        /// Hands the exception to MessageForm along with the text; passing a null exception builds
        /// the same form as the one-argument overload.
        /// </summary>
        static public void ShowError(string inStr, Exception ex)
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
                return;
            }
            if (inStr == null) return;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Error, ex);
            inMsg.ShowDialog();
        }

	    #endregion Error

		#region Warning

		static public void ShowWarning(string inStr)
		{
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
		        return;
            }
            if (inStr == null) return;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Warning, null);
			inMsg.ShowDialog();
		}

		#endregion Warning

		#region Information

		static public void ShowInformation(string inStr)
		{
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
		        return;
            }
            if (inStr == null) return;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Information, null);
			inMsg.ShowDialog();
		}

		#endregion Information

		#region OK

		static public void ShowOK(string inStr)
		{
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
		        return;
            }
            if (inStr == null) return;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.OK, null);
			inMsg.ShowDialog();
		}

		#endregion OK

		#region Question

		/// <summary>
		/// Returns true only when the dialog closes with DialogResult.Yes, and any other way of
		/// closing gives false; a null text counts as yes, so the caller goes ahead without being
		/// asked.
		/// </summary>
		static public bool ShowQuestion(string inStr)
		{
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
		        return true;
            }
            if (inStr == null) return true;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Question, null);
			DialogResult _ret = inMsg.ShowDialog();
			return _ret == DialogResult.Yes;
		}

		/// <summary>
		/// Compares against DialogResult.OK instead of Yes, to match the OK/Cancel button set.
		/// </summary>
		static public bool ShowQuestionOKCancel(string inStr)
		{
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
		        return true;
            }
            if (inStr == null) return true;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.QuestionOKCancel, null);
            DialogResult _ret = inMsg.ShowDialog();
			return _ret == DialogResult.OK;
		}

        /// <summary>
        /// The second button text is passed as empty, and a width or height of 0 goes to
        /// MessageForm unchanged, so MessageForm decides what zero means.
        /// </summary>
        public static bool ShowQuestionOKCancel(string inStr, string msgTitle, string btn1Text, int MsgWidth = 0, int MsgHeight = 0, bool ShowPic = true)
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
                return true;
            }
            if (inStr == null) return true;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.QuestionOKCancel, null, msgTitle, btn1Text, "", MsgWidth, MsgHeight, ShowPic);
            DialogResult _ret = inMsg.ShowDialog();
            return _ret == DialogResult.OK;
        }


        static public bool ShowQuestionYesNo(string inStr)
		{
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
		        return true;
            }
            if (inStr == null) return true;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.QuestionYesNo, null);
			DialogResult _ret = inMsg.ShowDialog();
			return _ret == DialogResult.Yes;
		}

        /// <summary>
        /// ShowDialog(Parentform) makes the given form the owner, so the dialog stays above it; the
        /// one-argument overload lets WinForms use the active window as owner.
        /// </summary>
        static public bool ShowQuestionYesNo(string inStr, Form Parentform)
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
                return true;
            }
            if (inStr == null) return true; 
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.QuestionYesNo, null);
            DialogResult _ret = inMsg.ShowDialog(Parentform);
            return _ret == DialogResult.Yes;
        }

        static public void ShowError(string inStr, Form Parentform)
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
                return;
            }
            if (inStr == null) return; 
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Error, null);
            inMsg.ShowDialog(Parentform);
        }

        /// <summary>
        /// Returns nothing, so whichever button is pressed is ignored; the default title and an
        /// empty first-button text are passed straight to MessageForm.
        /// </summary>
        static public void ShowKnown(string inStr, Exception ex = null, string titleStr = "提示", string btn1Text = "")
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
                return;
            }
            if (inStr == null) return;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Known, ex, titleStr, btn1Text, "");
            inMsg.ShowDialog();
        }

        /// <summary>
        /// Unlike the bool helpers, a null text returns No while mock mode returns Yes, so callers
        /// cannot treat the two early exits alike.
        /// </summary>
        static public DialogResult ShowChooseHandle(string inStr, Exception ex = null, string titleStr = "提示", string btn1Text = "", string btn2Text = "继续")
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr); 
                return System.Windows.Forms.DialogResult.Yes;
            }
            if (inStr == null) return System.Windows.Forms.DialogResult.No;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.ChooseHandle, ex, titleStr, btn1Text, btn2Text);
            return inMsg.ShowDialog();
        }

		#endregion Question

        #region CountDown

        /// <summary>
        /// An information message that closes itself (written for the build: 026's splash calls
        /// it): the title shows countDownText with the seconds left ("{0}"), and after
        /// countDownSeconds the message closes with countDownResult, unless the user answers first.
        /// </summary>
        static public DialogResult ShowCountDownInformation(string inStr, Exception ex, string titleStr, int countDownSeconds,
            DialogResult countDownResult, string countDownText, string btn1Text)
        {
            if (ZaldaLioMock)
            {
                Trace.WriteLine(inStr);
                return countDownResult;
            }
            if (inStr == null) return countDownResult;
            MessageForm inMsg = new MessageForm(inStr, MsgBoxType.Information, ex, titleStr, btn1Text, "");
            // The Tick closure captures left and counts it down; with countDownSeconds 5 the title
            // shows 5, then 4, 3, 2, 1, 0, and at 0 the result is set, about five seconds in; a
            // value of 0 or below closes the form on the first tick.
            int left = countDownSeconds;
            // The seconds fill the {0} slot of countDownText; text without that slot shows no
            // number, and a malformed format such as a lone brace throws FormatException.
            inMsg.Text = titleStr + " " + string.Format(countDownText, left);
            // The WinForms Timer raises Tick on the UI thread through the message loop that
            // ShowDialog runs, so the handler can change the form directly; using disposes the
            // timer after the dialog returns.
            using (Timer timer = new Timer { Interval = 1000 })
            {
                timer.Tick += delegate
                {
                    left--;
                    inMsg.Text = titleStr + " " + string.Format(countDownText, left);
                    if (left <= 0)
                    {
                        timer.Stop();
                        // Setting DialogResult on a modal form closes it and makes ShowDialog
                        // return this value.
                        inMsg.DialogResult = countDownResult;
                    }
                };
                timer.Start();
                return inMsg.ShowDialog();
            }
        }

        #endregion CountDown
	}
}
