/*
 * Hook for code that runs before persistent data is loaded.
 */
namespace Vellenia.GMTK23.Saving
{
    public interface IBeforePersistentLoad
    {
        void BeforePersistentLoad();
    }
}
