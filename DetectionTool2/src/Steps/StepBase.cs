// StepBase, the step type that StartupStep and TaskRunner use, missing from the parts. Its
// original is Execution.IExecutable (one parameterless Execute): joined to it here.
namespace Steps
{
    internal interface StepBase : Execution.IExecutable
    {
    }
}
