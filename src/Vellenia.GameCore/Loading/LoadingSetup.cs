/*
 * Asset base that lets subclasses enqueue their loading steps into a LoadingManager.
 */
using UnityEngine;

namespace Vellenia.GameCore.Loading
{
    public abstract class LoadingSetup : ScriptableObject
    {
        public abstract void SetOperations(LoadingManager loadingManager);
    }
}
