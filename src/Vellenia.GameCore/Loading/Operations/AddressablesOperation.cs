/*
 * Wraps a delegate that starts an Addressables load. The delegate runs only when Invoke is called.
 */
using System;
using System.Threading.Tasks;
using Vellenia.GameCore.DI;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Vellenia.GameCore.Loading.Operations
{
    public class AddressablesOperation<TResult> : IAsyncLoadingOperation
    {
        private readonly Func<AsyncOperationHandle<TResult>> _operationDelegate;

        private AsyncOperationHandle<TResult> _operation;

        /// <summary>
        /// Comes from the handle stored by Invoke, so it is meaningful only after Invoke.
        /// </summary>
        public Task Task => _operation.Task;

        
        public AddressablesOperation(Func<AsyncOperationHandle<TResult>> operationDelegate)
        {
            _operationDelegate = operationDelegate;
        }

        public void Invoke()
        {
            // The load starts here, not in the constructor.
            _operation = _operationDelegate();
        }

        public void WaitForCompletion()
        {
            _operation.WaitForCompletion();
        }
    }
}
