/*
 * Hook for code that runs after persistent data has been loaded.
 */
namespace Vellenia.GMTK23.Saving
{
    public interface IAfterPersistentLoad
    {
        void AfterPersistentLoad();
    }
}
