// StepBase, the step type that StartupStep and TaskRunner use, missing from the parts. Its
// original is wsfIbFCa5LoJrKJteo.IExecutable (one parameterless Execute): joined to it here.
namespace YupfhPGGths2p2c6PPe
{
    internal interface StepBase : wsfIbFCa5LoJrKJteo.IExecutable
    {
    }
}
