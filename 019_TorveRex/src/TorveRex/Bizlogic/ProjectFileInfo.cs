using System.Collections.Generic;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.Common;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Base project-file behaviour; TBContext swaps in a region subclass when a plug-in DLL defines
    /// one, then calls Init.
    /// </summary>
    public class ProjectFileInfo
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <param name="context"></param>
        public void Init(TBContext context)
        {
            // The context is stored for subclasses and is null until Init runs.
            this.context = context;
        }
        #region 成员
        protected TBContext context;
        private List<Dictionary<string, string>> _MsgTipsConfig;
        public List<Dictionary<string, string>> MsgTipsConfig
        {
            get
            {
                // When unset, each read returns a new empty list, so items added to that result
                // are lost; assign through the setter instead.
                if (_MsgTipsConfig == null)
                    return new List<Dictionary<string, string>>();
                else
                    return _MsgTipsConfig;
            }
            set
            {
                _MsgTipsConfig = value;
            }
        }

        private Dictionary<string, string> _dicWaterItems;

        public Dictionary<string, string> dicWaterItems
        {
            get
            {
                // The same holds for this dictionary: when unset, a new empty one is returned on
                // every read.
                if (_dicWaterItems == null)
                    return new Dictionary<string, string>();
                else
                    return _dicWaterItems;
            }
            set
            {
                _dicWaterItems = value;
            }
        }

        #endregion

        #region 方法
        /// <summary>
        /// 临时签名
        /// </summary>
        /// <param name="RealName"></param>
        /// <param name="IsQianZhang"></param>
        public virtual bool SaveZZSignedPDF(string RealName, bool IsQianZhang)
        {
            // Always reports success unless a subclass overrides it.
            return true;
        }
        #endregion

        #region 026's home windows (frmHome, frmHomePro, frmHomeTab)
        protected TorveRex.Bizlogic.Entities.ProjectInfor m_currentProject;

        /// <summary>The open project's fields.</summary>
        public TorveRex.Bizlogic.Entities.ProjectInfor CurrentProject
        {
            get { return m_currentProject; }
            set { m_currentProject = value; }
        }

        /// <summary>The project's database file.</summary>
        public string ProjectFile { get; set; }

        /// <summary>The open project's name (the project file's name without its extension); the home windows name its backups after it.</summary>
        public virtual string ProjectName
        {
            get { return context == null || string.IsNullOrEmpty(context.ProjectFilePathName) ? "" : System.IO.Path.GetFileNameWithoutExtension(context.ProjectFilePathName); }
        }

        /// <summary>Set while the home window's timer saves the project.</summary>
        public bool IsAutoSaveProject { get; set; }

        /// <summary>
        /// Packs the project's database (ProjectFile) into the project file <paramref name="fileName"/>,
        /// as a region's CreateProject packs a new one (ZTBProjectDB.db3 zipped beside it, then put
        /// in place). Whether it was saved.
        /// </summary>
        public virtual bool SaveProject(string fileName, bool isAutoSave)
        {
            if (string.IsNullOrEmpty(ProjectFile) || !System.IO.File.Exists(ProjectFile))
                return false;
            string folder = System.IO.Path.GetDirectoryName(ProjectFile);
            string packed = folder + "\\ZTBProjectDB.db3";
            string zip = folder + "\\tmp.zip";
            System.IO.File.Copy(ProjectFile, packed, true);
            try
            {
                new ZipFile().MakeZipFile(folder + "\\", new string[] { packed }, zip, 6, "ZIP_PASSWORD_PLACEHOLDER", "", true, false);
                System.IO.File.Copy(zip, fileName, true);
                return true;
            }
            finally
            {
                FileOpi.Delete(zip);
                FileOpi.Delete(packed);
            }
        }

        /// <summary>
        /// Empties the project's work folder (the folder of ProjectFile) when the program closes;
        /// <paramref name="deleteSelf"/>: the folder itself goes too.
        /// </summary>
        public virtual void TruncateTempPath(bool deleteSelf)
        {
            if (string.IsNullOrEmpty(ProjectFile))
                return;
            string folder = System.IO.Path.GetDirectoryName(ProjectFile);
            if (System.IO.Directory.Exists(folder))
                ElnoLia.DirectoryOpi.TruncateDirPath(folder, !deleteSelf);
        }
        #endregion
    }
}
