namespace TorveRex.Bizlogic
{
    /// <summary>
    /// A module that the main window runs instead of showing (written for the build: 026's main
    /// windows and splash use it, the first commit holds no copy). The window hands it its context,
    /// then calls <see cref="RunModule"/> with no argument (frmHome), itself (frmHomePro) or itself
    /// and the menu item (frmHomeTab); the splash registers plug-in types that implement it.
    /// </summary>
    public interface IRunner
    {
        /// <summary>The context of the window that runs the module.</summary>
        TBContext TBContext { get; set; }

        /// <summary>Runs the module with what the calling window passes.</summary>
        void RunModule(params object[] args);
    }
}
