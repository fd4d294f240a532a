/*
 * Runs queued loading steps one at a time and reports progress. AddOperation wraps each delegate
 * into an IAsyncLoadingOperation. Invoke then dequeues and starts the steps in order, and each
 * step finishes before the next one begins. Progress is raised after every step, and
 * LoadingCompleted is raised at the end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Vellenia.GameCore.DI;
using Vellenia.GameCore.Loading.Operations;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Vellenia.GameCore.Loading
{
    public sealed class LoadingManager
    {
        private readonly Queue<IAsyncLoadingOperation> _operations = new Queue<IAsyncLoadingOperation>();
        /// <summary>
        /// This flag is static and so shared by every manager. After any manager finishes, Invoke
        /// on another manager skips its queue.
        /// </summary>
        private static bool _isInitialized;
        /// <summary>
        /// Percentage of finished steps. With 4 steps, after the first one: 1 / 4 * 100 = 25.
        /// </summary>
        private float CurrentProgress => (float)_operationsCompleted / _numberOfOperations * 100;

        private int _numberOfOperations;
        private int _operationsCompleted;

        public event EventHandler<float> Progress;
        public event EventHandler LoadingCompleted;


        public void Invoke()
        {
            if (_isInitialized)
            {
                LoadingCompleted?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The total is taken before dequeuing starts, so later progress values are measured
            // against the original queue length.
            _numberOfOperations = _operations.Count;
            InvokeOperations();
        }

        /// <summary>
        /// async void, so Invoke returns at the first await and callers learn of the end only
        /// through LoadingCompleted.
        /// </summary>
        private async void InvokeOperations()
        {
            // wait while theres something in the queue
            while (_operations.TryDequeue(out var operation))
            {
                operation.Invoke();

                // await the operation
                if (Application.isEditor)
                {
                    // In the Editor the step is waited on synchronously, which blocks the calling
                    // thread until it finishes.
                    operation.WaitForCompletion();
                }
                else
                {
                    await operation.Task;
                }

                _operationsCompleted++;
                Progress?.Invoke(this, CurrentProgress);
                Debug.Log($"Current progress is {CurrentProgress} %");
            }

            _isInitialized = true;
            LoadingCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void AddOperation<TResult>(Func<AsyncOperationHandle<TResult>> operation)
        {
            _operations.Enqueue(new AddressablesOperation<TResult>(operation));
        }

        public void AddOperation<TGameContext, TResult>(Func<TGameContext, AsyncOperationHandle<TResult>> operation)
            where TGameContext : GameContext
        {
            _operations.Enqueue(new ContextAddressablesOperation<TGameContext, TResult>(operation));
        }

        public void AddOperation(Func<Task> operation)
        {
            _operations.Enqueue(new TaskOperation(operation));
        }
    }
}
