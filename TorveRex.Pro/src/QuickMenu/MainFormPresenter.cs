using TorveRex.Bizlogic;
using ZaldaLio.Common;

namespace TorveRex.Pro.QuickMenu
{
    /// <summary>
    /// What a region's plug-in opens behind the desk's quick entry "一键报价" (written for the build:
    /// 026's HomeDeskCtlT7 asks TBContext for the region's "FormCreator_金安一键报价&lt;area&gt;" type
    /// and calls OpenFeFu; the first commit holds no copy). The plug-in derives from it and opens its
    /// window; without one, this base tells the user that the region offers no such function.
    /// </summary>
    public class MainFormPresenter
    {
        public virtual void OpenFeFu(TBContext tBContext)
        {
            MsgBox.ShowInformation("当前地区未提供该功能");
        }
    }
}
