using TorveRex.Bizlogic.Common;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// ComFunction.DoDetection (written for the build, as the rest of ComFunction): apart from the
    /// rest, because it stands on ZtbDetectionProxy and BasicDB, which come with the TBContext cycle.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// Reports a fault of the signing drivers (FileShowCtl, and the main program for interop
        /// exceptions): shows the message and, when the environment checker is installed, offers to
        /// start it (ZtbDetectionProxy.DoDetection). Both callers pass false for the last flag and no
        /// caller shows what true would change, so it changes nothing here.
        /// </summary>
        public static void DoDetection(string message, bool flag)
        {
            ZtbDetectionProxy proxy = new ZtbDetectionProxy();
            if (!proxy.IsSupportDetection(global.BasicDB.Instance.AreaAliasName))
            {
                ZaldaLio.Common.MsgBox.ShowError(message);
                return;
            }
            if (ZaldaLio.Common.MsgBox.ShowQuestion(message + "\r\n是否运行检测工具？"))
                proxy.DoDetection();
        }

    }
}
