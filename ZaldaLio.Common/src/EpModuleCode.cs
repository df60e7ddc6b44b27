namespace ZaldaLio.Common
{
    /// <summary>
    /// The module codes the advanced edition's home window handles itself (written for the build:
    /// 026's frmHomePro dispatches on them, the first commit holds no copy). A menu entry of
    /// MenuBar.xml names one in its ModuleCode.
    /// </summary>
    public class EpModuleCode
    {
        /// <summary>
        /// Marks where a module's name ends and its kind begins ("名称|kind"); the home window
        /// shows only the part before it as a dialog's title.
        /// </summary>
        public const string ModuleTypeChar = "|";

        /// <summary>The home window's own commands.</summary>
        public class SPM
        {
            public const string HMC_OpenProject = "HMC_OpenProject";
            public const string HMC_CloseProject = "HMC_CloseProject";
            public const string HMC_Save = "HMC_Save";
            public const string HMC_SoftUpdate = "HMC_SoftUpdate";
            public const string HMC_About = "HMC_About";
            public const string HMC_Invoice = "HMC_Invoice";
            public const string HMC_Exit = "HMC_Exit";
        }
    }
}
