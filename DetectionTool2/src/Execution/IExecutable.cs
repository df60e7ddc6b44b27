/*
 * Contract for objects that carry out one action through a parameterless Execute.
 */
namespace Execution
{
    internal interface IExecutable
    {
        void Execute();
    }
}
