using System;
using TorveRex.Bizlogic;
using ZaldaLio.Common;

namespace TorveRex.UI.ProjectManage
{
    /// <summary>
    /// The project manager (项目管理; written for the build: 026's basic home window opens it by its
    /// menu code ProManage with a project file, the first commit holds no copy): when it loads, it
    /// opens the file as the open project through the region's ProjectFileInfo.OpenProject; a
    /// failure (文件已经损坏!) is shown in the message box. Only what its callers ask: the manager's
    /// project list is not written, so opened without a file it shows nothing.
    /// </summary>
    public class ProManage : BaseForm
    {
        private readonly string projectFile;

        public ProManage()
        {
            Text = "项目管理";
            TBContext = TBContext.Instance;
        }

        public ProManage(string projectFile) : this()
        {
            this.projectFile = projectFile;
        }

        public override void ShowLoad()
        {
            base.ShowLoad();
            if (!string.IsNullOrEmpty(projectFile))
            {
                Open(TBContext, projectFile);
            }
        }

        /// <summary>
        /// Opens the project file (TBContext.IsOpened tells whether it opened); an error is shown
        /// in the message box, a refusal is told by OpenProject itself.
        /// </summary>
        public static void Open(TBContext context, string projectFile)
        {
            try
            {
                ((TorveRex.Bizlogic.@global.ProjectFileInfo)context.ProjectFileInfo).OpenProject(projectFile);
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("打开工程失败：" + projectFile, ex);
                MsgBox.ShowError(ex.Message);
            }
        }
    }
}
