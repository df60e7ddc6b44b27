using System;
using TorveRex.Bizlogic;
using TorveRex.UI.ProjectManage;

namespace TorveRex.UI.GenBiaoShu
{
    /// <summary>
    /// The bid-file making (标书生成; written for the build: 026's basic home window opens it by its
    /// menu code BDSC with a project file, the first commit holds no copy): when it loads, it opens
    /// the file (as ProManage does) unless the project manager just opened it (it is the context's
    /// project file), and shows, in its panel, the region's bid-file page (the page type registered
    /// under -100) for the open project; with none open it shows nothing.
    /// </summary>
    public class BDSC : BaseForm
    {
        private readonly string projectFile;

        public BDSC()
        {
            Text = "标书生成";
            TBContext = TBContext.Instance;
        }

        public BDSC(string projectFile) : this()
        {
            this.projectFile = projectFile;
        }

        public override void ShowLoad()
        {
            base.ShowLoad();
            if (!string.IsNullOrEmpty(projectFile) && projectFile != TBContext.ProjectFilePathName)
            {
                ProManage.Open(TBContext, projectFile);
            }
            if (!TBContext.IsOpened)
            {
                return;
            }
            BaseForm page = (BaseForm)Activator.CreateInstance(TBContext.FormTypelst["-100"]);
            page.TBContext = TBContext;
            page.frmHomeBase = frmHomeBase;
            if (!page.OnPrepareOpen())
            {
                page.Dispose();
                return;
            }
            mainPanel.Controls.Add(page.GetMailPanel());
            page.ShowLoad();
        }
    }
}
