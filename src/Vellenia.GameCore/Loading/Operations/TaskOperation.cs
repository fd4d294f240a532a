/*
 * Wraps a delegate that returns a Task. The delegate is called only on Invoke.
 */
using System;
using System.Threading.Tasks;

namespace Vellenia.GameCore.Loading.Operations
{
    public class TaskOperation : IAsyncLoadingOperation
    {
        private readonly Func<Task> _operationDelegate;

        /// <summary>
        /// Null until Invoke runs.
        /// </summary>
        public Task Task { get; private set; }

        public TaskOperation(Func<Task> operationDelegate)
        {
            _operationDelegate = operationDelegate;
        }

        public void Invoke()
        {
            Task = _operationDelegate();
        }

        public void WaitForCompletion()
        {
            // Blocks the calling thread until the task ends.
            Task.Wait();
        }
    }
}
