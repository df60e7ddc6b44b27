using System;
using System.Windows.Forms;
using TorveRex.Bizlogic;
using ZaldaLio.Common;

namespace TorveRex.UI.ProjectManage
{
    /// <summary>
    /// The project manager (项目管理; written for the build: 026's basic home window opens it by its
    /// menu code ProManage with a project file, the first commit holds no copy): when it loads, it
    /// opens the file as the open project through the region's ProjectFileInfo.OpenProject; a
    /// failure (文件已经损坏!) is shown in the message box. Opened without a file (its left-bar
    /// button), it asks for one in an open-file dialog on the program's project files, opens it and
    /// shows it in the bid-file page, as the home window does for its start file. Only what its
    /// callers ask: the manager's project list is not written.
    /// </summary>
    public class ProManage : BaseForm
    {
        private readonly string projectFile;
        private string chosenFile;

        public ProManage()
        {
            Text = "项目管理";
            TBContext = TBContext.Instance;
        }

        public ProManage(string projectFile) : this()
        {
            this.projectFile = projectFile;
        }

        /// <summary>
        /// Opened without a file (its left-bar button), it asks for one first: Cancel keeps it closed.
        /// </summary>
        public override bool OnPrepareOpen()
        {
            if (!string.IsNullOrEmpty(projectFile))
            {
                return true;
            }
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                string filter = TorveRex.Bizlogic.@global.BasicDB.Instance.FileFilter;
                dlg.Filter = "项目文件(*" + filter + ")|*" + filter;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                chosenFile = dlg.FileName;
            }
            return true;
        }

        public override void ShowLoad()
        {
            base.ShowLoad();
            if (!string.IsNullOrEmpty(projectFile))
            {
                Open(TBContext, projectFile);
            }
            else if (chosenFile != null)
            {
                Open(TBContext, chosenFile);
                frmHomeBase.OpenFormByModuleCode(TorveRex._config.Const.MenuCode_BDSC, new object[] { chosenFile });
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
