/*
 * Like the plain Addressables step, but the delegate receives the current GameContext singleton as
 * TGameContext, which is read when Invoke runs rather than when the step is queued.
 */
using System;
using System.Threading.Tasks;
using Vellenia.GameCore.DI;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Vellenia.GameCore.Loading.Operations
{
    public class ContextAddressablesOperation<TGameContext, TResult> : IAsyncLoadingOperation
        where TGameContext : GameContext
    {
        private readonly Func<TGameContext, AsyncOperationHandle<TResult>> _operationDelegate;

        private AsyncOperationHandle<TResult> _operation;

        public Task Task => _operation.Task;

        public ContextAddressablesOperation(Func<TGameContext, AsyncOperationHandle<TResult>> operationDelegate)
        {
            _operationDelegate = operationDelegate;
        }

        public void Invoke()
        {
            // Because of as, the argument is null when no instance exists or when the instance is
            // a different GameContext subclass.
            _operation = _operationDelegate(GameContext.Instance as TGameContext);
        }

        public void WaitForCompletion()
        {
            _operation.WaitForCompletion();
        }
    }
}
