/*
 * Runs the DoHandler delegate asynchronously and waits a limited time for it, so a timeout or an
 * exception in the handler becomes a failed ChkMsg.
 */
using IPCCheckServer.CheckBizlogic;
using System;
using System.Threading;

namespace IPCCheckServer.Bizlogic
{
    public class CheckHandle
    {
        ChkMsg chkMsg;
        public DoHandler doHandler;
        /// <summary>
        /// Returns success at once when no handler is set. The state array carries the wait handle
        /// and the result across threads. If the handler is still running when timeSpan runs out,
        /// the result is rtnResut false with the timeout message.
        /// </summary>
        public ChkMsg DoWithTimeOut(object obj, TimeSpan timeSpan)
        {
            if (doHandler == null)
            {
                return new ChkMsg()
                {
                    rtnResut = true
                };
            }
            ManualResetEvent done = new ManualResetEvent(false);
            object[] state = new object[] { done, null };
            doHandler.BeginInvoke(obj, new AsyncCallback(DoAsyncCallBack), state);
            // On timeout the handler keeps running, but its later callback only touches its own state.
            if (!done.WaitOne(timeSpan, false))
            {
                chkMsg = new ChkMsg
                {
                    rtnResut = false,
                    rtnMsg = "超时"
                };
            }
            else
            {
                chkMsg = (ChkMsg)state[1];
            }
            return chkMsg;
        }
        /// <summary>
        /// Stores the handler's result in state[1], or a failed ChkMsg built from the exception
        /// text. It signals in finally, so the waiting thread wakes even when EndInvoke throws.
        /// </summary>
        private void DoAsyncCallBack(IAsyncResult result)
        {
            object[] state = (object[])result.AsyncState;
            try
            {
                state[1] = doHandler.EndInvoke(result);
            }
            catch (Exception ex)
            {
                state[1] = new ChkMsg
                {
                    rtnResut = false,
                    rtnMsg = ex.Message + ex.StackTrace
                };
            }
            finally
            {
                ((ManualResetEvent)state[0]).Set();
            }
        }

    }
}
