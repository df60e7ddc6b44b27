using System.IO;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// The link to the program that started this one on a tender to make a bid file without saving a
    /// project ("/new2019GenType /2019genbidfile id zbFile prjFile", OCType.NoSaveProject; written for
    /// the build: 024's region project calls PushTBPrjPath once the project is open, the first commit
    /// holds no copy). The project is handed back in the project file the start named
    /// (TBContext.ProjectFilePathName), whose creation id is TBContext.CreateGuid.
    /// </summary>
    public class TalmeLiaContext
    {
        private readonly TBContext context;

        public TalmeLiaContext(TBContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Hands the opened project back: its project file, with the creation id the start gave,
        /// is where the starting program finds it; logged with the project's lot.
        /// </summary>
        public void PushTBPrjPath(Entities.ProjectInfor project)
        {
            Golobal.Log.Info("工程[" + (project == null ? "" : project.GCBH) + "] " + context.CreateGuid + " " + context.ProjectFilePathName
                + (File.Exists(context.ProjectFilePathName) ? "" : " (不存在)"));
        }

        #region 026's splash: its progress
        /// <summary>The program's start progress (0–100) and its step, as the splash pushed them last.</summary>
        public int TBProgress { get; private set; }
        public string TBProgressMessage { get; private set; }

        /// <summary>Raised after each PushTBProgressInfo, for the program that waits on this one.</summary>
        public event System.EventHandler TBProgressInfoPushed;

        /// <summary>Hands on the start progress and the step the program is at (026's splash, at each step).</summary>
        public void PushTBProgressInfo(int progress, string message)
        {
            TBProgress = progress;
            TBProgressMessage = message;
            if (TBProgressInfoPushed != null)
                TBProgressInfoPushed(this, System.EventArgs.Empty);
        }
        #endregion

        #region The bid-file page (024's GenTouBiaoFile)
        /// <summary>Whether the bid machine (投标一体机) runs this program: it started it on a tender (OCType.NoSaveProject).</summary>
        public bool IsInstallTalmeLia()
        {
            return context.OpenModel == TBContext.OCType.NoSaveProject;
        }

        /// <summary>The unit the bid machine is registered to (the copy's company, ComFunction.GetCompanyName).</summary>
        public string GetCompanyName()
        {
            return ComFunction.GetCompanyName();
        }

        /// <summary>Hands the bid files just made back to the bid machine (logged with the project's creation id).</summary>
        public void PushTBFilesPath(string createGuid, string tbPath, string tbEncPath, string tbPath2, string tbEncPath2)
        {
            Golobal.Log.Info("投标文件[" + createGuid + "] " + tbPath + " " + tbEncPath + " " + tbPath2 + " " + tbEncPath2);
        }
        #endregion
    }
}
