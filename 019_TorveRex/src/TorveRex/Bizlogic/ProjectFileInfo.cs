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

        public virtual string GetPDFFile(string RealName, string FileCatalog) { return ""; }

        #region 024's pages
        // Members that 024's plug-in pages call on TBContext.ProjectFileInfo, written from those
        // calls: the open project's row and its log.

        /// <summary>The open project's row of ProjectInfor (null until a project is created or opened).</summary>
        protected TorveRex.Bizlogic.Entities.ProjectInfor m_currentProject;

        public TorveRex.Bizlogic.Entities.ProjectInfor CurrentProject
        {
            get { return m_currentProject; }
            set { m_currentProject = value; }
        }

        /// <summary>Logs the project (its lot number and name) at a step of making the bid file.</summary>
        public virtual void GenProjectInfoLog(TBContext.OperateStep step, string message = "")
        {
            TorveRex.Bizlogic.Entities.ProjectInfor p = m_currentProject;
            Golobal.Log.Info("工程[" + (p == null ? "" : p.GCBH + " " + p.GCMC) + "] " + step + " " + message);
        }
        #endregion
    }
}
