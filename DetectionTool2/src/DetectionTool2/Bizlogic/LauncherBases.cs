// The bases of the checker's launcher versions (Launcher.AppStarter, DetectionLauncher.StartupRunner),
// missing from the parts: each version overrides the one method that starts the checker.
namespace DetectionTool2.Bizlogic
{
    internal abstract class ProgramBase
    {
        public abstract void Run();
    }
}

namespace Shared
{
    internal abstract class LauncherBase
    {
        public abstract void RunApplication();
    }
}
