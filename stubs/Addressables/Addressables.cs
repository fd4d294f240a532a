// Stand-in for Unity's Addressables package: assets the host registered by address and by label, loaded at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityStandIn;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) where TObject : Object =>
            new(Engine.Addressables.TryGetValue(key.ToString(), out var asset) ? Engine.AssetAs<TObject>(asset) : null);

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key)
            where TObject : Object
        {
            var assets = Engine.Labels.TryGetValue(key.ToString(), out var found)
                ? found.Select(Engine.AssetAs<TObject>).Where(a => a != null).ToList()
                : new List<TObject>();
            return new AsyncOperationHandle<IList<TObject>>(assets);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>A load that completed when it was made.</summary>
    public readonly struct AsyncOperationHandle<TObject>
    {
        private readonly TObject _result;

        public AsyncOperationHandle(TObject result)
        {
            _result = result;
        }

        public TObject Result => _result;

        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(_result);

        /// <summary>Raised when a handler is added, the load being complete.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }

        public TObject WaitForCompletion() => _result;
    }
}
