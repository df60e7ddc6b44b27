/*
 * Holds one StepBase given to SetTask and calls its Execute from ExecuteTask, so SetTask must be
 * called first because the field starts as null.
 */
using Steps;

namespace TaskHosting
{
    class TaskRunner
    {
        private StepBase task;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetTask(StepBase step)
        {
            task = step;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExecuteTask()
        {
            task.Execute();
        }
    }
}
