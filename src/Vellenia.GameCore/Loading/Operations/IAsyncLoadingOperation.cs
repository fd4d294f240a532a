using System.Threading.Tasks;

namespace Vellenia.GameCore.Loading.Operations
{
    /// <summary>
    /// An operation the <see cref="LoadingManager"/> runs while loading
    /// </summary>
    public interface IAsyncLoadingOperation
    {
        /// <summary>
        /// Lets a caller either await Task or block with WaitForCompletion.
        /// </summary>
        Task Task { get; }

        void Invoke();

        void WaitForCompletion();
    }
}
