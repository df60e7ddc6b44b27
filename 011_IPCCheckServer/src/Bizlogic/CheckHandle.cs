using IPCCheckServer.CheckBizlogic;
using System;
using System.Threading;

namespace IPCCheckServer.Bizlogic
{
    /// <summary>
    /// Runs doHandler on a pool thread and waits up to a time limit; one instance handles one call
    /// at a time.
    /// </summary>
    public class CheckHandle
    {
        ChkMsg chkMsg;
        ManualResetEvent CheckTimeOut;
        public DoHandler doHandler;
        public CheckHandle()
        {
            // Starts signaled; DoWithTimeOut resets it before each run.
            CheckTimeOut = new ManualResetEvent(true);
        }
        public ChkMsg DoWithTimeOut(object obj, TimeSpan timeSpan)
        {
            if (doHandler == null)
            {
                // With no handler, the check counts as passed.
                return new ChkMsg()
                {
                    rtnResut = true
                };
            }
            CheckTimeOut.Reset();
            doHandler.BeginInvoke(obj, new AsyncCallback(DoAsyncCallBack), null);
            // On timeout the handler keeps running, and its later callback can overwrite chkMsg.
            if (!CheckTimeOut.WaitOne(timeSpan, false))
            {
                chkMsg = new ChkMsg
                {
                    rtnResut = false,
                    rtnMsg = "超时"
                };
            }
            return chkMsg;
        }
        private void DoAsyncCallBack(IAsyncResult result)
        {
            try
            {
                // Handler exceptions are turned into a failed result with the message and stack
                // trace.
                chkMsg = doHandler.EndInvoke(result);
            }
            catch (Exception ex)
            {
                chkMsg = new ChkMsg
                {
                    rtnResut = false,
                    rtnMsg = ex.Message + ex.StackTrace
                };
            }
            finally
            {
                // Set in finally so the waiter always wakes, even on error.
                CheckTimeOut.Set();
            }
        }

    }
}
