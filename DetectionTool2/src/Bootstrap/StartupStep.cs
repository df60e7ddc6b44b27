/*
 * Wraps an Extension as a startup step: the constructor stores it, and Execute hands control to
 * its Run method.
 */
using System.Runtime.CompilerServices;
using Steps;
using ExtensionBase;

namespace Bootstrap
{
  internal class StartupStep : StepBase
  {
    private Extension _extension;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public StartupStep(Extension extension)
    {
      this._extension = extension;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Execute()
    {
      this._extension.Run();
    }
  }
}
